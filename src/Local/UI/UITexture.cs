/*
 * An element that draws a texture region as a blended texture at its absolute position. Its size
 * is set only by the Configure methods; UpdateSize only logs.
 */
using Local.Renderer;

namespace Local.UI
{
    public class UITexture : UIElement
    {
        public LoTexture Texture;

        public int SourceX;
        public int SourceY;
        public int SourceWidth;
        public int SourceHeight;

        public override void Render(UIDisplayList displayList)
        {
            if (Visible)
            {
                int x = AbsoluteX;
                int y = AbsoluteY;
                displayList.DrawBlendedTexture(Texture,x, y, Width, Height, SourceX,SourceY,SourceWidth,SourceHeight);
            }
        }

        public void Configure(LoTexture texture, int parentWidth, int parentHeight, float ratio)
        {
            Texture = texture;
            SourceX = 0;
            SourceY = 0;
            SourceWidth = texture.Width;
            SourceHeight = texture.Height;

            // Scales the whole texture to ratio times the parent width while keeping its aspect.
            // For example, a 200x100 texture with parent width 400 and ratio 0.5 gives factor 1,
            // so the size is 200x100; the casts truncate.
            float resizeWidth = (parentWidth*ratio)/texture.Width;
            Width = (int)(texture.Width * resizeWidth);
            Height = (int)(texture.Height * resizeWidth);

            // The result is too tall, so the texture is refitted by height using the same ratio. A
            // parent height of 80 gives factor 0.4 and a size of 80x40.
            if (Height > parentHeight)
            {
                float resizeHeight = (parentHeight*ratio)/texture.Height;
                Width = (int)(texture.Width * resizeHeight);
                Height = (int)(texture.Height * resizeHeight);
            }
        }

        public void ConfigureAtlas(LoRendererInterface renderer, LoTexture texture, int sourceX, int sourceY, int sourceWidth, int sourceHeight)
        {
            Texture = texture;
            SourceX = sourceX;
            SourceY = sourceY;
            SourceWidth = sourceWidth;
            SourceHeight = sourceHeight;

            // Scales the region by the renderer width divided by 960. A renderer width of 1920
            // gives factor 2, so a 32x16 region becomes 64x32.
            float resizeWidth = renderer.Width/960.0f;
            Width = (int)(sourceWidth * resizeWidth);
            Height = (int)(sourceHeight * resizeWidth);
        }

        public override void UpdateSize(LoRendererInterface renderer)
        {
            if(EnableLogging)
                LoLog.WriteLine("UpdateSize \"{0}\" width={1} height={2}", Name, Width, Height);
        }
    }
}
