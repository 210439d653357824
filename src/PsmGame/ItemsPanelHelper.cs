/*
 * Builds a row of three ticket displays, for undo, dynamite and light, inside a parent panel and
 * later refreshes their counts. Each display is a vertical stack: a name label above an inner
 * horizontal group holding a 64x64 atlas icon and an "xN" count label. CreateItemsPanel adds the
 * row and returns it. UpdateItemsPanel takes that returned panel and finds the count labels by
 * child index. It therefore depends on the exact order in which CreateItemPanel adds children and
 * on CreateItemsPanel adding the three items in order undo, dynamite, light.
 */
using System;
using Sce.PlayStation.Core;

namespace PsmGame
{
    /// <summary>
    /// Helper class for creating and updating an item panel, i.e. the panel
    /// that contains the tickets currently in use (undos, dynamite requests
    /// and light hints).
    /// </summary>
    static class ItemsPanelHelper
    {
        /// <summary>
        /// With abbreviate set, any amount above 99 is capped in the text: 150 gives "x99+", while
        /// 99 gives "x99". Without abbreviate, 150 gives "x150".
        /// </summary>
        static string FormatLabel(int amount, bool abbreviate)
        {
            if (abbreviate && amount > 99)
            {
                return string.Format("x{0}+", 99);
            }
            return string.Format("x{0}", amount);
        }

        /// <summary>
        /// Adds one ticket display to parentPanel. The children must be added in this order (label,
        /// then an inner panel holding texture and count), because GetQuantityLabel reads them by
        /// index.
        /// </summary>
        static void CreateItemPanel(Local.UI.UIPanel parentPanel,
                                    Local.Renderer.LoRendererInterface renderer,
                                    Local.Renderer.LoTexture gameTexture,
                                    Local.Renderer.LoFont labelFont,
                                    Local.Renderer.LoFont quantityFont,
                                    int quantity,
                                    bool abbreviate,
                                    string name,
                                    string text,
                                    int atlasX, int atlasY)
        {
            var panel = parentPanel.CreateAddChild<Local.UI.UIPanel>(name + "_panel");

            var label = panel.CreateAddChild<Local.UI.UILabel>(name + "_label");
            label.Margin = 0;
            label.Configure(renderer, labelFont, text, Local.Renderer.LoColorConstants.Black);

            var inner = panel.CreateAddChild<Local.UI.UIPanel>(name + "_iq_panel");

            var texture = inner.CreateAddChild<Local.UI.UITexture>(name + "_texture");
            texture.Margin = 0;
            texture.ConfigureAtlas(renderer, gameTexture, atlasX, atlasY, 64, 64);

            var quantityLabel = inner.CreateAddChild<Local.UI.UILabel>(name + "_q_label");
            quantityLabel.Margin = 0;
            // The count label is first sized and laid out with the Globals.MaxUndos text. The real
            // quantity is only written at the end, so the sizes computed below come from the
            // MaxUndos text.
            quantityLabel.Configure(renderer, quantityFont, FormatLabel(Globals.MaxUndos, abbreviate), Local.Renderer.LoColorConstants.Black);


            var innerLayout = new Local.UI.UIFlowLayout();
            innerLayout.SetOrientation(Local.UI.UIOrientation.Horizontal);
            innerLayout.SetHorizontalAlignment(Local.UI.UIHorizontalAlignment.Middle);
            innerLayout.SetVerticalAlignment(Local.UI.UIVerticalAlignment.Middle);
            inner.Layout = innerLayout;
            // The inner group is laid out and sized before the outer panel so the outer vertical
            // layout sees its final size.
            inner.UpdateLayout(renderer, 0, 0);
            inner.UpdateSize(renderer);


            var panelLayout = new Local.UI.UIFlowLayout();
            panelLayout.SetOrientation(Local.UI.UIOrientation.Vertical);
            panelLayout.SetHorizontalAlignment(Local.UI.UIHorizontalAlignment.Middle);
            panelLayout.SetVerticalAlignment(Local.UI.UIVerticalAlignment.Middle);
            panel.Layout = panelLayout;
            panel.UpdateLayout(renderer, 0, 0);
            panel.UpdateSize(renderer);


            // Set after all layout and size calls, so this text does not change the sizes computed
            // above.
            quantityLabel.Text = FormatLabel(quantity, abbreviate);
        }

        public static Local.UI.UIPanel CreateItemsPanel(Local.UI.UIPanel parentPanel,
                                                        Local.Renderer.LoRendererInterface renderer,
                                                        Local.Renderer.LoTexture gameTexture,
                                                        Local.Renderer.LoFont labelFont,
                                                        Local.Renderer.LoFont quantityFont,
                                                        GameTickets tickets,
                                                        bool abbreviate)
        {
            var panel = parentPanel.CreateAddChild<Local.UI.UIPanel>("items_panel");

            // Icon size follows screen width against a 960-pixel base: 64 pixels at 960 wide, 32
            // at 480.
            float scale = (float)renderer.Width / 960f;
            int maxMiniIconWidthHeight = 64;
            int iconDim = (int)(maxMiniIconWidthHeight * scale);


            panel.Width = parentPanel.Width;
            // Row height is one label line plus the taller of icon and count text. For example, 20
            // + max(64, 24) = 84 on a 960-wide screen.
            panel.Height = labelFont.Size + System.Math.Max(iconDim, quantityFont.Size);



            // These calls must stay in this order, because UpdateItemsPanel reads children 0, 1
            // and 2 as undo, dynamite and light. The three calls differ only in count, name, text
            // and atlas cell.
            CreateItemPanel(panel, renderer, gameTexture,
                            labelFont, quantityFont, tickets.Undos, abbreviate, "undo", Locale.Strings.ItemUndo, 128, 192);
            CreateItemPanel(panel, renderer, gameTexture,
                            labelFont, quantityFont, tickets.Dynamite, abbreviate, "dynamite", Locale.Strings.ItemDynamite, 192, 192);
            CreateItemPanel(panel, renderer, gameTexture,
                            labelFont, quantityFont, tickets.Lights, abbreviate, "light", Locale.Strings.ItemLight, 256, 192);



            var itemsLayout = new Local.UI.UIFlowLayout();
            itemsLayout.SetHorizontalAlignment(Local.UI.UIHorizontalAlignment.Middle);
            itemsLayout.SetVerticalAlignment(Local.UI.UIVerticalAlignment.Middle);
            // The layout is assigned to the row but not run here.
            panel.Layout = itemsLayout;


            return panel;
        }


        // NB: itemPanelElement must be an item UIPanel obtained from items_panel
        // we have three of these (one per ticket kind)
        // it contains first a UILabel for the name of the ticket, and then another UIPanel
        // to group the ticket icon and number of tickets; hence this method searches
        // for a UILabel within children[1]: the UIPanel
        static Local.UI.UILabel GetQuantityLabel(Local.UI.UIElement itemPanelElement)
        {
            // The "as" casts give null when the element or its second child is not a panel, and
            // the method then returns null. The inner panel's second child is the count label
            // because the texture was added first.
            var itemPanel = itemPanelElement as Local.UI.UIPanel;
            if (itemPanel != null)
            {
                var innerPanel = itemPanel.Children[1] as Local.UI.UIPanel;
                if (innerPanel != null)
                {
                    var label = innerPanel.Children[1] as Local.UI.UILabel;
                    return label;
                }
            }
            return null;
        }

        public static void UpdateItemsPanel(Local.UI.UIPanel panel,
                                            Local.Renderer.LoRendererInterface renderer,
                                            GameTickets tickets)
        {
            // Any child count other than three throws, as does any display whose count label
            // cannot be found.
            if (panel.Children.Count != 3)
            {
                throw new Exception("Expected exactly 3 child elements");
            }


            var undosLabel = GetQuantityLabel(panel.Children[0]);
            var dynamiteLabel = GetQuantityLabel(panel.Children[1]);
            var lightLabel = GetQuantityLabel(panel.Children[2]);

            if (undosLabel == null || dynamiteLabel == null || lightLabel == null)
            {
                throw new Exception("Expected label elements");
            }


            // Counts are written as plain "xN" whatever abbreviate was at creation, so 150 shows
            // "x150" here.
            undosLabel.Text = string.Format("x{0}", tickets.Undos);
            dynamiteLabel.Text = string.Format("x{0}", tickets.Dynamite);
            lightLabel.Text = string.Format("x{0}", tickets.Lights);
        }
    }
}
