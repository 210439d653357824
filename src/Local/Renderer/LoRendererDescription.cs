/*
 * Describes one text draw request: screen position, measured size, color, font and string, plus
 * atlas position fields that the text batch layout fills in. A factory measures the text when
 * creating a request.
 */
namespace Local.Renderer
{
    public class LoRendererTextInstanceDescription
    {
        public LoRendererTextInstanceDescription()
        {
        }

        // internal things
        internal int m_atlasX;
        internal int m_atlasY;
        /// <summary>
        /// Set by the batch layout when the same font and text already have a slot, so the atlas
        /// generator skips drawing this instance.
        /// </summary>
        internal bool m_duplicateInAtlas;

        // things supplied by the user
        public int m_screenX;
        public int m_screenY;
        public int m_width;
        public int m_height;
        public float[] m_color;
        public LoFont m_font;
        public string m_text;
    }

    public static class LoRendererTextInstanceDescriptionFactory
    {
        /// <summary>
        /// Width comes from font.GetTextWidth and height from font.Size, so a null font throws
        /// here; the color array is stored as given.
        /// </summary>
        public static LoRendererTextInstanceDescription Create(LoFont font, float[] color,
            int x, int y, string text)
        {
            LoRendererTextInstanceDescription desc = new LoRendererTextInstanceDescription()
            {
                m_font = font,
                m_color = color,
                m_screenX = x,
                m_screenY = y,
                m_width = font.GetTextWidth(text),
                m_height = font.Size,
                m_text = text
            };
            return desc;
        }
    }
}
