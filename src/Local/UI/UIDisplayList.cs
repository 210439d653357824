/*
 * Collects UI draw requests into a stack of layers and then replays them through the renderer.
 * Each Draw method wraps its arguments in a draw call record and asks GetLayer where the record
 * may go, so a call can join an earlier layer as long as nothing of a different kind above that
 * layer overlaps it. Render walks the layers from first to last. The class also forwards the
 * renderer's size and text measurement, which lets labels wrap their text while rendering.
 */
using System.Collections.Generic;

using Local.Renderer;

namespace Local.UI
{
    public class UIDisplayList : LoTextWidthInterface
    {   
        private LoRendererInterface                                     m_renderer;
        private List<Layer>                                             m_layers;
        
        public UIDisplayList(LoRendererInterface renderer)
        {
            m_renderer = renderer;
            m_layers = new List<Layer>();
        }

        public int Width
        {
            get { return m_renderer.Width; }
        }
        
        public int Height
        {
            get { return m_renderer.Height; }
        }
        
        public int GetTextWidth(LoFont font, string text)
        {
            return m_renderer.GetTextWidth(font, text);
        }
        
        /// <summary>
        /// Walks from the newest layer downward and stops at the first layer that intersects
        /// something of a different type. A same-type overlap selects that layer; otherwise the
        /// deepest clear layer reached is kept. For example, with layers [A, B, C], a call clear of
        /// C and B that overlaps A with the same type goes into A. If A holds a different type, it
        /// goes into B. If C already clashes, a new layer is appended.
        /// </summary>
        private Layer GetLayer(DrawCallBase dc)
        {
            Layer firstSafeLayer = null;
            Layer firstSameTypeLayer = null;
            
            for (int i = (m_layers.Count - 1); i >= 0; i--)
            {
                Layer layer = m_layers[i];
                
                Layer.IntersectionType intersection = layer.Intersects(dc);

                // When we intersect a different type of thing we need to use a new layer.
                if (intersection == Layer.IntersectionType.IntersectsDifferentType)
                {
                    break;
                }
                
                // When we intersect the same type we stop caring about things further
                // down the pile.
                if (intersection == Layer.IntersectionType.IntersectsSameType)
                {
                    firstSameTypeLayer = layer;
                    break;
                }
                
                // We do not intersect this layer so let us keep going down the
                // pile to there is a good chance we can add to a pre-used layer.
                firstSafeLayer = layer;
            }
            
            // if we intersect the same type then add it to a free layer
            // otherwise add it to the first safe layer in the pile ...
            Layer layerToUse = (firstSameTypeLayer ?? firstSafeLayer);
            // Nothing usable was found, either because there are no layers yet or because the
            // newest layer clashed. A new layer goes on top, and Render draws it last.
            if (layerToUse == null)
            {
                layerToUse = new Layer();
                m_layers.Add(layerToUse);
            }
            
            return layerToUse;
        }

        public void DrawRectangle(float[] color, int x, int y, int width, int height)
        {
            // Alpha sits at index 3. Any value other than exactly 1.0 makes the rectangle a
            // blended draw call, so opaque and translucent rectangles become different draw call
            // types.
            if (color[3] != 1.0f)
            {
                BlendedRectangleDrawCall dc = new BlendedRectangleDrawCall()
                {
                    m_x = x,
                    m_y = y,
                    m_width = width,
                    m_height = height,
                    m_color = color,
                };
                
                Layer layer = GetLayer(dc);
                layer.Add(dc);
            }
            else
            {
                RectangleDrawCall dc = new RectangleDrawCall()
                {
                    m_x = x,
                    m_y = y,
                    m_width = width,
                    m_height = height,
                    m_color = color,
                };
                
                Layer layer = GetLayer(dc);
                layer.Add(dc);
            }
        }
        
        /// <summary>
        /// Stores the screen rectangle and the source region of the texture as separate sets of
        /// values; m_color stays unset.
        /// </summary>
        public void DrawTexture(LoTexture texture, int screenX, int screenY, int screenWidth, int screenHeight, int textureX, int textureY, int textureWidth, int textureHeight)
        {
            TextureDrawCall dc = new TextureDrawCall()
            {
                m_x = screenX,
                m_y = screenY,
                m_width = screenWidth,
                m_height = screenHeight,
                m_texture = texture,
                m_textureX = textureX,
                m_textureY = textureY,
                m_textureWidth = textureWidth,
                m_textureHeight = textureHeight,
            };
            
            Layer layer = GetLayer(dc);
            layer.Add(dc);
        }
        
        public void DrawBlendedTexture(LoTexture texture, int screenX, int screenY, int screenWidth, int screenHeight, int textureX, int textureY, int textureWidth, int textureHeight)
        {
            BlendedTextureDrawCall dc = new BlendedTextureDrawCall()
            {
                m_x = screenX,
                m_y = screenY,
                m_width = screenWidth,
                m_height = screenHeight,
                m_texture = texture,
                m_textureX = textureX,
                m_textureY = textureY,
                m_textureWidth = textureWidth,
                m_textureHeight = textureHeight,
            };
            
            Layer layer = GetLayer(dc);
            layer.Add(dc);
        }

        /// <summary>
        /// Each text call is one line whose height comes from font.Size. UILabel passes each
        /// wrapped line's measured width as the width.
        /// </summary>
        public void DrawText(LoFont font, float[] color, int x, int y, int width, string text)
        {
            BlendedTextDrawCall dc = new BlendedTextDrawCall()
            {
                m_x = x,
                m_y = y,
                m_width = width,
                m_height = font.Size,
                m_color = color,
                m_font = font,
                m_text = text,
            };
            
            Layer layer = GetLayer(dc);
            layer.Add(dc);
        }

        public void Render()
        {
            // With layerToRender at -1 the test always passes, so every layer renders in list
            // order. A non-negative value would limit output to that single layer.
            int layerToRender = -1;
            
            for (int i = 0; i < m_layers.Count; i++)
            {
                Layer layer = m_layers[i];
                
                if ((layerToRender < 0) || (i == layerToRender))
                {
                    layer.Render(m_renderer);
                }
            }
        }
    }
}
