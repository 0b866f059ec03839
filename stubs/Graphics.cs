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
        private readonly float r, g, b, a;

        public PixColor(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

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

        public float Width { get { return Size().X; } }
        public float Height { get { return Size().Y; } }

        private Vector2 Size()
        {
            float width, height;
            PixGame.Instance.DefaultFont.MeasureString(text, out width, out height);
            return new Vector2(width, height);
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
