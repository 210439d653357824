/*
 * Builds a histogram chart as a new child panel of settings.ParentPanel, with ten bars, an x-axis
 * labelled 0 to 100 in steps of 10, and a y-axis whose tick labels scale to the largest histogram
 * value. CreateGraphPanel first derives sizes from the tick-label font's measured text widths. It
 * then adds labels, axis rectangles, tick marks and bars as children at panel-relative positions,
 * and calls UpdateLayout once before returning the panel. Histogram.Values is read at indices 0 to
 * 9, so it must hold at least ten entries.
 */
using System;
using Local.Renderer;
using Local.UI;

namespace PsmGame
{
    internal static class GraphHelper
    {
        public static UIPanel CreateGraphPanel(LoRendererInterface renderer, GraphSettings settings)
        {
            var graph_panel = settings.ParentPanel.CreateAddChild<UIPanel>("graph_panel");
            graph_panel.Width = settings.PanelWidth;
            graph_panel.Height = settings.PanelHeight;

            // Every y tick label gets the fixed width of "000", so right-aligned values of up to
            // three digits line up.
            var ticklabel_label_width = renderer.GetTextWidth(settings.TickLabelFont, "000");
            // A tick line is half the font size or half a digit's width, whichever is smaller.
            var tickline_length = Math.Min(settings.TickLabelFont.Size / 2, renderer.GetTextWidth(settings.TickLabelFont, "0") / 2);
            var y_axis_width = ticklabel_label_width + tickline_length;
            // The row reserves a y-axis margin on both sides, but integer division can leave the
            // bar block narrower than the row, so the margin is recomputed to split the leftover
            // evenly. Example: PanelWidth 400, margin 38, BarPadding 2 gives row 324, bar_width
            // 28, block 320, margin 40.
            var row_width = settings.PanelWidth - y_axis_width * 2;
            var bar_width = row_width / 10 - settings.BarPadding * 2;
            var bar_block_width = (bar_width + settings.BarPadding * 2) * 10;
            y_axis_width = (settings.PanelWidth - bar_block_width) / 2;

            // The first bar starts after the margin, half the axis thickness and its own left
            // padding.
            var bar_x =
                y_axis_width +
                settings.AxisThickness / 2 +
                settings.BarPadding;

            // The heading holds the y-axis label plus half a tick-font line, so the top tick
            // label, centred on the axis top, still fits.
            var heading_height = settings.AxisLabelFont.Size + settings.TickLabelFont.Size / 2;
            // The axis gets whatever height is left after the heading, the tick lines, the x
            // tick-label row and the x-axis label row.
            var yaxis_height = settings.PanelHeight - heading_height - tickline_length - settings.TickLabelFont.Size - settings.AxisLabelFont.Size;

            var y_axis_description_label = graph_panel.CreateAddChild<UILabel>("y-axis description label");
            var ylabel_width = renderer.GetTextWidth(settings.AxisLabelFont, settings.YAxisLabel);
            y_axis_description_label.Margin = 0;
            // Centres the label over the y-axis line, clamped so it never starts left of the
            // panel.
            y_axis_description_label.RelativeX = Math.Max(0, y_axis_width - ylabel_width / 2);
            y_axis_description_label.RelativeY = 0;
            y_axis_description_label.Configure(renderer, settings.AxisLabelFont, settings.YAxisLabel, settings.AxisLabelColor);

            var x_axis_description_label = graph_panel.CreateAddChild<UILabel>("x-axis description label");
            x_axis_description_label.Margin = 0;
            x_axis_description_label.MinWidth = bar_block_width;
            x_axis_description_label.HorizontalAlignment = UIHorizontalAlignment.Middle;
            x_axis_description_label.RelativeX = y_axis_width;
            x_axis_description_label.RelativeY = heading_height + yaxis_height + tickline_length + settings.TickLabelFont.Size;
            x_axis_description_label.Configure(renderer, settings.AxisLabelFont, settings.XAxisLabel, settings.AxisLabelColor);

            // Starting at 10 keeps an empty or low histogram on a 0–10 scale, and it keeps the
            // bar-length division away from zero.
            var max_games = 10;
            foreach (var value in settings.Histogram.Values)
                max_games = Math.Max(max_games, value);

            var tick_count = 1 + yaxis_height / settings.TickLabelFont.Size;
            // Rounds up to a multiple of ten, e.g. 23 becomes 30.
            max_games = (max_games + 9) / 10 * 10;
            // Trims the interval count down to a multiple of four, e.g. 11 ticks become 9. Counts
            // below 5 would collapse to 1, so at least the two axis ends are kept.
            tick_count = 1 + ((tick_count - 1) / 4) * 4;
            tick_count = Math.Max(2, tick_count);
            for (var i = 0; i < tick_count; i++)
            {
                // The labels count upward while j counts down, so value 0 sits at the bottom of
                // the axis. With max 30 and 9 ticks the truncated values are 0, 3, 7, 11, 15, 18,
                // 22, 26, 30.
                var j = tick_count - i - 1;
                var ticklabel_label = graph_panel.CreateAddChild<UILabel>("y-axis tick label");
                ticklabel_label.Margin = 0;
                ticklabel_label.HorizontalAlignment = UIHorizontalAlignment.Right;
                ticklabel_label.MinWidth = ticklabel_label_width;
                ticklabel_label.RelativeX = y_axis_width - tickline_length - ticklabel_label_width;
                // Subtracting half the font size centres the label vertically on its tick.
                ticklabel_label.RelativeY = heading_height - settings.TickLabelFont.Size / 2 + yaxis_height * j / (tick_count - 1);
                ticklabel_label.Configure(renderer, settings.TickLabelFont, string.Format("{0}", i * max_games / (tick_count - 1)), settings.TickLabelColor);
            }

            var max_coverage = 100;
            var xtick_count = 11;
            for (var i = 0; i < xtick_count; i++)
            {
                var ticklabel_label = graph_panel.CreateAddChild<UILabel>("x-axis tick label");
                ticklabel_label.Margin = 0;
                ticklabel_label.HorizontalAlignment = UIHorizontalAlignment.Middle;
                ticklabel_label.MinWidth = ticklabel_label_width;
                // Label i is centred on the left edge of bar slot i, so ten slots get eleven
                // labels.
                ticklabel_label.RelativeX = (y_axis_width - ticklabel_label_width / 2) +
                    ((bar_width + settings.BarPadding * 2) * i);
                ticklabel_label.RelativeY = heading_height + yaxis_height + tickline_length;
                ticklabel_label.Configure(renderer, settings.TickLabelFont, string.Format("{0}", i * max_coverage / (xtick_count - 1)), settings.TickLabelColor);
            }

            var y_axis_rect = graph_panel.CreateAddChild<UIRectangle>("y-axis line");
            y_axis_rect.Configure(
                y_axis_width,
                heading_height,
                settings.AxisThickness,
                yaxis_height,
                settings.AxisColor);

            var x_axis_rect = graph_panel.CreateAddChild<UIRectangle>("x-axis line");
            // The line lies inside the bottom of the y-axis span and is widened by the tick
            // thickness so the last tick mark meets it.
            x_axis_rect.Configure(
                y_axis_width,
                heading_height + yaxis_height - settings.AxisThickness,
                bar_block_width + settings.TickThickness,
                settings.AxisThickness,
                settings.AxisColor);

            // Tick marks start at index 1 because the y-axis line already marks 0. Each one is
            // drawn upward from the x-axis line.
            for (var i = 1; i < xtick_count; i++)
            {
                var tick_rect = graph_panel.CreateAddChild<UIRectangle>("x-axis tick mark");
                tick_rect.Configure(
                    y_axis_width + (bar_width + settings.BarPadding * 2) * i,
                    heading_height + yaxis_height - settings.AxisThickness - settings.TickLength,
                    settings.TickThickness,
                    settings.TickLength,
                    settings.TickColor);
            }

            for (var i = 0; i < 10; i++)
            {
                var color = settings.BarColor;
                var count = settings.Histogram.Values[i];
                // Empty buckets get no rectangle at all.
                if (count == 0)
                    continue;

                // Bar height is proportional to the rounded maximum, e.g. count 12, axis height
                // 200, max 30 gives 80. Each bar grows upward from the x-axis line.
                var len = count * yaxis_height / max_games;
                if (i == settings.BarIndexToHighlight)
                    color = settings.HighlightedBarColor;

                var rect = graph_panel.CreateAddChild<UIRectangle>("bar");
                rect.Configure(
                    bar_x + (bar_width + settings.BarPadding * 2) * i,
                    heading_height + yaxis_height - settings.AxisThickness - len,
                    bar_width,
                    len,
                    color);
            }

            graph_panel.UpdateLayout(renderer, 0, 0);
            return graph_panel;
        }
    }
}
