using PixelEngine;
using Microsoft.Xna.Framework;
using System.Linq;

namespace AdventureLib
{
    #region TextBubble

    public class TextBubble
    {
        private float xCenter;
        public float XCenter { get { return xCenter; } set { xCenter = value; } }

        private float yBottom;
        public float YBottom { get { return yBottom; } set { yBottom = value; } }

        private PixText text;
        public PixText Text { get { return text; } protected set { text = value; } }

        private bool avoidActionContext;
        /// <summary>
        /// Whether the text should avoid the upper area when ActionContextDisplay is visible.
        /// </summary>
        public bool AvoidActionContext { get { return avoidActionContext; } set { avoidActionContext = value; } }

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
            // Centred on XCenter, then kept PixelScale * 2 inside both screen edges.
            Text.X = XCenter - Text.Width / 2;

            if (Text.X < PixGame.Instance.CameraX + PixGame.PixelScale * 2) 
                Text.X = PixGame.Instance.CameraX + PixGame.PixelScale * 2;
            // The right clamp runs last, so text wider than the screen minus both margins keeps
            // its right margin and spills past the left edge.
            if (Text.BoundingBox.Right > PixGame.Instance.CameraX + PixGame.Instance.ScreenWidth - PixGame.PixelScale * 2) 
                Text.X = PixGame.Instance.CameraX + PixGame.Instance.ScreenWidth - Text.Width - PixGame.PixelScale * 2;

            // The bubble grows upward from YBottom; only the top edge is clamped, never the
            // bottom.
            Text.Y = YBottom - Text.Height;

            float minY = PixGame.Instance.CameraY;

            // If ActionContextDisplay is visible, its height is not included in screen width or height
            // pushing closer to ActionContext results in shadow clashing with it
            if (AvoidActionContext && AdventureGameState.Instance.ActionContextDisplay.Visible)
                minY += AdventureGameState.Instance.ActionContextDisplay.ContentLayout.Bottom;

            // Applied after the action context offset, so the text sits just below that display.
            if (Text.Y < minY) 
                Text.Y = minY;

            Text.Draw();
        }
    }

    #endregion
}
