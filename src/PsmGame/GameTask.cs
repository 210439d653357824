/*
 * Runs one round of a grid puzzle: ResetGame lays out the screen from the stage settings and fills
 * a shuffled grid of numbers and rocks, Update turns pad or touch input into a start cell and
 * moves, and Render draws the grid, previews, score and side bar. A move goes from the selected
 * cell toward one of its eight neighbours for as many cells as that neighbour's number, taking
 * each cell it crosses. Each move or dynamite use pushes the previous GameState onto a history
 * list, which Undo pops. Initialise must run before Start, because Start resets the game from the
 * settings, renderer and context stored there. Spending an undo, dynamite or light lowers both the
 * session inventory and the owned tickets, and the end of a game records stats, saves the profile
 * and switches to the results task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

using Local;
using Local.UI;
using Local.Renderer;
using Local.Sounds;

namespace PsmGame
{
	/// <summary>
	/// Task that runs a game.
	/// </summary>
	class GameTask : LoTaskBase
	{
		LoRendererInterface m_renderer;

		LoSoundSystemInterface m_soundSystem;

		GameContext m_gameContext;

		GameResources m_resources;

		GameRendererInterface m_gameRenderer;

		StageSettings m_stageSettings;

		GameStats m_gameStats;

		/// <summary>
		/// Source of randomness.
		/// </summary>
		Random m_random;

		GameScoreFactory m_scoreFactory;

		GameSessionInventory m_inventory;

		/// <summary>
		/// Null before ResetGame and after Stop, so Update and Render need a game to have been
		/// reset first.
		/// </summary>
		GameState m_state;

		/// <summary>
		/// Earlier states, oldest first; Move and UseDynamite append, and Undo takes the last
		/// entry.
		/// </summary>
		List<GameState> m_stateHistory;

		/// <summary>
		/// Set by UseLight and cleared only by ResetGame; while set, ReallyUpdateCellVisibilities
		/// doubles the visible ranges.
		/// </summary>
		bool m_usingLight;

		bool m_isUseLightDialogVisible;

		/// <summary>
		/// Time since the light dialog opened; Render divides it by PreviewBlinkMillis to get the
		/// blink phase.
		/// </summary>
		Stopwatch m_lightBlinkTimer;

		bool m_isUseDynamiteDialogVisible;

		/// <summary>
		/// Cached result of a successful CanUseDynamite trial: a cloned state with the blast
		/// already applied, which UseDynamite installs. Move, Undo and ResetGame discard it because
		/// it was built from the board as it stood before them.
		/// </summary>
		GameState m_postDynamiteState;

		Stopwatch m_dynamiteBlinkTimer;

		LoFont m_cellFont;

		/// <summary>
		/// Pixel size of a cell; together with m_cellSpacing it gives the pitch used by both the
		/// layout and TouchToCell.
		/// </summary>
		int m_cellSize;

		int m_cellSpacing;

		/// <summary>
		/// Pixel position of the grid's top-left corner, computed by Configure.
		/// </summary>
		int m_gridRenderXOffset;

		int m_gridRenderYOffset;

		/// <summary>
		/// Cell outlined by Render; set from the stick or a touch and cleared when no input is
		/// used.
		/// </summary>
		bool m_hasHighlightedCell;

		int m_highlightedCellX;

		int m_highlightedCellY;

		int m_infoBarHeight;

		int m_sideBarWidth;

		/// <summary>
		/// Covers the whole side bar column and is tested before the individual buttons.
		/// </summary>
		LoHitTestRectangle m_sideBarHitTest;

		LoHitTestRectangle m_sideBarHelpButton;

		LoHitTestRectangle m_sideBarUndoButton;

		LoHitTestRectangle m_sideBarLanternButton;

		LoHitTestRectangle m_sideBarDynamiteButton;

		bool m_gameover;

		/// <summary>
		/// Set when the last move leaves no moves; the next Update turns it into m_gameover through
		/// OnReallyGameover.
		/// </summary>
		bool m_gameoverFrameDelay;

		/// <summary>
		/// Per-game counts passed to the stats; ResetGame zeroes them.
		/// </summary>
		uint m_undosUsed;

		uint m_dynamiteUsed;

		uint m_lightsUsed;

		Stopwatch m_gameTimer;

		public GameTask()
		{ }

		public GameState State
		{
			get { return m_state; }
		}

		public GameScoreFactory ScoreFactory
		{
			get { return m_scoreFactory; }
		}

		/// <summary>
		/// Stores the renderer, sound system and context objects and creates fresh helpers, history
		/// and timers; the state stays null until ResetGame.
		/// </summary>
		public void Initialise( LoRendererInterface renderer, LoSoundSystemInterface soundSystem, GameContext gameContext )
		{
			m_renderer = renderer;
			m_soundSystem = soundSystem;
			m_gameContext = gameContext;
			m_resources = gameContext.GameResources;
			m_gameRenderer = gameContext.GameRenderer;
			m_stageSettings = gameContext.StageSettings;
			m_gameStats = gameContext.GameStats;
			m_random = new Random();
			m_scoreFactory = new GameScoreFactory();
			m_inventory = new GameSessionInventory();
			m_state = null;
			m_stateHistory = new List<GameState>();
			m_lightBlinkTimer = new Stopwatch();
			m_postDynamiteState = null;
			m_dynamiteBlinkTimer = new Stopwatch();
			m_gameTimer = new Stopwatch();
		}

		/// <summary>
		/// Drops the references, so Initialise has to run again before the task can be started.
		/// </summary>
		public void Shutdown()
		{
			m_renderer = null;
			m_soundSystem = null;
			m_gameContext = null;
			m_resources = null;
			m_gameRenderer = null;
			m_stageSettings = null;
			m_gameStats = null;
			m_random = null;
			m_scoreFactory = null;
			m_inventory = null;
			m_state = null;
			m_stateHistory = null;
			m_lightBlinkTimer = null;
			m_postDynamiteState = null;
			m_dynamiteBlinkTimer = null;
		}

		/// <summary>
		/// Lays out the right-hand column: help at the top, then undo, dynamite and lantern, each a
		/// square of side m_sideBarWidth, stepped down by one and a half widths. With a width of 64
		/// the buttons start at y 0, 96, 192 and 288. Needs m_sideBarWidth, so Configure calls it
		/// after computing that.
		/// </summary>
		void GenerateSideBar()
		{
			var buttonX = m_renderer.Width - m_sideBarWidth;
			var buttonY = 0;

			m_sideBarHitTest = new LoHitTestRectangle( buttonX, buttonY, m_sideBarWidth, m_renderer.Height - buttonY );

			m_sideBarHelpButton = new LoHitTestRectangle( buttonX, buttonY, m_sideBarWidth, m_sideBarWidth );

			buttonY += m_sideBarWidth * 3 / 2;

			m_sideBarUndoButton = new LoHitTestRectangle( buttonX, buttonY, m_sideBarWidth, m_sideBarWidth );

			buttonY += m_sideBarWidth * 3 / 2;

			m_sideBarDynamiteButton = new LoHitTestRectangle( buttonX, buttonY, m_sideBarWidth, m_sideBarWidth );

			buttonY += m_sideBarWidth * 3 / 2;

			m_sideBarLanternButton = new LoHitTestRectangle( buttonX, buttonY, m_sideBarWidth, m_sideBarWidth );
		}

		/// <summary>
		/// Clamps the number range so the smaller grid side can hold the largest step: for a 10 by
		/// 6 grid maxDifference is 5, so a lower number of 0 becomes 1 and an upper number of 8
		/// becomes 5, and the upper number is never below the lower.
		/// </summary>
		public void Configure()
		{
			int maxDifference = Math.Min(
				m_stageSettings.Height - 1,
				m_stageSettings.Width - 1
				);

			m_stageSettings.LowerNumber = Math.Max(
				1,
				Math.Min( m_stageSettings.LowerNumber, maxDifference )
				);

			m_stageSettings.UpperNumber = Math.Max(
				m_stageSettings.LowerNumber,
				Math.Min( m_stageSettings.UpperNumber, maxDifference )
				);

			m_stageSettings.Width = Math.Max( m_stageSettings.Width, 1 );
			m_stageSettings.Height = Math.Max( m_stageSettings.Height, 1 );

			m_cellFont = m_resources.LittleBoldFont;
			m_cellSize = m_cellFont.Size;
			m_cellSpacing = 2;
			m_infoBarHeight = m_resources.LittleFont.Size * 4 / 3;
			// 64 pixels on a 960-wide screen, scaled down on narrower ones: 480 gives 32.
			m_sideBarWidth = Math.Min(
				64,
				64 * m_renderer.Width / 960
				);

			GenerateSideBar();

			int screenBorder = 1;

			// Space left for the grid after the side bar, one cell gap and a one-pixel border on
			// each side; at 960 wide with a 64 side bar that is 960 - 64 - 2 - 2 = 892.
			int gridAvailableWidth = m_renderer.Width
				- m_sideBarWidth
				- m_cellSpacing
				- ( screenBorder * 2 )
				;

			int gridAvailableHeight = m_renderer.Height
				- m_infoBarHeight
				- m_cellSpacing
				- ( screenBorder * 2 )
				;

			// fit the entire grid by adjusting cell size
			int maxCellSizeForScreenWidth = gridAvailableWidth / m_stageSettings.Width - m_cellSpacing;
			// For 10 columns, 892 / 10 - 2 = 87; the chosen size is the smaller axis fit, but
			// never below the font size already in m_cellSize.
			int maxCellSizeForScreenHeight = gridAvailableHeight / m_stageSettings.Height - m_cellSpacing;
			m_cellSize = Math.Max( m_cellSize, Math.Min( maxCellSizeForScreenWidth, maxCellSizeForScreenHeight ) );

			// resulting grid render size
			int gridRenderWidth = m_stageSettings.Width * ( m_cellSize + m_cellSpacing ) - m_cellSpacing; // must remove unused cell padding
			// n cells carry n - 1 gaps: 10 cells of 87 give 10 * 89 - 2 = 888 pixels.
			int gridRenderHeight = m_stageSettings.Height * ( m_cellSize + m_cellSpacing ) - m_cellSpacing; // must remove unused cell padding

			// Centres the grid in the space left; with 892 and 888 the x offset is 1 + 2 = 3, and
			// the y offset also skips the info bar.
			m_gridRenderXOffset = screenBorder + ( gridAvailableWidth - gridRenderWidth ) / 2;
			m_gridRenderYOffset = screenBorder + m_infoBarHeight + ( gridAvailableHeight - gridRenderHeight ) / 2;

			// The renderer gets the same sizes TouchToCell uses, so taps map onto the cells as
			// drawn.
			m_gameRenderer.CellSize = m_cellSize;
			m_gameRenderer.CellSpacing = m_cellSpacing;
			m_gameRenderer.CellFont = m_cellFont;
			m_gameRenderer.InfoBarHeight = m_infoBarHeight;
			m_gameRenderer.SideBarWidth = m_sideBarWidth;
		}

		public override void Start()
		{
			ResetGame();
		}

		/// <summary>
		/// After this Update and Render have no state until Start runs ResetGame again.
		/// </summary>
		public override void Stop()
		{
			m_state = null;
			m_stateHistory.Clear();
		}

		public void ResetGame()
		{
			// Configure runs first because it clamps the width, height and number range used by
			// the score factory and the grid below.
			Configure();
			m_scoreFactory.Configure( m_stageSettings );

			// inventory

			m_inventory.Undos = Globals.SessionUndos;
			// Dynamite is granted only on stages with rocks and lights only on dark stages.
			m_inventory.Dynamite = m_stageSettings.EnableRocks ? Globals.SessionDynamite : 0;
			m_inventory.Lights = m_stageSettings.EnableDarkness ? Globals.SessionLights : 0;

			// can't exceed what is actually owned

			m_inventory.Undos = Math.Min( m_inventory.Undos, m_gameContext.GameTickets.Undos );
			m_inventory.Dynamite = Math.Min( m_inventory.Dynamite, m_gameContext.GameTickets.Dynamite );
			m_inventory.Lights = Math.Min( m_inventory.Lights, m_gameContext.GameTickets.Lights );

			// grid

			m_postDynamiteState = null;
			m_state = new GameState( m_stageSettings.Width, m_stageSettings.Height );
			m_stateHistory.Clear();

			// create random numbers for grid cells

			int gridSize = m_stageSettings.Width * m_stageSettings.Height;
			int[] cellValues = new int[gridSize];

			// populate a list of valid values

			int moduloRange = Math.Max( 1, 1 + m_stageSettings.UpperNumber - m_stageSettings.LowerNumber ); // range of repeating numbers

			for ( int i = 0; i < gridSize; ++i )
			{
				cellValues[i] = m_stageSettings.LowerNumber + i % moduloRange;
			}

			// blend rocks in

			if ( ( m_stageSettings.EnableRocks ) && ( Globals.RockFrequency != 0 ) )
			{
				for ( int i = 0; i < gridSize; ++i )
				{
					if ( ( i % Globals.RockFrequency ) == 0 )
					{
						cellValues[i] = int.MaxValue;
					}
				}
			}

			// shuffle our list

			for ( int i = 0; i < gridSize; ++i )
			{
				// Swaps each position with a random index in the whole array; Random.Next is never
				// negative, so the modulo stays in range.
				int index2 = m_random.Next() % gridSize;
				int tempValue = cellValues[index2];
				cellValues[index2] = cellValues[i];
				cellValues[i] = tempValue;
			}

			// set up grid

			for ( int i = 0; i < gridSize; ++i )
			{
				// Row-major layout: with a width of 10, index 23 goes to cell (3, 2).
				int cellX = i % m_stageSettings.Width;
				int cellY = i / m_stageSettings.Width;
				var cell = m_state.Grid.GetCell( cellX, cellY );

				InitialiseCell( cell, cellValues[i] );
			}

			// state

			m_usingLight = false;
			UpdateCellVisibilities();

			m_gameover = false;
			m_gameoverFrameDelay = false;
			m_undosUsed = 0;
			m_dynamiteUsed = 0;
			m_lightsUsed = 0;
			// Restarted so OnReallyGameover can report the whole game's length in seconds.
			m_gameTimer.Reset();
			m_gameTimer.Start();
		}

		/// <summary>
		/// int.MaxValue is the rock marker; rocks are created taken, so IsCellValidAndNotTaken
		/// rejects them as move targets and as cells on a path.
		/// </summary>
		void InitialiseCell( GridCell cell, int number )
		{
			if ( number == int.MaxValue )
			{
				cell.Number = number;
				cell.IsTaken = true;
				cell.IsRock = true;
			}
			else
			{
				cell.Number = number;
				cell.IsTaken = false;
				cell.IsRock = false;
			}
		}

		void ConsumeCell( GridCell cell )
		{
			cell.IsTaken = true;
		}

		/// <summary>
		/// Move passes 1 and UseDynamite passes 0, so a blast changes the score without counting as
		/// a move.
		/// </summary>
		void UpdateScore( int moves )
		{
			m_scoreFactory.UpdateScore( m_state.Score, m_state.Grid, moves );
		}

		/// <summary>
		/// Converts a screen point to a cell by subtracting the grid offset and dividing by the
		/// cell pitch; gap pixels belong to the cell on their left or above. With an x offset of 3
		/// and a pitch of 89, x 200 gives 197 / 89 = column 2. The negative test comes first
		/// because integer division truncates toward zero, so -5 / 89 would otherwise give column
		/// 0. cellX and cellY are left unchanged when it returns false.
		/// </summary>
		bool TouchToCell( int touchX, int touchY, ref int cellX, ref int cellY )
		{
			int normalisedX = touchX - m_gridRenderXOffset;
			int normalisedY = touchY - m_gridRenderYOffset;

			if ( ( normalisedX >= 0 ) && ( normalisedY >= 0 ) )
			{
				normalisedX /= ( m_cellSize + m_cellSpacing );
				normalisedY /= ( m_cellSize + m_cellSpacing );

				if ( m_state.Grid.IsCellValid( normalisedX, normalisedY ) )
				{
					cellX = normalisedX;
					cellY = normalisedY;

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns true if the selected cell is adjacent
		/// to another cell. This is an efficient way to effectively find out
		/// the possible moves from any cell. The 'direction' parameter
		/// is also passed back if the cell is valid.
		/// </summary>
		/// <returns>Returns true if <paramref name="cellX"/> + <paramref name="cellY"/>
		/// adjacent to <paramref name="state"/>.<see cref="GameState.SelectedCellX"/> + <see cref="GameState.SelectedCellY"/></returns>
		static bool IsCellAdjacentToSelectedCell( GameState state, int cellX, int cellY, ref int direction )
		{
			// Tries every direction index and reports the first one whose single step from the
			// selected cell lands on the target, so callers can keep stepping the same way with
			// Sine and Cosine.
			for ( int i = 0; i < Globals.SinePrecision; ++i )
			{
				int adjX = state.SelectedCellX + Globals.Sine( i );
				int adjY = state.SelectedCellY - Globals.Cosine( i );

				if ( ( adjX == cellX ) && ( adjY == cellY ) )
				{
					direction = i;
					return true;
				}
			}

			return false;
		}

		static bool IsCellValidAndNotTaken( GameState state, int cellX, int cellY )
		{
			// A null cell counts as unavailable, as does a taken one.
			var cell = state.Grid.GetCell( cellX, cellY );
			return ( cell != null )
				&& ( !cell.IsTaken );
		}

		/// <summary>
		/// Returns true if all cells from <paramref name="state"/>.<see cref="GameState.SelectedCellX"/> + <see cref="GameState.SelectedCellY"/>
		/// to <paramref name="cellX"/> + <paramref name="cellY"/>
		/// are sequential non-taken non-null cells.
		/// </summary>
		/// <param name="state"></param>
		/// <param name="cellX"></param>
		/// <param name="cellY"></param>
		/// <param name="direction">The direction value of the move.</param>
		/// <param name="number">The number of grid cells that must
		/// be traversed from <paramref name="state"/>.<see cref="GameState.SelectedCellX"/> + <see cref="GameState.SelectedCellY"/>
		/// to <paramref name="cellX"/> + <paramref name="cellY"/>.</param>
		/// <returns></returns>
		internal static bool IsValidMove( GameState state, int cellX, int cellY, ref int direction, ref int number )
		{
			// Example: selected (2, 2), target (3, 2) showing 3 gives direction 2 (rightward) and
			// checks (3, 2), (4, 2) and (5, 2); if any is null or taken the move fails. direction
			// and number are written as soon as the target is found, even when the path check then
			// fails.
			if ( IsCellValidAndNotTaken( state, cellX, cellY ) )
			{
				if ( IsCellAdjacentToSelectedCell( state, cellX, cellY, ref direction ) )
				{
					var cell = state.Grid.GetCell( cellX, cellY );
					number = cell.Number;

					int checkX = state.SelectedCellX;
					int checkY = state.SelectedCellY;

					for ( int i = 0; i < number; ++i )
					{
						checkX += Globals.Sine( direction );
						checkY -= Globals.Cosine( direction );

						if ( !IsCellValidAndNotTaken( state, checkX, checkY ) )
						{
							return false;
						}
					}

					return true;
				}
			}

			return false;
		}

		bool Move( int cellX, int cellY )
		{
			int direction = -1;
			int steps = -1;

			if ( IsValidMove( m_state, cellX, cellY, ref direction, ref steps ) )
			{
				// The old object goes onto the history and only the clone is changed, so the
				// stored entry keeps the pre-move board for Undo.
				m_stateHistory.Add( m_state );
				m_state = m_state.Clone();

				// Each step moves the selection and takes the cell there, so the selection ends on
				// the last cell crossed.
				for ( int i = 0; i < steps; ++i )
				{
					m_state.SelectedCellX += Globals.Sine( direction );
					m_state.SelectedCellY -= Globals.Cosine( direction );

					var cell = m_state.Grid.GetCell( m_state.SelectedCellX, m_state.SelectedCellY );
					ConsumeCell( cell );
				}

				UpdateScore( 1 );

				// The board changed, so the cached dynamite preview no longer matches it.
				m_postDynamiteState = null;

				m_hasHighlightedCell = false;
				UpdateCellVisibilities();

				m_soundSystem.Play( m_resources.MenuSound, Priority.Low, StealOption.Oldest );

				// game over?

				if ( !AreAnyValidMovesLeft() )
				{
					OnGameover();
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Treats each neighbour of the selected cell as a move target and does not stop at the
		/// first valid one. It reads m_state, which is why CanUseDynamite swaps a trial board into
		/// m_state before calling it and why start-cell selection sets the selected coordinates
		/// first.
		/// </summary>
		bool AreAnyValidMovesLeft()
		{
			int outDirection = -1;
			int outNumber = -1;

			bool hasValidMove = false;

			for ( int i = 0; i < Globals.SinePrecision; ++i )
			{
				int cellx = m_state.SelectedCellX + Globals.Sine( i );
				int celly = m_state.SelectedCellY - Globals.Cosine( i );

				if ( IsValidMove(
					m_state,
					cellx,
					celly,
					ref outDirection,
					ref outNumber
					) )
				{
					hasValidMove = true;
				}
			}

			return hasValidMove;
		}

		/// <summary>
		/// Approximates distance as the longer axis plus half the shorter, rounded down: dx 3 and
		/// dy 2 give 3 + 1 = 4, and a diagonal neighbour gives 1 + 0 = 1.
		/// </summary>
		int GetDistanceToSelectedCell( int cellX, int cellY )
		{
			int diffX = cellX - m_state.SelectedCellX;
			int diffY = cellY - m_state.SelectedCellY;
			int absDiffX = Math.Abs( diffX );
			int absDiffY = Math.Abs( diffY );
			int maxXy = Math.Max( absDiffX, absDiffY );
			int minXy = Math.Min( absDiffX, absDiffY );
			int distanceToSelectedCell = maxXy + minXy / 2;
			return distanceToSelectedCell;
		}

		bool CanUseUndo()
		{
			if ( m_stateHistory.Count == 0 )
			{
				return false;
			}

			if ( m_inventory.Undos > 0 )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Inventory and tickets are each lowered only while above zero, but the used count always
		/// rises. Popping a state restores the board from before the last move or blast and clears
		/// any game over, so play resumes. With an empty history only the dead-end sound plays.
		/// </summary>
		void Undo()
		{
			if ( m_stateHistory.Count != 0 )
			{
				if ( m_inventory.Undos > 0 )
				{
					--m_inventory.Undos;
				}

				if ( m_gameContext.GameTickets.Undos > 0 )
				{
					--m_gameContext.GameTickets.Undos;
				}

				++m_undosUsed;

				m_state = m_stateHistory[m_stateHistory.Count - 1];
				m_stateHistory.RemoveAt( m_stateHistory.Count - 1 );

				m_postDynamiteState = null;

				UpdateCellVisibilities();

				if ( m_gameover )
				{
					m_gameover = false;
					m_gameoverFrameDelay = false;
				}

				m_soundSystem.Play( m_resources.MenuSound, Priority.Low, StealOption.Oldest );
			}
			else
			{
				m_soundSystem.Play( m_resources.MenuDeadEndSound, Priority.Low, StealOption.Oldest );
			}
		}

		/// <summary>
		/// Touches outside the grid land here; only the column's buttons react, and dynamite and
		/// lantern open their dialogs only when usable.
		/// </summary>
		void UpdateSideBarInput( int touchX, int touchY )
		{
			if ( m_sideBarHitTest.IsInside( touchX, touchY ) )
			{
				if ( m_sideBarHelpButton.IsInside( touchX, touchY ) )
				{
					m_soundSystem.Play( m_resources.MenuSound, Priority.Low, StealOption.Oldest );
					TaskManager.ChangeForegroundTask( (int)GameTaskID.HelpDialog );
				}
				else if ( m_sideBarUndoButton.IsInside( touchX, touchY ) )
				{
					if ( CanUseUndo() )
					{
						Undo();
					}
				}
				else if ( m_sideBarDynamiteButton.IsInside( touchX, touchY ) )
				{
					if ( CanUseDynamite() )
					{
						// The flag and timer make Render blink between the board and the cached
						// blast preview while the dialog is up.
						m_isUseDynamiteDialogVisible = true;
						m_dynamiteBlinkTimer.Reset();
						m_dynamiteBlinkTimer.Start();
						TaskManager.ChangeForegroundTask( (int)GameTaskID.UseDynamiteMiniDialog );
						m_soundSystem.Play( m_resources.MenuSound, Priority.Low, StealOption.Oldest );
					}
				}
				else if ( m_sideBarLanternButton.IsInside( touchX, touchY ) )
				{
					if ( CanUseLight() )
					{
						m_isUseLightDialogVisible = true;
						m_lightBlinkTimer.Reset();
						m_lightBlinkTimer.Start();
						TaskManager.ChangeForegroundTask( (int)GameTaskID.UseLightMiniDialog );
						m_soundSystem.Play( m_resources.MenuSound, Priority.Low, StealOption.Oldest );
					}
				}
			}
		}

		void OnGameover()
		{
			m_gameoverFrameDelay = true;
		}

		/// <summary>
		/// Stats are recorded only for games with at least one move, with the time truncated to
		/// whole seconds: 65,900 ms gives 65. The profile is also written when the tickets report
		/// changes, even if no move was made.
		/// </summary>
		void OnReallyGameover()
		{
			m_gameover = true;
			m_gameoverFrameDelay = false;

			if ( m_state.Score.Moves != 0 )
			{
				m_gameStats.AddGame(
					m_stageSettings.StageID,
					GameStatsConstants.MakeModifierMask( m_stageSettings ),
					m_state.Score.TotalPoints,
					m_state.Score.Coverage,
					m_state.Score.Moves,
					m_undosUsed,
					m_dynamiteUsed,
					m_lightsUsed,
					(uint)( m_gameTimer.ElapsedMilliseconds / 1000L )
					);
			}

			if ( ( m_state.Score.Moves != 0 )
				|| ( m_gameContext.GameTickets.IsDirty ) )
			{
				GameSaveData.WriteProfile( m_gameContext.GameTickets, m_gameStats );
			}

			TaskManager.ChangeForegroundTask( (int)GameTaskID.ResultsDialog );
		}

		/// <summary>
		/// Processes pad input.
		/// Returns true if the pad was used.
		/// </summary>
		/// <returns></returns>
		bool UpdatePadInput()
		{
			// Acts only once a start cell is chosen. A stick direction outside the dead zone
			// highlights that neighbour and marks the pad as used; a returned -1 means no
			// direction. Buttons alone do not mark the pad as used, so touch input is still
			// processed that frame.
			bool isUsed = false;

			if ( m_state.IsSelectedCellValid )
			{
				float leftStickX = LoGlobalInput.GamePadData.AnalogLeftX;
				float leftStickY = LoGlobalInput.GamePadData.AnalogLeftY;
				int direction = LoMath.ConvertAnalogToDirection( leftStickX, leftStickY, Globals.AnalogDeadZone, Globals.SinePrecision );

				if ( direction != -1 )
				{
					int nextSelectedCellX = m_state.SelectedCellX + Globals.Sine( direction );
					int nextSelectedCellY = m_state.SelectedCellY - Globals.Cosine( direction );

					if ( m_state.Grid.IsCellValid( nextSelectedCellX, nextSelectedCellY ) )
					{
						m_hasHighlightedCell = true;
						m_highlightedCellX = nextSelectedCellX;
						m_highlightedCellY = nextSelectedCellY;
					}

					isUsed = true;
				}

				// Enter is checked first, so it wins when pressed together with L.
				if ( ( LoGlobalInput.GamePadData.ButtonsDown & GamePadButtons.Enter ) != 0 )
				{
					if ( m_hasHighlightedCell )
					{
						Move( m_highlightedCellX, m_highlightedCellY );
					}
				}
				else if ( ( LoGlobalInput.GamePadData.ButtonsDown & GamePadButtons.L ) != 0 )
				{
					if ( CanUseUndo() )
					{
						Undo();
					}
				}
			}

			return isUsed;
		}

		/// <summary>
		/// Processes touch input.
		/// Returns true if the touch was used.
		/// </summary>
		/// <returns></returns>
		bool UpdateTouchInput()
		{
			// Only the first touch is read and only a Down status acts, but any touch marks the
			// input as used, so Update keeps the highlight while a finger is held or moving.
			bool isUsed = false;

			var touchDataList = LoGlobalInput.TouchData;

			if ( touchDataList.Count != 0 )
			{
				var touchData = touchDataList[0];

				switch ( touchData.Status )
				{
					// pressed
					case TouchStatus.Down:
						{
							int cellx = -1, celly = -1;

							if ( TouchToCell( touchData.X, touchData.Y, ref cellx, ref celly ) )
							{
								m_hasHighlightedCell = true;
								m_highlightedCellX = cellx;
								m_highlightedCellY = celly;

								// With no start cell yet, the tapped cell is tried as the start:
								// its coordinates are stored first because AreAnyValidMovesLeft
								// reads them. It is accepted only if a move exists from it and it
								// is not a rock, and the accepted cell is taken. On rejection
								// IsSelectedCellValid stays false, so the next tap tries again.
								if ( !m_state.IsSelectedCellValid )
								{
									bool alreadySelected = false;

									m_state.SelectedCellX = cellx;
									m_state.SelectedCellY = celly;

									if ( AreAnyValidMovesLeft() )
									{
										var cell = m_state.Grid.GetCell( cellx, celly );

										if ( !cell.IsRock )
										{
											alreadySelected = true;

											m_hasHighlightedCell = false;

											cell = m_state.Grid.GetCell( cellx, celly );
											ConsumeCell( cell );

											m_state.IsSelectedCellValid = true;

											UpdateCellVisibilities();

											m_soundSystem.Play( m_resources.MenuSound, Priority.Low, StealOption.Oldest );
										}
									}

									if ( !alreadySelected )
									{
										m_soundSystem.Play( m_resources.MenuDeadEndSound, Priority.Low, StealOption.Oldest );
									}
								}
								else
								{
									// With a start cell chosen, the tap is a move target; an
									// invalid target leaves only the highlight.
									Move( cellx, celly );
								}
							}
							else
							{
								UpdateSideBarInput( touchData.X, touchData.Y );
							}

							break;
						}
				}

				isUsed = true;
			}

			return isUsed;
		}

		/// <summary>
		/// The deferred game over is handled before the focus test, so it fires on the next Update
		/// whether or not the task has focus.
		/// </summary>
		public override void Update()
		{
			// process request to declare game over

			if ( m_gameoverFrameDelay )
			{
				OnReallyGameover();
			}

			// only respond to input if we have the focus

			if ( !HasFocus )
			{
				return;
			}

			// process input types

			// must be prioritised,
			// particularly when using multiple input
			// types would be processed the same way

			if ( !UpdatePadInput() )
			{
				if ( !UpdateTouchInput() )
				{
					// no input used

					m_hasHighlightedCell = false;
				}
			}
		}

		public override void Render()
		{
			m_renderer.Begin();
			m_renderer.SetClearColor( LoColorConstants.Magenta );
			m_renderer.Clear();

			// display data

			UIDisplayList displayList = new UIDisplayList( m_renderer );

			m_gameRenderer.DrawBackground( displayList );

			if ( ( m_isUseDynamiteDialogVisible ) && ( m_postDynamiteState != null ) )
			{
				// blink between the current grid and what the grid
				// will look like after the dynamite is used

				int blinkPhase = (int)( m_dynamiteBlinkTimer.ElapsedMilliseconds / Globals.PreviewBlinkMillis );

				if ( ( blinkPhase % 2 ) == 0 )
				{
					m_gameRenderer.DrawGrid( displayList, m_gridRenderXOffset, m_gridRenderYOffset, m_state );
				}
				else
				{
					m_gameRenderer.DrawGrid( displayList, m_gridRenderXOffset, m_gridRenderYOffset, m_postDynamiteState );

					// dynamite range

					for ( int y = 0; y < m_state.Grid.Height; ++y )
					{
						for ( int x = 0; x < m_state.Grid.Width; ++x )
						{
							int distanceToSelectedCell = GetDistanceToSelectedCell( x, y );

							// Uses the same distance test as PrepareDynamite, so the outlined
							// cells are the ones a blast rewrites.
							if ( distanceToSelectedCell <= m_stageSettings.DynamiteRange )
							{
								m_gameRenderer.DrawGridHighlight( displayList, m_gridRenderXOffset, m_gridRenderYOffset, x, y );
							}
						}
					}
				}
			}
			else if ( ( m_isUseLightDialogVisible ) && ( m_state.IsSelectedCellValid ) )
			{
				m_gameRenderer.DrawGrid( displayList, m_gridRenderXOffset, m_gridRenderYOffset, m_state );

				// flash the extra range that will be visible after light has been used

				int blinkPhase = (int)( m_lightBlinkTimer.ElapsedMilliseconds / Globals.PreviewBlinkMillis );

				if ( ( blinkPhase % 2 ) != 0 )
				{
					for ( int y = 0; y < m_state.Grid.Height; ++y )
					{
						for ( int x = 0; x < m_state.Grid.Width; ++x )
						{
							int distanceToSelectedCell = GetDistanceToSelectedCell( x, y );

							// Outlines the doubled tunnel range that ReallyUpdateCellVisibilities
							// applies once the light is in use.
							if ( distanceToSelectedCell <= ( m_stageSettings.TunnelVisibleRange * 2 ) )
							{
								m_gameRenderer.DrawGridHighlight( displayList, m_gridRenderXOffset, m_gridRenderYOffset, x, y );
							}
						}
					}
				}
			}
			else
			{
				m_gameRenderer.DrawGrid( displayList, m_gridRenderXOffset, m_gridRenderYOffset, m_state );
			}

			// highlighted cell

			if ( m_hasHighlightedCell )
			{
				m_gameRenderer.DrawGridHighlight( displayList, m_gridRenderXOffset, m_gridRenderYOffset, m_highlightedCellX, m_highlightedCellY );
			}

			// score

			m_gameRenderer.DrawScore( displayList, m_state.Score );

			// sidebar

			m_gameRenderer.DrawSideBar( displayList, m_inventory, CanUseUndo(), CanUseDynamite(), CanUseLight() );

			// render all items

			displayList.Render();

			// finish

			m_renderer.End();
		}

		/// <summary>
		/// Needs a start cell and dynamite in the inventory; a cached preview answers at once.
		/// Otherwise up to 10 random trials each clone the real state, blast it and test for moves,
		/// and the first success is cached for UseDynamite. m_state is swapped because
		/// PrepareDynamite and AreAnyValidMovesLeft both work on m_state, and it is restored after
		/// the loop. If all trials fail it returns false and the next call tries new random
		/// numbers.
		/// </summary>
		bool CanUseDynamite()
		{
			if ( !m_state.IsSelectedCellValid )
			{
				return false;
			}

			if ( m_inventory.Dynamite == 0 )
			{
				return false;
			}

			if ( m_postDynamiteState != null )
			{
				return true;
			}

			// if any of these attempts result in another valid move
			// then this operation is ok

			int checkCount = 10;
			bool isOk = false;
			var currentState = this.m_state;

			for ( int i = 0; i < checkCount; ++i )
			{
				m_state = currentState.Clone();

				PrepareDynamite();

				if ( AreAnyValidMovesLeft() )
				{
					m_postDynamiteState = m_state;
					isOk = true;
					break;
				}
			}

			m_state = currentState;

			return isOk;
		}

		/// <summary>
		/// Relies on m_postDynamiteState having been filled by CanUseDynamite. The pre-blast state
		/// goes onto the history so Undo reverts the blast, and the score is recomputed without
		/// counting a move.
		/// </summary>
		public void UseDynamite()
		{
			if ( m_inventory.Dynamite > 0 )
			{
				--m_inventory.Dynamite;
			}

			if ( m_gameContext.GameTickets.Dynamite > 0 )
			{
				--m_gameContext.GameTickets.Dynamite;
			}

			++m_dynamiteUsed;

			m_stateHistory.Add( m_state );

			m_state = m_postDynamiteState;

			UpdateScore( 0 );

			m_isUseDynamiteDialogVisible = false;

			m_postDynamiteState = null;

			m_dynamiteBlinkTimer.Stop();

			m_soundSystem.Play( m_resources.MenuSound, Priority.Low, StealOption.Oldest );
		}

		public void DoNotUseDynamite()
		{
			m_isUseDynamiteDialogVisible = false;

			m_dynamiteBlinkTimer.Stop();

			m_soundSystem.Play( m_resources.MenuBackSound, Priority.Low, StealOption.Oldest );
		}

		/// <summary>
		/// Every cell within DynamiteRange except the selected one becomes a free non-rock cell
		/// with a random number from 1 to largestNumber. The upper number is clamped to 1..4, so an
		/// upper of 6 gives 1..4 and an upper of 2 gives 1..2. The selected cell keeps its taken
		/// state.
		/// </summary>
		void PrepareDynamite()
		{
			int largestNumber = Math.Max( 1, Math.Min( 4, m_stageSettings.UpperNumber ) );

			for ( int y = 0; y < m_state.Grid.Height; ++y )
			{
				for ( int x = 0; x < m_state.Grid.Width; ++x )
				{
					if ( ( x != m_state.SelectedCellX ) || ( y != m_state.SelectedCellY ) )
					{
						var cell = m_state.Grid.GetCell( x, y );
						int distanceToSelectedCell = GetDistanceToSelectedCell( x, y );

						if ( distanceToSelectedCell <= m_stageSettings.DynamiteRange )
						{
							cell.IsTaken = false;
							cell.IsRock = false;
							cell.Number = 1 + m_random.Next() % largestNumber;
						}
					}
				}
			}
		}

		/// <summary>
		/// Needs a dark stage, a light not already in use and at least one light in the inventory.
		/// </summary>
		bool CanUseLight()
		{
			if ( !m_stageSettings.EnableDarkness )
			{
				return false;
			}

			if ( m_usingLight )
			{
				return false;
			}

			if ( m_inventory.Lights > 0 )
			{
				return true;
			}

			return false;
		}

		public void UseLight()
		{
			if ( m_inventory.Lights > 0 )
			{
				--m_inventory.Lights;
			}

			if ( m_gameContext.GameTickets.Lights > 0 )
			{
				--m_gameContext.GameTickets.Lights;
			}

			++m_lightsUsed;

			// Stays on for the rest of the game, since only ResetGame clears it.
			m_usingLight = true;
			UpdateCellVisibilities();

			m_isUseLightDialogVisible = false;

			m_lightBlinkTimer.Stop();

			m_soundSystem.Play( m_resources.MenuSound, Priority.Low, StealOption.Oldest );
		}

		public void DoNotUseLight()
		{
			m_isUseLightDialogVisible = false;

			m_lightBlinkTimer.Stop();

			m_soundSystem.Play( m_resources.MenuBackSound, Priority.Low, StealOption.Oldest );
		}

		/// <summary>
		/// The cached preview is updated as well, so the blinking dynamite preview shows the same
		/// darkness as the live board.
		/// </summary>
		void UpdateCellVisibilities()
		{
			ReallyUpdateCellVisibilities( m_state );

			if ( m_postDynamiteState != null )
			{
				ReallyUpdateCellVisibilities( m_postDynamiteState );
			}
		}

		/// <summary>
		/// With light in use both ranges become twice the tunnel range: tunnel 2 and number 1 both
		/// become 4. On a dark stage nothing is visible before a start cell is chosen; on other
		/// stages every cell is visible.
		/// </summary>
		void ReallyUpdateCellVisibilities( GameState state )
		{
			int numberVisibleRange = m_stageSettings.NumberVisibleRange;
			int tunnelVisibleRange = m_stageSettings.TunnelVisibleRange;

			if ( m_usingLight )
			{
				numberVisibleRange = tunnelVisibleRange * 2;
				tunnelVisibleRange *= 2;
			}

			for ( int i = 0; i < state.Grid.Height; ++i )
			{
				for ( int j = 0; j < state.Grid.Width; ++j )
				{
					var cell = state.Grid.GetCell( j, i );

					if ( m_stageSettings.EnableDarkness )
					{
						if ( state.IsSelectedCellValid )
						{
							int distanceToSelectedCell = GetDistanceToSelectedCell( j, i );
							cell.IsNumberVisible = ( distanceToSelectedCell <= numberVisibleRange );
							cell.IsTunnelVisible = ( distanceToSelectedCell <= tunnelVisibleRange );
						}
						else
						{
							cell.IsNumberVisible = false;
							cell.IsTunnelVisible = false;
						}
					}
					else
					{
						cell.IsNumberVisible = true;
						cell.IsTunnelVisible = true;
					}
				}
			}
		}
	}
}
