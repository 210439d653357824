/*
 * Converts an alignment into the offset of a child within its parent along one axis. Left and Top
 * give 0, Middle gives half the free space, and Right and Bottom give all of it.
 */
using System;
using Local.Renderer;

namespace Local.UI
{
    public static class UIHelper
    {
        public static int GetHorizontalPosition(UIHorizontalAlignment alignment, int parentWidth, int childWidth)
        {
            switch (alignment)
            {
                case UIHorizontalAlignment.Left:  return 0;
                // Integer division truncates: a parent of 100 and a child of 35 give 32. A child
                // larger than its parent yields a negative offset.
                case UIHorizontalAlignment.Middle:  return (parentWidth-childWidth)/2;
                case UIHorizontalAlignment.Right:  return parentWidth-childWidth;
            }
            // Any enum value outside the three handled cases throws.
            throw new Exception(string.Format("Unhandled alignment {0}",alignment));
        }

        public static int GetVerticalPosition(UIVerticalAlignment alignment, int parentHeight, int childHeight)
        {
            switch (alignment)
            {
                case UIVerticalAlignment.Top:  return 0;
                case UIVerticalAlignment.Middle:  return (parentHeight-childHeight)/2;
                case UIVerticalAlignment.Bottom:  return parentHeight-childHeight;
            }
            throw new Exception(string.Format("Unhandled alignment {0}",alignment));
        }
    }
}
