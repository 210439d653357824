using Local.Renderer;
using Local.UI;

namespace PsmGame
{
	/// <summary>
	/// What GraphHelper.CreateGraphPanel draws: the caller sets the panel, sizes, histogram,
	/// highlighted bar and fonts; the labels, metrics and colours are fixed here. The graph is
	/// drawn over the dark results overlay, so it is light on dark.
	/// </summary>
	class GraphSettings
	{
		public GraphSettings()
		{
			BarPadding = 4;
			AxisThickness = 2;
			TickThickness = 2;
			TickLength = 6;
			AxisLabelColor = LoColorConstants.White;
			TickLabelColor = LoColorConstants.LightGray;
			AxisColor = LoColorConstants.White;
			TickColor = LoColorConstants.White;
			BarColor = GameColorConstants.LightPastelBlue;
			HighlightedBarColor = GameColorConstants.LightPastelYellow;
		}

		public UIPanel ParentPanel { get; set; }

		public int PanelWidth { get; set; }

		public int PanelHeight { get; set; }

		public GameStatsCoverageHistogram Histogram { get; set; }

		public int BarIndexToHighlight { get; set; }

		public LoFont TickLabelFont { get; set; }

		public LoFont AxisLabelFont { get; set; }

		public string XAxisLabel { get { return Locale.Strings.ResultsGraphPercentCoverage; } }

		public string YAxisLabel { get { return Locale.Strings.ResultsGraphNumberOfGames; } }

		public int BarPadding { get; private set; }

		public int AxisThickness { get; private set; }

		public int TickThickness { get; private set; }

		public int TickLength { get; private set; }

		public float[] AxisLabelColor { get; private set; }

		public float[] TickLabelColor { get; private set; }

		public float[] AxisColor { get; private set; }

		public float[] TickColor { get; private set; }

		public float[] BarColor { get; private set; }

		public float[] HighlightedBarColor { get; private set; }
	}
}
