/*
 * Converts the platform's touch list into LoTouchData with pixel coordinates for a width and
 * height fixed at construction. Skip, ID and Status are copied unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core.Input;

namespace Local
{
	public class PsmTouchDataUtility
	{
		private int m_width;
		private int m_height;

		public PsmTouchDataUtility(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		public List<LoTouchData> Convert(List<TouchData> multiTouchData)
		{
			List<LoTouchData> convertedTouchData = new List<LoTouchData>(multiTouchData.Count);

			LoTouchData converted;

			foreach (TouchData touch in multiTouchData)
			{
				converted = new LoTouchData();
				converted.Skip = touch.Skip;
				converted.ID = touch.ID;
				converted.Status = touch.Status;
				// Adding 0.5 moves a centred coordinate to a 0-based one before scaling. With
				// width 960, X = 0 gives 480 and X = -0.5 gives 0, and the int cast truncates
				// toward zero.
				converted.X = (int)((touch.X  + 0.5f) * m_width);
				converted.Y = (int)((touch.Y  + 0.5f) * m_height);

				convertedTouchData.Add(converted);
			}

			return convertedTouchData;
		}
	}
}
