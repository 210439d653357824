/*
 * Disposable scope object whose constructor and Dispose do nothing, so wrapping code records
 * nothing.
 */
using System;

namespace Local
{
	public class LoProfileSentry : IDisposable
	{
		public LoProfileSentry(string label)
		{
		}

		public void Dispose()
		{
		}
	}
}
