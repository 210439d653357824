using Sce.PlayStation.Core.Graphics;

namespace Local.Renderer
{
	/// <summary>
	/// This class contains parameters common to all renderers
	/// </summary>
	public class LoRendererParams
	{
		
	}

	public class LoRendererParamsPsm : LoRendererParams
	{
		public LoRendererParamsPsm()
		{
			// Defaults are set here so callers only need to assign Graphics.
			MaxVertices = 4000;

			BufferBucketCount = 1;
		}

		/// <summary>
		/// Your instance of the graphics context
		/// </summary>
		public GraphicsContext Graphics { get; set; }

		/// <summary>
		/// (4000) The number of free vertices available to draw each frame
		/// </summary>
		public int MaxVertices { get; set; }

		/// <summary>
		/// (1) The number of buffer buckets
		/// </summary>
		public int BufferBucketCount { get; set; }
	}
}
