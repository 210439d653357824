namespace Local.Renderer
{
	/// <summary>
	/// Capture rendering metrics for the last frame
	/// </summary>
	public class LoRendererMetrics
	{
		/// <summary>
		/// Counters are public fields, so callers can update them directly; the constructor runs
		/// Reset so a new instance starts in the same state as a reset one.
		/// </summary>
		public LoRendererMetrics()
		{
			Reset();
		}

		/// <summary>
		/// Reset this metrics instance
		/// </summary>
		public void Reset()
		{
			
		}

		/// <summary>
		/// Render debug metrics for the renderer
		/// </summary>
		public void Render(LoRendererInterface renderer,
			LoTexture fontAtlasTexture)
		{
		}

		public void Render(LoRendererInterface renderer,
			LoTexture fontAtlasTexture,
			int x, int y)
		{
		}

		public int DrawCalls;
		public int Uniforms;
		public int Shaders;

		public int Buffers;
		public int TextureSamplers;

		public int TexturesCreated;
		public int TextureSetPixels;
		
		public int Triangles;
		public int FullBuffers;

		/// <summary>
		/// Used and capacity are kept apart so a utilisation ratio can be computed from them.
		/// </summary>
		public int BufferUtilizationUsed;
		public int BufferUtilizationCapacity;
	}
}
