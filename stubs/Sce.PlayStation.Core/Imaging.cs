// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Imaging): fonts with a fixed advance, and images whose text goes to standard output.
using System;
using System.IO;
using Sce.PlayStation.Core.Graphics;

namespace Sce.PlayStation.Core.Imaging
{
    public enum FontAlias
    {
        System
    }

    public enum FontStyle
    {
        Regular,
        Bold
    }

    public enum ImageMode
    {
        Rgba
    }

    public struct FontMetrics
    {
        internal FontMetrics(int height)
        {
            Height = height;
        }

        public int Height { get; }
    }

    /// <summary>
    /// A font of the given size in which every character advances by half the size.
    /// </summary>
    public class Font : IDisposable
    {
        public Font(FontAlias alias, int size, FontStyle style)
        {
            if (size <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(size), "Font size must be positive");
            }

            Size = size;
        }

        public Font(string filename, int size, FontStyle style)
            : this(FontAlias.System, size, style)
        {
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("Font file not found", filename);
            }
        }

        public int Size { get; }

        public FontMetrics Metrics
        {
            get { return new FontMetrics(Size); }
        }

        private int Advance
        {
            get { return Math.Max(1, Size / 2); }
        }

        public int GetTextWidth(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            return text.Length * Advance;
        }

        public int GetTextWidth(string text, int offset, int length)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            if (offset < 0 || length < 0 || offset + length > text.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(length), "GetTextWidth range is outside the text");
            }

            return length * Advance;
        }

        public void Dispose()
        {
        }
    }

    public struct ImageColor
    {
        internal readonly byte R;
        internal readonly byte G;
        internal readonly byte B;
        internal readonly byte A;

        public ImageColor(int r, int g, int b, int a)
        {
            R = (byte)Math.Clamp(r, 0, 255);
            G = (byte)Math.Clamp(g, 0, 255);
            B = (byte)Math.Clamp(b, 0, 255);
            A = (byte)Math.Clamp(a, 0, 255);
        }
    }

    public struct ImagePosition
    {
        internal readonly int X;
        internal readonly int Y;

        public ImagePosition(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public struct ImageRect
    {
        internal readonly int X;
        internal readonly int Y;
        internal readonly int Width;
        internal readonly int Height;

        public ImageRect(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public struct ImageSize
    {
        public ImageSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    /// <summary>
    /// An RGBA image in memory. Text drawn into it is printed to standard output as
    /// "frame N: text", which is this stand-in's screen.
    /// </summary>
    public class Image : IDisposable
    {
        private readonly byte[] m_pixels;

        public Image(ImageMode mode, ImageSize size, ImageColor color)
        {
            if (size.Width < 0 || size.Height < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(size), "Image size must not be negative");
            }

            Size = size;
            m_pixels = new byte[size.Width * size.Height * 4];
            Fill(color, 0, 0, size.Width, size.Height);
        }

        public ImageSize Size { get; }

        /// <summary>
        /// Fills the rectangle (clipped to the image) with the colour.
        /// </summary>
        public void DrawRectangle(ImageColor color, ImageRect rect)
        {
            Fill(color, rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Prints "frame N: text" to standard output, N being the number of frames ended so far.
        /// No glyphs are drawn into the pixels.
        /// </summary>
        public void DrawText(string text, ImageColor color, Font font, ImagePosition position)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            if (font == null)
            {
                throw new ArgumentNullException(nameof(font));
            }

            Console.Out.WriteLine("frame {0}: {1}", GraphicsContext.FrameCount, text);
        }

        /// <summary>
        /// A copy of the pixels, four bytes (R, G, B, A) per pixel, row by row.
        /// </summary>
        public byte[] ToBuffer()
        {
            return (byte[])m_pixels.Clone();
        }

        public void Dispose()
        {
        }

        private void Fill(ImageColor color, int x, int y, int width, int height)
        {
            int left = Math.Max(0, x);
            int top = Math.Max(0, y);
            int right = Math.Min(Size.Width, x + width);
            int bottom = Math.Min(Size.Height, y + height);
            for (int row = top; row < bottom; row++)
            {
                for (int column = left; column < right; column++)
                {
                    int offset = (row * Size.Width + column) * 4;
                    m_pixels[offset] = color.R;
                    m_pixels[offset + 1] = color.G;
                    m_pixels[offset + 2] = color.B;
                    m_pixels[offset + 3] = color.A;
                }
            }
        }
    }
}
