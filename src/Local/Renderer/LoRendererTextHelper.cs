/*
 * Extension methods on LoRendererInterface that measure strings with GetTextWidth and return the
 * one with the greatest width.
 */
using System;

namespace Local.Renderer
{
    public static class LoRendererTextHelper
    {
        /// <summary>
        /// Only a strictly greater width replaces the current pick, so ties keep the earlier
        /// string. No strings, or only zero-width strings, returns String.Empty.
        /// </summary>
        public static String GetWidestString(this LoRendererInterface renderer, LoFont font, params String[] strings)
        {
            int widestX = 0;
            String widestString = String.Empty;

            foreach (String testString in strings)
            {
                int x = renderer.GetTextWidth(font, testString);
                if (x > widestX)
                {
                    widestX = x;
                    widestString = testString;
                }
            }

            return widestString;
        }

        public static String GetWidestString(this LoRendererInterface renderer, LoFont[] font, String[] strings)
        {
            int widestX = 0;
            String widestString = String.Empty;

            // Fonts and strings are paired by index, and extra entries in the longer array are
            // ignored.
            int stringCount = Math.Min(font.Length, strings.Length);
            for (int i = 0; i < stringCount; i++)
            {
                String testString = strings[i];
                int x = renderer.GetTextWidth(font[i], testString);
                if (x > widestX)
                {
                    widestX = x;
                    widestString = testString;
                }
            }

            return widestString;
        }

        public static String GetWidestString(this LoRendererInterface renderer, LoFont fontA, String strA, LoFont fontB, String strB)
        {
            int widthA = renderer.GetTextWidth(fontA, strA);
            int widthB = renderer.GetTextWidth(fontB, strB);
            // Equal widths return strB.
            return (widthA > widthB) ? strA : strB;
        }
    }

}
