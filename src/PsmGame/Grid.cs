namespace PsmGame
{
	/// <summary>
	/// One cell of the board. int.MaxValue in Number marks a rock.
	/// </summary>
	class GridCell
	{
		public int Number { get; set; }

		public bool IsTaken { get; set; }

		public bool IsRock { get; set; }

		public bool IsNumberVisible { get; set; }

		public bool IsTunnelVisible { get; set; }
	}

	/// <summary>
	/// The board: Width x Height cells stored row by row.
	/// </summary>
	class Grid
	{
		GridCell[] m_cells;

		public Grid( int width, int height )
		{
			Width = width;
			Height = height;
			m_cells = new GridCell[width * height];

			for ( int i = 0; i < m_cells.Length; ++i )
			{
				m_cells[i] = new GridCell();
			}
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		public bool IsCellValid( int x, int y )
		{
			return ( x >= 0 ) && ( y >= 0 ) && ( x < Width ) && ( y < Height );
		}

		/// <summary>
		/// Returns null for a position off the board.
		/// </summary>
		public GridCell GetCell( int x, int y )
		{
			return IsCellValid( x, y ) ? m_cells[y * Width + x] : null;
		}

		/// <summary>
		/// Deep copy: every cell is copied, so the clone can be changed without touching this grid.
		/// </summary>
		public Grid Clone()
		{
			Grid grid = (Grid)MemberwiseClone();
			grid.m_cells = new GridCell[m_cells.Length];

			for ( int i = 0; i < m_cells.Length; ++i )
			{
				GridCell cell = m_cells[i];
				grid.m_cells[i] = new GridCell
				{
					Number = cell.Number,
					IsTaken = cell.IsTaken,
					IsRock = cell.IsRock,
					IsNumberVisible = cell.IsNumberVisible,
					IsTunnelVisible = cell.IsTunnelVisible,
				};
			}

			return grid;
		}
	}
}
