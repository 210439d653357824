/*
 * Timer whose methods do nothing. Current always returns 0, and Average and Peak stay 0 because
 * nothing here sets them.
 */
using Sce.PlayStation.Core;

namespace Local
{
	public class LoProfileTimer
	{
		public LoProfileTimer()
		{
		}

		public float Current { get { return 0.0f; } }

		public float Average { get; private set; }

		public float Peak { get; private set; }

		public void Begin()
		{
		}

		public void End()
		{
		}

		public void Update()
		{
		}
	}
}
