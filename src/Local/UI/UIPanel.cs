/*
 * A container that draws an optional background rectangle and then its children, and runs the size
 * and layout passes over its subtree. UpdateSize works bottom-up: it sizes each child and then
 * grows this panel to enclose them. UpdateLayout works top-down: it computes absolute positions,
 * lets the optional Layout reposition the children, and then recurses with each child's margin
 * added to its origin.
 */
using System;
using System.Collections.Generic;
using Local.Renderer;

namespace Local.UI
{
    public class UIPanel : UIElement
    {
        public List<UIElement> Children;
        public float[] Background; //OPTIONAL
        public float[] Foreground; //OPTIONAL
        public UILayout Layout;    //OPTIONAL

        public UIPanel()
        {
            Children = new List<UIElement>();
            Margin = 0;
        }

        public override void Render(UIDisplayList displayList)
        {
            if (Visible)
            {
                int x = AbsoluteX;
                int y = AbsoluteY;
                // Skipped when there is no color, when the panel has no area, or when alpha (index
                // 3) is zero. The children still render.
                if (Background != null && Width > 0 && Height > 0 && Background[3] != 0)
                {
                    displayList.DrawRectangle(Background, x, y, Width, Height);
                }

                // Children render in list order, so later children reach the display list after
                // earlier ones.
                foreach(UIElement child in Children)
                {
                    child.Render(displayList);
                }
            }
        }

        public override void UpdateLayout(LoRendererInterface renderer, int parentX, int parentY)
        {
            AbsoluteX = parentX + RelativeX;
            AbsoluteY = parentY + RelativeY;

            if(EnableLogging)
                LoLog.WriteLine("UpdateLayout \"{0}\" absolute x={1} y={2} (panel)", Name, AbsoluteX, AbsoluteY);

            if (Layout != null)
            {
                if(EnableLogging)
                    LoLog.WriteLine("UpdateLayout \"{0}\" calling Layout.Layout on self", Name);

                // Runs before the children recurse, so they compute their absolute positions from
                // the RelativeX and RelativeY that the layout just set.
                Layout.Layout(renderer, this);
            }

            foreach (UIElement child in Children)
            {
                if(EnableLogging)
                    LoLog.WriteLine("UpdateLayout \"{0}\" calling UpdateLayout on child \"{1}\"", Name, child.Name);

                // The child's margin shifts its origin: RelativeX marks the outer edge of the
                // child's slot, and its content starts margin pixels further in.
                child.UpdateLayout(renderer, AbsoluteX+child.Margin, AbsoluteY+child.Margin);
            }
        }

        public override void UpdateSize(LoRendererInterface renderer)
        {
            // The bounds start at 0, so the box always includes the panel's own origin. A child at
            // a negative relative position widens the box to the left or upward.
            int minX = 0;
            int minY = 0;
            int maxX = 0;
            int maxY = 0;

            foreach (UIElement child in Children)
            {
                if(EnableLogging)
                    LoLog.WriteLine("UpdateSize \"{0}\" calling UpdateSize on child \"{1}\"", Name, child.Name);

                child.UpdateSize(renderer);
                minX = Math.Min(minX, child.RelativeX);
                minY = Math.Min(minY, child.RelativeY);
                // Uses each child's current relative position. For example, a child at RelativeX
                // 10, width 50 and margin 5 reaches 70, which gives Width 70 if it is the widest
                // child.
                maxX = Math.Max(maxX, child.RelativeX+child.Margin*2+child.Width);
                maxY = Math.Max(maxY, child.RelativeY+child.Margin*2+child.Height);
            }

            Width = maxX-minX;
            Height = maxY-minY;

            if(EnableLogging)
                LoLog.WriteLine("UpdateSize \"{0}\" width={1} height={2} (children={3})", Name, Width, Height, Children.Count);
        }

        /// <summary>This function creates the child and automatically adds it to the Children list</summary>
        /// <param name="name">The name of this child</param>
        public T CreateAddChild<T>(string name)
            where T : UIElement, new()
        {
            if(EnableLogging)
                LoLog.WriteLine("CreateAddChild \"{0}\" adding \"{1}\"", Name, name);

            // Names are not checked, so duplicate names are allowed.
            UIElement child = new T();
            child.Name = name;
            Children.Add(child);
            return child as T;
        }
    }
}
