using Local.Renderer;

namespace Local.UI
{
	public enum UIHorizontalAlignment
	{
		Left = 0,
		Middle = 1,
		Right = 2,
	} // enum UIHorizontalAlignment

	public enum UIVerticalAlignment
	{
		Top = 0,
		Middle = 1,
		Bottom = 2,
	} // enum UIVerticalAlignment

	public enum UIOrientation
	{
		Horizontal = 0,
		Vertical = 1,
	} // enum UIOrientation

	/// <summary>
	/// Positions the children of a panel. The renderer is passed in so text widths can be measured.
	/// </summary>
	public interface UILayout
	{
		void Layout(LoRendererInterface renderer, UIPanel panel);
	} // interface UILayout
} // namespace Local.UI
