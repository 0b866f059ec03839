using PixelEngine;

namespace AdventureLib
{
    public static class ScalableUI
    {
        public static float Scale { get; private set; }

        static ScalableUI()
        {
            // Computed once, on first use of the class, by rounding ScreenPPI / 50 up: 150 PPI
            // gives 3.
            Scale = (float)System.Math.Ceiling(PixGame.Instance.ScreenPPI / 50);
        }
    }
}
