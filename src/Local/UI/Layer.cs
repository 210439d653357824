/*
 * Collects a UI layer's draw calls into five buckets by concrete type and replays them. Render
 * draws the buckets in a fixed order: opaque rectangles, blended rectangles, opaque textures,
 * blended textures, then text. It sets blend and texture state once per bucket, so within a layer
 * a later bucket covers an earlier one whatever order the calls were added in. Intersects tests a
 * draw call's bounds against the stored calls in that same order and reports whether the first
 * overlap found is with a call of its own type.
 */
using System.Collections.Generic;

using Local.Renderer;

namespace Local.UI
{
    class Layer
    {
        /// <summary>
        /// Result of Intersects: no overlap, an overlap whose bucket matches the tested call's
        /// type, or an overlap with another type.
        /// </summary>
        public enum IntersectionType
        {
            None,
            IntersectsSameType,
            IntersectsDifferentType,
        }
        
        /// <summary>
        /// Each list stays null until its first Add, so Render and Intersects check for null as
        /// well as for empty.
        /// </summary>
        private List<RectangleDrawCall> m_rectangles;
        private List<BlendedRectangleDrawCall> m_blendedRectangles;
        private List<TextureDrawCall> m_textures;
        private List<BlendedTextureDrawCall> m_blendedTextures;
        private List<BlendedTextDrawCall> m_blendedText;
        
        public void Add(RectangleDrawCall dc)
        {
            if (m_rectangles == null)
            {
                m_rectangles = new List<RectangleDrawCall>();
            }
            
            m_rectangles.Add(dc);
        }
        
        public void Add(BlendedRectangleDrawCall dc)
        {
            if (m_blendedRectangles == null)
            {
                m_blendedRectangles = new List<BlendedRectangleDrawCall>();
            }
            
            m_blendedRectangles.Add(dc);
        }

        public void Add(TextureDrawCall dc)
        {
            if (m_textures == null)
            {
                m_textures = new List<TextureDrawCall>();
            }
            
            m_textures.Add(dc);
        }

        public void Add(BlendedTextureDrawCall dc)
        {
            if (m_blendedTextures == null)
            {
                m_blendedTextures = new List<BlendedTextureDrawCall>();
            }
            
            m_blendedTextures.Add(dc);
        }
        
        public void Add(BlendedTextDrawCall dc)
        {
            if (m_blendedText == null)
            {
                m_blendedText = new List<BlendedTextDrawCall>();
            }
            
            m_blendedText.Add(dc);
        }
        
        public void Render(LoRendererInterface renderer)
        {
            // Opaque rectangles
            if ((m_rectangles != null) && (m_rectangles.Count > 0))
            {
                // Blending and texturing are both switched off; each rectangle then sets its own
                // colour before drawing.
                renderer.SetBlendEnable(false);
                renderer.SetTextureEnable(false);
                
                foreach (RectangleDrawCall rectangle in m_rectangles)                
                {
                    renderer.SetColor(rectangle.m_color);
                    renderer.DrawRectangle(rectangle.m_x, rectangle.m_y, rectangle.m_width, rectangle.m_height);
                }
            }
            
            // Blended rectangles
            if ((m_blendedRectangles != null) && (m_blendedRectangles.Count > 0))
            {
                // Same drawing as the opaque pass but with blending on; the blend mode is whatever
                // is current, which the blended-texture pass leaves at Normal.
                renderer.SetBlendEnable(true);
                renderer.SetTextureEnable(false);
                
                foreach (BlendedRectangleDrawCall rectangle in m_blendedRectangles)                
                {
                    renderer.SetColor(rectangle.m_color);
                    renderer.DrawRectangle(rectangle.m_x, rectangle.m_y, rectangle.m_width, rectangle.m_height);
                }
            }
            
            // Opaque textures
            if ((m_textures != null) && (m_textures.Count > 0))
            {
                renderer.SetBlendEnable(false);
                renderer.SetTextureEnable(true);
                // Texture calls carry no colour, so white is set once for the whole bucket.
                renderer.SetColor(LoColorConstants.White);
                
                foreach (TextureDrawCall texture in m_textures)                
                {
                    renderer.DrawTextureEx(texture.m_texture, texture.m_x, texture.m_y, texture.m_width, texture.m_height, texture.m_textureX, texture.m_textureY, texture.m_textureWidth, texture.m_textureHeight);
                }
            }

            // Blended textures
            if ((m_blendedTextures != null) && (m_blendedTextures.Count > 0))
            {
                // Blended textures use premultiplied alpha; the mode is set back to Normal after
                // the loop, so the text pass and later drawing see Normal again.
                renderer.SetBlendMode(LoBlendMode.PreMultipliedAlpha);
                renderer.SetBlendEnable(true);
                renderer.SetTextureEnable(true);
                renderer.SetColor(LoColorConstants.White);
                
                foreach (BlendedTextureDrawCall texture in m_blendedTextures)                
                {
                    renderer.DrawTextureEx(texture.m_texture, texture.m_x, texture.m_y, texture.m_width, texture.m_height, texture.m_textureX, texture.m_textureY, texture.m_textureWidth, texture.m_textureHeight);
                }

                renderer.SetBlendMode(LoBlendMode.Normal);
            }
            
            // Text
            if ((m_blendedText != null) && (m_blendedText.Count > 0))
            {
                // Text needs both blending and texturing; colour comes with each instance, so
                // there is no SetColor here.
                renderer.SetBlendEnable(true);
                renderer.SetTextureEnable(true);
                
                // Text instances are packed into batches; when an instance no longer fits, the
                // full batch is rendered and a fresh one started, so draw order follows list
                // order.
                LoRendererTextBatch batch = renderer.AllocateTextBatch();
                
                foreach (BlendedTextDrawCall call in m_blendedText)                
                {
                    LoRendererTextInstanceDescription instance = new LoRendererTextInstanceDescription();
                    instance.m_screenX = call.m_x;
                    instance.m_screenY = call.m_y;
                    instance.m_width = call.m_width;
                    instance.m_height = call.m_height;
                    instance.m_color = call.m_color;
                    instance.m_font = call.m_font;
                    instance.m_text = call.m_text;
                    
                    if (!batch.CanAdd(instance))
                    {
                        batch.Render();
                        batch = renderer.AllocateTextBatch();
                    }

                    batch.Add(instance);
                }
                
                // Flushes the last batch, which holds at least the final instance because this
                // block runs only when the list is non-empty.
                batch.Render();
            }
        }

        /// <summary>
        /// Axis-aligned overlap with strict comparisons, so touching edges do not count: A at x 0
        /// with width 10 and B at x 10 give 10 &gt; 10, which is false, so there is no overlap.
        /// </summary>
        private static bool Intersects(DrawCallBase dcA, DrawCallBase dcB)
        {            
            return
                (dcA.m_x < (dcB.m_x + dcB.m_width )) &&
                ((dcA.m_x + dcA.m_width ) > dcB.m_x ) &&                
                (dcA.m_y < (dcB.m_y + dcB.m_height)) &&
                ((dcA.m_y + dcA.m_height) > dcB.m_y);
        }
        
        /// <summary>
        /// Buckets are scanned in render order and the first overlap decides the answer, so a
        /// same-type overlap in a later bucket is not reported if an earlier bucket already
        /// overlaps.
        /// </summary>
        public IntersectionType Intersects(DrawCallBase testDc)
        {
            if ((m_rectangles != null) && (m_rectangles.Count > 0))
            {
                foreach (RectangleDrawCall dc in m_rectangles)
                {
                    if (Intersects(testDc, dc))
                    {
                        // The type test uses is, so a subclass of the bucket's type also counts as
                        // the same type.
                        return ((testDc is RectangleDrawCall) ? IntersectionType.IntersectsSameType : IntersectionType.IntersectsDifferentType);
                    }
                }
            }
            
            if ((m_blendedRectangles != null) && (m_blendedRectangles.Count > 0))
            {
                foreach (BlendedRectangleDrawCall dc in m_blendedRectangles)
                {
                    if (Intersects(testDc, dc))
                    {
                        return ((testDc is BlendedRectangleDrawCall) ? IntersectionType.IntersectsSameType : IntersectionType.IntersectsDifferentType);
                    }
                }
            }
            
            if ((m_textures != null) && (m_textures.Count > 0))
            {
                foreach (TextureDrawCall dc in m_textures)
                {
                    if (Intersects(testDc, dc))
                    {
                        return ((testDc is TextureDrawCall) ? IntersectionType.IntersectsSameType : IntersectionType.IntersectsDifferentType);
                    }
                }
            }
            
            if ((m_blendedTextures != null) && (m_blendedTextures.Count > 0))
            {
                foreach (BlendedTextureDrawCall dc in m_blendedTextures)
                {
                    if (Intersects(testDc, dc))
                    {
                        return ((testDc is BlendedTextureDrawCall) ? IntersectionType.IntersectsSameType : IntersectionType.IntersectsDifferentType);
                    }
                }
            }
            
            if ((m_blendedText != null) && (m_blendedText.Count > 0))
            {
                foreach (BlendedTextDrawCall dc in m_blendedText)
                {
                    if (Intersects(testDc, dc))
                    {
                        return ((testDc is BlendedTextDrawCall) ? IntersectionType.IntersectsSameType : IntersectionType.IntersectsDifferentType);
                    }
                }
            }
            
            // Reached when every bucket is null, empty or free of overlaps.
            return IntersectionType.None;
        }
    }
}
