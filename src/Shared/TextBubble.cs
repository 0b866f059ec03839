using PixelEngine;
using Microsoft.Xna.Framework;
using System.Linq;

namespace AdventureLib
{
    #region TextBubble

    public class TextBubble
    {
        private float ch;
        public float XCenter { get { return ch; } set { ch = value; } }

        private float ci;
        public float YBottom { get { return ci; } set { ci = value; } }

        private PixText cj;
        public PixText Text { get { return cj; } protected set { cj = value; } }

        private bool ck;
        /// <summary>
        /// Whether the text should avoid the upper area when ActionContextDisplay is visible.
        /// </summary>
        public bool AvoidActionContext { get { return ck; } set { ck = value; } }

        public TextBubble() 
        {
            Text = new PixText() { Depth = 0.05f };
        }

        public void SetText(string newText)
        {
            Text.Clear();
            Text.Append(newText);
        }

        public void Draw()
        {
            Text.X = XCenter - Text.Width / 2;

            if (Text.X < PixGame.Instance.CameraX + PixGame.PixelScale * 2) 
                Text.X = PixGame.Instance.CameraX + PixGame.PixelScale * 2;
            if (Text.BoundingBox.Right > PixGame.Instance.CameraX + PixGame.Instance.ScreenWidth - PixGame.PixelScale * 2) 
                Text.X = PixGame.Instance.CameraX + PixGame.Instance.ScreenWidth - Text.Width - PixGame.PixelScale * 2;

            Text.Y = YBottom - Text.Height;

            float minY = PixGame.Instance.CameraY;

            // If ActionContextDisplay is visible, its height is not included in screen width or height
            // pushing closer to ActionContext results in shadow clashing with it
            if (AvoidActionContext && AdventureGameState.Instance.ActionContextDisplay.Visible)
                minY += AdventureGameState.Instance.ActionContextDisplay.ContentLayout.Bottom;

            if (Text.Y < minY) 
                Text.Y = minY;

            Text.Draw();
        }
    }

    #endregion
}
