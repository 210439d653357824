/*
 * Declares the languages the game offers and the text keys each language supplies. LanguageID
 * numbers them 0 to 6 on its own scale, and LanguageStrings is implemented by one class per
 * language, such as JapaneseLanguageStrings and PortugueseBrazilLanguageStrings, whose getters
 * return fixed text.
 */
namespace PsmGame
{
	/// <summary>
	/// These values don't match Local.LoLanguageID: French is 2 here but 4 there, English is 0 here
	/// where 0 is Unknown there, and only Japanese shares a value (1), so converting between the
	/// two enums needs an explicit mapping rather than a cast.
	/// </summary>
	internal enum LanguageID
	{
		English = 0,
		Japansese = 1,
		French = 2,
		German = 3,
		Dutch = 4,
		PortugueseBrazil = 5,
		Test = 6,
	} // enum LanguageID

	/// <summary>
	/// Every member is a read-only string, so adding a key means adding a getter to each
	/// implementing class, or the build fails.
	/// </summary>
	internal interface LanguageStrings
	{
		/// <summary>
		/// Japanese returns '、' and Brazilian Portuguese ','.
		/// </summary>
		string Comma { get; }
		string ButtonBack { get; }
		string ButtonYes { get; }
		string ButtonNo { get; }
		string ButtonDetails { get; }
		string ButtonContinue { get; }
		string ButtonStart { get; }
		string ButtonShop { get; }
		string ButtonPreviousPage { get; }
		string ButtonNextPage { get; }
		string OptionOn { get; }
		string OptionOff { get; }
		string MainMenuPlay { get; }
		string MainMenuStuff { get; }
		string MainMenuSettings { get; }
		string SettingsTitle { get; }
		string SettingsSound { get; }
		string SettingsLanguage { get; }
		string StuffMenuStatistics { get; }
		string StuffMenuScoreboard { get; }
		string StuffMenuShop { get; }
		string StuffMenuHelp { get; }
		/// <summary>
		/// Short stage labels run from one letter in Japanese to whole words in Portuguese, so the
		/// space they need varies widely per language.
		/// </summary>
		string StageSmall { get; }
		string StageMedium { get; }
		string StageLarge { get; }
		string StageSmallDescription { get; }
		string StageMediumDescription { get; }
		string StageLargeDescription { get; }
		string StageLocked { get; }
		string ModifierLightsOut { get; }
		string ModifierCaveIn { get; }
		string ModifierLightsOutDescription { get; }
		string ModifierCaveInDescription { get; }
		string DialogUseDynamite { get; }
		string DialogUseLight { get; }
		string ResultsTitle { get; }
		string ResultsButtonRetry { get; }
		string ResultsButtonGraph { get; }
		string ResultsButtonResults { get; }
		string ResultsCoverage { get; }
		string ResultsSizeBonus { get; }
		string ResultsLightsOutBonus { get; }
		string ResultsCaveInBonus { get; }
		string ResultsMoves { get; }
		string ResultsTotal { get; }
		string ResultsGraphNumberOfGames { get; }
		string ResultsGraphPercentCoverage { get; }
		string StatsStageBest { get; }
		string StatsRank { get; }
		string StatsCoverage { get; }
		string StatsCoverageShort { get; }
		string StatsPoints { get; }
		string StatsMoves { get; }
		string StatsStage { get; }
		string StatsModifiers { get; }
		string StatsDate { get; }
		string StatsName { get; }
		string StatsPeriodDaily { get; }
		string StatsPeriodWeekly { get; }
		string StatsPeriodMonthly { get; }
		string StatsPeriodAllTime { get; }
		string StatsPeriodFriends { get; }
		string StatsHelpItem { get; }
		string StatsErrorUnavailable { get; }
		string StatsPostConfirmation { get; }
		string StatsPostAlways { get; }
		string ShopColumnItem { get; }
		string ShopColumnPrice { get; }
		string ShopColumnAction { get; }
		/// <summary>
		/// The Japanese text uses both [TYPE_COUNT] and [TOTAL]; the Portuguese text uses only
		/// [TOTAL].
		/// </summary>
		string ShopAssortedItems { get; }
		string ShopActionOwned { get; }
		string ShopActionFull { get; }
		string ShopActionBuy { get; }
		string ShopPleaseWait { get; }
		string ShopSuccessPurchased { get; }
		string ShopSuccessConsumed { get; }
		string ShopErrorTitle { get; }
		/// <summary>
		/// Error and locked-content messages come as a title plus separate lines rather than one
		/// string.
		/// </summary>
		string ShopErrorLine1 { get; }
		string ShopErrorLine2 { get; }
		string ShopLockedContentTitle { get; }
		string ShopLockedContentLine1 { get; }
		string ShopLockedContentLine2 { get; }
		/// <summary>
		/// Help text is five numbered lines plus one line each for the light and dynamite items.
		/// </summary>
		string HelpLine1 { get; }
		string HelpLine2 { get; }
		string HelpLine3 { get; }
		string HelpLine4 { get; }
		string HelpLine5 { get; }
		string HelpLight { get; }
		string HelpDynamite { get; }
		string ItemUndo { get; }
		string ItemDynamite { get; }
		string ItemLight { get; }
	} // interface LanguageStrings
} // namespace PsmGame
