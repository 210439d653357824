/*
 * Rendering contracts: a narrow text-measuring interface, a full renderer that loads and frees
 * textures and fonts, holds drawing state and draws rectangles, textures and text, and a PSM
 * extension that wraps an existing Texture2D and exposes a debug font. A compact vertex struct
 * packs position, texture coordinate and color.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Local.Renderer
{
	public enum LoBlendMode
	{
		Normal = 0,
		PreMultipliedAlpha = 1,
	} // enum LoBlendMode

	public enum LoFilteringMode
	{
		None = 0,
		Filtered = 1,
	} // enum LoFilteringMode

	/// <summary>
	/// Code that only measures strings can take this instead of the whole renderer;
	/// LoRendererInterface extends it.
	/// </summary>
	public interface LoTextWidthInterface
	{
		int GetTextWidth(LoFont font, string text);
	} // interface LoTextWidthInterface

	public interface LoRendererInterface : LoTextWidthInterface
	{
		int Width { get; }
		int Height { get; }
		LoRendererMetrics Metrics { get; }

		void Initialise();
		void Shutdown();
		void Begin();
		void End();
		void Clear();
		void Swap();
		LoTexture LoadTexture(byte[] fileImage);
		void UnloadTexture(LoTexture texture);
		void SetFilteringMode(LoTexture texture, LoFilteringMode filter);
		LoFont LoadFont(string filename, int size, bool bold);
		void UnloadFont(LoFont font);
		LoRendererTextBatch AllocateTextBatch();
		/// <summary>
		/// Colors are float arrays in RGBA order. The draw calls take no color, texture or
		/// rotation, so these setters are state that later draws use, as AnimatedBackground does
		/// with SetRotation before DrawTextureEx.
		/// </summary>
		void SetColor(float[] colorRGBA);
		void SetClearColor(float[] colorRGBA);
		void SetTextureEnable(bool enable);
		void SetTexture(LoTexture texture);
		void SetColorKeyEnable(bool enable);
		void SetColorKey(float[] colorRGBA);
		void SetRotationEnable(bool enable);
		void SetRotation(float degrees);
		void SetBlendEnable(bool enable);
		void SetBlendMode(LoBlendMode mode);
		void DrawRectangle(int x, int y, int width, int height);
		void DrawTexture(LoTexture texture, int x, int y);
		void DrawTextureFrame(LoTexture texture, int x, int y, int framesWide, int framesHigh, int frame);
		void DrawTexturePart(LoTexture texture, int destX, int destY, int srcX, int srcY, int srcWidth, int srcHeight);
		/// <summary>
		/// Copies the source rectangle into a destination rectangle that may be a different size;
		/// AnimatedBackground relies on this to scale sprites.
		/// </summary>
		void DrawTextureEx(LoTexture texture, int destX, int destY, int destWidth, int destHeight, int srcX, int srcY, int srcWidth, int srcHeight);
		void DrawText(LoFont font, int x, int y, string format, params object[] args);
	} // interface LoRendererInterface

	public interface LoRendererInterfacePsm : LoRendererInterface, LoTextWidthInterface
	{
		LoFont DebugFont { get; }
		int UnitID { get; }

		LoTexture AddTexturePsm(Texture2D texturePsm);
	} // interface LoRendererInterfacePsm

	/// <summary>
	/// 16-bit integer position and texture coordinates, one byte per color channel.
	/// </summary>
	internal struct MixedVertex
	{
		public Short2 Position;
		public Short2 TexCoord;
		public UByte4 Color;
	} // struct MixedVertex
} // namespace Local.Renderer
