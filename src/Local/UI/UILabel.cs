/*
 * A text element that wraps its string into lines no wider than its width and positions each line
 * for drawing. Setting Font, Text, MinWidth or MaxWidth marks the label dirty, and the next
 * UpdateSize or Render recomputes the lines through WrapText. UpdateSize measures with the
 * renderer, while Render measures with the display list. UpdateSize also chooses the width,
 * clamped between MinWidth and MaxWidth, and the height from the line count. Render emits one text
 * draw call per cached line, offset by the label's absolute position.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Local.Renderer;

namespace Local.UI
{
    /// <summary>A line of text that has been wrapped</summary>
    internal class UILabelLine
    {
        /// <summary>
        /// WrapText sets m_x and m_y as offsets within the label; m_textWidth is the measured width
        /// of m_text.
        /// </summary>
        public int       m_x;
        public int       m_y;
        public string    m_text;
        public int       m_textWidth;

        public UILabelLine(string text, int textWidth)
        {
            m_text      = text;
            m_textWidth = textWidth;
        }
    }

    public class UILabel : UIElement
    {
        public LoFont Font
        {
            get
            {
                return m_font;
            }
            set
            {
                m_font = value;
                m_dirty = true;
            }
        }
        private LoFont          m_font;

        public string Text
        {
            get
            {
                return m_fullText;
            }
            set
            {
                m_fullText = value;
                m_dirty = true;
            }
        }
        private string          m_fullText = string.Empty;
        /// <summary>
        /// Cached wrapped lines. The array is empty until the first wrap and is reused while the
        /// label is not dirty.
        /// </summary>
        private UILabelLine[]   m_lines    = new UILabelLine[0];

        public int MinWidth
        {
            get
            {
                return m_minWidth;
            }
            set
            {
                m_minWidth = value;
                m_dirty = true;
            }
        }
        private int m_minWidth;
        public int MaxWidth
        {
            get
            {
                return m_maxWidth;
            }
            set
            {
                m_maxWidth = value;
                m_dirty = true;
            }
        }
        /// <summary>
        /// Defaults to int.MaxValue, so text keeps its natural width unless a limit is set.
        /// </summary>
        private int m_maxWidth = int.MaxValue;
        /// <summary>
        /// A plain auto property: changing it does not mark the label dirty, so cached line offsets
        /// keep their old vertical placement until another change causes a rewrap.
        /// </summary>
        public int MinHeight { get; set; }

        public float[]               Foreground;
        public UIHorizontalAlignment HorizontalAlignment;
        public UIVerticalAlignment   VerticalAlignment = UIVerticalAlignment.Middle;

        private bool                 m_dirty;

        /// <summary>
        /// Splits text into lines no wider than maxWidth and sets each line's offsets. If the whole
        /// string fits, it becomes one line with its '・' marks removed. Otherwise the text is split
        /// on spaces, or on '・' when it has no spaces, and the pieces are appended one by one until
        /// the next piece would overflow.
        /// </summary>
        private static UILabelLine[] WrapText(LoTextWidthInterface textHelper, LoFont font, string text, int maxWidth, int minHeight, UIHorizontalAlignment horizontalAlignment, UIVerticalAlignment verticalAlignment, int totalTextWidth=-1)
        {
            List<UILabelLine> sections = new List<UILabelLine>();

            // -1 means the text has not been measured yet. UpdateSize passes the width it has
            // already measured.
            totalTextWidth = totalTextWidth==-1 ? textHelper.GetTextWidth(font, text) : totalTextWidth;
            if (totalTextWidth <= maxWidth)
            {
                //text fits, no wrapping required, but still need to remove the patterns injected by "for naming" function
                string justText = text.Replace("・",string.Empty);
                sections.Add(new UILabelLine(justText,totalTextWidth));
            }
            else
            {
                //split text using whitespace
                string[] sections_ws = text.Split(' ');
                bool combineWithSpace=true;
                if (sections_ws.Length == 1)
                {
                    //didn't split using whitespace, split using dots
                    sections_ws = text.Split('・');
                    // Pieces split on '・' are joined back with nothing between them.
                    combineWithSpace=false;
                }

                StringBuilder currentLine = new StringBuilder(text.Length);
                string lastStaticLine = string.Empty;
                int lastStaticLineTextWidth=0;

                // Example with assumed widths and maxWidth 100: "aa bb cc" measures 130, so words
                // are added one at a time. "aa bb" measures 85 and is kept. "aa bb cc" measures
                // 130, so "aa bb" becomes a line and "cc" starts the next one, which is added
                // after the loop.
                for (int j = 0; j < sections_ws.Length; j++)
                {
                    if (combineWithSpace && currentLine.Length != 0)
                    {
                        currentLine.Append(" ");
                    }
                    currentLine.Append(sections_ws[j]);
                    string wsSection              = currentLine.ToString();
                    int    wsSectionTextWidth = textHelper.GetTextWidth(font,wsSection);
                    if(wsSectionTextWidth > maxWidth)
                    {
                        if (!string.IsNullOrEmpty(lastStaticLine))
                        {
                            //we have a line from a previous iteration
                            sections.Add(new UILabelLine(lastStaticLine,lastStaticLineTextWidth));
                            currentLine.Clear();
                            currentLine.Append(sections_ws[j]);
                            lastStaticLine = currentLine.ToString();
                            lastStaticLineTextWidth = textHelper.GetTextWidth(font,lastStaticLine);
                        }
                        else
                        {
                            //we don't have any lines, need to split by letters
                            for (int wsCharReduction=1; wsCharReduction<wsSection.Length; wsCharReduction++)
                            {
                                string part = wsSection.Substring(0, wsSection.Length-wsCharReduction);
                                int    partTextWidth = textHelper.GetTextWidth(font,part);
                                if (partTextWidth <= maxWidth)
                                {
                                    string remainingPart    = wsSection.Substring(wsSection.Length-wsCharReduction);
                                    int    remainingPartTextWidth = textHelper.GetTextWidth(font,remainingPart);
                                    sections.Add(new UILabelLine(part,partTextWidth));

                                    currentLine.Clear();
                                    currentLine.Append(remainingPart);

                                    lastStaticLine = remainingPart;
                                    lastStaticLineTextWidth = remainingPartTextWidth;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        lastStaticLine = wsSection;
                        lastStaticLineTextWidth = wsSectionTextWidth;
                    }
                }

                // The text left after the last piece forms the final line, unless it is empty or
                // only whitespace.
                if (!string.IsNullOrWhiteSpace(lastStaticLine))
                {
                    sections.Add(new UILabelLine(lastStaticLine,lastStaticLineTextWidth));
                }
            }

            //compute final height
            int finalTextExtent = font.Size * sections.Count;
            int finalExtent = Math.Max(finalTextExtent,minHeight);

            //position vertically
            int yoffset = UIHelper.GetVerticalPosition(verticalAlignment, finalExtent, finalTextExtent);

            foreach (UILabelLine section in sections)
            {
                //position horizontally
                int xoffset = UIHelper.GetHorizontalPosition(horizontalAlignment, maxWidth, section.m_textWidth);

                //setting all of these properties makes it ready to be rendered
                section.m_x = xoffset;
                section.m_y = yoffset;
                yoffset += font.Size;
            }

            return sections.ToArray();
        }

        public override void Render(UIDisplayList displayList)
        {
            if (Visible && !string.IsNullOrEmpty(m_fullText))
            {
                if(m_dirty)
                {
                    // Rewraps using the display list as the text measurer and the current Width as
                    // the limit.
                    m_lines = WrapText(displayList, m_font, m_fullText, Width, MinHeight, HorizontalAlignment, VerticalAlignment);
                    m_dirty = false;
                }

                foreach(UILabelLine line in m_lines)
                {
                    displayList.DrawText(Font, Foreground, line.m_x+AbsoluteX, line.m_y+AbsoluteY, line.m_textWidth, line.m_text);
                }
            }
        }

        public override void UpdateSize(LoRendererInterface renderer)
        {
            if(m_dirty)
            {
                int textWidth = renderer.GetTextWidth(Font, Text);
                // For example, text 300 wide with MinWidth 0 and MaxWidth 200 gives Width 200, and
                // the wrap below splits the text into lines that fit within 200.
                Width = Math.Min(MaxWidth, Math.Max(MinWidth, textWidth));

                m_lines = WrapText(renderer, Font, Text, Width, MinHeight, HorizontalAlignment, VerticalAlignment, textWidth);
                m_dirty = false;
            }

            // Height is recomputed on every call, even when the lines are cached.
            Height = Math.Max(MinHeight, Font.Size*m_lines.Length);

            if(EnableLogging)
                LoLog.WriteLine("UpdateSize \"{0}\" width={1} height={2}", Name, Width, Height);
        }

        public void Configure(LoRendererInterface renderer, LoFont font, string text, float[] color)
        {
            Font = font;
            // Null text is stored as empty, and Render skips empty text.
            Text = text ?? string.Empty;
            Foreground = color;
            UpdateSize(renderer);
        }
    }
}
