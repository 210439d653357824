/*
 * Counts of undos, dynamite and lights the player may still spend this game.
 */
using Sce.PlayStation.Core;

using Local;
using Local.UI;
using Local.Renderer;
using Local.Sounds;

namespace PsmGame
{
	class GameSessionInventory
	{
		public int Undos { get; set; }

		public int Dynamite { get; set; }

		public int Lights { get; set; }
	}
}
