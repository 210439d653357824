/*
 * Disposable scope object whose constructor and Dispose do nothing, so wrapping code records
 * nothing.
 */
using System;

namespace Local
{
	public class LoProfileAverageSentry : IDisposable
	{
		public LoProfileAverageSentry(string label)
		{
		}

		public void Dispose()
		{
		}
	}
}
