/*
 * Shared colours as four floats in the 0 to 1 range, ordered red, green, blue, alpha. readonly
 * fixes only the array reference, so writing an element changes that colour for every user.
 */
namespace Local.Renderer {

	public static class LoColorConstants {
		public static readonly float[] White = { 1, 1, 1, 1 };
		public static readonly float[] Gray = { 0.5f, 0.5f, 0.5f, 1 };
		public static readonly float[] Black = { 0, 0, 0, 1 };
		public static readonly float[] Red = { 1, 0, 0, 1 };
		public static readonly float[] Green = { 0, 1, 0, 1 };
		public static readonly float[] Blue = { 0, 0, 1, 1 };
		public static readonly float[] Magenta = { 1, 0, 1, 1 };
		public static readonly float[] Yellow = { 1, 1, 0, 1 };
		public static readonly float[] DarkGray = { 0.25f, 0.25f, 0.25f, 1 };
		public static readonly float[] LightGray = { 0.75f, 0.75f, 0.75f, 1 };
		/// <summary>
		/// Alpha of 0.5 gives a half-transparent colour, and WhiteTransparent below has alpha 0.
		/// </summary>
		public static readonly float[] BlackHalfAlpha = { 0, 0, 0, 0.5f };
		public static readonly float[] WhiteHalfAlpha = { 1, 1, 1, 0.5f };
		public static readonly float[] WhiteTransparent = { 1, 1, 1, 0 };
	}
}
