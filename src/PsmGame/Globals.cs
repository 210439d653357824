/*
 * Holds the game's tuning constants, all set once in the static constructor and read-only outside
 * it, plus an eight-entry direction table that Sine and Cosine index to turn a direction number
 * into a one-cell x or y step.
 */
namespace PsmGame
{
	static class Globals
	{
		static Globals()
		{
			FadeInMillis = 250;
			FadeOutMillis = 250;
			FadeAmount = 0.8f;
			RockFrequency = 9;
			CoveragePoints = 100;
			MovesPoints = 200;
			SmallBonusPercent = 10;
			MediumBonusPercent = 30;
			LargeBonusPercent = 60;
			DarkBonusPercent = 50;
			RocksBonusPercent = 50;
			SessionUndos = 5;
			SessionDynamite = 3;
			SessionLights = 1;
			MaxUndos = 1000;
			MaxDynamite = 1000;
			MaxLights = 500;
			ItemPackUndos = 200;
			ItemPackDynamite = 200;
			ItemPackLights = 100;
			RecordsToKeep = 50;
			// 50 * 12 * 4 * 3 / 2 = 3600 records.
			TriggerTrimRecords = RecordsToKeep * 12 * 4 * 3 / 2;
			// Traced through Sine and Cosine, index 0 steps up one row (y decreases), 2 steps
			// right, 4 down and 6 left, with the odd indices the diagonals between them, going
			// clockwise.
			AdjacentPositionLut = new[]
			{
				0, 1,
				1, 1,
				0, -1,
				-1, -1
			};
			// The table length, 8, so direction indices run from 0 to 7.
			SinePrecision = AdjacentPositionLut.Length;
			AnalogDeadZone = 0.1f;
			PreviewBlinkMillis = 500L;
		}

		public static int FadeInMillis { get; private set; }

		public static int FadeOutMillis { get; private set; }

		public static float FadeAmount { get; private set; }

		public static int RockFrequency { get; private set; }

		public static int CoveragePoints { get; private set; }

		public static int MovesPoints { get; private set; }

		public static int SmallBonusPercent { get; private set; }

		public static int MediumBonusPercent { get; private set; }

		public static int LargeBonusPercent { get; private set; }

		public static int DarkBonusPercent { get; private set; }

		public static int RocksBonusPercent { get; private set; }

		public static int SessionUndos { get; private set; }

		public static int SessionDynamite { get; private set; }

		public static int SessionLights { get; private set; }

		public static int MaxUndos { get; private set; }

		public static int MaxDynamite { get; private set; }

		public static int MaxLights { get; private set; }

		public static int ItemPackUndos { get; private set; }

		public static int ItemPackDynamite { get; private set; }

		public static int ItemPackLights { get; private set; }

		/// <summary>
		/// 200 + 200 + 100 = 500 items.
		/// </summary>
		public static int ItemPackTotalItems
		{
			get { return ItemPackUndos + ItemPackDynamite + ItemPackLights; }
		}

		public static int RecordsToKeep { get; private set; }

		public static int TriggerTrimRecords { get; private set; }

		static int[] AdjacentPositionLut { get; set; }

		public static int SinePrecision { get; private set; }

		public static float AnalogDeadZone { get; private set; }

		public static long PreviewBlinkMillis { get; private set; }

		public static int Sine( int x )
		{
			return AdjacentPositionLut[x];
		}

		public static int Cosine( int x )
		{
			// Reads the table a quarter turn ahead: quarterTurn is 8 / 4 = 2, so Cosine(7) reads
			// index 1, giving 1, and with Sine(7) = -1 direction 7 steps to x - 1, y - 1.
			int quarterTurn = SinePrecision / 4;
			return AdjacentPositionLut[( x + quarterTurn ) % SinePrecision];
		}
	}
}
