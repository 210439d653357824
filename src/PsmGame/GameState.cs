using Sce.PlayStation.Core;

using Local;
using Local.UI;
using Local.Renderer;
using Local.Sounds;

namespace PsmGame
{
	/// <summary>
	/// Encapulates all of the transitionary elements of a single game.
	/// This class itself must be the target of whatever undo method is
	/// being used.
	/// </summary>
	class GameState
	{
		/// <summary>
		/// Used only by Clone, which fills every property itself.
		/// </summary>
		GameState()
		{ }

		public GameState( int width, int height )
		{
			Score = new GameScore();
			Grid = new Grid( width, height );
		}

		public GameScore Score { get; set; }

		public Grid Grid { get; set; }

		public bool IsSelectedCellValid { get; set; }

		public int SelectedCellX { get; set; }

		public int SelectedCellY { get; set; }

		/// <summary>
		/// Deep copies score and grid so an undo history entry is never changed by later moves on
		/// the live state.
		/// </summary>
		public GameState Clone()
		{
			return new GameState
			{
				Score = this.Score.Clone(),
				Grid = this.Grid.Clone(),
				IsSelectedCellValid = this.IsSelectedCellValid,
				SelectedCellX = this.SelectedCellX,
				SelectedCellY = this.SelectedCellY,
			};
		}
	}
}
