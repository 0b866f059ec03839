/*
 * A touch button showing a logo image with its text to the right, centered horizontally; its name
 * is what input checks use to detect presses. When URLs can be opened, pressing tints the
 * background half-transparent white and releasing clears it; otherwise its look never changes.
 */
using PixelEngine;
using Microsoft.Xna.Framework;

namespace AdventureLib
{
    public class LogoTouchButton : TouchButton
    {
        public LogoTouchButton(string name, string imageName, string text) : base(name)
        {
            HorizontalAlignment = EHorizontalAlignment.Centered;

            var stack = new HorizontalStack();

            stack.Children.Add(new ImageElement(imageName));

            stack.Children.Add(new TextBlock(text) { VerticalAlignment = EVerticalAlignment.Middle, HorizontalPadding = PixGame.PixelScale * 5});

            Child = stack;
        }

        protected override void PressedChanged()
        {
            base.PressedChanged();

            if (AppStore.CanOpenURLs)
            {
                if (Pressed)
                    BackgroundColor = new PixColor(1, 1, 1, .5f);
                else
                    BackgroundColor = PixColor.Transparent;
            }
        }
    }
}
