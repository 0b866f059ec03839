/*
 * Builds the about popup: a vertical stack holding the game title and two logo buttons, a Continue
 * input that closes the dialog and, only when the platform can open URLs, a website input that
 * leaves the dialog open. HandleInput lets the base dialog process its inputs first, then checks
 * the logo buttons by name and opens their pages only when URL opening is supported.
 */
using PixelEngine;

namespace AdventureLib
{
    public class AboutDialog : InputDialog
    {
        /// <summary>
        /// Read once in the constructor, so set it before creating the dialog; changing it later
        /// does not update a dialog that already exists.
        /// </summary>
        public static string GameNameAndVersion { get; set; }

        public AboutDialog() : base(PixGame.Instance.GetImage("PopupOutlineNinePatch"))
        {
            var contents = new VerticalStack();

            contents.Children.Add(new TextBlock(GameNameAndVersion + "\n"));

            contents.Children.Add(new LogoTouchButton("Facebook", "LogoFacebook", "Facebook:\nfacebook.com/BrarafenSoftware"));
            contents.Children.Add(new LogoTouchButton("Twitter", "LogoTwitter", "Twitter:\n@BrarafenSoft"));

            base.SetContents(contents);

            this.AddInput(new DialogInput() { Text = "Continue", ButtonName = "ContinueOrBack", CloseOnInput = true });

            if (AppStore.CanOpenURLs)
                this.AddInput(new DialogInput() { Text = "Visit Our Website", ButtonName = "VisitWebsite", Action = PixGame.Instance.ShowWebsite, CloseOnInput = false});
        }

        public override void HandleInput(PixInputManager inputManager)
        {
            base.HandleInput(inputManager);

            if (AppStore.CanOpenURLs)
            {
                if (inputManager.WasReleased("Facebook"))
                {
                    PixGame.Instance.OpenUrl("http://facebook.com/brarafensoftware");
                }
                else if (inputManager.WasReleased("Twitter"))
                {
                    PixGame.Instance.OpenUrl("http://twitter.com/BrarafenSoft");
                }
            }
        }
    }
}
