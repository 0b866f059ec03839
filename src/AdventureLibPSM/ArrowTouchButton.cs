/*
 * A touch button drawn at 0.8 alpha that becomes fully opaque while pressed, and requests a new UI
 * layout whenever its pressed state changes.
 */
using PixelEngine;

namespace AdventureLib
{
    public class ArrowTouchButton : TouchButton
    {
        public ArrowTouchButton(string name) : base(name)
        {
            Alpha = .8f;
        }
        protected override void PressedChanged()
        {
            base.PressedChanged();
            Alpha = Pressed ? 1 : .8f;
            PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
        }
    }
}
