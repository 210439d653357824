/*
 * Task base with empty virtual Start, Stop, Update and Render hooks, a task manager reference and
 * a focus flag.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Local
{
	/// <summary>
	/// Task base class.
	/// </summary>
	public class LoTaskBase : LoTaskInterface
	{
		public LoTaskManager TaskManager { get; set; }

		public bool HasFocus { get; set; }

		public virtual void Start()
		{ }

		public virtual void Stop()
		{ }

		public virtual void Update()
		{ }

		public virtual void Render()
		{ }
	}
}
