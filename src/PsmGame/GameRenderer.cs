/*
 * Draws the game screen from metrics that GameTask sets. GameTask writes CellSize, CellSpacing,
 * CellFont, InfoBarHeight and SideBarWidth, and only this class can read them. Every method draws
 * into the UIDisplayList it is given and keeps no other state. Colours are RGBA arrays from 0 to
 * 1.
 */
using Local.Renderer;
using Local.UI;

namespace PsmGame
{
	/// <summary>
	/// Draws the game screen for GameTask: the board on the left, the info bar above it and the
	/// side bar on the right, laid out with the metrics GameTask.Configure sets.
	/// </summary>
	class GameRenderer : GameRendererInterface
	{
		static readonly float[] c_backgroundColor = { 0.2f, 0.2f, 0.25f, 1 };
		static readonly float[] c_takenColor = { 0.35f, 0.45f, 0.65f, 1 };
		/// <summary>
		/// Half alpha, so the cell or edge under a highlight still shows through.
		/// </summary>
		static readonly float[] c_highlightColor = { 1, 1, 0, 0.5f };

		GameResources m_resources;

		public GameRenderer( GameResources resources )
		{
			m_resources = resources;
		}

		/// <summary>
		/// Public set but private get: the metrics come in from outside and are only read by the
		/// drawing code here.
		/// </summary>
		public int CellSize { private get; set; }

		public int CellSpacing { private get; set; }

		public LoFont CellFont { private get; set; }

		public int InfoBarHeight { private get; set; }

		public int SideBarWidth { private get; set; }

		int CellPosition( int origin, int cell )
		{
			// Cells are CellSize + CellSpacing apart. With origin 10, CellSize 40 and spacing 2,
			// cell 3 starts at 10 + 3 × 42 = 136.
			return origin + cell * ( CellSize + CellSpacing );
		}

		void DrawCenteredText( UIDisplayList displayList, LoFont font, float[] color, int x, int y, int width, int height, string text )
		{
			int textWidth = displayList.GetTextWidth( font, text );
			// Centred by the measured text width and by the font's Size. Integer division rounds
			// the offset down: a 20-wide text in a 40-wide box starts 10 in. Text wider than the
			// box starts left of x.
			displayList.DrawText( font, color, x + ( width - textWidth ) / 2, y + ( height - font.Size ) / 2, textWidth, text );
		}

		public void DrawBackground( UIDisplayList displayList )
		{
			// Covers the whole display list, beneath everything else.
			displayList.DrawRectangle( c_backgroundColor, 0, 0, displayList.Width, displayList.Height );
		}

		public void DrawScore( UIDisplayList displayList, GameScore current )
		{
			// The info bar stops at the side bar's left edge.
			int width = displayList.Width - SideBarWidth;
			string text = string.Format( "{0} {1}%   {2} {3}   {4} {5}",
				Locale.Strings.StatsCoverage, current.Coverage,
				Locale.Strings.StatsMoves, current.Moves,
				Locale.Strings.StatsPoints, current.TotalPoints );

			displayList.DrawRectangle( LoColorConstants.Black, 0, 0, width, InfoBarHeight );
			DrawCenteredText( displayList, m_resources.LittleFont, LoColorConstants.White, 0, 0, width, InfoBarHeight, text );
		}

		/// <summary>
		/// Marks the edge of cell (x, y) that faces the given direction.
		/// </summary>
		public void DrawDirectionHint( UIDisplayList displayList, int x, int y, int direction )
		{
			// With CellSize 40, the square is 10 wide and centre is 15. Sine 1 with Cosine 0 puts
			// it at (x+30, y+15), against the right edge. Cosine 1 puts it at (x+15, y), against
			// the top, since y grows downward.
			int size = CellSize / 4;
			int centre = ( CellSize - size ) / 2;
			displayList.DrawRectangle( c_highlightColor,
				x + centre + Globals.Sine( direction ) * centre,
				y + centre - Globals.Cosine( direction ) * centre,
				size, size );
		}

		public void DrawGrid( UIDisplayList displayList, int x, int y, GameState state )
		{
			for ( int cellY = 0; cellY < state.Grid.Height; ++cellY )
			{
				for ( int cellX = 0; cellX < state.Grid.Width; ++cellX )
				{
					GridCell cell = state.Grid.GetCell( cellX, cellY );
					int screenX = CellPosition( x, cellX );
					int screenY = CellPosition( y, cellY );
					// A stale selection position is ignored unless IsSelectedCellValid is true.
					bool isSelected = state.IsSelectedCellValid && cellX == state.SelectedCellX && cellY == state.SelectedCellY;

					// Checks run in priority order: selected, then unseen, then rock, then taken,
					// then open.
					if ( isSelected )
					{
						displayList.DrawRectangle( LoColorConstants.Yellow, screenX, screenY, CellSize, CellSize );
					}
					else if ( !cell.IsTunnelVisible )
					{
						displayList.DrawRectangle( LoColorConstants.Black, screenX, screenY, CellSize, CellSize );
					}
					else if ( cell.IsRock )
					{
						displayList.DrawRectangle( LoColorConstants.Gray, screenX, screenY, CellSize, CellSize );
					}
					else if ( cell.IsTaken )
					{
						displayList.DrawRectangle( c_takenColor, screenX, screenY, CellSize, CellSize );
					}
					else
					{
						displayList.DrawRectangle( LoColorConstants.White, screenX, screenY, CellSize, CellSize );

						// Numbers are drawn only on open cells that are neither taken nor rock.
						if ( cell.IsNumberVisible )
						{
							DrawCenteredText( displayList, CellFont, LoColorConstants.Black, screenX, screenY, CellSize, CellSize, cell.Number.ToString() );
						}
					}
				}
			}
		}

		public void DrawGridHighlight( UIDisplayList displayList, int x, int y, int cellX, int cellY )
		{
			displayList.DrawRectangle( c_highlightColor, CellPosition( x, cellX ), CellPosition( y, cellY ), CellSize, CellSize );
		}

		/// <summary>
		/// The buttons sit where GameTask's hit tests are: squares of the bar's width, one and a half
		/// widths apart, help first. An item button shows its icon and the count left this game, and
		/// is dimmed when it can't be used.
		/// </summary>
		public void DrawSideBar( UIDisplayList displayList, GameSessionInventory inventory, bool showUndo, bool showDynamite, bool showLight )
		{
			int x = displayList.Width - SideBarWidth;
			// With SideBarWidth 60, step is 90. Help sits at 0, and the undo, dynamite and light
			// buttons at 90, 180 and 270, leaving a 30-pixel gap below each.
			int step = SideBarWidth * 3 / 2;

			displayList.DrawRectangle( LoColorConstants.LightGray, x, 0, SideBarWidth, displayList.Height );
			displayList.DrawRectangle( LoColorConstants.White, x, 0, SideBarWidth, SideBarWidth );
			DrawCenteredText( displayList, m_resources.MediumBoldFont, LoColorConstants.Black, x, 0, SideBarWidth, SideBarWidth, "?" );

			// The third value is the icon's x in GameTexture; the icons are 64 × 64 tiles in the
			// row at y 192.
			DrawItemButton( displayList, x, step, 128, inventory.Undos, showUndo );
			DrawItemButton( displayList, x, step * 2, 192, inventory.Dynamite, showDynamite );
			DrawItemButton( displayList, x, step * 3, 256, inventory.Lights, showLight );
		}

		void DrawItemButton( UIDisplayList displayList, int x, int y, int iconX, int count, bool usable )
		{
			displayList.DrawRectangle( LoColorConstants.White, x, y, SideBarWidth, SideBarWidth );
			displayList.DrawBlendedTexture( m_resources.GameTexture, x, y, SideBarWidth, SideBarWidth, iconX, 192, 64, 64 );
			// The count is centred in the half-width strip below the button, which is the gap that
			// the 1.5-width step leaves.
			DrawCenteredText( displayList, m_resources.LittleBoldFont, LoColorConstants.Black, x, y + SideBarWidth, SideBarWidth, SideBarWidth / 2, count.ToString() );

			if ( !usable )
			{
				// Darkens the icon and its white square, but not the count below.
				displayList.DrawRectangle( LoColorConstants.BlackHalfAlpha, x, y, SideBarWidth, SideBarWidth );
			}
		}
	}
}
