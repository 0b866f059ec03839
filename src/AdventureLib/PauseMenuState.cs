/*
 * Pause menu popup state. The constructor builds the menu inside a dock and records itself as the
 * static Instance. Start shows or hides the trial-dependent entries, selects the first entry and
 * pauses the game, and Stop clears pressed input and resumes. Each menu action either pops this
 * state or opens a popup (confirmation, help, about) whose buttons perform the further step.
 * GamePurchased refreshes the trial entries and can show a thank-you popup.
 */
using System;
using PixelEngine;
using Sce.PlayStation.Core;
using Microsoft.Xna.Framework;

namespace AdventureLib
{
    //Main pause menu
    public partial class PauseMenuState : PopupGameState
    {
        /// <summary>
        /// Set by each construction, so it refers to the most recently created pause menu.
        /// </summary>
        public static PauseMenuState Instance { get; private set; }

        private Dock mainDock;
        private GameMenu pauseMenu;
        /// <summary>
        /// Kept so the entry's visibility can follow trial mode.
        /// </summary>
        GameMenuItem purchaseMenuItem;
        GameMenuItem rateGameItem;

        /// <summary>
        /// When true, restarting warns about overwriting progress and deletes all save data.
        /// </summary>
        bool canSave;

        /// <summary>
        /// Shown before the control help in both help layouts.
        /// </summary>
        public string HowToPlayIntroText { get; set; }

        /// <summary>
        /// No intro text and no saving.
        /// </summary>
        public PauseMenuState()
            : this(null, false)
        {
        }

        public PauseMenuState(string howToPlayIntroText, bool canSave)
            : base(PixGame.Instance.GetImage("PopupOutlineNinePatch"))
        {
            Instance = this;
            HowToPlayIntroText = howToPlayIntroText;
            this.canSave = canSave;

            pauseMenu = new GameMenu();
            pauseMenu.AddItem("Continue", Close);
            pauseMenu.AddItem("How to Play", ShowHowToPlay);
            pauseMenu.AddItem("Restart", RestartGame);
            purchaseMenuItem = pauseMenu.AddItem("Purchase Full Game", PixGame.Instance.PurchaseGame);
            pauseMenu.AddItem("More Games", AdventureGame.Instance.ShowMoreGames);
            pauseMenu.AddItem("About", ShowAbout);
            pauseMenu.AddItem("Exit", ShowExitConfirmation);

            mainDock = new Dock();
            mainDock.Children.Add(pauseMenu);
            Element = mainDock;
        }

        public override void Start()
        {
            base.Start();

            UpdateTrialSensitiveUI();

            // Selection resets to the first entry, Continue, each time the menu opens.
            pauseMenu.SelectIndex(0, false);

            PixGame.Instance.PauseGame();
        }

        public override void Stop()
        {
            base.Stop();

            // Presses made in the menu are cleared before the game resumes, so they do not carry
            // over.
            PixGameBase.InputManager.ClearPressed();

            PixGame.Instance.ResumeGame();
        }

        private void Close()
        {
            PixGameBase.InputManager.ClearPressed();

            PixGame.Instance.PopGameState();
        }

        public void UpdateTrialSensitiveUI()
        {
            // The purchase entry is visible only in trial mode, the rating entry only outside it;
            // null checks skip entries that were never created.
            if (purchaseMenuItem != null)
                purchaseMenuItem.UIElement.Visible =  PixGame.Instance.IsTrialMode;

            if (rateGameItem != null)
                rateGameItem.UIElement.Visible = !PixGame.Instance.IsTrialMode;
        }

        public void GamePurchased(bool showPopup)
        {
            UpdateTrialSensitiveUI();
            pauseMenu.SelectIndex(0, false);

            if (showPopup)
            {
                // Any open popup is closed first so the thank-you popup replaces it.
                ClosePopup();

                ShowPopup("Thank you for your purchase!\n\nBrarafen Software is a small, independent\ngame developer and every purchase is very\nmuch appreciated.", new DialogInput() { Text = "Continue", ButtonName = "ContinueOrBack", CloseOnInput = true});
            }

            // Entry visibility changed, so the layout must be recomputed.
            PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
        }
        
        #region Pause Menu Actions

        private void RestartGame()
        {
            var message = "Are you sure you want to restart?";

            if (canSave)
            {
                message = "This will overwrite your current progress.\n" + message;
            }

            // The Yes option does not close on input; its action closes the whole pause state
            // instead.
            ShowPopup(message, new DialogInput() { Text = "No", ButtonName = "ContinueOrBack", CloseOnInput = true }, new DialogInput() { Text = "Yes, Restart", ButtonName = "PurchaseGame", Action = ActuallyRestart });
        }

        private void ActuallyRestart()
        {
            // The pause state is popped first, then save data is wiped and a fresh in-game state
            // is entered.
            Close();

            if (canSave)
            {
                PixSaveState.DeleteAll();
            }

            PixGame.Instance.SetGameState("InGame");
        }

        private void ShowHowToPlay()
        {
            // Touch-only devices get plain text; other devices get a built layout showing the real
            // button image when a controller is the primary input, or orange key labels otherwise.
            if (PixGameBase.IsTouchOnly)
            {
                var message = HowToPlayIntroText + @"

- Hold the arrow buttons to move.
- Use ""Interact"" to open doors, containers, etc.
- Use ""Item"" to pick up objects, drop them or
   use the object you are carrying.

That's it! Experiment and have fun!";

                ShowPopup(message, new DialogInput() { Text = "Continue", ButtonName = "ContinueOrBack", CloseOnInput = true });
            }
            else
            {
                var contents = new VerticalStack();

                contents.Children.Add(new TextBlock(HowToPlayIntroText));

                // Spacer three scaled pixels tall.
                contents.Children.Add(new UIElement() { Height = PixGame.PixelScale * 3 });

                if (PixGameBase.SupportsTouch)
                {
                    contents.Children.Add(new TextBlock("Move with the touch screen or thumbstick."));
                }
                else
                {
                    contents.Children.Add(new TextBlock("Use the directional controls to move left and right."));
                }

                contents.Children.Add(new UIElement() { Height = PixGame.PixelScale * 3 });

                var interactStack = new HorizontalStack();

                if (PixGameBase.InputManager.UseControllerAsPrimaryInput())
                {
                    interactStack.Children.Add(new ImageElement(PixGameBase.InputManager.GetInputImage("Interact")) { VerticalAlignment = EVerticalAlignment.Middle, HorizontalPadding = PixGame.PixelScale * 2 });
                }
                else
                {
                    interactStack.Children.Add(new TextBlock("[x]") { TextColor = PixColor.Orange, VerticalAlignment = EVerticalAlignment.Middle, HorizontalPadding = PixGame.PixelScale * 2 });
                }

                interactStack.Children.Add(new TextBlock("Open doors, containers, etc.") { VerticalAlignment = EVerticalAlignment.Middle });

                contents.Children.Add(interactStack);

                var itemStack = new HorizontalStack() { VerticalPadding = PixGame.PixelScale * 3};

                if (PixGameBase.InputManager.UseControllerAsPrimaryInput())
                {
                    itemStack.Children.Add(new ImageElement(PixGameBase.InputManager.GetInputImage("Item")) { VerticalAlignment = EVerticalAlignment.Middle, HorizontalPadding = PixGame.PixelScale * 2 });
                }
                else
                {
                    itemStack.Children.Add(new TextBlock("[z]") { TextColor = PixColor.Orange, VerticalAlignment = EVerticalAlignment.Middle, HorizontalPadding = PixGame.PixelScale * 2 });
                }

                itemStack.Children.Add(new TextBlock("Pick up objects, drop them or\nuse the object you are carrying.") { VerticalAlignment = EVerticalAlignment.Middle});

                contents.Children.Add(itemStack);

                contents.Children.Add(new TextBlock("That's it! Experiment and have fun!"));

                PixImage backdrop = PixGame.Instance.GetImage("PopupOutlineNinePatch");

                // CloseAction makes closing the dialog return to the menu rather than leave the
                // pause state.
                ShowPopup(new InputDialog(backdrop, contents, new DialogInput() { Text = "Continue", ButtonName = "ContinueOrBack", CloseOnInput = true}) { CloseAction = ClosePopup } );
            }
        }

        private void ShowAbout()
        {
            var dialog = new AboutDialog();

            // As with the help dialog, closing returns to the menu.
            dialog.CloseAction = ClosePopup;
            
            ShowPopup(dialog);
        }

        private void ShowExitConfirmation()
        {
            // Exit requires confirmation; No only closes the popup.
            ShowPopup("Are you sure you want to exit\nthe game?", new DialogInput() { Text = "No", ButtonName = "ContinueOrBack", CloseOnInput = true }, new DialogInput() { Text = "Yes, Exit", ButtonName = "PurchaseGame", Action = PixGame.Instance.Exit, WaitForRelease = true});
        }

        #endregion
    }
}
