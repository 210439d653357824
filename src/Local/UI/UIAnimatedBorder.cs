/*
 * Draws a frame of four rectangles around another element, its colour swinging back and forth
 * between ColorA and ColorB every 500 ms. A static Stopwatch started once for the class drives the
 * timing, so all borders pulse in step. Nothing is drawn until Configure supplies content and a
 * positive thickness.
 */
using System.Diagnostics;

using Local.Renderer;

namespace Local.UI
{
    public class UIAnimatedBorder : UIElement
    {
        static readonly Stopwatch s_animationTimer;
        
        public UIElement Content  = null;
        public float[] ColorA = LoColorConstants.WhiteTransparent;
        public float[] ColorB = LoColorConstants.White;
        
        int Thickness = 0;
        
        int    AnimationInterval = 0;
        float  InverseAnimationInterval = 0.0f;
        
        static UIAnimatedBorder()
        {
            s_animationTimer = new Stopwatch();
            s_animationTimer.Start();
        }
        
        public UIAnimatedBorder()
        {
            Margin = 0;
            AnimationInterval = 500;
            InverseAnimationInterval = (1.0f / AnimationInterval);
        }
        
        /// <summary>
        /// Blends four channels component by component; both arrays need at least four entries.
        /// </summary>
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
            if (Visible && (Content != null) && (Thickness > 0))
            {
                long totalElapsedMilliseconds = s_animationTimer.ElapsedMilliseconds;

                // Even intervals fade A to B and odd ones fade B back to A: at 1250 ms the
                // iteration is 2 % 2 = 0 and the ratio 250/500 = 0.5, while at 750 ms the
                // iteration is 1 and the colour uses 1 − 0.5.
                long animationIteration = ((totalElapsedMilliseconds / AnimationInterval) % 2);
                
                long intervalMilliseconds = (totalElapsedMilliseconds % AnimationInterval);
                float animRatio = (intervalMilliseconds * InverseAnimationInterval);
                
                float[] lerpedCol = ((animationIteration == 0) ? Lerp(ColorA, ColorB, animRatio) : Lerp(ColorA, ColorB, 1.0f - animRatio));
                
                // The top and bottom bars span the width plus both thicknesses to cover the
                // corners; the side bars span only the content height.
                displayList.DrawRectangle(lerpedCol, Content.AbsoluteX - Thickness, Content.AbsoluteY - Thickness, Content.Width + Thickness * 2, Thickness);
                displayList.DrawRectangle(lerpedCol, Content.AbsoluteX - Thickness, Content.AbsoluteY + Content.Height, Content.Width + Thickness * 2, Thickness);
                displayList.DrawRectangle(lerpedCol, Content.AbsoluteX - Thickness, Content.AbsoluteY, Thickness, Content.Height);
                displayList.DrawRectangle(lerpedCol, Content.AbsoluteX + Content.Width, Content.AbsoluteY, Thickness, Content.Height);
            }
        }
        
        public override void UpdateSize(LoRendererInterface renderer)
        {
        }
        
        public void Configure(UIElement content, int thickness, float[] colorB = null)
        {
            Content = content;
            Thickness = thickness;
            // A null colorB keeps the current ColorB.
            ColorB = colorB ?? ColorB;
        }
    }
}
