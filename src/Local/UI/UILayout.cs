using Local.Renderer;

namespace Local.UI
{
    /// <summary>Base class for layout algorithms</summary>
    public class UILayout
    {
        /// <summary>Called to layout all children of a panel</summary>
        /// <param name="panel">The panel to use to layout all its children</param>
        public virtual void Layout(LoRendererInterface renderer, UIPanel panel)
        {
            //Derived classes should override this function
        }
    }
}
