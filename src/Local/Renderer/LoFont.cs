/*
 * Wraps a platform font and caches measured text widths by string. The cache holds up to 512
 * entries and is emptied completely, not trimmed, when it fills.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;

namespace Local.Renderer
{
    // wrapper class for a font
    public class LoFont
    {
        /// <summary>
        /// Starts null, so Size and width measuring need it assigned first.
        /// </summary>
        internal Sce.PlayStation.Core.Imaging.Font m_font = null; // actual font object

        // The size of the font in pixels
        public int Size { get { return m_font.Size; } }

        private Dictionary<string, int> m_textWidthCache;
        private static readonly int c_maxCacheSize = 512;

        internal LoFont()
        {
            m_textWidthCache = new Dictionary<string, int>();
        }

        /// <summary>
        /// Returns 0 for null or empty text. The "・" character is removed before both measuring and
        /// caching, so texts differing only by it share one entry.
        /// </summary>
        internal int GetTextWidth(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }

            text = text.Replace("・", string.Empty);

            int width;
            if (m_textWidthCache.ContainsKey(text))
            {
                width = m_textWidthCache[text];
            }
            else
            {
                // At 512 entries the whole cache is cleared. The 513th distinct string therefore
                // empties it and then becomes its only entry.
                if (m_textWidthCache.Count >= c_maxCacheSize)
                {
                    m_textWidthCache.Clear();
                }

                width = m_font.GetTextWidth(text);
                m_textWidthCache[text] = width;
            }

            return width;
        }
    }
}
