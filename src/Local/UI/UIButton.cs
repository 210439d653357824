/*
 * A button made of three nested elements: the black background of the button panel, an inset white
 * inner panel, and a centred label inside that panel. Configure sets the label's font and text and
 * then sizes everything. UpdateSize measures the label first and derives the outer and inner sizes
 * from it.
 */
using System;
using Local.Renderer;

namespace Local.UI
{
    public class UIButton : UIPanel
    {
        public UIPanel InnerPanel;
        public UILabel Label;
        public int MinWidth, MinHeight;

        public UIButton()
        {
            Background = LoColorConstants.Black;
            Margin = 5;
            MinWidth = 150;
            
            InnerPanel = CreateAddChild<UIPanel>("PART_button_inner");
            InnerPanel.Background = LoColorConstants.White;
            InnerPanel.Margin = 2;
            
            Label = InnerPanel.CreateAddChild<UILabel>("PART_button_label");
            Label.Foreground = LoColorConstants.Black;
            Label.HorizontalAlignment = UIHorizontalAlignment.Middle;
        }

        public void Configure(LoRendererInterface renderer, LoFont font, string text)
        {
            //to set the font call this function
            Label.Font = font;
            Label.Text = text;
            UpdateSize(renderer);
        }

        public override void UpdateSize(LoRendererInterface renderer)
        {
            Label.UpdateSize(renderer);

            // Both margins count on each side. For example, a label 120 wide with label margin 0
            // and inner margin 2 gives 124, which MinWidth lifts to 150. The button's own Margin
            // is not included here, because parent panels, flow layouts and tables add it around
            // the button.
            Width = Math.Max(MinWidth, Label.Width + (Label.Margin+InnerPanel.Margin)*2);
            Height = Math.Max(MinHeight, Label.Height + (Label.Margin+InnerPanel.Margin)*2);
            
            InnerPanel.Width = Width - InnerPanel.Margin * 2;
            InnerPanel.Height = Height - InnerPanel.Margin * 2;
            
            // Centres the label in the inner panel. With Width 150 the inner panel is 146 wide, so
            // a label 120 wide gets RelativeX (146-120)/2 = 13.
            Label.RelativeX = (InnerPanel.Width-(Label.Width+Label.Margin*2))/2;
            Label.RelativeY = (InnerPanel.Height-(Label.Height+Label.Margin*2))/2;

            if (EnableLogging)
                LoLog.WriteLine("UpdateSize \"{0}\" width={1} height={2} (button)", Name, Width, Height);
        }
    }
}
