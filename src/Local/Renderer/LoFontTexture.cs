/*
 * Draws strings from a font atlas through the renderer, one 16x16 frame per character, where the
 * frame index is the character code minus 32. The instance DrawText passes its stored renderer and
 * texture to the static DrawText, which moves x by a per-frame width table; DrawTextMono moves x a
 * fixed 16 pixels per character instead.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;

namespace Local.Renderer
{
	public class LoFontTexture
	{
		/// <summary>
		/// Pixel advance for each atlas frame, indexed the same way as the frames, so its 256
		/// entries cover codes 32 to 287.
		/// </summary>
		static readonly int[] char_widths = new int[256]
		{
			5, 5, 7, 10, 9, 14, 17, 4, 7, 7, 7, 11, 6, 7, 5, 7, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 5, 5, 10, 10, 10, 9, 17, 12, 11, 11, 11, 11, 10, 12, 11, 5,
			9, 11, 9, 13, 11, 12, 11, 12, 12, 11, 10, 17, 13, 14, 17, 12, 10, 17, 17, 17, 17, 10, 6, 9, 9, 9, 9, 9, 7, 9, 9, 5, 5, 9, 5, 13, 9, 9, 9, 9,
			7, 9, 7, 9, 10, 12, 9, 10, 17, 6, 5, 14, 14, 13, 8, 14, 9, 14, 14, 14, 14, 14, 14, 14, 14, 15, 14, 16, 16, 15, 16, 15, 13, 14, 14, 14, 15, 15,
			15, 16, 16, 15, 14, 14, 14, 14, 14, 15, 15, 15, 16, 15, 15, 14, 14, 14, 15, 14, 16, 15, 15, 14, 15, 15, 16, 15, 15, 15, 14, 17, 14, 15, 14, 15, 15, 14, 14,
			15, 14, 15, 14, 13, 14, 15, 14, 14, 15, 15, 13, 15, 15, 15, 14, 15, 14, 15, 14, 15, 16, 16, 15, 16, 16, 16, 15, 15, 17, 16, 15, 17, 15, 15, 14, 15, 14, 15, 14,
			16, 15, 17, 16, 14, 15, 15, 14, 16, 14, 15, 14, 15, 16, 15, 16, 16, 16, 15, 16, 15, 15, 15, 16, 15, 14, 14, 15, 13, 15, 14, 15, 14, 14, 13, 15, 15, 14, 15, 15,
			5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5
		};

		LoRendererInterface m_renderer;
		LoTexture m_texture;

		public LoFontTexture(LoRendererInterface renderer, LoTexture texture)
		{
			m_renderer = renderer;
			m_texture = texture;
		}

		public void DrawText(int x, int y, string text)
		{
			DrawText(m_renderer, m_texture, x, y, text);
		}

		public static void DrawText(LoRendererInterface renderer, LoTexture texture, int x, int y, string text)
		{
			// Set once before the loop: white colour and a magenta colour key, so magenta atlas
			// pixels are not drawn.
			renderer.SetColor(LoColorConstants.White);
			renderer.SetTextureEnable(true);
			renderer.SetColorKeyEnable(true);
			renderer.SetColorKey(LoColorConstants.Magenta);

			for (int i = 0; i < text.Length; ++i)
			{
				// Codes below 32 give a negative index and are skipped without moving x; a space
				// (32) is frame 0.
				int char_index = text[i] - 32;
				if (char_index >= 0 && char_index < 256)
				{
					renderer.DrawTextureFrame(texture, x, y, 16, 16, char_index);
					x += char_widths[char_index];
				}
			}
		}

		public static void DrawTextMono(LoRendererInterface renderer, LoTexture texture, int x, int y, string text)
		{
			renderer.SetColor(LoColorConstants.White);
			renderer.SetTextureEnable(true);
			renderer.SetColorKeyEnable(true);
			renderer.SetColorKey(LoColorConstants.Magenta);

			for (int i = 0; i < text.Length; ++i)
			{
				int char_index = text[i] - 32;
				// Spaces and out-of-range codes draw nothing but still advance 16 pixels, which
				// keeps columns aligned.
				if (char_index >= 0 && char_index < 256 && text[i] != ' ')
				{
					renderer.DrawTextureFrame(texture, x, y, 16, 16, char_index);
				}
				x += 16;
			}
		}
	}
}
