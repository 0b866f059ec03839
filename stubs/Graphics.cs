// Stand-in for PixelEngine's renderer (a plain stand-in): images are sizes read from their
// PNG headers, and drawing a text only records it in PixGame.DrawnTexts so the host can show it.
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    public class PixImage
    {
        internal PixImage(int width, int height)
        {
            Width = width;
            Height = height;
        }

        internal int Width { get; }
        internal int Height { get; }
    }

    public class PixMask
    {
        public PixMask(PixImage image) { }
    }

    public class PixFont
    {
        private const float CharWidth = 8;
        private const float LineHeight = 16;

        public void MeasureString(StringBuilder text, out float width, out float height)
        {
            var lines = text.ToString().Split('\n');
            width = lines.Max(line => line.Length) * CharWidth;
            height = lines.Length * LineHeight;
        }
    }

    public struct PixColor
    {
        public PixColor(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public float R { get; }
        public float G { get; }
        public float B { get; }
        public float A { get; }

        public static PixColor Black { get { return new PixColor(0, 0, 0, 1); } }
        public static PixColor White { get { return new PixColor(1, 1, 1, 1); } }
        public static PixColor Yellow { get { return new PixColor(1, 1, 0, 1); } }
        public static PixColor Orange { get { return new PixColor(1, .65f, 0, 1); } }
        public static PixColor Transparent { get { return new PixColor(0, 0, 0, 0); } }
    }

    public class PixDrawable
    {
        public PixImage Image { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Scale { get; set; }
        public float Depth { get; set; }
        public void SetScene(PixScene scene) { }
        public void Draw() { }
    }

    public class PixText
    {
        private readonly StringBuilder text = new StringBuilder();

        public float X { get; set; }
        public float Y { get; set; }
        public float Depth { get; set; }
        public PixColor Color { get; set; }
        public Rectangle BoundingBox { get { return new Rectangle((int)X, (int)Y, (int)Width, (int)Height); } }

        public float Width
        {
            get
            {
                float width, height;
                PixGame.Instance.DefaultFont.MeasureString(text, out width, out height);
                return width;
            }
        }

        public float Height
        {
            get
            {
                float width, height;
                PixGame.Instance.DefaultFont.MeasureString(text, out width, out height);
                return height;
            }
        }

        public void Clear()
        {
            text.Clear();
        }

        public void Append(string more)
        {
            text.Append(more);
        }

        public void SetScene(PixScene scene) { }

        public void Draw()
        {
            PixGame.Instance.DrawText(text.ToString());
        }
    }
}
