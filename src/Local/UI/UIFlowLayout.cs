/*
 * Places a panel's children in a single row or a single column, aligned as one block inside the
 * panel. Layout first measures every child's slot (its size plus its margin on both sides) and
 * keeps both the largest slot and the sum of all slots. It then walks the children in list order:
 * it advances a running offset along the flow axis and aligns each child across that axis within
 * the largest slot. Only RelativeX and RelativeY are written, so the children's Width and Height
 * must already hold their sizes.
 */
using System;
using Local.Renderer;

namespace Local.UI
{
    public class UIFlowLayout : UILayout
    {
        UIOrientation m_orientation;
        UIHorizontalAlignment m_horizontalAlignment;
        UIVerticalAlignment m_verticalAlignment;

        public void SetOrientation(UIOrientation orientation)
        {
            m_orientation = orientation;
        }

        public void SetHorizontalAlignment(UIHorizontalAlignment alignment)
        {
            m_horizontalAlignment = alignment;
        }

        public void SetVerticalAlignment(UIVerticalAlignment alignment)
        {
            m_verticalAlignment = alignment;
        }

        /// <summary>
        /// Implements UILayout.Layout; UIPanel calls it through its UILayout reference to place the
        /// panel's children.
        /// </summary>
        public void Layout(LoRendererInterface renderer, UIPanel panel)
        {
            //Compute total sizes
            int totalHorizontalExtent=0;
            // The extents are the largest single slot on each axis and are used to align children
            // across the flow. The totals are sums and are used to place the whole run along the
            // flow.
            int totalVerticalExtent=0;
            int totalHorizontalWidth=0;
            int totalVerticalHeight=0;
            foreach(UIElement child in panel.Children)
            {
                totalHorizontalExtent = Math.Max(totalHorizontalExtent,child.Width+child.Margin*2);
                totalVerticalExtent = Math.Max(totalVerticalExtent,child.Height+child.Margin*2);
                totalHorizontalWidth += child.Width+child.Margin*2;
                totalVerticalHeight += child.Height+child.Margin*2;
            }

            switch (m_orientation)
            {
                case UIOrientation.Horizontal:
                    // Example: a panel 300 wide holds two children 100 and 60 wide, with margin 0
                    // and Middle alignment. The run is 160 wide and starts at (300-160)/2 = 70, so
                    // the children land at 70 and 170.
                    int horizontalPosition = UIHelper.GetHorizontalPosition(m_horizontalAlignment, panel.Width, totalHorizontalWidth);
                    int verticalPosition = UIHelper.GetVerticalPosition(m_verticalAlignment, panel.Height, totalVerticalExtent);

                    int currentHorizontalPos = 0;
                    foreach(UIElement child in panel.Children)
                    {
                        child.RelativeX = horizontalPosition + currentHorizontalPos;
                        // Aligns the child within the tallest slot, not the whole panel. With
                        // Middle alignment, a slot 20 high in a run whose tallest slot is 40 sits
                        // 10 below the top of the run.
                        child.RelativeY = verticalPosition + UIHelper.GetVerticalPosition(m_verticalAlignment, totalVerticalExtent, child.Height+child.Margin*2);

                        if(UIElement.EnableLogging)
                            LoLog.WriteLine("FlowLayout \"{0}\" relative x={1} y={2} width={3} height={4}", child.Name, child.RelativeX, child.RelativeY, child.Width, child.Height);

                        currentHorizontalPos += child.Width+child.Margin*2;
                    }
                    break;

                case UIOrientation.Vertical:
                    horizontalPosition = UIHelper.GetHorizontalPosition(m_horizontalAlignment, panel.Width, totalHorizontalExtent);
                    verticalPosition = UIHelper.GetVerticalPosition(m_verticalAlignment, panel.Height, totalVerticalHeight);

                    int currentVerticalPos = 0;
                    foreach(UIElement child in panel.Children)
                    {
                        child.RelativeX = horizontalPosition + UIHelper.GetHorizontalPosition(m_horizontalAlignment, totalHorizontalExtent, child.Width+child.Margin*2);
                        child.RelativeY = verticalPosition + currentVerticalPos;

                        if(UIElement.EnableLogging)
                            LoLog.WriteLine("FlowLayout \"{0}\" relative x={1} y={2} width={3} height={4}", child.Name, child.RelativeX, child.RelativeY, child.Width, child.Height);

                        currentVerticalPos += child.Height+child.Margin*2;
                    }
                    break;
            }
        }
    }
}
