/*
 * Pairs a UI button with the StatType it selects. Both are fixed by the constructor because their
 * setters are private.
 */
using Local;
using Local.Renderer;
using Local.UI;

namespace PsmGame
{
    internal class StatTypeButtonGroupItem
    {
        public StatTypeButtonGroupItem(UIButton button, StatType type)
        {
            UIButton = button;
            StatType = type;
        }

        public UIButton UIButton
        {
            get;
            private set;
        }

        public StatType StatType
        {
            get;
            private set;
        }
    }
}
