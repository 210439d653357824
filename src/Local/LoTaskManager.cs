using System;
using System.Linq;

namespace Local
{
	/// <summary>
	/// Holds a layer's running task and one pending change, applied later by ChangeTasks.
	/// </summary>
	class TaskContext
	{
		public LoTaskInterface m_task;
		public LoTaskInterface m_nextTask;
		public bool m_changeTaskRequested;
	}

	public class LoTaskManager
	{
		// These values are used to initialize arrays that will contain tasks
		// - the amount of tasks that can be registered with the system
		// - and the number of types of tasks (stacked one onto another in a context)
		// They will also hardlimit the amount of memory used for these arrays
		// These arrays are all used to implement the LoTaskManager class
		
		// When increasing these capacities, this could have an impact on
		// performance of the system
		
		private LoTaskInterface[] m_tasks;
		private TaskContext[] m_contexts;

		/// <summary>
		/// Three layers: 0 background, 1 main, 2 foreground.
		/// </summary>
		private readonly int c_maxTaskTypes = 3;

		public LoTaskManager()
		{
			// This member represents the maximum number of tasks that can be handled by this instance of the LoTaskManager
			int maxTasks = 32;

			m_tasks = new LoTaskInterface[maxTasks];
			m_contexts = new TaskContext[c_maxTaskTypes];

			for (int i = 0; i < m_contexts.Length; ++i)
			{
				m_contexts[i] = new TaskContext();
				m_contexts[i].m_task = null;
				m_contexts[i].m_nextTask = null;
				m_contexts[i].m_changeTaskRequested = false;
			}
		}

		/// <summary>
		/// The task ID that stands for no task.
		/// </summary>
		public static int NullTask { get { return -1; } }


		/// <summary>
		/// This method is used to register a new task with the task manager.
		/// </summary>
		public void RegisterTask(int taskId, LoTaskInterface task)
		{
			// Out-of-range IDs are ignored silently; registering an ID again replaces the earlier
			// task.
			if (taskId >= 0 && taskId < m_tasks.Length)
			{
				m_tasks[taskId] = task;
			}
		}

		/// <summary>
		/// This method requests a task change on the background context.
		/// Tasks are changed during ChangeTasks.
		/// </summary>
		/// <param name="taskId">
		/// A <see cref="System.Int32"/>
		/// </param>		
		public void ChangeBackgroundTask(int taskId)
		{
			ChangeTask((int)TaskType.Background, taskId);
		}
		
		/// <summary>
		/// This method requests a task change on the main context.
		/// Tasks are changed during ChangeTasks.
		/// </summary>
		/// <param name="taskId">
		/// A <see cref="System.Int32"/>
		/// </param>
		public void ChangeMainTask(int taskId)
		{
			ChangeTask((int)TaskType.Main, taskId);
		}
		
		/// <summary>
		/// This method requests a task change on the foreground context.
		/// Tasks are changed during ChangeTasks.
		/// </summary>
		/// <param name="taskId">
		/// A <see cref="System.Int32"/>
		/// </param>
		public void ChangeForegroundTask(int taskId)
		{
			ChangeTask((int)TaskType.Foreground, taskId);
		}
		
		/// <summary>
		/// This method sets up a task change.
		/// Tasks are changed during ChangeTasks.
		/// </summary>
		/// <param name="taskType">
		/// A <see cref="System.Int32"/>
		/// This value is in the range [0 - c_maxTaskTypes)
		/// </param>
		/// <param name="taskId">
		/// A <see cref="System.Int32"/>
		/// </param>
		private void ChangeTask(int taskType, int taskId)
		{
			LoTaskInterface nextTask = null;

			// NullTask clears the layer; an unregistered ID throws at request time rather than
			// during ChangeTasks.
			if (taskId == NullTask)
			{
				nextTask = null;
			}
			else if (taskId >= 0 && taskId < m_tasks.Length && m_tasks[taskId] != null)
			{
				nextTask = m_tasks[taskId];
			}
			else
			{
				throw new Exception(String.Format("Unrecognised task ID {0} (type={1})", taskId, taskType));
			}

			TaskContext context = m_contexts[taskType];
			// A later request before ChangeTasks overwrites the earlier one; only the last request
			// takes effect.
			context.m_nextTask = nextTask;
			context.m_changeTaskRequested = true;
		}

		/// <summary>
		/// This method clears all tasks on all contexts.
		/// Changes are applied during ChangeTasks
		/// </summary>
		public void ClearTasks()
		{
			ChangeBackgroundTask(NullTask);
			ChangeMainTask(NullTask);
			ChangeForegroundTask(NullTask);
			// Applied at once, so every running task is stopped before this returns.
			ChangeTasks();
		}

		/// <summary>
		/// Changes the task on a context.
		/// ChangeTask must have been called before.
		/// </summary>
		public void ChangeTasks()
		{
			bool anyChangesMade = false;

			foreach (TaskContext context in m_contexts)
			{
				if (context.m_changeTaskRequested)
				{
					context.m_changeTaskRequested = false;
					anyChangesMade = true;

					// The old task stops before the new one starts, and the manager is set before
					// Start so Start can queue further changes.
					if (context.m_task != null)
					{
						context.m_task.Stop();
					}

					context.m_task = context.m_nextTask;
					context.m_nextTask = null;

					if (context.m_task != null)
					{
						context.m_task.TaskManager = this;
						context.m_task.Start();
					}
				}
			}

			// If any task changes are made then we need to
			// manage which tasks have the HasFocus flag
			// so that tasks know if they had focus taken away.
			if (anyChangesMade)
			{
				// Only the topmost occupied layer has focus; for example, main and foreground both
				// running gives focus to foreground only.
				for (int i = 0; i < m_contexts.Length; ++i)
				{
					TaskContext context = m_contexts[i];
					if (context.m_task != null)
					{
						bool hasFocus = true;
						
						for (int j = i + 1; j < m_contexts.Length; ++j)
						{
							TaskContext nextContext = m_contexts[j];
							if (nextContext.m_task != null)
							{
								hasFocus = false;
								break;
							}
						}
						
						context.m_task.HasFocus = hasFocus;
					}
				}
			}
		}
		
		/// <summary>
		/// This method updates all contexts' current task.
		/// </summary>
		public void Update()
		{
			// Runs back to front, background first, so later layers see this frame's earlier
			// changes.
			foreach (TaskContext context in m_contexts)
			{
				if (context.m_task != null)
				{
					context.m_task.Update();
				}
			}
		}

		/// <summary>
		/// This method renders contexts, from the background context
		/// to the foreground context.
		/// </summary>
		public void Render()
		{
			foreach (TaskContext context in m_contexts)
			{
				if (context.m_task != null)
				{
					context.m_task.Render();
				}
			}
		}
	}
}
