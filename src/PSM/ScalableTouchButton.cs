/*
 * Touch button whose child is a centred, scaled image; the padding setters forward to that image.
 * The image's alpha tracks the pressed state: full when pressed, UnpressedAlpha otherwise. When a
 * tap action name is set, taps are queued as that action and consumed, and every other gesture
 * goes to the base button.
 */
using System;

using PixelEngine;

namespace AdventureLib
{
    /// <summary>
    /// Subclass of TouchButton with configurable padding and touch area size.
    /// </summary>
    public class ScalableTouchButton : TouchButton
    {
        /// <summary>
        /// Read only in PressedChanged, so a new value shows on a button at its next PressedChanged
        /// call.
        /// </summary>
        public static float UnpressedAlpha = 0.25f;

        private ImageElement image;

        private string tapAction;
        public string TapAction { get { return tapAction; } set { tapAction = value; } }

        /// <summary>
        /// Write-only; these rely on the constructor having already made the image the Child.
        /// </summary>
        public float HorizontalPadding { set { Child.HorizontalPadding = value; } }
        public float VerticalPadding { set { Child.VerticalPadding = value; } }

        public ScalableTouchButton(string name, string imageName) : base(name)
        {
            image = new ImageElement(imageName);
            image.HorizontalAlignment = EHorizontalAlignment.Center;
            image.VerticalAlignment = EVerticalAlignment.Center;
            image.Scale = ScalableUI.Scale; // makes paddings consistent across console and desktop
            Child = image;

            AllowMultiTouch = true;

            // Called once here so a new, unpressed button starts at UnpressedAlpha.
            PressedChanged();
        }

        public override bool HandleGesture(PixGesture gesture)
        {
            // A null or empty action name leaves taps to the base handling; returning true marks
            // the tap as handled.
            if (!String.IsNullOrEmpty(TapAction) && gesture.GestureType == EPixGestureType.Tap)
            {
                PixGameBase.InputManager.AddPressed(TapAction);
                return true;
            }
            else
                return base.HandleGesture(gesture);
        }

        protected override void PressedChanged()
        {
            image.Alpha = Pressed ? 1f : ScalableTouchButton.UnpressedAlpha;
        }
    }
}
