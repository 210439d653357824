using System;
using System.Linq;
using Sce.PlayStation.Core.Graphics;

namespace Local.Renderer
{
	/// <summary>
	/// Create a LoRenderer using parameters from LoRendererParams
	/// </summary>
	public class LoRendererFactory
	{
		/// <summary>
		/// Create a renderer from platform-specific initialisation
		/// </summary>
		public static LoRendererInterface CreateRenderer(LoRendererParams initialiser)
		{
			// The params object is passed through unchanged to the renderer constructor.
			return new Renderer(initialiser);
		}


		/// <summary>
		/// Clamps each channel to 0..255 and scales it to 0..1; for example 128 gives about 0.502
		/// and 300 gives 1.0.
		/// </summary>
		public static float[] MakeFloatColor(int r, int g, int b, int a = 255)
		{
			return new float[] {
				(Math.Max(0, Math.Min(255, r)) / 255.0f),
				(Math.Max(0, Math.Min(255, g)) / 255.0f),
				(Math.Max(0, Math.Min(255, b)) / 255.0f),
				(Math.Max(0, Math.Min(255, a)) / 255.0f)
			};
		}
	}
}
