/*
 * Batches 2D quads in one CPU-side vertex builder and draws them through a PSM GraphicsContext.
 * The batch is flushed when drawing state changes, when the builder fills or when a frame ends.
 * Setters record state and mark dirty bits; FlushDraw sends that state through FlushClientState,
 * picks the smallest vertex buffer that fits and issues one draw call. A frame runs Begin, the
 * draw calls, End, then Swap, which presents the frame and advances the text cache. Text is
 * rendered into textures that are reused by exact string and font for one frame, then kept by size
 * in an aging pool before being unloaded.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Local.Renderer
{
  internal class Renderer : LoRendererInterfacePsm
  {
    private enum Attributes
    {
      Position,
      Color
    }

    /// <summary>
    /// One bit per piece of pipeline state, set in m_dirtyBits when a setter changes that state, so
    /// FlushClientState resends only what changed; All forces a full resend.
    /// </summary>
    public enum ClientStateBits
    {
      Color                 = 1 << 0,
      TextureEnable         = 1 << 1,
      ColorKey              = 1 << 2,
      ColorKeyEnable        = 1 << 3,
      RotationEnable        = 1 << 4,
      Matrix                = 1 << 5,
      Blend                 = 1 << 6,
      BlendMode             = 1 << 7,
      Texture               = 1 << 8,
      All                   = 0xFFFF
    }

    /// <summary>
    /// The numeric values are the slot indices bound in SetUniformBindings and passed to
    /// SetUniformValue, so both sides follow this order.
    /// </summary>
    private enum Uniforms
    {
      WorldViewProj,
      ColorKeyEnable,
      ColorKey,
      TextureEnable
    }

    private GraphicsContext m_graphics;
    private ShaderProgram m_program;
    private ShaderProgram m_programDiscard;
    /// <summary>
    /// Buckets of decreasing capacity, largest first, each half the previous one; FlushDraw picks
    /// the smallest one that fits.
    /// </summary>
    private VertexBuffer[] m_vbuffers;
    /// <summary>
    /// Every texture created through this renderer, including text textures, so Shutdown can
    /// dispose any that are left over.
    /// </summary>
    private List<LoTexture> m_textures;
    private List<LoFont> m_fonts;
    private LoFont m_debugFont;
    /// <summary>
    /// Buffer currently bound to slot 0, used to skip rebinding when the chosen bucket has not
    /// changed.
    /// </summary>
    private VertexBuffer m_lastVBuffer;

    /// <summary>
    /// Number of buckets actually created, which can be below m_bufferBucketCount when halving
    /// reaches 4 vertices.
    /// </summary>
    private int m_vbufferCount;
    private int m_maxVertices;
    private int m_bufferBucketCount;

    /// <summary>
    /// Accumulates the quads of the current batch; a VertexCount of zero means nothing is pending.
    /// </summary>
    private IndexedMixedQuadBufferBuilder m_vertexBufferBuilder;

    private bool m_inBeginEnd;

    /// <summary>
    /// State changed since the last FlushClientState, which clears these bits after sending them.
    /// </summary>
    private ClientStateBits m_dirtyBits;
    /// <summary>
    /// Current RGBA copied into each queued vertex, so changing it needs neither a flush nor a
    /// dirty bit.
    /// </summary>
    private float[] m_color;
    private bool m_textureEnable;
    private LoTexture m_texture;
    private bool m_colorKeyEnable;
    private float[] m_colorKey;
    private float m_rotationDegrees;
    private bool m_rotationEnable;
    private bool m_blendEnable;
    private LoBlendMode m_blendMode;
    private Matrix4 m_projectionMatrix;
    private Matrix4 m_viewMatrix;
    private Matrix4 m_worldMatrix;

    static private readonly float[] c_vecZero = { 0, 0, 0, 0 };
    static private readonly float[] c_vecOne = { 1, 1, 1, 1 };
    /// <summary>
    /// When true, rotation is applied to each quad's vertices through the builder transform, so
    /// quads with different angles can share one batch; when false, every world matrix change
    /// forces a flush.
    /// </summary>
    static private readonly bool c_bakeRotations = true;

    private LoRendererTextBatchAllocator m_textBatchAllocator;
    private List<TextInstance> m_activeText;
    /// <summary>
    /// Text instances drawn in the previous frame, reusable in this frame by exact string and font.
    /// </summary>
    private List<TextInstance> m_textCache;
    /// <summary>
    /// Pooled text textures, matched only by size; each one ages by one per Swap until it reaches
    /// c_textureCacheMaxAge and is unloaded.
    /// </summary>
    private List<CachedTexture> m_textureCache;
    /// <summary>
    /// Scratch copy of m_textureCache that is iterated while entries are removed from the real
    /// list; it is empty between calls.
    /// </summary>
    private List<CachedTexture> m_workTextureCache;
    static private readonly int c_textureCacheMaxAge = 2;

    /// <summary>
    /// Only stores the parameters and the frame buffer size; GPU resources are created later by
    /// Initialise. If initialiser is not a LoRendererParamsPsm, the as cast yields null and the
    /// next line throws a NullReferenceException.
    /// </summary>
    public Renderer(LoRendererParams initialiser)
    {
      LoRendererParamsPsm paramsPsm = initialiser as LoRendererParamsPsm;

      m_graphics = paramsPsm.Graphics;
      m_maxVertices = paramsPsm.MaxVertices;
      m_bufferBucketCount = paramsPsm.BufferBucketCount;
      m_textures = new List<LoTexture>();
      m_fonts = new List<LoFont>();

      Width = m_graphics.GetFrameBuffer().Width;
      Height = m_graphics.GetFrameBuffer().Height;
      Metrics = new LoRendererMetrics();
    }

    public int Width { get; private set; }
    public int Height { get; private set; }
    public LoRendererMetrics Metrics { get; private set; }
    public LoFont DebugFont { get { return m_debugFont; } }

    /// <summary>
    /// Maps the frame buffer size to 0, 1 or 2, checked in that order so the first match wins, and
    /// to 3 for any size that matches none of them. Case 1 needs an exact 960 by 544.
    /// </summary>
    public int UnitID
    {
      get
      {
        if ((LoMath.EpsilonEquals(Width, 800, 54)) && (LoMath.EpsilonEquals(Height, 480, 54))) return 0;
        if ((960 == Width) && (544 == Height)) return 1;
        if ((LoMath.EpsilonEquals(Width, 1280, 96)) && (LoMath.EpsilonEquals(Height, 800, 96))) return 2;
        return 3;
      }
    }

    /// <summary>
    /// Must run after construction and before any drawing. The builder is created first because the
    /// vertex buffers take its VertexFormat and its shared Indices, and the uniform bindings must
    /// exist before FlushClientState sends values.
    /// </summary>
    public void Initialise()
    {


      // create builders
      m_vertexBufferBuilder = new IndexedMixedQuadBufferBuilder(m_maxVertices / 4);

      // create shader
      using (new LoProfileSentry("ShaderProgram"))
      {
        m_program = new ShaderProgram("/Application/resources/shaders/shader_mixed_types.cgx");
      }

      // setup buffers
      m_vbuffers = new VertexBuffer[m_bufferBucketCount];
      m_vbufferCount = 0;
      {
        int maxVertices = m_maxVertices;
        for (int i = 0; i < m_bufferBucketCount; i++)
        {
          // Six indices per four vertices, that is two triangles per quad; 1024 vertices give 1536
          // indices.
          int maxIndices = maxVertices * 6 / 4;
          m_vbuffers[i] = new VertexBuffer(maxVertices, maxIndices, m_vertexBufferBuilder.VertexFormat);
          // Each bucket takes the leading maxIndices entries of the same quad index list held by
          // the builder.
          m_vbuffers[i].SetIndices(m_vertexBufferBuilder.Indices, 0 /*offset*/, 0 /*vertex offset*/, maxIndices);
          m_vbufferCount++;

          // Halving stops at a one-quad bucket even if more buckets were requested; for example,
          // 1024 vertices and 4 buckets yield 1024, 512, 256 and 128.
          if (maxVertices == 4) break;
          maxVertices /= 2;
        }
      }

      SetUniformBindings(m_program);

      m_inBeginEnd = false;
      m_dirtyBits = 0;

      // client state
      m_color = new float[] { 1, 1, 1, 1 };
      m_textureEnable = false;
      m_texture = null;
      m_colorKeyEnable = false;
      m_colorKey = new float[] { 1, 0, 1, 1 };
      m_rotationEnable = false;
      m_rotationDegrees = 0;
      m_blendEnable = false;
      m_blendMode = LoBlendMode.Normal;

      m_graphics.SetClearColor(68, 85, 102, 255);

      // Pixel-sized orthographic projection. With a view looking down +z from (0, Height) and up
      // pointing along -y, x runs right and y runs down from the top-left corner.
      m_projectionMatrix = Matrix4.Ortho(0, Width, 0, Height, 0, 1);
      Vector3 eye = new Vector3(0, Height, 0);
      Vector3 at = new Vector3(0, Height, 1);
      Vector3 up = new Vector3(0, -1, 0);
      m_viewMatrix = Matrix4.LookAt(eye, at, up);
      m_worldMatrix = Matrix4.Identity;

      m_graphics.SetShaderProgram(m_program);
      Metrics.Shaders++;
      m_graphics.SetVertexBuffer(0, m_vbuffers[0]);
      Metrics.Buffers++;
      m_lastVBuffer = m_vbuffers[0];
      // Forcing All sends every default state once, including the shader switch, because nothing
      // is marked dirty yet.
      FlushClientState(ClientStateBits.All);

      // init text rendering system
      InitialiseTextSystem();

      m_textBatchAllocator = new LoRendererTextBatchAllocator(this);
      m_textBatchAllocator.Initialise();
    }

    /// <summary>
    /// Releases resources in dependency order: the text allocator and text textures first, then
    /// fonts, the remaining textures, the vertex buffers and the shaders. The discard shader is
    /// disposed only if color keying ever created it.
    /// </summary>
    public void Shutdown()
    {
      m_textBatchAllocator.Shutdown();
      m_textBatchAllocator = null;

      // Runs before the texture loop, so pooled text textures are unloaded and removed from
      // m_textures through UnloadTexture.
      ShutdownTextSystem();

      if (m_debugFont != null)
      {
        UnloadFont(m_debugFont);
        m_debugFont = null;
      }

      // make a copy of lists to allow removal from actual list without messing the for-loop iteration
      List<LoFont> fontCopy = new List<LoFont>(m_fonts);
      foreach (LoFont loFont in fontCopy)
      {
        UnloadFont(loFont);
      }

      // make a copy of lists to allow removal from actual list without messing the for-loop iteration
      List<LoTexture> textureCopy = new List<LoTexture>(m_textures);
      foreach (LoTexture loTexture in textureCopy)
      {
        UnloadTexture(loTexture);
      }

      if (m_vbuffers != null)
      {
        foreach (VertexBuffer vbuf in m_vbuffers)
        {
          if (vbuf != null) vbuf.Dispose();
        }
        m_lastVBuffer = null;
        m_vbuffers = null;
      }

      if (m_program != null)
      {
        m_program.Dispose();
        m_program = null;
      }
      if (m_programDiscard != null)
      {
        m_programDiscard.Dispose();
        m_programDiscard = null;
      }
    }

    /// <summary>
    /// Uniforms are set by index on whichever shader is selected, so both shaders take these
    /// bindings.
    /// </summary>
    private static void SetUniformBindings(ShaderProgram program)
    {
      program.SetUniformBinding((int)Uniforms.WorldViewProj, "u_WorldViewProj");
      program.SetUniformBinding((int)Uniforms.ColorKeyEnable, "u_colorKeyEnable");
      program.SetUniformBinding((int)Uniforms.ColorKey, "u_colorKey");
      program.SetUniformBinding((int)Uniforms.TextureEnable, "u_textureEnable");
    }

    private void CheckInBeginEnd()
    {
    }

    private void CheckNotInBeginEnd()
    {
    }

    // begin frame
    public void Begin()
    {
      CheckNotInBeginEnd();
      m_inBeginEnd = true;
    }

    // end frame
    public void End()
    {
      // Draws any quads still queued, so the last batch of the frame is not lost.
      FlushDraw();
      m_inBeginEnd = false;
    }

    // clear screen
    public void Clear()
    {
      CheckInBeginEnd();
      m_graphics.Clear();
    }

    // present frame to screen
    public void Swap()
    {
      CheckNotInBeginEnd();
      // After presenting, ClearTextCache must run before DestroyAllText. Instances drawn in this
      // frame then move into m_textCache untouched and stay reusable for exactly one more frame,
      // while last frame's unused instances hand their textures to the size pool.
      m_graphics.SwapBuffers();

      // update text rendering system
      ClearTextCache();
      DestroyAllText();

      // update allocator
      m_textBatchAllocator.Reset();

      // Counters cover one frame and are reset after presenting, so the next frame starts from
      // zero.
      Metrics.Reset();
    }

    // texture load and unload
    public LoTexture LoadTexture(byte[] fileImage)
    {
      CheckNotInBeginEnd();

      // create texture
      LoTexture loTexture = new LoTexture();

      // Decodes the image bytes without mipmaps; linear filtering and clamp wrapping are the
      // defaults, and SetFilteringMode can change the filter.
      loTexture.m_texture = new Texture2D(fileImage, false);
      Metrics.TexturesCreated++;
      loTexture.m_texture.SetFilter(TextureFilterMode.Linear);
      loTexture.m_texture.SetWrap(TextureWrapMode.Clamp);

      m_textures.Add(loTexture);
      return loTexture;
    }

    /// <summary>
    /// Wraps a Texture2D built elsewhere and registers it for Shutdown; unlike LoadTexture, it sets
    /// no filter or wrap mode and does not count in Metrics.TexturesCreated.
    /// </summary>
    public LoTexture AddTexturePsm(Texture2D texturePsm)
    {
      LoTexture loTexture = new LoTexture();
      loTexture.m_texture = texturePsm;
      m_textures.Add(loTexture);
      return loTexture;
    }

    /// <summary>
    /// If the texture is bound for pending quads, those quads are drawn before it is disposed, and
    /// the current texture is cleared. Outside Begin/End nothing is pending, so no flush is needed.
    /// A null texture is ignored.
    /// </summary>
    public void UnloadTexture(LoTexture texture)
    {
      if (m_inBeginEnd)
      {
        if (texture == m_texture)
        {
          FlushDraw();
          m_texture = null;
        }
      }

      if (texture != null)
      {
        if (texture.m_texture != null)
        {
          texture.m_texture.Dispose();
          texture.m_texture = null;
        }
        m_textures.Remove(texture);
      }
    }

    /// <summary>
    /// None maps to nearest sampling and Filtered to linear; any other value leaves the filter
    /// unchanged. The texture must still hold a loaded m_texture.
    /// </summary>
    public void SetFilteringMode(LoTexture texture, LoFilteringMode filter)
    {
      if (texture != null)
      {
        if (filter == LoFilteringMode.None)
          texture.m_texture.SetFilter(TextureFilterMode.Nearest);
        else if (filter == LoFilteringMode.Filtered)
          texture.m_texture.SetFilter(TextureFilterMode.Linear);
      }
    }

    // font load and unload
    public LoFont LoadFont(string filename, int size, bool bold)
    {
      CheckNotInBeginEnd();

      LoFont fontObject = null;
      // Any failure while creating the font is logged, and null is returned with nothing added to
      // m_fonts.
      try
      {
        Sce.PlayStation.Core.Imaging.Font fontPsm;
        Sce.PlayStation.Core.Imaging.FontStyle styleFlags = bold ? FontStyle.Bold : FontStyle.Regular;

        // A null or empty filename selects the system font alias at the requested size and style.
        if (!string.IsNullOrEmpty(filename))
        {
          fontPsm = new Sce.PlayStation.Core.Imaging.Font(filename, size, styleFlags);
        }
        else
        {
          fontPsm = new Sce.PlayStation.Core.Imaging.Font(Sce.PlayStation.Core.Imaging.FontAlias.System, size, styleFlags);
        }

        fontObject = new LoFont();
        fontObject.m_font = fontPsm;
        m_fonts.Add(fontObject);
      }
      catch (Exception ex)
      {
        LoLog.WriteLine("Exception loading font: \"{0}\"", filename);     // just warn and drop through in release
        LoLog.WriteLine(ex);
      }

      return fontObject;
    }

    /// <summary>
    /// Disposes the platform font and removes it from m_fonts; a null font is ignored and an
    /// already disposed font skips the dispose.
    /// </summary>
    public void UnloadFont(LoFont font)
    {
      CheckNotInBeginEnd();

      if (font != null)
      {
        if (font.m_font != null)
        {
          font.m_font.Dispose();
          font.m_font = null;
        }
        m_fonts.Remove(font);
      }
    }

    public LoRendererTextBatch AllocateTextBatch()
    {
      return m_textBatchAllocator.Allocate();
    }

    // client state
    public void SetColor(float[] colorRGBA)
    {
      CheckInBeginEnd();
      // Arrays of any length other than four are ignored. No flush is needed because the color is
      // copied into each vertex as the quad is added, so quads already queued keep their own
      // color.
      if (colorRGBA.Length == 4)
      {
        if (colorRGBA[0] != m_color[0] ||
            colorRGBA[1] != m_color[1] ||
            colorRGBA[2] != m_color[2] ||
            colorRGBA[3] != m_color[3])
        {
          m_color[0] = colorRGBA[0];
          m_color[1] = colorRGBA[1];
          m_color[2] = colorRGBA[2];
          m_color[3] = colorRGBA[3];
        }
      }
    }

    public void SetClearColor(float[] colorRGBA)
    {
      // Arrays of any length other than four are ignored; the color is used by the next Clear.
      if (colorRGBA.Length == 4)
      {
        m_graphics.SetClearColor(colorRGBA[0], colorRGBA[1], colorRGBA[2], colorRGBA[3]);
      }
    }

    public void SetTextureEnable(bool enable)
    {
      CheckInBeginEnd();
      // Every state setter follows this pattern: only a real change flushes the pending batch,
      // which was built under the old state, and then marks the matching dirty bit so
      // FlushClientState resends it before the next draw.
      if (m_textureEnable != enable)
      {
        FlushDraw();

        m_textureEnable = enable;
        m_dirtyBits |= ClientStateBits.TextureEnable;
      }
    }

    public void SetTexture(LoTexture texture)
    {
      CheckInBeginEnd();
      if (m_texture != texture)
      {
        FlushDraw();

        m_texture = texture;
        m_dirtyBits |= ClientStateBits.Texture;
      }
    }

    public void SetColorKeyEnable(bool enable)
    {
      CheckInBeginEnd();
      if (m_colorKeyEnable != enable)
      {
        FlushDraw();

        m_colorKeyEnable = enable;
        m_dirtyBits |= ClientStateBits.ColorKeyEnable;
      }
    }

    public void SetColorKey(float[] colorRGBA)
    {
      CheckInBeginEnd();
      if (colorRGBA.Length == 4)
      {
        if (colorRGBA[0] != m_colorKey[0] ||
            colorRGBA[1] != m_colorKey[1] ||
            colorRGBA[2] != m_colorKey[2] ||
            colorRGBA[3] != m_colorKey[3])
        {
          // The key affects drawing only while keying is on, so queued quads need a flush only
          // then. The values are copied, so later changes to the caller's array have no effect.
          if (m_colorKeyEnable) FlushDraw();

          Array.Copy(colorRGBA, m_colorKey, 4);
          m_dirtyBits |= ClientStateBits.ColorKey;
        }
      }
    }

    public void SetRotationEnable(bool enable)
    {
      CheckInBeginEnd();
      if (m_rotationEnable != enable)
      {
        // With baked rotations the transform is stored in each quad's vertices, so turning
        // rotation on or off needs no flush.
        if (!c_bakeRotations) FlushDraw();

        m_rotationEnable = enable;
        m_dirtyBits |= ClientStateBits.RotationEnable;
      }
    }

    public void SetRotation(float degrees)
    {
      CheckInBeginEnd();
      // The angle is read per quad in PreAddQuad, so changing it needs neither a flush nor a dirty
      // bit.
      if (m_rotationDegrees != degrees)
      {
        m_rotationDegrees = degrees;
      }
    }

    public void SetBlendEnable(bool enable)
    {
      CheckInBeginEnd();
      if (m_blendEnable != enable)
      {
        FlushDraw();

        m_blendEnable = enable;
        m_dirtyBits |= ClientStateBits.Blend;
      }
    }

    public void SetBlendMode(LoBlendMode mode)
    {
      CheckInBeginEnd();
      if (m_blendMode != mode)
      {
        FlushDraw();

        m_blendMode = mode;
        m_dirtyBits |= ClientStateBits.BlendMode;
      }
    }

    /// <summary>
    /// Called before every quad. It first makes room by flushing a full builder, then sets the
    /// transform for this quad. With baked rotation, a rotated quad puts its model matrix on the
    /// builder and an unrotated quad turns the builder transform off, so the angle of a previous
    /// quad is not carried over.
    /// </summary>
    private void PreAddQuad(int x, int y, int width, int height)
    {
      if (!m_vertexBufferBuilder.CanAddQuad())
      {
        FlushDraw();
        Metrics.FullBuffers++;
      }

      if (m_rotationEnable)
      {
        Matrix4 world = CreateModelMatrix(x, y, width, height, m_rotationDegrees);
        if (c_bakeRotations)
        {
          m_vertexBufferBuilder.SetTransformEnable(true);
          m_vertexBufferBuilder.SetTransform(world);
        }
        else
        {
          SetWorldMatrix(world);
        }
      }
      else if (c_bakeRotations)
      {
        m_vertexBufferBuilder.SetTransformEnable(false);
      }
    }

    private void PostAddQuad()
    {
    }

    /// <summary>
    /// Used only when rotations are not baked; a different matrix flushes the batch built under the
    /// old one.
    /// </summary>
    private void SetWorldMatrix(Matrix4 world)
    {
      if (!m_worldMatrix.Equals(world))
      {
        FlushDraw();

        m_worldMatrix = world;
        m_dirtyBits |= ClientStateBits.Matrix;
      }
    }

    /// <summary>
    /// Rotates about the centre of the destination rectangle: translate the centre to the origin,
    /// rotate about z, then translate back. For x 10, y 20, width 100 and height 50, the centre is
    /// (60, 45). An angle of zero returns the identity matrix.
    /// </summary>
    private Matrix4 CreateModelMatrix(int destX, int destY, int destWidth, int destHeight, float rotationDegrees)
    {
      if (rotationDegrees != 0)
      {
        // rotation
        float rotationCenterX = destX + (destWidth / 2.0f);
        float rotationCenterY = destY + (destHeight / 2.0f);
        float offsetPositionX = 0;
        float offsetPositionY = 0;

        Matrix4 toOrigin = Matrix4.Translation(new Vector3(-rotationCenterX, -rotationCenterY, 0));
        Matrix4 fromOrigin = Matrix4.Translation(new Vector3(offsetPositionX + rotationCenterX, offsetPositionY + rotationCenterY, 0));
        Matrix4 rotation = Matrix4.RotationZ(rotationDegrees * (float)Math.PI / 180.0f);
        return (fromOrigin * rotation * toOrigin);
      }
      else
      {
        // no rotation
        return Matrix4.Identity;
      }
    }

    /// <summary>
    /// Does nothing while the builder is empty. Otherwise it sends dirty state, uploads the
    /// vertices into the chosen bucket, rebinds slot 0 only if the bucket changed, draws IndexCount
    /// indices as triangles and resets the builder for the next batch.
    /// </summary>
    private void FlushDraw()
    {
      CheckInBeginEnd();
      if (m_vertexBufferBuilder.VertexCount != 0)
      {
        FlushClientState(0);

        // use smallest vertex buffer that can hold the number of vertices
        VertexBuffer vbuf = null;
        // Scans from the smallest bucket upward and stops at the first one that holds the batch;
        // with buckets of 1024, 512, 256 and 128, a batch of 300 vertices picks 512. If none fits,
        // the loop ends on the largest bucket.
        for (int i = m_vbufferCount - 1; i >= 0; i--)
        {
          vbuf = m_vbuffers[i];
          if (m_vertexBufferBuilder.VertexCount <= vbuf.VertexCount)
            break;
        }
        vbuf.SetVertices(m_vertexBufferBuilder.Vertices, 0, 0, m_vertexBufferBuilder.VertexCount);
        Metrics.Triangles += m_vertexBufferBuilder.IndexCount / 3;
        Metrics.BufferUtilizationUsed += m_vertexBufferBuilder.VertexCount;
        Metrics.BufferUtilizationCapacity += vbuf.VertexCount;

        if (vbuf != m_lastVBuffer)
        {
          // switch buffer if different
          m_graphics.SetVertexBuffer(0, vbuf);
          Metrics.Buffers++;
          m_lastVBuffer = vbuf;
        }

        // Reads IndexCount entries of the index list set in Initialise, which cover the quads just
        // uploaded.
        m_graphics.DrawArrays(DrawMode.Triangles, 0, m_vertexBufferBuilder.IndexCount);
        Metrics.DrawCalls++;

        m_vertexBufferBuilder.Reset();
      }
    }

    /// <summary>
    /// Sends the dirty bits plus any forced bits to the shader and the GraphicsContext, then clears
    /// m_dirtyBits. The program is chosen by the color key setting, and the discard shader and its
    /// bindings are loaded the first time keying is used.
    /// </summary>
    private void FlushClientState(ClientStateBits forceBits = 0)
    {
      ClientStateBits bits = m_dirtyBits | forceBits;
      if (bits != 0)
      {
        // select shaders
        ShaderProgram shaderProgram;
        if (m_colorKeyEnable)
        {
          if (m_programDiscard == null)
          {
            using (new LoProfileSentry("ShaderProgram (discard)"))
            {
              m_programDiscard = new ShaderProgram("/Application/resources/shaders/shader_discard.cgx");
            }
            SetUniformBindings(m_programDiscard);
          }
          shaderProgram = m_programDiscard;
        }
        else
        {
          shaderProgram = m_program;
        }

        // switch shaders
        if ((bits & ClientStateBits.ColorKeyEnable) != 0)
        {
          // Uniform values belong to a program, so after switching programs every bit is set and
          // all state is resent to the newly bound program.
          m_graphics.SetShaderProgram(shaderProgram);
          Metrics.Shaders++;
          bits = ClientStateBits.All;
        }

        // set shader parameters
        if ((bits & ClientStateBits.ColorKey) != 0)
        {
          shaderProgram.SetUniformValue((int)Uniforms.ColorKey, m_colorKey);
          Metrics.Uniforms += 1;
        }
        if ((bits & ClientStateBits.ColorKeyEnable) != 0)
        {
          shaderProgram.SetUniformValue((int)Uniforms.ColorKeyEnable, m_colorKeyEnable ? 1 : 0);
          Metrics.Uniforms += 1;
        }
        if ((bits & ClientStateBits.TextureEnable) != 0)
        {
          // Sent as a four-component vector of all ones or all zeros.
          shaderProgram.SetUniformValue((int)Uniforms.TextureEnable, m_textureEnable ? c_vecOne : c_vecZero);
          Metrics.Uniforms += 1;
        }
        if ((bits & ClientStateBits.RotationEnable) != 0)
        {
          // rotation is now disabled so can't have any previously baked in
          if (!c_bakeRotations && !m_rotationEnable && !m_worldMatrix.Equals(Matrix4.Identity))
          {
            // so switch to identity so don't get bad rotations
            m_worldMatrix = Matrix4.Identity;
            bits |= ClientStateBits.Matrix;
          }
        }
        if ((bits & ClientStateBits.Matrix) != 0)
        {
          // Combined on the CPU so the shader receives a single matrix.
          Matrix4 finalm = m_projectionMatrix * m_viewMatrix * m_worldMatrix;

          shaderProgram.SetUniformValue((int)Uniforms.WorldViewProj, ref finalm);
          Metrics.Uniforms += 1;
        }
        if ((bits & ClientStateBits.Blend) != 0)
        {
          if (m_blendEnable)
          {
            m_graphics.Enable(EnableMode.Blend);
          }
          else
          {
            m_graphics.Disable(EnableMode.Blend);
          }
        }
        if ((bits & ClientStateBits.BlendMode) != 0)
        {
          // Only Normal and PreMultipliedAlpha change the blend function; any other mode leaves
          // the previous function in place.
          if (m_blendMode == LoBlendMode.Normal)
          {
            // normal: source.alpha, one minus source.alpha
            m_graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
          }
          else if (m_blendMode == LoBlendMode.PreMultipliedAlpha)
          {
            // pre-multiplied alpha: one, one minus source.alpha
            m_graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.One, BlendFuncFactor.OneMinusSrcAlpha);
          }
        }
        if ((bits & ClientStateBits.Texture) != 0)
        {
          // A null current texture unbinds sampler 0.
          m_graphics.SetTexture(0, m_texture != null ? m_texture.m_texture : null);
          Metrics.TextureSamplers++;
        }

        m_dirtyBits = 0;
      }
    }

    /// <summary>
    /// Covers the rectangle with texture coordinates 0 to 1, so the texture enable state decides
    /// whether it appears textured.
    /// </summary>
    public void DrawRectangle(int x, int y, int width, int height)
    {
      CheckInBeginEnd();
      PreAddQuad(x, y, width, height);
      {
        m_vertexBufferBuilder.AddQuad(
          x, y, 0, 0,
          x + width, y + height, 1.0f, 1.0f,
          m_color);
      }
      PostAddQuad();
    }

    /// <summary>
    /// SetTexture runs before PreAddQuad, so a texture change flushes the old batch before this
    /// quad starts the new one.
    /// </summary>
    public void DrawTexture(LoTexture texture, int x, int y)
    {
      CheckInBeginEnd();
      if (texture != null)
      {
        SetTexture(texture);
        PreAddQuad(x, y, texture.Width, texture.Height);
        {
          m_vertexBufferBuilder.AddQuad(
            x, y, 0, 0,
            x + texture.Width, y + texture.Height, 1.0f, 1.0f,
            m_color);
        }
        PostAddQuad();
      }
    }

    /// <summary>
    /// Frames are numbered row by row across a grid framesWide by framesHigh. For a 256x128 texture
    /// split 4 by 2, frame 5 is column 1, row 1: texture coordinates run 0.25 to 0.5 across and 0.5
    /// to 1 down, and the frame is drawn at 64x64.
    /// </summary>
    public void DrawTextureFrame(LoTexture texture, int x, int y, int framesWide, int framesHigh, int frame)
    {
      CheckInBeginEnd();
      if (texture != null)
      {
        float frameWidthPct = 1.0f / framesWide;
        float frameHeightPct = 1.0f / framesHigh;

        // Integer truncation, so any remainder of a size not divisible by the frame count is
        // dropped.
        int frameWidth = (int)(texture.Width * frameWidthPct);
        int frameHeight = (int)(texture.Height * frameHeightPct);

        // srcX/srcY/srcWidth/srcHeight
        float srcXPct = (frameWidthPct * (frame % framesWide));
        float srcYPct = (frameHeightPct * (frame / framesWide));
        float srcX2Pct = srcXPct + frameWidthPct;
        float srcY2Pct = srcYPct + frameHeightPct;

        SetTexture(texture);
        PreAddQuad(x, y, frameWidth, frameHeight);
        {
          m_vertexBufferBuilder.AddQuad(
            x, y, srcXPct, srcYPct,
            x + frameWidth, y + frameHeight, srcX2Pct, srcY2Pct,
            m_color);
        }
        PostAddQuad();
      }
    }

    /// <summary>
    /// Draws a source rectangle at its own pixel size, without scaling. For a texture 256 wide,
    /// srcX 64 and srcWidth 32 map to u from 0.25 to 0.375.
    /// </summary>
    public void DrawTexturePart(LoTexture texture, int destX, int destY, int srcX, int srcY, int srcWidth, int srcHeight)
    {
      CheckInBeginEnd();
      if (texture != null)
      {
        float srcTCXPct = (float)srcX / texture.Width;
        float srcTCYPct = (float)srcY / texture.Height;
        float srcTCX2Pct = srcTCXPct + ((float)srcWidth / texture.Width);
        float srcTCY2Pct = srcTCYPct + ((float)srcHeight / texture.Height);

        SetTexture(texture);
        PreAddQuad(destX, destY, srcWidth, srcHeight);
        {
          m_vertexBufferBuilder.AddQuad(
            destX, destY, srcTCXPct, srcTCYPct,
            destX + srcWidth, destY + srcHeight, srcTCX2Pct, srcTCY2Pct,
            m_color);
        }
        PostAddQuad();
      }
    }

    /// <summary>
    /// Like DrawTexturePart, but stretches the source rectangle to the destination size; a 32x32
    /// source drawn to 64x64 is doubled.
    /// </summary>
    public void DrawTextureEx(
      LoTexture texture,
      int destX, int destY, int destWidth, int destHeight,
      int srcX, int srcY, int srcWidth, int srcHeight)
    {
      CheckInBeginEnd();
      if (texture != null)
      {
        float widthPct = 1.0f / texture.Width;
        float heightPct = 1.0f / texture.Height;

        // srcX/srcY/srcWidth/srcHeight
        float srcXPct = (srcX * widthPct);
        float srcYPct = (srcY * heightPct);
        float srcX2Pct = srcXPct + (srcWidth * widthPct);
        float srcY2Pct = srcYPct + (srcHeight * heightPct);

        SetTexture(texture);
        PreAddQuad(destX, destY, destWidth, destHeight);
        {
          m_vertexBufferBuilder.AddQuad(
            destX, destY, srcXPct, srcYPct,
            destX + destWidth, destY + destHeight, srcX2Pct, srcY2Pct,
            m_color);
        }
        PostAddQuad();
      }
    }

    /// <summary>
    /// A null font falls back to DebugFont, and nothing is drawn if that is null too. The formatted
    /// string becomes a cached texture, drawn at its full width-padded size.
    /// </summary>
    public void DrawText(LoFont font, int x, int y, string format, params object[] args)
    {
      CheckInBeginEnd();
      if (font == null)
      {
        font = DebugFont;
      }
      if (font != null)
      {
        string text = string.Format(format, args);
        TextInstance tex = CreateText(text, font);
        if (tex != null)
        {
          DrawTexture(tex.Texture, x, y);
        }
      }
    }

    /// <summary>
    /// Uses DebugFont when font is null.
    /// </summary>
    public int GetTextWidth(LoFont font, string text)
    {
      if (font == null)
      {
        font = DebugFont;
      }

      int width = font.GetTextWidth(text);
      return width;
    }

    //--------------------------------------------------------------------------------
    // Text System
    //--------------------------------------------------------------------------------
    internal void InitialiseTextSystem()
    {
      m_activeText = new List<TextInstance>();
      m_textCache = new List<TextInstance>();
      m_textureCache = new List<CachedTexture>();
      m_workTextureCache = new List<CachedTexture>();
    }

    /// <summary>
    /// Empties both text lists first, so their textures end up in m_textureCache, and then unloads
    /// every pooled texture.
    /// </summary>
    internal void ShutdownTextSystem()
    {
      // safety check to remove all active text
      DestroyAllText();
      m_activeText = null;

      // safety check to remove all cached text (in case swap is not called)
      ClearTextCache();
      m_textCache = null;

      // cleanup textures
      foreach (CachedTexture ct in m_textureCache)
      {
        UnloadTexture(ct.Texture);
      }
      m_textureCache = null;
    }

    // Performed at end of each frame to deactivate text
    internal void DestroyAllText()
    {
      // move each instance to the cache
      foreach (TextInstance ti in m_activeText)
      {
        // Instances keep their textures; this only moves them into m_textCache so they can be
        // reused in the next frame.
        m_textCache.Add(ti);
      }
      // clear active list
      m_activeText.Clear();
    }

    // Performed at end of each frame to return unused text textures to the reuse pool
    internal void ClearTextCache()
    {
      // age texture cache entries and remove unused ones
      m_workTextureCache.AddRange(m_textureCache);
      // Iterates a copy so entries can be removed from m_textureCache. Aging happens before new
      // entries are added, so a texture pooled at one Swap reaches age 1 at the next Swap and is
      // unloaded at the Swap after that, when its age reaches 2.
      foreach (CachedTexture ct in m_workTextureCache)
      {
        ct.Age += 1;
        if (ct.Age >= c_textureCacheMaxAge)
        {
          UnloadTexture(ct.Texture);
          m_textureCache.Remove(ct);
        }
      }
      m_workTextureCache.Clear();

      // move each cached instance into reuse pool
      foreach (TextInstance ti in m_textCache)
      {
        // Only the texture is kept; the string and font are dropped, so pooled textures are later
        // matched by size alone.
        CachedTexture cachedTexture = new CachedTexture();
        cachedTexture.Age = 0;
        cachedTexture.Texture = ti.Texture;
        m_textureCache.Add(cachedTexture);
      }
      // clear text cache
      m_textCache.Clear();
    }

    // Call this to create a text texture that will persist until DestroyAllText()s is called.
    internal TextInstance CreateText(string text, LoFont font)
    {
      // check if there is an existing active texture
      TextInstance tex = FindTextInstance(text, font);
      // Lookup goes first to this frame's active text, then to last frame's instances, and only
      // then to a new render; the first two reuse the texture as it was drawn. Repeating the same
      // string and font within a frame returns the same instance and adds nothing.
      if (tex == null)
      {
        // check cache for unused text
        tex = FindCachedTextInstance(text, font);
        if (tex != null)
        {
          // remove from cache list
          m_textCache.Remove(tex);
        }
        else
        {
          // create new text instance and add to list
          tex = new TextInstance();
          tex.Text = text;
          tex.Font = font;
          tex.Texture = CreateFontTexture(text, font.m_font);
        }
        m_activeText.Add(tex);
      }
      return tex;
    }

    internal TextInstance FindTextInstance(string text, LoFont font)
    {
      foreach (TextInstance ti in m_activeText)
      {
        // Matches on string equality and on the same font object, with a linear scan.
        if (ti.Text.Equals(text) && ti.Font == font)
        {
          return ti;
        }
      }

      return null;
    }

    internal TextInstance FindCachedTextInstance(string text, LoFont font)
    {
      foreach (TextInstance ti in m_textCache)
      {
        if (ti.Text.Equals(text) && ti.Font == font)
        {
          return ti;
        }
      }

      return null;
    }

    /// <summary>
    /// Takes the first pooled texture of exactly this size and removes it from the pool, so it is
    /// not handed out twice; the work list is cleared on both exits.
    /// </summary>
    internal LoTexture FindCachedTexture(int width, int height)
    {
      LoTexture texture = null;

      m_workTextureCache.AddRange(m_textureCache);
      foreach (CachedTexture ct in m_workTextureCache)
      {
        texture = ct.Texture;
        if ((texture.Width == width) && (texture.Height == height))
        {
          m_textureCache.Remove(ct);
          m_workTextureCache.Clear();
          return texture;
        }
      }
      m_workTextureCache.Clear();

      return null;
    }

    /// <summary>
    /// Renders the text in white on a transparent background into a texture sized to the rounded
    /// text width and the font's line height, reusing a pooled texture of exactly that size when
    /// one exists.
    /// </summary>
    private LoTexture CreateFontTexture(string text, Sce.PlayStation.Core.Imaging.Font font)
    {
      int width = font.GetTextWidth(text, 0, text.Length);
      int height = font.Metrics.Height;
      // Rounds up to a multiple of 32, so 70 becomes 96 and 64 stays 64, which lets more strings
      // share a pooled size.
      width = (width + 31) & ~31; // ensure total is cacheline aligned (even though it really doesn't matter for PSM)

      // create texture
      LoTexture texture = FindCachedTexture(width, height);
      // New textures go through AddTexturePsm, so Shutdown and the pool's UnloadTexture can
      // dispose them.
      if (texture == null)
      {
        // Create an RGBA 32bit texture to hold the text image
        Texture2D textTexturePsm = new Texture2D(width, height, false, PixelFormat.Rgba);
        texture = AddTexturePsm(textTexturePsm);
        Metrics.TexturesCreated++;
        LoLog.WriteLine("creating new text texture for \"{0}\" size={1}", text, font.Size);
      }
      else
      {
        LoLog.WriteLine("using cached text texture for \"{0}\" size={1} need={2}x{3} found={4}x{5}", text, font.Size, width, height, texture.Width, texture.Height);
      }

      // Create an image to draw the text into
      using (Image image = new Image(ImageMode.Rgba, new ImageSize(texture.Width, texture.Height), new ImageColor(0, 0, 0, 0)))
      {
        // Fill the image with transparency
        image.DrawRectangle(new ImageColor(0, 0, 0, 0), new ImageRect(0, 0, image.Size.Width, image.Size.Height));

        // Draw the text to the image. Text will over write underlying pixels (but will maintain underlying alpha value).
        image.DrawText(text, new ImageColor(255, 255, 255, 255), font, new ImagePosition(0, 0));

        // The whole image replaces the texture's pixels, so a reused texture keeps nothing of its
        // previous text.
        texture.m_texture.SetPixels(0, image.ToBuffer(), 0, 0, image.Size.Width, image.Size.Height);
        Metrics.TextureSetPixels++;
      }

      return texture;
    }
  }
}
