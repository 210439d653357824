namespace PsmGame
{
	/// <summary>
	/// The stage being played: filled by StageSettingsHelper.MakeStage, with the Lights Out and
	/// Cave In choices set by the stage select menu.
	/// </summary>
	class StageSettings
	{
		public StageID StageID { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }

		public int LowerNumber { get; set; }

		public int UpperNumber { get; set; }

		public bool EnableDarkness { get; set; }

		public bool EnableRocks { get; set; }

		/// <summary>
		/// Cells within this distance of the selected cell are cleared by dynamite.
		/// </summary>
		public int DynamiteRange { get; set; }

		/// <summary>
		/// With Lights Out, numbers are seen within this distance of the selected cell.
		/// </summary>
		public int NumberVisibleRange { get; set; }

		/// <summary>
		/// With Lights Out, cells are seen within this distance of the selected cell.
		/// </summary>
		public int TunnelVisibleRange { get; set; }
	}

	static class StageSettingsHelper
	{
		/// <summary>
		/// Sets the size, number range and ranges of a stage; the modifiers are left as they are.
		/// </summary>
		public static void MakeStage( StageID stageID, StageSettings stageSettings )
		{
			stageSettings.StageID = stageID;
			stageSettings.LowerNumber = 1;

			switch ( stageID )
			{
				case StageID.Small:
					SetStage( stageSettings, 8, 3, 2, 3, 2 );
					break;

				case StageID.Medium:
					SetStage( stageSettings, 12, 4, 2, 3, 2 );
					break;

				case StageID.Large:
					SetStage( stageSettings, 16, 5, 3, 4, 3 );
					break;
			}
		}

		static void SetStage( StageSettings stageSettings, int size, int upperNumber, int numberVisibleRange, int tunnelVisibleRange, int dynamiteRange )
		{
			stageSettings.Width = size;
			stageSettings.Height = size;
			stageSettings.UpperNumber = upperNumber;
			stageSettings.NumberVisibleRange = numberVisibleRange;
			stageSettings.TunnelVisibleRange = tunnelVisibleRange;
			stageSettings.DynamiteRange = dynamiteRange;
		}
	}
}
