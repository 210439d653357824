/*
 * Game-level contracts. The first is a board renderer that adds background, score, grid, hints and
 * side bar to a UIDisplayList, using cell size, spacing, font and bar dimensions set beforehand
 * through write-only properties. The second is a contract for versioned binary data, and the third
 * is a set of IDs for each screen and dialog task.
 */
using System;
using System.IO;
using Local.Renderer;
using Local.UI;

namespace PsmGame
{
	internal interface GameRendererInterface
	{
		int CellSize { set; }
		int CellSpacing { set; }
		LoFont CellFont { set; }
		int InfoBarHeight { set; }
		int SideBarWidth { set; }

		void DrawBackground(UIDisplayList displayList);
		void DrawScore(UIDisplayList displayList, GameScore current);
		void DrawDirectionHint(UIDisplayList displayList, int x, int y, int direction);
		void DrawGrid(UIDisplayList displayList, int x, int y, GameState state);
		void DrawGridHighlight(UIDisplayList displayList, int x, int y, int cellX, int cellY);
		void DrawSideBar(UIDisplayList displayList, GameSessionInventory inventory, bool showUndo, bool showDynamite, bool showLight);
	} // interface GameRendererInterface

	internal interface GameSerialisableInterface
	{
		int Version { get; }
		int SizeInBytes { get; }

		void Write(BinaryWriter writer);
		/// <summary>
		/// Read receives a version separately from the Version property, so it can parse data
		/// written under an earlier version.
		/// </summary>
		void Read(BinaryReader reader, int version);
	} // interface GameSerialisableInterface

	internal enum GameTaskID
	{
		Loading = 0,
		Error = 1,
		MainMenu = 2,
		SettingsScreen = 3,
		StageSelectMenu = 4,
		StuffMenu = 5,
		Game = 6,
		HelpDialog = 7,
		ResultsDialog = 8,
		UseLightMiniDialog = 9,
		UseDynamiteMiniDialog = 10,
		MainStatsScreen = 11,
		StageStatsScreen = 12,
		ShopScreen = 13,
		ShopErrorDialog = 14,
		GoToShopDialog = 15,
	} // enum GameTaskID
} // namespace PsmGame
