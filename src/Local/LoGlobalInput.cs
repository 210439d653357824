/*
 * Static holders for the current gamepad state and converted touch list. TouchData0 indexes the
 * list directly, so callers must check that it is not empty.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Local
{
	public class LoGlobalInput
	{
		public static GamePadData GamePadData { get; set; }
		public static List<LoTouchData> TouchData { get; set; }
		public static LoTouchData TouchData0 { get { return TouchData[0]; } }
	}
}
