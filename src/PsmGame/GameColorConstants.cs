using Local.Renderer;
using Local.UI;

namespace PsmGame
{
	/// <summary>
	/// The game's own colours, RGBA from 0 to 1 like LoColorConstants, and the button colour
	/// schemes.
	/// </summary>
	static class GameColorConstants
	{
		public static readonly float[] LightPastelBlue = { 0.75f, 0.85f, 1, 1 };
		public static readonly float[] LightPastelYellow = { 1, 1, 0.75f, 1 };
		public static readonly float[] DarkPastelYellow = { 0.8f, 0.7f, 0.3f, 1 };

		/// <summary>
		/// The plain scheme a UIButton is created with: black text on white in a black frame.
		/// </summary>
		public static void ResetButtonColors( UIButton button )
		{
			SetButtonColors( button, LoColorConstants.White, LoColorConstants.Black );
		}

		/// <summary>
		/// Marks the chosen option: white text on black, in the same black frame.
		/// </summary>
		public static void HighlightButtonColors( UIButton button )
		{
			SetButtonColors( button, LoColorConstants.Black, LoColorConstants.White );
		}

		/// <summary>
		/// Marks the suggested button: black text on light blue.
		/// </summary>
		public static void HintButtonColors( UIButton button )
		{
			SetButtonColors( button, LightPastelBlue, LoColorConstants.Black );
		}

		static void SetButtonColors( UIButton button, float[] inner, float[] text )
		{
			button.InnerPanel.Background = inner;
			button.Label.Foreground = text;
		}
	}
}
