/*
 * Plain records for rendered text (string, font, texture) and for pooled textures with an age
 * count.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Local.Renderer
{
  internal class TextInstance
  {
    public string Text;
    public LoFont Font;
    public LoTexture Texture;
  }

  internal class CachedTexture
  {
    public LoTexture Texture;
    public int Age;
  }
}
