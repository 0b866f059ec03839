/*
 * Declares the three input kinds an action context display can show: keyboard, gamepad and touch.
 */
using PixelEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace AdventureLib
{
    #region ActionContextDisplay

    public enum EActionContextDisplayType
    {
        Keyboard,
        GamePad,
        Touch
    }
    #endregion
}
