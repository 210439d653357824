// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Graphics): keeps the state it is given and draws nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Sce.PlayStation.Core.Graphics
{
    public enum BlendFuncFactor
    {
        SrcAlpha,
        OneMinusSrcAlpha,
        One
    }

    public enum BlendFuncMode
    {
        Add
    }

    public enum DrawMode
    {
        Triangles
    }

    public enum EnableMode
    {
        Blend
    }

    public enum PixelFormat
    {
        Rgba
    }

    public enum TextureFilterMode
    {
        Nearest,
        Linear
    }

    public enum TextureWrapMode
    {
        Clamp
    }

    public enum VertexFormat
    {
        Short2,
        UByte4N
    }

    public class FrameBuffer
    {
        internal FrameBuffer(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    public class GraphicsContext
    {
        /// <summary>The PS Vita screen, which the frame buffer matches.</summary>
        internal const int ScreenWidth = 960;
        internal const int ScreenHeight = 544;

        private const int MaxFramesPerSecond = 60;

        private static readonly Stopwatch s_clock = Stopwatch.StartNew();
        private static long s_nextFrameTicks;
        private static int s_frameCount;

        private readonly FrameBuffer m_frameBuffer = new FrameBuffer(ScreenWidth, ScreenHeight);
        private readonly HashSet<EnableMode> m_enabled = new HashSet<EnableMode>();
        private readonly Texture2D[] m_textures = new Texture2D[8];
        private readonly VertexBuffer[] m_vertexBuffers = new VertexBuffer[4];
        private float[] m_clearColor = new float[] { 0.0f, 0.0f, 0.0f, 0.0f };
        private BlendFuncMode m_blendMode;
        private BlendFuncFactor m_blendSrc = BlendFuncFactor.One;
        private BlendFuncFactor m_blendDst;
        private ShaderProgram m_shaderProgram;

        /// <summary>
        /// Frames ended by SwapBuffers so far, in this process.
        /// </summary>
        internal static int FrameCount
        {
            get { return Volatile.Read(ref s_frameCount); }
        }

        public FrameBuffer GetFrameBuffer()
        {
            return m_frameBuffer;
        }

        public void SetClearColor(float r, float g, float b, float a)
        {
            m_clearColor = new float[] { r, g, b, a };
        }

        public void SetClearColor(int r, int g, int b, int a)
        {
            SetClearColor(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
        }

        /// <summary>
        /// Empty in this stub, unlike the SDK, where Clear clears the frame buffer with the colour
        /// given to SetClearColor; here that colour is kept but never used.
        /// </summary>
        public void Clear()
        {
        }

        public void Enable(EnableMode mode)
        {
            m_enabled.Add(mode);
        }

        public void Disable(EnableMode mode)
        {
            m_enabled.Remove(mode);
        }

        public void SetBlendFunc(BlendFuncMode mode, BlendFuncFactor srcFactor, BlendFuncFactor dstFactor)
        {
            m_blendMode = mode;
            m_blendSrc = srcFactor;
            m_blendDst = dstFactor;
        }

        public void SetShaderProgram(ShaderProgram program)
        {
            m_shaderProgram = program;
        }

        public void SetTexture(int index, Texture2D texture)
        {
            m_textures[index] = texture;
        }

        public void SetVertexBuffer(int index, VertexBuffer buffer)
        {
            m_vertexBuffers[index] = buffer;
        }

        /// <summary>
        /// Draws nothing; the arguments must fit the bound vertex buffer.
        /// </summary>
        public void DrawArrays(DrawMode mode, int first, int count)
        {
            VertexBuffer buffer = m_vertexBuffers[0];
            if (buffer == null || m_shaderProgram == null)
            {
                throw new InvalidOperationException("DrawArrays needs a shader program and vertex buffer 0");
            }

            if (first < 0 || count < 0 || first + count > buffer.DrawableCount)
            {
                throw new ArgumentOutOfRangeException(nameof(count), "DrawArrays range is outside the vertex buffer");
            }
        }

        /// <summary>
        /// Ends a frame: counts it and waits so that no more than 60 frames pass in a second.
        /// </summary>
        public void SwapBuffers()
        {
            long frameTicks = Stopwatch.Frequency / MaxFramesPerSecond;
            long now = s_clock.ElapsedTicks;
            if (now < s_nextFrameTicks)
            {
                Thread.Sleep(TimeSpan.FromSeconds((double)(s_nextFrameTicks - now) / Stopwatch.Frequency));
                s_nextFrameTicks += frameTicks;
            }
            else
            {
                // Late (or the first frame): the next frame is due a full frame from now.
                s_nextFrameTicks = now + frameTicks;
            }

            Interlocked.Increment(ref s_frameCount);
        }
    }

    public class ShaderProgram : IDisposable
    {
        private readonly string m_filename;
        private readonly Dictionary<int, string> m_uniformNames = new Dictionary<int, string>();
        private readonly Dictionary<int, object> m_uniformValues = new Dictionary<int, object>();

        public ShaderProgram(string filename)
        {
            // The stub only checks that the file exists and never reads it, while the SDK loads
            // the compiled shader program from the file, so a file the SDK would reject still
            // passes here.
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("Shader program file not found", filename);
            }

            m_filename = filename;
        }

        public void SetUniformBinding(int index, string name)
        {
            m_uniformNames[index] = name;
        }

        public void SetUniformValue(int index, float[] value)
        {
            m_uniformValues[index] = (float[])value.Clone();
        }

        public void SetUniformValue(int index, int value)
        {
            m_uniformValues[index] = value;
        }

        public void SetUniformValue(int index, ref Matrix4 value)
        {
            m_uniformValues[index] = value;
        }

        public void Dispose()
        {
            m_uniformNames.Clear();
            m_uniformValues.Clear();
        }
    }

    public class Texture2D : IDisposable
    {
        private static readonly byte[] s_pngSignature = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        private byte[] m_pixels;
        private TextureFilterMode m_filter = TextureFilterMode.Linear;
        private TextureWrapMode m_wrap;

        /// <summary>
        /// A texture from a PNG file's bytes; its size is read from the PNG header (IHDR).
        /// </summary>
        public Texture2D(byte[] fileImage, bool mipmap)
        {
            if (fileImage == null)
            {
                throw new ArgumentNullException(nameof(fileImage));
            }

            // Signature (8 bytes), then the IHDR chunk: length (4), type (4), width (4), height (4).
            bool isPng = fileImage.Length >= 24
                && fileImage.AsSpan(0, 8).SequenceEqual(s_pngSignature)
                && fileImage[12] == (byte)'I' && fileImage[13] == (byte)'H'
                && fileImage[14] == (byte)'D' && fileImage[15] == (byte)'R';
            if (!isPng)
            {
                throw new ArgumentException("Texture2D: the data is not a PNG image", nameof(fileImage));
            }

            // Only the size in the PNG header is read, and the pixels stay zero, unlike the SDK,
            // which decodes the image into the texture; the mipmap argument is ignored.
            int width = ReadBigEndian(fileImage, 16);
            int height = ReadBigEndian(fileImage, 20);
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Texture2D: the PNG header has an invalid size", nameof(fileImage));
            }

            Create(width, height);
        }

        /// <summary>
        /// The stub ignores mipmap and format, so the texture has level 0 only and SetPixels
        /// rejects any other level, whereas with mipmap true the SDK's texture has further levels.
        /// </summary>
        public Texture2D(int width, int height, bool mipmap, PixelFormat format)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(width), "Texture2D size must not be negative");
            }

            Create(width, height);
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public void SetFilter(TextureFilterMode filter)
        {
            m_filter = filter;
        }

        public void SetWrap(TextureWrapMode wrap)
        {
            m_wrap = wrap;
        }

        /// <summary>
        /// Keeps RGBA pixels for the whole texture.
        /// </summary>
        public void SetPixels(int level, byte[] pixels)
        {
            SetPixels(level, pixels, 0, 0, Width, Height);
        }

        /// <summary>
        /// Keeps RGBA pixels for the dw x dh rectangle at dx, dy.
        /// </summary>
        public void SetPixels(int level, byte[] pixels, int dx, int dy, int dw, int dh)
        {
            if (pixels == null)
            {
                throw new ArgumentNullException(nameof(pixels));
            }

            if (level != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(level), "Texture2D has only level 0");
            }

            if (dx < 0 || dy < 0 || dw < 0 || dh < 0 || dx + dw > Width || dy + dh > Height)
            {
                throw new ArgumentOutOfRangeException(nameof(dw), "SetPixels rectangle is outside the texture");
            }

            int rowBytes = dw * 4;
            if (pixels.Length < rowBytes * dh)
            {
                throw new ArgumentException("SetPixels: too few pixels for the rectangle", nameof(pixels));
            }

            for (int row = 0; row < dh; row++)
            {
                Buffer.BlockCopy(pixels, row * rowBytes, m_pixels, ((dy + row) * Width + dx) * 4, rowBytes);
            }
        }

        public void Dispose()
        {
            m_pixels = null;
        }


        private void Create(int width, int height)
        {
            Width = width;
            Height = height;
            m_pixels = new byte[width * height * 4];
        }

        private static int ReadBigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }

    public class VertexBuffer : IDisposable
    {
        private readonly VertexFormat[] m_formats;
        private readonly ushort[] m_indices;
        private Array m_vertices;

        public VertexBuffer(int vertexCount, int indexCount, params VertexFormat[] formats)
        {
            if (vertexCount < 0 || indexCount < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(vertexCount), "VertexBuffer counts must not be negative");
            }

            VertexCount = vertexCount;
            m_indices = new ushort[indexCount];
            m_formats = (VertexFormat[])formats.Clone();
        }

        public int VertexCount { get; }

        /// <summary>
        /// How many vertices DrawArrays may use: the index count, or the vertex count without indices.
        /// </summary>
        internal int DrawableCount
        {
            get { return m_indices.Length > 0 ? m_indices.Length : VertexCount; }
        }

        /// <summary>
        /// Copies count indices from indices[from] to this buffer's index to.
        /// </summary>
        public void SetIndices(ushort[] indices, int to, int from, int count)
        {
            Array.Copy(indices, from, m_indices, to, count);
        }

        /// <summary>
        /// Copies count vertices (structs laid out as the vertex formats say) from vertices[from] to
        /// this buffer's vertex to.
        /// </summary>
        public void SetVertices(Array vertices, int to, int from, int count)
        {
            if (vertices == null)
            {
                throw new ArgumentNullException(nameof(vertices));
            }

            if (m_vertices == null || m_vertices.GetType() != vertices.GetType())
            {
                m_vertices = Array.CreateInstance(vertices.GetType().GetElementType(), VertexCount);
            }

            Array.Copy(vertices, from, m_vertices, to, count);
        }

        public void Dispose()
        {
            m_vertices = null;
        }
    }
}
