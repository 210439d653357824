/*
 * Logging entry points whose bodies are empty, so every call discards its arguments.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;

namespace Local
{
	public class LoLog
	{
		public static void WriteLine() 
		{
		}
		
		public static void WriteLine(object obj)
		{
		}

		public static void WriteLine(string format, params object[] arg)
		{
		}
	}
}
