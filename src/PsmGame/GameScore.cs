namespace PsmGame
{
	/// <summary>
	/// The score of one game; GameScoreFactory.UpdateScore fills it.
	/// </summary>
	class GameScore
	{
		/// <summary>
		/// Percent of the cells that can be covered (all but rocks) that are taken.
		/// </summary>
		public int Coverage { get; set; }

		public int CoveragePoints { get; set; }

		public int SizeBonusPoints { get; set; }

		public int DarkBonusPoints { get; set; }

		public int RocksBonusPoints { get; set; }

		public int Moves { get; set; }

		public int MovesPoints { get; set; }

		public int TotalPoints { get; set; }

		/// <summary>
		/// All members are values, so a member-wise copy is a deep copy.
		/// </summary>
		public GameScore Clone()
		{
			return (GameScore)MemberwiseClone();
		}
	}

	/// <summary>
	/// Scores a game with the stage's bonuses. Each bonus adds its percent of the points above it:
	/// coverage points, then the size bonus, then Lights Out, then Cave In; the moves points are
	/// added last.
	/// </summary>
	class GameScoreFactory
	{
		bool m_enableDarkness;

		bool m_enableRocks;

		public int SizeBonusPercent { get; private set; }

		public int DarkBonusPercent { get; private set; }

		public int RocksBonusPercent { get; private set; }

		public void Configure( StageSettings stageSettings )
		{
			switch ( stageSettings.StageID )
			{
				case StageID.Medium:	SizeBonusPercent = Globals.MediumBonusPercent;	break;
				case StageID.Large:		SizeBonusPercent = Globals.LargeBonusPercent;	break;
				default:				SizeBonusPercent = Globals.SmallBonusPercent;	break;
			}

			DarkBonusPercent = Globals.DarkBonusPercent;
			RocksBonusPercent = Globals.RocksBonusPercent;
			m_enableDarkness = stageSettings.EnableDarkness;
			m_enableRocks = stageSettings.EnableRocks;
		}

		/// <summary>
		/// Adds moves to the score and recomputes everything else from the grid.
		/// </summary>
		public void UpdateScore( GameScore score, Grid grid, int moves )
		{
			int cells = 0;
			int takenCells = 0;

			for ( int y = 0; y < grid.Height; ++y )
			{
				for ( int x = 0; x < grid.Width; ++x )
				{
					GridCell cell = grid.GetCell( x, y );

					if ( !cell.IsRock )
					{
						++cells;

						if ( cell.IsTaken )
						{
							++takenCells;
						}
					}
				}
			}

			score.Moves += moves;
			score.Coverage = ( cells != 0 ) ? takenCells * 100 / cells : 0;
			score.CoveragePoints = score.Coverage * Globals.CoveragePoints;

			int points = score.CoveragePoints;
			score.SizeBonusPoints = points * SizeBonusPercent / 100;
			points += score.SizeBonusPoints;
			score.DarkBonusPoints = m_enableDarkness ? points * DarkBonusPercent / 100 : 0;
			points += score.DarkBonusPoints;
			score.RocksBonusPoints = m_enableRocks ? points * RocksBonusPercent / 100 : 0;
			points += score.RocksBonusPoints;

			score.MovesPoints = score.Moves * Globals.MovesPoints;
			score.TotalPoints = points + score.MovesPoints;
		}
	}
}
