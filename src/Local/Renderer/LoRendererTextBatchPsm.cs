using System;
using System.Linq;
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;

using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;

namespace Local.Renderer
{
    // this set of classes are used to batch small text elements into a texture atlas
    internal class LoRendererTextBatchAllocator
    {
        private LoRendererInterfacePsm m_renderer;

        private List<LoRendererTextBatch> m_activeBatches;
        private List<LoRendererTextBatch> m_freeBatches;

        internal LoRendererTextBatchAllocator(LoRendererInterfacePsm renderer)
        {
            m_renderer = renderer;
        }

        internal void Initialise()
        {
            m_activeBatches = new List<LoRendererTextBatch>();
            m_freeBatches = new List<LoRendererTextBatch>();
        }

        internal void Shutdown()
        {
            foreach (LoRendererTextBatch batch in m_activeBatches)
                batch.Shutdown();

            foreach (LoRendererTextBatch batch in m_freeBatches)
                batch.Shutdown();

            m_activeBatches = null;
            m_freeBatches = null;
        }

        /// <summary>
        /// Batches that were free for a whole frame are destroyed. Batches that were active last
        /// frame become free and keep their cached atlas, so Allocate can hand them out again.
        /// </summary>
        internal void Reset()
        {
            // active to free
            foreach (LoRendererTextBatch batch in m_freeBatches)
                batch.Shutdown();
            m_freeBatches.Clear();
            m_freeBatches.AddRange(m_activeBatches);
            m_activeBatches.Clear();

            // clear items
            foreach (LoRendererTextBatch batch in m_freeBatches)
                batch.Reset();
        }

        internal LoRendererTextBatch Allocate()
        {
            LoRendererTextBatch batch;

            // The oldest free batch is reused first. If labels are submitted in the same order
            // each frame, each batch keeps matching its cache.
            if (m_freeBatches.Count != 0)
            {
                batch = m_freeBatches[0];
                m_freeBatches.RemoveAt(0);
            }
            else
            {
                batch = new LoRendererTextBatch(m_renderer);
                batch.Initialise();
            }

            m_activeBatches.Add(batch);
            return batch;
        }
    }

    public class LoRendererTextBatch
    {
        private LoRendererInterfacePsm m_renderer;
        private List<LoRendererTextInstanceDescription> m_instances;
        private List<LoRendererTextInstanceDescription> m_cachedInstances;

        private int m_layoutHash;
        private int m_width;
        private int m_height;
        private int m_estimatedHeight;

        /// <summary>
        /// Because this is true, GenerateTextureAtlas always creates a new texture and never reuses
        /// one by size.
        /// </summary>
        private static readonly bool c_forceNewTexture = true; // work around for pssdk 1.1.0 in development text
        private static readonly ImageColor c_colorBlack = new ImageColor(0, 0, 0, 0);
        private static readonly ImageColor c_colorDebug = new ImageColor(255, 0, 0, 128); // semi transparent red
        private static readonly ImageColor c_colorWhite = new ImageColor(255, 255, 255, 255);
        private static readonly int c_topEdgeOverscan = 5; // extra vertical padding for some parts of some typefaces
        private static readonly int c_paddingPx = 2 + c_topEdgeOverscan;
        private static readonly int c_minTextureWidth = 256;

        private Texture2D m_texturePsm;
        private LoTexture m_texture;
        private LoTexture m_textureToDelete;

        internal LoRendererTextBatch(LoRendererInterfacePsm renderer)
        {
            m_renderer = renderer;
        }

        internal void Initialise()
        {
            m_instances = new List<LoRendererTextInstanceDescription>();
            m_cachedInstances = new List<LoRendererTextInstanceDescription>();
        }

        internal void Shutdown()
        {
            if (m_texture != null)
            {
                m_renderer.UnloadTexture(m_texture);
                m_texturePsm = null;
                m_texture = null;
            }

            DeletePendingTexture();

            m_instances = null;
            m_cachedInstances = null;
        }

        // there seems to be a bug in either texturePart or in DrawTexturePart in that you can't change texture on a texture part
        // so deleting a texture cardinally changes the way te cache works, which  was wasting until we understood why.
        // - avoid deleting live texture parts
        // - don't unload textures until next frame
        private void DeletePendingTexture()
        {
            if (m_textureToDelete != null)
            {
                m_renderer.UnloadTexture(m_textureToDelete);
                m_textureToDelete = null;
            }
        }

        internal void Reset()
        {
            m_instances.Clear();
            // The estimate starts with the same top margin that the layout uses.
            m_estimatedHeight = c_topEdgeOverscan;

            DeletePendingTexture();
        }

        public bool CanAdd(LoRendererTextInstanceDescription desc)
        {
            int MaxTextureSize = 2048;
            // The estimate is checked against the largest atlas dimension, so the later layout
            // will not need a taller texture.
            return (AlignTextureSize(m_estimatedHeight + desc.m_height + c_paddingPx) > MaxTextureSize) ? false : true;
        }

        public void Add(LoRendererTextInstanceDescription desc)
        {
            // estimate height
            bool foundDuplicate = false;
            foreach (LoRendererTextInstanceDescription existingDesc in m_instances)
            {
                if (existingDesc.m_font == desc.m_font && existingDesc.m_text.Equals(desc.m_text))
                {
                    foundDuplicate = true;
                    break;
                }
            }

            // Duplicates of a label already in the batch share its atlas pixels, so they add no
            // height.
            if (foundDuplicate == false)
                m_estimatedHeight = AlignTextureSize(m_estimatedHeight + desc.m_height + c_paddingPx);

            m_instances.Add(desc);
        }

        private static int Align(int numberToAlign, int alignment)
        {
            int temp = alignment - 1;
            // Alignment must be a power of two. For example, Align(70, 32) is 96.
            return (numberToAlign + temp) & ~temp;
        }

        private static int NextPowerOfTwo(int numberToAlign)
        {
            if (numberToAlign <= 128)
                return 128;
            if (numberToAlign <= 256)
                return 256;
            if (numberToAlign <= 512)
                return 512;
            if (numberToAlign <= 1024)
                return 1024;
            if (numberToAlign <= 2048)
                return 2048;

            throw new Exception(String.Format("texture dimension {0} is too large", numberToAlign));
        }

        private static int AlignTextureSize(int numberToAlign)
        {
            return Align(numberToAlign, 32);
        }

        private static bool TryRemapDuplicate(List<LoRendererTextInstanceDescription> processedInstances, LoRendererTextInstanceDescription desc)
        {
            foreach (LoRendererTextInstanceDescription testDesc in processedInstances)
            {
                if (testDesc.m_font == desc.m_font && testDesc.m_text.Equals(desc.m_text))
                {
                    desc.m_atlasX = testDesc.m_atlasX;
                    desc.m_atlasY = testDesc.m_atlasY;
                    desc.m_duplicateInAtlas = true;
                    return true;
                }
            }

            return false;
        }

        private void LayoutTextureAtlas()
        {
            // calc scratch texture size
            int width = 0;
            foreach (LoRendererTextInstanceDescription desc in m_instances)
                width = Math.Max(width, desc.m_width);

            // The widest label plus padding on both sides sets the width, with a floor of 256,
            // rounded up to a multiple of 32. For example, a 300-pixel label gives 314, which
            // rounds to 320.
            m_width = width + (c_paddingPx * 2);
            m_width = Math.Max(m_width, c_minTextureWidth);
            m_width = AlignTextureSize(m_width);

            // order items by area
            List<LoRendererTextInstanceDescription> remainingInstances = (from desc in m_instances
                                                                          orderby (desc.m_height * desc.m_width) descending
                                                                          select desc).ToList();
            // layout items into atlas
            List<LoRendererTextInstanceDescription> processedInstances = new List<LoRendererTextInstanceDescription>();
            int textureX = 0;
            int textureY = c_topEdgeOverscan;
            int currentLineHeight = 0;
            while (remainingInstances.Count != 0)
            {
                LoRendererTextInstanceDescription desc = remainingInstances[0];
                remainingInstances.RemoveAt(0);

                // if the text description is a duplicate remap it without adding it to the atlas
                if (TryRemapDuplicate(processedInstances, desc))
                {
                    processedInstances.Add(desc);
                    continue;
                }

                // allocate text slot
                processedInstances.Add(desc);
                desc.m_atlasX = textureX;
                desc.m_atlasY = textureY;
                desc.m_duplicateInAtlas = false;

                // The first label on a row is placed even if it is too wide, so every label is
                // given a position.
                currentLineHeight = desc.m_height;
                textureX += desc.m_width + c_paddingPx;

                // attempt to fill any remaining space on the current line
                for (int i = remainingInstances.Count - 1; i >= 0; --i)
                {
                    LoRendererTextInstanceDescription item = remainingInstances[i];

                    // if the text description is a duplicate remap it without adding it to the atlas
                    if (TryRemapDuplicate(processedInstances, item))
                    {
                        remainingInstances.RemoveAt(i);
                        processedInstances.Add(item);
                        continue;
                    }

                    int nextTextureX = textureX + item.m_width + c_paddingPx;

                    // Only try with valid regions
                    if (nextTextureX <= m_width)
                    {
                        remainingInstances.RemoveAt(i);
                        processedInstances.Add(item);

                        item.m_atlasX = textureX;
                        item.m_atlasY = textureY;
                        item.m_duplicateInAtlas = false;

                        currentLineHeight = Math.Max(currentLineHeight, item.m_height);
                        textureX += item.m_width + c_paddingPx;
                    }
                }

                textureX = 0;
                textureY += currentLineHeight + c_paddingPx;
            }

            // calc and align scratch texture height
            m_height = textureY-c_paddingPx;
            m_height = AlignTextureSize(m_height);
        }

        private void GenerateTextureAtlas()
        {
            try
            {
                // recreate texture as it has the wrong size
                if (c_forceNewTexture || m_texture == null || m_texture.Width != m_width || m_texture.Height != m_height)
                {
                    // Texture parts may still use the old texture, so it is unloaded at the next
                    // Reset. On the first call there is none.
                    m_textureToDelete = m_texture;
                    m_texture = null;

                    m_texturePsm = new Texture2D(m_width, m_height, false, PixelFormat.Rgba);
                    m_texture = m_renderer.AddTexturePsm(m_texturePsm);
                    m_renderer.Metrics.TexturesCreated++;
                }

                // The image starts as transparent black, and text is drawn in white. The colour
                // comes from SetColor when drawing.
                using (Image image = new Image(ImageMode.Rgba, new ImageSize(m_texture.Width, m_texture.Height), c_colorBlack))
                {
                    foreach (LoRendererTextInstanceDescription instance in m_instances)
                    {
                        if (instance.m_duplicateInAtlas)
                            continue;

                        ImagePosition pos = new ImagePosition(instance.m_atlasX, instance.m_atlasY);
                        image.DrawText(instance.m_text, c_colorWhite, instance.m_font.m_font, pos);
                    }

                    m_texturePsm.SetPixels(0, image.ToBuffer());
                    m_renderer.Metrics.TextureSetPixels++;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in GenerateTextureAtlas {0}x{1}", m_width, m_height);
                Console.WriteLine(e.ToString());
                LoGlobalExceptionStore.SetLastException(e);
                SystemMemory.Dump();

                // After a failure m_texture is null, and the cached instances are still replaced.
                // Drawing then uses a null texture until the label set changes.
                if (m_texture != null)
                {
                    m_renderer.UnloadTexture(m_texture);
                    m_texture = null;
                    m_texturePsm = null;
                }
            }
        }

        private void RenderTextureAtlas()
        {
            // Draw all the strings we want from the texture
            // cached instances should contain
            // screen dest, texture atlas src and color
            foreach (LoRendererTextInstanceDescription instance in m_cachedInstances)
            {
                m_renderer.SetColor(instance.m_color);
                // We can avoid overdraw here by also downsampling in the Y direction for inactive lines
                // (the ones that are empty rows in the atlas) - stretch them out by 2X in the Y direction
                // in both the atlas where it's used, and the screenX,screenY, width/height calcs for screen.
                // Only need to store how many stretched rows there are, we don't need to explicitly track them.
                m_renderer.DrawTexturePart(m_texture,
                                instance.m_screenX, instance.m_screenY-c_topEdgeOverscan,
                                instance.m_atlasX, instance.m_atlasY-c_topEdgeOverscan,
                                instance.m_width, instance.m_height + c_topEdgeOverscan);
            }
        }

        private bool IsDirty()
        {
            // this only works if the exact same instances are
            // submitted in the same order every frame someone is changing
            // those instances in a way that doesn't make the atlas invalid
            // then this will never detect that the cache has become dirty
            if (m_instances.Count != m_cachedInstances.Count)
            {
                // Clearing the hash guarantees that the next matching frame is still seen as
                // changed, because a real hash is never 0.
                m_layoutHash = 0;
                return true;
            }

            int hash = 0;
            foreach (LoRendererTextInstanceDescription instance in m_instances)
            {
                // Only the font and the text are hashed. Position and colour changes are copied
                // over in Render without a relayout.
                hash = hash * 17 + (instance.m_font.m_font).GetHashCode();
                hash = hash * 17 + (instance.m_text).GetHashCode();
            }
            if (hash == 0)
                hash = 1; // zero signals dirty state

            if (m_layoutHash != hash)
            {
                // set the new hash
                m_layoutHash = hash;
                return true;
            }

            return false;
        }

        public void Render()
        {
            if (IsDirty())
            {
                // Layout writes the atlas coordinates into the current instances. These objects
                // then become the cache.
                LayoutTextureAtlas();
                GenerateTextureAtlas();

                m_cachedInstances.Clear();
                m_cachedInstances.AddRange(m_instances);
            }
            else
            {
                // The counts and the hash match here, so the cache entries line up with the
                // instances by index.
                for (int i = 0; i < m_instances.Count; ++i)
                {
                    m_cachedInstances[i].m_screenX = m_instances[i].m_screenX;
                    m_cachedInstances[i].m_screenY = m_instances[i].m_screenY;
                    m_cachedInstances[i].m_color = m_instances[i].m_color;
                }
            }

            RenderTextureAtlas();
        }
    }
};
