/*
 * Disposable profiling scope whose constructor, Dispose and FrameSync all do nothing. Only the
 * private ratio comparison has logic.
 */
using System;

namespace Local
{
	public class LoProfileSumSentry : IDisposable
	{
		/// <summary>
		/// True when lhs / rhs lies within epsilonPercent of 1, for example 95 against 100 with 0.1
		/// gives a margin of 0.05. When rhs is zero, exact equality is required.
		/// </summary>
		private static bool EpsilonPercentEquals(float epsilonPercent, float lhs, float rhs)
		{
			if (rhs != 0.0f)
			{
				float fraction = lhs / rhs;
				float errorMargin = 1.0f - fraction;
				errorMargin = errorMargin < 0.0f ? -errorMargin : errorMargin;
				return errorMargin <= epsilonPercent;
			}
			else
			{
				return lhs == rhs;
			}
		}

		public static void FrameSync()
		{
		}

		public LoProfileSumSentry(string label)
		{
		}

		public void Dispose()
		{
		}
	}
}
