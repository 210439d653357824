/*
 * Core types shared by the Local layer: language codes, the contract a task implements so a task
 * manager can start, stop, update, render and focus it, a per-touch record carrying the platform's
 * TouchStatus, and an internal three-layer task ordering.
 */
using Sce.PlayStation.Core.Input;

namespace Local
{
	public enum LoLanguageID
	{
		Unknown = 0,
		Japanese = 1,
		English_US = 2,
		English_UK = 3,
		French = 4,
		Spanish = 5,
		German = 6,
		Italian = 7,
		Dutch = 8,
		Portuguese = 9,
		Portuguese_Brazil = 10,
		Russian = 11,
		Korean = 12,
		Chinese_Traditional = 13,
		Chinese_Simplified = 14,
		Finnish = 15,
		Swedish = 16,
		Danish = 17,
		Norwegian = 18,
		Polish = 19,
	} // enum LoLanguageID

	public interface LoTaskInterface
	{
		LoTaskManager TaskManager { set; }
		bool HasFocus { set; }

		void Start();
		void Stop();
		void Update();
		void Render();
	} // interface LoTaskInterface

	public struct LoTouchData
	{
		public bool Skip;
		public int ID;
		public TouchStatus Status;
		public int X;
		public int Y;
	} // struct LoTouchData

	internal enum TaskType
	{
		Background = 0,
		Main = 1,
		Foreground = 2,
	} // enum TaskType
} // namespace Local
