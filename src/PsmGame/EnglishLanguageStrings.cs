/*
 * Supplies all of the game's English on-screen text as read-only properties of a LanguageStrings
 * implementation. There is one property per label, message or help line. Each getter returns a
 * fixed string literal, so the class holds no state and its properties can be read in any order.
 * Repeated reads return the same interned string. The French and German classes expose the same
 * property names, so code typed as LanguageStrings gets a different language by choosing which
 * class to create.
 */
namespace PsmGame
{
	/// <summary>
	/// The three language classes list the same property names in the same section order. When they
	/// are compared side by side, a missing or extra entry stands out. Keeping that order when
	/// adding a text makes later translations easier to check.
	/// </summary>
	class EnglishLanguageStrings : LanguageStrings
	{
		// generic
		public string Comma { get { return ","; } }
		
		// buttons
		public string ButtonBack { get { return "Back"; } }
		public string ButtonYes { get { return "Yes"; } }
		public string ButtonNo { get { return "No"; } }
		public string ButtonDetails { get { return "Details"; } }
		public string ButtonContinue { get { return "Continue"; } }
		public string ButtonStart { get { return "Start"; } }
		public string ButtonShop { get { return "Shop"; } }
		/// <summary>
		/// The angle brackets are part of the text itself, so the arrow shape on the paging buttons
		/// comes from these strings. The German class uses plain words without them.
		/// </summary>
		public string ButtonPreviousPage { get { return "< Previous"; } }
		public string ButtonNextPage { get { return "Next >"; } }
		
		// options
		public string OptionOn { get { return "On"; } }
		/// <summary>
		/// On and Off are short, fixed words. They do not depend on the current setting, so the
		/// caller picks which of the two to show.
		/// </summary>
		public string OptionOff { get { return "Off"; } }
		
		// main
		public string MainMenuPlay { get { return "Play"; } }
		public string MainMenuStuff { get { return "Stuff"; } }
		public string MainMenuSettings { get { return "Settings"; } }
		
		// settings
		public string SettingsTitle { get { return "Settings"; } }
		public string SettingsSound { get { return "Sound"; } }
		public string SettingsLanguage { get { return "Language"; } }
		
		// stuff
		public string StuffMenuStatistics { get { return "Statistics"; } }
		public string StuffMenuScoreboard { get { return "Scoreboard"; } }
		public string StuffMenuShop { get { return "Shop"; } }
		public string StuffMenuHelp { get { return "How to Play"; } }
		
		// stages
		public string StageSmall { get { return "Small"; } }
		public string StageMedium { get { return "Medium"; } }
		public string StageLarge { get { return "Large"; } }
		public string StageSmallDescription { get { return "The smallest stage size ideal for beginners"; } }
        public string StageMediumDescription { get { return "Middle of the ground stage size"; } }
        public string StageLargeDescription { get { return "The largest stage size"; } }
        /// <summary>
        /// StageLocked is the short label for a locked stage. The longer explanation of why stages
        /// are locked lives in the ShopLockedContent texts further down.
        /// </summary>
        public string StageLocked { get { return "Locked"; } }
        
        // modifiers
        public string ModifierLightsOut { get { return "Lights Out"; } }
        public string ModifierCaveIn { get { return "Cave In"; } }
        public string ModifierLightsOutDescription { get { return "You cannot see very far."; } }
        /// <summary>
        /// Both modifier descriptions end with a full stop, while the stage descriptions above do
        /// not. Each string is shown exactly as written here.
        /// </summary>
        public string ModifierCaveInDescription { get { return "Rocks block the way."; } }
        
		// stage dialogs
		public string DialogUseDynamite { get { return "Use Dynamite?"; } }
		public string DialogUseLight { get { return "Use Light?"; } }

		// results
		public string ResultsTitle { get { return "STAGE RESULT"; } }
		public string ResultsButtonRetry { get { return "Retry"; } }
		public string ResultsButtonGraph { get { return "Graph"; } }
		public string ResultsButtonResults { get { return "Results"; } }
		public string ResultsCoverage { get { return "COVERAGE"; } }
		public string ResultsSizeBonus { get { return "SIZE BONUS"; } }
		public string ResultsLightsOutBonus { get { return "LIGHTS OUT BONUS"; } }
		public string ResultsCaveInBonus { get { return "CAVE IN BONUS"; } }
		public string ResultsMoves { get { return "MOVES"; } }
		public string ResultsTotal { get { return "TOTAL"; } }
        /// <summary>
        /// The two graph labels are mixed-case phrases, unlike the all-capital result rows above
        /// them.
        /// </summary>
        public string ResultsGraphNumberOfGames { get { return "Number of Games"; } }
        public string ResultsGraphPercentCoverage { get { return "Percent Coverage"; } }
        
        // stats
		public string StatsStageBest { get { return "Best"; } }
		public string StatsRank { get { return "RANK"; } }
		public string StatsCoverage { get { return "COVERAGE"; } }
		/// <summary>
		/// StatsCoverageShort is a shorter form of StatsCoverage for the same value. The French
		/// class returns identical text for both.
		/// </summary>
		public string StatsCoverageShort { get { return "COVER"; } }
		public string StatsPoints { get { return "POINTS"; } }
		public string StatsMoves { get { return "MOVES"; } }
		public string StatsStage { get { return "STAGE"; } }
		public string StatsModifiers { get { return "MODIFIERS"; } }
		public string StatsDate { get { return "DATE"; } }
		public string StatsName { get { return "NAME"; } }
		public string StatsPeriodDaily { get { return "Today"; } }
		public string StatsPeriodWeekly { get { return "This Week"; } }
		public string StatsPeriodMonthly { get { return "This Month"; } }
		public string StatsPeriodAllTime { get { return "All Time"; } }
		/// <summary>
		/// The period labels are fixed words only; no date or range is worked out here.
		/// </summary>
		public string StatsPeriodFriends { get { return "Friends"; } }
		public string StatsHelpItem { get { return "Help Item"; } }
		public string StatsErrorUnavailable { get { return "Error"; } }
		public string StatsPostConfirmation { get { return "Post results to the online scoreboard?"; } }
		public string StatsPostAlways { get { return "Always"; } }
		
		// shop
		public string ShopColumnItem { get { return "Item"; } }
		public string ShopColumnPrice { get { return "Price"; } }
		public string ShopColumnAction { get { return "Action"; } }
		/// <summary>
		/// [TOTAL] is a literal token inside the text and is spelled identically in all three
		/// language classes. A translation must keep the bracketed token exactly as written, while
		/// the words around it can change.
		/// </summary>
		public string ShopAssortedItems { get { return "[TOTAL] assorted items"; } }
		public string ShopActionOwned { get { return "Owned"; } }
		public string ShopActionFull { get { return "Full"; } }
		public string ShopActionBuy { get { return "Buy"; } }
		public string ShopPleaseWait { get { return "Please wait"; } }
		public string ShopSuccessPurchased { get { return "Item was successfully purchased"; } }
		public string ShopSuccessConsumed { get { return "Item was successfully consumed"; } }
		public string ShopErrorTitle { get { return "Shop Error"; } }
		public string ShopErrorLine1 { get { return "Something went wrong."; } }
		public string ShopErrorLine2 { get { return "Check your internet connection and free storage space or try again later."; } }
		public string ShopLockedContentTitle { get { return "Locked Content"; } }
		/// <summary>
		/// The curly quotation marks are non-ASCII characters, so this file must stay in an
		/// encoding such as UTF-8 that keeps them intact.
		/// </summary>
		public string ShopLockedContentLine1 { get { return "“Small” stage is free. “Medium” and “Large” stages require a real money purchase."; } }
		public string ShopLockedContentLine2 { get { return "Go to the shop now?"; } }
		
		// help
		public string HelpLine1 { get { return "The goal is to cover as much of the stage as possible."; } }
		public string HelpLine2 { get { return "Move by selecting an adjacent square."; } } 
		public string HelpLine3 { get { return "The number on the square is the distance you will travel."; } } 
		public string HelpLine4 { get { return "You cannot travel across a square that you have already travelled."; } } 
		public string HelpLine5 { get { return "The game ends when you can make no more moves."; } }
		public string HelpLight { get { return "The lantern will let you see further in the dark."; } }
		public string HelpDynamite { get { return "Dynamite will clear rocks away."; } }
		/// <summary>
		/// The Item properties are short names for the three items. HelpLight and HelpDynamite
		/// above hold the matching one-sentence explanations.
		/// </summary>
		public string ItemUndo { get { return "Undo"; } }
		public string ItemDynamite { get { return "Dynamite"; } }
		public string ItemLight { get { return "Lantern"; } }
	}
}
