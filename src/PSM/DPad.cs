/*
 * Builds a four-direction touch pad: a dock of scaled size holding Left, Right, Up and Down
 * buttons. Each button is anchored to one edge and centred on the other axis. Every size and
 * padding is multiplied by ScalableUI.Scale, so the layout keeps its proportions at any scale.
 */
using PixelEngine;

namespace AdventureLib
{
    /// <summary>
    /// Adaptive D-pad with buttons that overlap for a combined touch area and diagonals.
    /// </summary>
    public class DPad : Dock
    {
        public DPad() : this(true) { }

        public DPad(bool stretchToOverlap)
        {
            // The size is computed once, here; at Scale 2 the dock is 80 by 76.
            base.Width = 40f * ScalableUI.Scale;
            base.Height = 38f * ScalableUI.Scale;

            // Side buttons get an inset of 3 along the horizontal axis and 5 along the vertical;
            // Up and Down swap these values.
            Children.Add(new ScalableTouchButton("Left", "ArrowLeft")
            {
                HorizontalAlignment = EHorizontalAlignment.Left,
                HorizontalPadding = 3f * ScalableUI.Scale,
                VerticalAlignment = EVerticalAlignment.Center,
                VerticalPadding = 5f * ScalableUI.Scale
            });

            Children.Add(new ScalableTouchButton("Right", "ArrowRight")
            {
                HorizontalAlignment = EHorizontalAlignment.Right,
                HorizontalPadding = 3f * ScalableUI.Scale,
                VerticalAlignment = EVerticalAlignment.Center,
                VerticalPadding = 5f * ScalableUI.Scale
            });

            Children.Add(new ScalableTouchButton("Up", "ArrowUp")
            {
                HorizontalAlignment = EHorizontalAlignment.Center,
                HorizontalPadding = 5f * ScalableUI.Scale,
                VerticalAlignment = EVerticalAlignment.Top,
                VerticalPadding = 3f * ScalableUI.Scale
            });

            // A tap on Down is reported as Stomp, while other gestures still reach the normal
            // button handling.
            Children.Add(new ScalableTouchButton("Down", "ArrowDown")
            {
                TapAction = "Stomp",
                HorizontalAlignment = EHorizontalAlignment.Center,
                HorizontalPadding = 5f * ScalableUI.Scale,
                VerticalAlignment = EVerticalAlignment.Bottom,
                VerticalPadding = 3f * ScalableUI.Scale
            });
        }

    }
}
