/*
 * Tests a point against a rectangle whose left and top edges are inside and whose right and bottom
 * edges are outside. For example, x = 0 with width 10 accepts 0 to 9.
 */
using Sce.PlayStation.Core.Input;

namespace Local
{
	public class LoHitTestRectangle
	{
		public LoHitTestRectangle(int x, int y, int width, int height)
		{
			m_x = x;
			m_y = y;
			m_width = width;
			m_height = height;
		}

		private int m_x;
		private int m_y;
		private int m_width;
		private int m_height;

	    public bool IsInside(int x, int y)
	    {
			return (x >= m_x && x < (m_x + m_width)
					&& y >= m_y && y < (m_y + m_height));
	    }
	}
}
