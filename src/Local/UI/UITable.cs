/*
 * Lays out elements in a grid of rows and columns. Each UITableRow records cell elements that are
 * also children of the table, plus a border rectangle and a background rectangle that it adds to
 * the table when it is created. When the table's UpdateLayout runs, LayoutTable sizes each column
 * to its widest cell and pushes that width back into labels, buttons and panels. It then stacks
 * the rows, aligns the cells vertically within each row, and resizes each row's border and
 * background. Afterwards the children compute their absolute positions as they would in a plain
 * panel.
 */
using System;
using System.Collections.Generic;
using Local.Renderer;

namespace Local.UI
{
    public class UITableData
    {
        public UIElement Element;

        public UITableData(UIElement element)
        {
            Element = element;
        }
    }

    public class UITableRow
    {
        UITable             m_table;
        List<UITableData>   m_columns;
        int                 m_borderThickness;
        UIRectangle         m_border;
        UIRectangle         m_background;
        public int          MinHeight {get;set;}
        public UIVerticalAlignment  VerticalAlignment;

        /// <summary>
        /// The border and background are added to the table's children before any cell of this row,
        /// so they reach the display list before the cells. Both stay hidden until a color or a
        /// thickness is set.
        /// </summary>
        public UITableRow(UITable table)
        {
            m_table = table;
            m_columns = new List<UITableData>();
            m_borderThickness = 0;
            m_border = table.CreateAddChild<UIRectangle>("table_border");
            m_background = table.CreateAddChild<UIRectangle>("table_background");
            m_border.Visible = false;
            m_background.Visible = false;
            m_border.Color = LoColorConstants.Magenta;
            m_background.Color = LoColorConstants.Magenta;
            VerticalAlignment = UIVerticalAlignment.Top;
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<UITableData> Columns
        {
            get
            {
                return m_columns.AsReadOnly();
            }
        }

        public UIElement BorderElement
        {
            get
            {
                return m_border;
            }
        }

        public float[] BorderColor
        {
            get
            {
                return m_border.Color;
            }
            set
            {
                m_border.Color = value;
                // Visibility follows whichever setter ran last. A non-null BorderColor shows the
                // border even when BorderThickness is 0, and setting the thickness to 0 afterwards
                // hides it again.
                m_border.Visible = value!=null;
            }
        }

        public int BorderThickness
        {
            get
            {
                return m_borderThickness;
            }
            set
            {
                m_borderThickness = value;
                m_border.Visible = value!=0;
            }
        }

        public float[] BackgroundColor
        {
            get
            {
                return m_background.Color;
            }
            set
            {
                m_background.Color = value;
                m_background.Visible = value!=null;
            }
        }

        /// <summary>
        /// The row's geometry is read from the border rectangle, so these values reflect the last
        /// LayoutTable pass.
        /// </summary>
        public int RelativeY
        {
            get
            {
                return m_border.RelativeY;
            }
        }

        public int Width
        {
            get
            {
                return m_border.Width;
            }
        }

        public int Height
        {
            get
            {
                return m_border.Height;
            }
        }

        /// <summary>
        /// The background is inset by BorderThickness on every side, so the border shows as a frame
        /// around it. For example, a 200x40 row with thickness 2 gets a 196x36 background at x 2.
        /// </summary>
        public void UpdateBorderAndBackground(int rowRelativeY, int rowWidth, int rowHeight)
        {
            m_border.RelativeY = rowRelativeY;
            m_border.Width     = rowWidth;
            m_border.Height    = rowHeight;
            m_background.RelativeX = BorderThickness;
            m_background.RelativeY = rowRelativeY+BorderThickness;
            m_background.Width     = rowWidth-BorderThickness*2;
            m_background.Height    = rowHeight-BorderThickness*2;
        }

        /// <summary>
        /// The label is added to the table's children, named after its text, and becomes this row's
        /// next column.
        /// </summary>
        public UILabel CreateAddLabel(LoRendererInterface renderer, LoFont font, float[] color, string text)
        {
            UILabel label = m_table.CreateAddChild<UILabel>(string.Format("label ({0})",text));
            label.Configure(renderer,font,text,color);
            Add(label);
            return label;
        }

        public UIButton CreateAddButton(LoRendererInterface renderer, LoFont font, float[] textColor, string text)
        {
            UIButton button = m_table.CreateAddChild<UIButton>(string.Format("button ({0})",text));
            // MinWidth is cleared so that the button sizes to its text; LayoutTable later raises
            // it to the column width.
            button.MinWidth = 0;
            button.Configure(renderer,font,text);
            button.Label.Foreground = textColor;
            Add(button);
            return button;
        }

        /// <summary>
        /// Only records the element as this row's next column. To be drawn and positioned, the
        /// element must also be in the table's Children, which the CreateAdd methods arrange.
        /// </summary>
        public void Add(UIElement element)
        {
            UITableData data = new UITableData(element);
            m_columns.Add(data);
        }

        /// <summary>
        /// Strings map to columns by index, and non-label columns count too. For example, columns
        /// [label, texture, button] with ("a", "b", "c") give the label "a" and the button's label
        /// "c". Label columns beyond the supplied strings are emptied.
        /// </summary>
        public void UpdateLabels(params string[] labels)
        {
            int labelIndex = 0;
            foreach(UITableData d in m_columns)
            {
                UILabel label = d.Element as UILabel;
                UIButton button = d.Element as UIButton;
                if (button != null)
                    label = button.Label;

                if (label != null)
                {
                    if (labelIndex < labels.Length)
                    {
                        label.Text = labels[labelIndex];
                    }
                    else
                    {
                        label.Text = string.Empty;
                    }
                }
                labelIndex++;
            }
        }

        /// <summary>
        /// Labels are emptied but stay visible; buttons are hidden entirely.
        /// </summary>
        public void HideLabels()
        {
            int labelIndex = 0;
            foreach(UITableData d in m_columns)
            {
                UILabel label = d.Element as UILabel;
                if (label != null)
                {
                    label.Text = string.Empty;
                }
                
                UIButton button = d.Element as UIButton;
                if (button != null)
                {
                    button.Visible = false;
                }
                labelIndex++;
            }
        }

        public bool IsInside(int x, int y)
        {
            return m_border.IsInside(x,y);
        }
    }

    public class UITable : UIPanel
    {
        List<UITableRow> m_rows;
        public int RowSpacing;
        public int ColumnSpacing;

        public UITable()
        {
            m_rows = new List<UITableRow>();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<UITableRow> Rows
        {
            get
            {
                return m_rows.AsReadOnly();
            }
        }

        /// <summary>
        /// Creating the row also adds its border and background rectangles to this table.
        /// </summary>
        public UITableRow CreateAddRow()
        {
            UITableRow row = new UITableRow(this);
            m_rows.Add(row);
            return row;
        }

        private int GetColumnCount()
        {
            int result = 0;
            foreach(UITableRow row in m_rows)
            {
                result = Math.Max(result, row.Columns.Count);
            }
            return result;
        }

        /// <summary>
        /// Works like UIPanel.UpdateLayout, except that LayoutTable takes the place of the Layout
        /// object, which is ignored here.
        /// </summary>
        public override void UpdateLayout(LoRendererInterface renderer, int parentX, int parentY)
        {
            //Give this panel a chance to position itself. The parent has already positioned this element.
            AbsoluteX = parentX + RelativeX;
            AbsoluteY = parentY + RelativeY;

            if(EnableLogging)
                LoLog.WriteLine("UpdateLayout \"{0}\" absolute x={1} y={2} (panel)", Name, AbsoluteX, AbsoluteY);

            LayoutTable();

            //In addition to this, we must let our children update their layout
            foreach (UIElement child in Children)
            {
                if(EnableLogging)
                    LoLog.WriteLine("UpdateLayout \"{0}\" calling UpdateLayout on child \"{1}\"", Name, child.Name);

                child.UpdateLayout(renderer, AbsoluteX+child.Margin, AbsoluteY+child.Margin);
            }
        }

        private void LayoutTable()
        {
            int relativeX=0;
            // The column count is that of the longest row, so shorter rows have no cells in the
            // trailing columns.
            for (int column=0; column < GetColumnCount(); column++)
            {
                //figure out how wide this column should be, to do that we need to measure all columns of this row 
                int columnMaxWidth=0;
                foreach(UITableRow row in m_rows)
                {
                    if (row.Columns.Count > column)
                    {
                        UITableData data = row.Columns[column];
                        UIElement element = data.Element;
                        element.RelativeX = relativeX;
                        // Reads the widths set by the last UpdateSize, counting margins on both
                        // sides.
                        columnMaxWidth = Math.Max(columnMaxWidth, element.Width+element.Margin*2);
                    }
                }

                //once we have column max width we need to give that information to all the columns (this is for labels that wrap their contents)
                foreach(UITableRow row in m_rows)
                {
                    if (row.Columns.Count > column)
                    {
                        UITableData data = row.Columns[column];
                        //leave the vertical position until we do a real measurement of all the columns in this row
                        UILabel label = data.Element as UILabel;
                        if (label != null)
                        {
                            // Setting MinWidth marks the label dirty, so it rewraps at the column
                            // width on its next UpdateSize or Render. This pass does not resize
                            // it.
                            label.MinWidth = columnMaxWidth - label.Margin*2;
                        }

                        UIButton button = data.Element as UIButton;
                        if (button != null)
                        {
                            // UIButton is also a UIPanel, so a button receives both this MinWidth
                            // and the Width set below.
                            button.MinWidth = columnMaxWidth - button.Margin*2;
                        }

                        UIPanel panel = data.Element as UIPanel;
                        if (panel != null)
                        {
                            panel.Width = columnMaxWidth - panel.Margin*2;
                        }
                    }
                }

                // For example, columns 80 and 120 wide with ColumnSpacing 10 leave relativeX at
                // 220 after the loop.
                relativeX += columnMaxWidth;
                relativeX += ColumnSpacing;
            }

            int relativeY=0;
            foreach (UITableRow row in m_rows)
            {
                //figure out how tall this row should be
                int rowMaxHeight=0;
                int rowMaxElementHeight=0;
                foreach(UITableData column in row.Columns)
                {
                    UIElement element = column.Element;
                    // Hidden cells are ignored, so a row whose cells are all hidden collapses to
                    // MinHeight.
                    if (element.Visible)
                    {
                        rowMaxElementHeight = Math.Max(rowMaxElementHeight, element.Height);
                        rowMaxHeight = Math.Max(rowMaxHeight, element.Height+element.Margin*2);
                    }
                }

                //apply minimum height if needed
                rowMaxHeight = Math.Max(rowMaxHeight,row.MinHeight);
                
                //align columns vertically
                foreach(UITableData column in row.Columns)
                {
                    UIElement element = column.Element;
                    if (element.Visible)
                    {
                        //put each element at the right vertical position depending on their own size and the row size
                        element.RelativeY = relativeY + UIHelper.GetVerticalPosition(row.VerticalAlignment, rowMaxHeight-element.Margin*2, element.Height);
                    }
                }

                // Drops the spacing added after the last column: 220 - 10 gives a row 210 wide.
                int rowWidth = relativeX>0 ? relativeX - ColumnSpacing : 0;
                row.UpdateBorderAndBackground(relativeY,rowWidth,rowMaxHeight);
                // Rows stack from top to bottom, each followed by RowSpacing.
                relativeY += rowMaxHeight;
                relativeY += RowSpacing;            
            }
        }
    }
}
