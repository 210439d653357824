/*
 * Exposes four shared LoProfileTimer instances through static properties, for update, render, swap
 * and whole-frame timing. Update, Render and the WriteLine overloads have empty bodies, so s_lines
 * is never filled or drawn here.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;
using Local.Renderer;

namespace Local.Renderer
{
    public class LoDebugOsd
    {
        private static LoProfileTimer s_updateProfileTimer = new LoProfileTimer();
        private static LoProfileTimer s_renderProfileTimer = new LoProfileTimer();
        private static LoProfileTimer s_swapProfileTimer = new LoProfileTimer();
        private static LoProfileTimer s_frameProfileTimer = new LoProfileTimer();
        private static List<string> s_lines = new List<string>();

        /// <summary>
        /// Runs once, before the first use of any static member, so the frame timer's Begin is
        /// issued before any caller reaches it.
        /// </summary>
        static LoDebugOsd()
        {
            s_frameProfileTimer.Begin();
        }

        public static LoProfileTimer UpdateTimer
        {
            get { return s_updateProfileTimer; }
        }

        public static LoProfileTimer RenderTimer
        {
            get { return s_renderProfileTimer; }
        }

        public static LoProfileTimer SwapTimer
        {
            get { return s_swapProfileTimer; }
        }

        public static LoProfileTimer FrameTimer
        {
            get { return s_frameProfileTimer; }
        }

        public static void Update()
        {
        }

        public static void Render(LoRendererInterface renderer, LoTexture fontAtlasTexture)
        {
        }

        public static void WriteLine()
        {
        }

        public static void WriteLine(object obj)
        {
        }

        public static void WriteLine(string format, params object[] arg)
        {
        }
    }
}
