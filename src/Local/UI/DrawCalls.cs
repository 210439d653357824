/*
 * Plain records, one per pending draw, that UIDisplayList's Draw methods build and place into its
 * layers. The base holds the target screen rectangle and the color. Each subclass marks one kind
 * of draw; texture calls add the source region and text calls add the font and string.
 */
using Local.Renderer;

namespace Local.UI
{
    /// <summary>Represents things that are ready to be rendered</summary>
    internal class DrawCallBase
    {
        public int m_x;
        public int m_y;
        public int m_width;
        public int m_height;
        /// <summary>
        /// Read by index: UIDisplayList compares index 3 with 1.0 to choose a blended rectangle.
        /// Texture draw calls leave this field unset.
        /// </summary>
        public float[] m_color;
    }
    internal class RectangleDrawCall : DrawCallBase
    {
    }
    internal class BlendedRectangleDrawCall : DrawCallBase
    {
    }
    internal class TextureDrawCall : DrawCallBase
    {
        public LoTexture m_texture;
        public int m_textureX;
        public int m_textureY;
        public int m_textureWidth;
        public int m_textureHeight;
    }
    internal class BlendedTextureDrawCall : TextureDrawCall
    {
    }
    internal class BlendedTextDrawCall : DrawCallBase
    {
        public LoFont m_font;
        public string m_text;
    }
}
