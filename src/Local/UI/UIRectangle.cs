/*
 * A solid rectangle drawn with Color at its absolute position. Its size changes only through
 * Configure or direct writes, because UpdateSize leaves it as it is.
 */
using Local.Renderer;

namespace Local.UI
{
    public class UIRectangle : UIElement
    {
        public float[] Color = LoColorConstants.White;

        public UIRectangle()
        {
            Margin = 0;
        }

        public override void Render(UIDisplayList displayList)
        {
            if (Visible)
            {
                int x = AbsoluteX;
                int y = AbsoluteY;
                // An alpha of 1.0 gives an opaque rectangle draw call; any other alpha gives a
                // blended one.
                displayList.DrawRectangle(Color, x, y, Width, Height);
            }
        }

        public override void UpdateSize(LoRendererInterface renderer)
        {
        }

        public void Configure(int x, int y, int width, int height, float[] color)
        {
            RelativeX = x;
            RelativeY = y;
            Width = width;
            Height = height;
            Color = color;
        }
    }
}
