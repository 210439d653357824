/*
 * Draws a texture pointing at a target element, bobbing diagonally by up to Range pixels on a 400
 * ms back-and-forth cycle timed by one static Stopwatch for the class. Sizes and offsets are
 * written for a 960-pixel-wide display and scaled to the display list's width. The pointer
 * normally sits over the target's right part. If it would run off the right edge it moves to the
 * target's left side (flip), and if it would run off the bottom it is drawn above (over), picking
 * one of four texture variants.
 */
using System;
using System.Diagnostics;

using Local.Renderer;

namespace Local.UI
{
    public class UIAnimatedPointer : UIElement
    {
        static readonly Stopwatch s_animationTimer;
        
        static readonly int c_textureOffsetX = 30;
        static readonly int c_textureOffsetY = 20;
        
        public UIElement Target = null;
        public LoTexture Texture = null;
        
        int Range   = 15;
        int Padding = 30;
        
        int    AnimationInterval = 0;
        float  InverseAnimationInterval = 0.0f;
        
        static UIAnimatedPointer()
        {
            s_animationTimer = new Stopwatch();
            s_animationTimer.Start();
        }
        
        public UIAnimatedPointer()
        {
            Margin   = 0;
            Range    = 15;
            Padding  = 30;
            AnimationInterval = 400;
            InverseAnimationInterval = (1.0f / AnimationInterval);
        }
        
        private float[] Lerp(float[] lhs, float[] rhs, float ratio)
        {
            return new float[]
            { 
                lhs[0] * (1.0f - ratio) + rhs[0] * ratio, 
                lhs[1] * (1.0f - ratio) + rhs[1] * ratio,
                lhs[2] * (1.0f - ratio) + rhs[2] * ratio,
                lhs[3] * (1.0f - ratio) + rhs[3] * ratio,
            };
        }

        public override void Render(UIDisplayList displayList)
        {
            if (Visible && 
                (Target != null) &&
                (Texture != null))
            {
                // Example: a 1920-wide display list gives a ratio of 2, so range 30, texW 384 and
                // texH 256.
                float dlToSafeDimensionsRatio = ((float)displayList.Width / 960.0f);
                
                int range   = (int)(Range * dlToSafeDimensionsRatio);
                int texOffX = (int)(c_textureOffsetX * dlToSafeDimensionsRatio);
                int texOffY = (int)(c_textureOffsetY * dlToSafeDimensionsRatio);
                int texW = (int)(96 * 2 * dlToSafeDimensionsRatio);
                int texH = (int)(64 * 2 * dlToSafeDimensionsRatio);
                
                // Anchor x: for a 100-wide target max(50, 70) = 70, and for a 40-wide target
                // max(20, 10) = 20, then shifted left by the texture offset.
                int topX = Target.AbsoluteX + Math.Max(Target.Width / 2, Target.Width - Padding) - texOffX;
                int topY = Target.AbsoluteY + ((Target.Height / 2)) - texOffY;
                
                bool flip = false;
                bool over = false;
                
                if ((topX + texW + range) > displayList.Width) 
                {
                    // First pull the pointer back inside the right edge; if that puts it left of
                    // the target's near point, place it on the other side and flip instead.
                    topX = displayList.Width - (texW + range);
                    if (topX < (Target.AbsoluteX + Math.Min(Target.Width / 2, Padding)))
                    {
                        topX = Target.AbsoluteX + Math.Min(Target.Width / 2, Padding) + texOffX;
                        topX -= texW;
                        flip = true;
                    }
                }
                
                if ((topY + texH + range) > displayList.Height) 
                {
                    over = true;
                }
 
                // Animation
                long totalElapsedMilliseconds = s_animationTimer.ElapsedMilliseconds;

                long animationIteration = ((totalElapsedMilliseconds / AnimationInterval) % 2);
                
                long intervalMilliseconds = (totalElapsedMilliseconds % AnimationInterval);
                float animRatio = (intervalMilliseconds * InverseAnimationInterval);
                
                // Even cycles grow the offset from 0 to range and odd ones shrink it: at 500 ms
                // the iteration is 1 and the ratio 100/400 = 0.25, so the offset is range × 0.75.
                int currRange = ((animationIteration == 0) ? (int)(range * animRatio) : (int)(range * (1.0f - animRatio)));
                
                if (over && flip == false)
                {
                    // Over and not flipped: the pointer is raised above the anchor by its own
                    // height less two y offsets, with a negative source height.
                    displayList.DrawBlendedTexture(Texture, topX + currRange, topY - currRange - texH + texOffY + texOffY, texW, texH, 64, 6 * 64, 96 * 2, -64 * 2);          
                }
                else if (over == false)
                {
                    if (flip) 
                    {
                        // right
                        displayList.DrawBlendedTexture(Texture, topX - currRange, topY + currRange, texW, texH, 256, 256, -96 * 2, 64 * 2);
                    }
                }
                else
                {
                    if (flip)
                    {
                        // Over-right
                        displayList.DrawBlendedTexture(Texture, topX - currRange, topY - currRange - texH + texOffY + texOffY, texW, texH, 256, 6 * 64, -96 * 2, -64 * 2);
                    }
                }
                
                // The unflipped, not-over case is drawn here; the chain above draws nothing for
                // it.
                if ((over == false) && (flip == false))
                {
                    // Left
                    displayList.DrawBlendedTexture(Texture, topX + currRange, topY + currRange, texW, texH, 64, 256, 96 * 2, 64 * 2);
                }
            }
        }
        
        public override void UpdateSize(LoRendererInterface renderer)
        {
        }
        
        public void Configure(UIElement target, LoTexture texture)
        {
            Target = target;
            Texture = texture;
        }
    }
}
