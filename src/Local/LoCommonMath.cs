/*
 * Holds small shared helpers. LoLanguage reads the system language once, on first use, and maps it
 * to a LoLanguageID. LoMath turns an analog stick position into a numbered direction sector and
 * compares integers within a tolerance. LoGlobalExceptionStore keeps, under a lock, a shortened
 * copy of the latest exception's type, message and first three stack-trace lines in static
 * properties.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;

namespace Local
{
	public static class LoLanguage
	{
		static LoLanguage()
		{
			string language = SystemParameters.Language;

			// Only exact, case-sensitive matches are mapped. Any other tag, such as the same
			// language with a region not listed, or a null value, falls to Unknown.
			switch (language)
			{
				case "ja-JP":
					LanguageID = LoLanguageID.Japanese;
					break;
				case "en-US":
					LanguageID = LoLanguageID.English_US;
					break;
				case "en-GB":
					LanguageID = LoLanguageID.English_UK;
					break;
				case "fr-FR":
					LanguageID = LoLanguageID.French;
					break;
				case "es-ES":
					LanguageID = LoLanguageID.Spanish;
					break;
				case "de-DE":
					LanguageID = LoLanguageID.German;
					break;
				case "it-IT":
					LanguageID = LoLanguageID.Italian;
					break;
				case "nl-NL":
					LanguageID = LoLanguageID.Dutch;
					break;
				case "pt-PT":
					LanguageID = LoLanguageID.Portuguese;
					break;
				case "pt-BR":
					LanguageID = LoLanguageID.Portuguese_Brazil;
					break;
				case "ru-RU":
					LanguageID = LoLanguageID.Russian;
					break;
				case "ko-KR":
					LanguageID = LoLanguageID.Korean;
					break;
				case "zh-Hant":
					LanguageID = LoLanguageID.Chinese_Traditional;
					break;
				case "zh-Hans":
					LanguageID = LoLanguageID.Chinese_Simplified;
					break;
				case "fi-FI":
					LanguageID = LoLanguageID.Finnish;
					break;
				case "sv-SE":
					LanguageID = LoLanguageID.Swedish;
					break;
				case "da-DK":
					LanguageID = LoLanguageID.Danish;
					break;
				case "nb-NO":
					LanguageID = LoLanguageID.Norwegian;
					break;
				case "pl-PL":
					LanguageID = LoLanguageID.Polish;
					break;
				default:
					LanguageID = LoLanguageID.Unknown;
					break;
			}
		}

		public static LoLanguageID LanguageID { get; private set; }
	}

	public static class LoMath
	{
		/// <summary>
		/// Returns -1 unless numDirections is a positive multiple of 4 and at least one axis
		/// reaches the deadzone. Otherwise it returns a sector index in 0..numDirections-1. With 4
		/// directions, (x=1, y=0) gives 2.75π, times 2/π is 5.5, truncated to 5, and 5 % 4 = 1.
		/// (x=0, y=-1) gives 2.25π, then 4.5, then 4, and 4 % 4 = 0.
		/// </summary>
		public static int ConvertAnalogToDirection(float analogX, float analogY, float deadzone, int numDirections)
		{
			int direction = -1;

			if (numDirections > 0 && (numDirections % 4 == 0))
			{
				float absAnalogX = FMath.Abs(analogX);
				float absAnalogY = FMath.Abs(analogY);

				if (absAnalogX >= deadzone || absAnalogY >= deadzone)
				{

					int numDirectionsHalved = numDirections / 2;

					float theta = FMath.Atan2(analogY, analogX);
					// Adding 2π keeps theta positive, so the int cast truncates like a floor and
					// the modulo never sees a negative value.
					theta += 2.0f * FMath.PI;
					// The quarter turn puts the start of sector 0 on the negative Y axis. The
					// half-sector shift that follows centres each sector on its axis instead of
					// starting it there.
					theta += FMath.PI / 2.0f;
					theta += FMath.PI / numDirections;
					int thetaAsDirection = (int)(theta * numDirectionsHalved / FMath.PI);
					direction = thetaAsDirection % numDirections;
				}
			}

			return direction;
		}

		/// <summary>
		/// True when |a - b| &lt;= tolerance, for example 5 and 8 with tolerance 3. The early
		/// equality check makes equal values match even when the tolerance is negative.
		/// </summary>
		public static bool EpsilonEquals(int a, int b, int tolerance)
		{
			if (a == b)
			{
				return true;
			}

			int delta = (a - b);
			int absDelta = (delta > 0) ? delta : -delta;

			return (absDelta <= tolerance);
		}
	}

	public static class LoGlobalExceptionStore
	{
		static LoGlobalExceptionStore()
		{
			s_lock = new object();
		}

		public static string LastExceptionMessage { get; private set; }
		public static string LastExceptionLine0 { get; private set; }
		public static string LastExceptionLine1 { get; private set; }
		public static string LastExceptionLine2 { get; private set; }

		/// <summary>
		/// These are plain substring replacements, so a word is also shortened inside longer
		/// identifiers. Trim also removes a '\r' left over from splitting on '\n' alone.
		/// </summary>
		private static string ProcessExceptionLine(string line)
		{
			line = line.Replace("  at ", String.Empty);
			line = line.Replace("System", "S");
			line = line.Replace("Sce.PlayStation.Core", "S.PS.C");
			line = line.Replace("PsmGame", "P");
			line = line.Replace("Local", "L");
			line = line.Replace("ScoreboardScreen", "s");
			line = line.Replace("ButtonInputHelper", "b");
			line = line.Replace("LoScoreboardService", "ls");
			line = line.Trim();
			return line;
		}

		/// <summary>
		/// A null exception changes nothing. The three line properties are nulled first, so a
		/// shorter trace leaves no lines from the previous exception, and the lock keeps all four
		/// properties written together.
		/// </summary>
		public static void SetLastException(Exception ex)
		{
			if (ex != null)
			{
				lock (s_lock)
				{
					LastExceptionMessage = String.Format("{0}: {1}", ex.GetType(), ex.Message);
					LastExceptionLine0 = null;
					LastExceptionLine1 = null;
					LastExceptionLine2 = null;

					if (ex.StackTrace != null)
					{
						string[] stackTraceLines = ex.StackTrace.Split(new char[] { '\n' });

						if (stackTraceLines != null)
						{
							if (stackTraceLines.Length > 0)
							{
								LastExceptionLine0 = ProcessExceptionLine(stackTraceLines[0]);
							}

							if (stackTraceLines.Length > 1)
							{
								LastExceptionLine1 = ProcessExceptionLine(stackTraceLines[1]);
							}

							if (stackTraceLines.Length > 2)
							{
								LastExceptionLine2 = ProcessExceptionLine(stackTraceLines[2]);
							}
						}
					}
				}
			}
		}

		private static object s_lock;
	}
}
