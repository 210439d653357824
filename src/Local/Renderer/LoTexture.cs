/*
 * Wraps a Texture2D that code in the same assembly assigns; Width and Height read it, so it must
 * be set first.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Local.Renderer
{
	// For 2D Image work
	public class LoTexture
	{
		#region Access

		internal Texture2D m_texture;

		internal LoTexture()
		{
		}

		public int Width
		{
			get { return m_texture.Width; }
		}

		public int Height
		{
			get { return m_texture.Height; }
		}
		#endregion
	}
}
