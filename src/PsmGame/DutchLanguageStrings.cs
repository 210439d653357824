/*
 * Supplies the Dutch wording for the game's buttons, menus, stage and modifier names, dialogs,
 * results, statistics, shop and help text. Each member is a get-only property returning a fixed
 * literal, so the class holds no state and every read gives the same text. Locale creates an
 * instance when LanguageID is set to Dutch and exposes it through Locale.Strings.
 */
namespace PsmGame
{
	class DutchLanguageStrings : LanguageStrings
	{
		/// <summary>
		/// The separator character is kept as its own entry, here a plain ASCII comma.
		/// </summary>
		public string Comma								{ get { return ","; } }

		public string ButtonBack						{ get { return "Terug"; } }
		public string ButtonYes							{ get { return "Ja"; } }
		public string ButtonNo							{ get { return "Neen"; } }
		public string ButtonDetails						{ get { return "Details"; } }
		public string ButtonContinue					{ get { return "Doorgaan"; } }
		public string ButtonStart						{ get { return "Start"; } }
		/// <summary>
		/// ButtonShop and StuffMenuShop return the same word, but each is a separate property, so
		/// editing one leaves the other unchanged.
		/// </summary>
		public string ButtonShop						{ get { return "Winkel"; } }
		public string ButtonPreviousPage				{ get { return "Vorige"; } }
		public string ButtonNextPage					{ get { return "Volgende"; } }

		/// <summary>
		/// OptionOn and OptionOff give the two state labels.
		/// </summary>
		public string OptionOn							{ get { return "Aan"; } }
		public string OptionOff							{ get { return "Uit"; } }

		public string MainMenuPlay						{ get { return "Speel"; } }
		public string MainMenuStuff						{ get { return "Extras"; } }
		public string MainMenuSettings					{ get { return "Instellingen"; } }

		/// <summary>
		/// Same text as MainMenuSettings, kept separately.
		/// </summary>
		public string SettingsTitle						{ get { return "Instellingen"; } }
		public string SettingsSound						{ get { return "Geluid"; } }
		public string SettingsLanguage					{ get { return "Taal"; } }

		public string StuffMenuStatistics				{ get { return "Statistieken"; } }
		public string StuffMenuScoreboard				{ get { return "Scorebord"; } }
		public string StuffMenuShop						{ get { return "Winkel"; } }
		public string StuffMenuHelp						{ get { return "Hoe je moet spelen"; } }

		/// <summary>
		/// Locale.GetStageString maps StageID Small, Medium and Large to these three properties.
		/// </summary>
		public string StageSmall						{ get { return "Klein"; } }
		public string StageMedium						{ get { return "Medium"; } }
		public string StageLarge						{ get { return "Groot"; } }

		public string StageSmallDescription				{ get { return "Ideaal voor beginners!"; } }
		public string StageMediumDescription			{ get { return "Een iets groter level!"; } }
		public string StageLargeDescription				{ get { return "Het grootste level!"; } }

		/// <summary>
		/// One string serves every locked stage and carries no stage name.
		/// </summary>
		public string StageLocked						{ get { return "Niet beschikbaar"; } }

		public string ModifierLightsOut					{ get { return "Lichten uit!"; } }
		public string ModifierCaveIn					{ get { return "De grot in!"; } }

		/// <summary>
		/// The modifier descriptions pair with ModifierLightsOut and ModifierCaveIn above.
		/// </summary>
		public string ModifierLightsOutDescription		{ get { return "Je kunt niet ver zien."; } }
		public string ModifierCaveInDescription			{ get { return "Rotsen blokkeren de weg."; } }

		public string DialogUseDynamite					{ get { return "Wil je dynamiet gebruiken?"; } }
		public string DialogUseLight					{ get { return "Wil je licht gebruiken?"; } }

		/// <summary>
		/// The results headings are uppercase in the literals themselves.
		/// </summary>
		public string ResultsTitle						{ get { return "LEVEL RESULTATEN"; } }
		public string ResultsButtonRetry				{ get { return "Opnieuw"; } }
		public string ResultsButtonGraph				{ get { return "Diagram"; } }
		public string ResultsButtonResults				{ get { return "Resultaten"; } }
		public string ResultsCoverage					{ get { return "DEKKING"; } }
		public string ResultsSizeBonus					{ get { return "GROOTTE BONUS"; } }
		public string ResultsLightsOutBonus				{ get { return "LICHTEN UIT BONUS"; } }
		public string ResultsCaveInBonus				{ get { return "DE GROT IN BONUS"; } }
		public string ResultsMoves						{ get { return "AANTAL ZETTEN"; } }
		public string ResultsTotal						{ get { return "TOTAAL"; } }
		public string ResultsGraphNumberOfGames			{ get { return "Aantal Spellen"; } }
		public string ResultsGraphPercentCoverage		{ get { return "Procent bedekt"; } }

		public string StatsStageBest					{ get { return "Topscores"; } }
		public string StatsRank							{ get { return "Rang"; } }
		public string StatsCoverage						{ get { return "Bedekt"; } }
		/// <summary>
		/// The short form has the same text as StatsCoverage.
		/// </summary>
		public string StatsCoverageShort				{ get { return "Bedekt"; } }
		public string StatsPoints						{ get { return "Punten"; } }
		public string StatsMoves						{ get { return "Zetten"; } }
		public string StatsStage						{ get { return "Stadium"; } }
		public string StatsModifiers					{ get { return "Modificaties"; } }
		public string StatsDate							{ get { return "Datum"; } }
		public string StatsName							{ get { return "Naam"; } }
		/// <summary>
		/// Period labels for the statistics views: daily, weekly, monthly, all time and friends.
		/// </summary>
		public string StatsPeriodDaily					{ get { return "Dagelijks"; } }
		public string StatsPeriodWeekly					{ get { return "Wekelijks"; } }
		public string StatsPeriodMonthly				{ get { return "Maandelijks"; } }
        /// <summary>
        /// StatsPeriodAllTime and StatsPostAlways both return Altijd but stay independent
        /// properties.
        /// </summary>
        public string StatsPeriodAllTime                { get { return "Altijd"; } }
		public string StatsPeriodFriends				{ get { return "Vrienden"; } }
		public string StatsHelpItem						{ get { return "Hulp voorwerp"; } }
		/// <summary>
		/// A single word serves as the unavailable-stats error text.
		/// </summary>
		public string StatsErrorUnavailable				{ get { return "Fout"; } }
		public string StatsPostConfirmation				{ get { return "Wil je je score online te posten?"; } }
		public string StatsPostAlways					{ get { return "Altijd"; } }

		/// <summary>
		/// Column headers for the shop list.
		/// </summary>
		public string ShopColumnItem					{ get { return "Artikel"; } }
		public string ShopColumnPrice					{ get { return "Prijs"; } }
		public string ShopColumnAction					{ get { return "Actie"; } }
		/// <summary>
		/// The literal contains a [TOTAL] token, which this property returns unchanged.
		/// </summary>
		public string ShopAssortedItems					{ get { return "[TOTAL] geassorteerde punten"; } }
		public string ShopActionOwned					{ get { return "Verkregen"; } }
		public string ShopActionFull					{ get { return "Vol"; } }
		public string ShopActionBuy						{ get { return "Koop"; } }
		public string ShopPleaseWait					{ get { return "Even geduld aub"; } }
		/// <summary>
		/// The two success texts differ only in their (1) and (2) suffixes, which keeps them
		/// distinguishable on screen.
		/// </summary>
		public string ShopSuccessPurchased				{ get { return "Je aankoop is geslaagd! (1)"; } }
		public string ShopSuccessConsumed				{ get { return "Je aankoop is geslaagd! (2)"; } }
		public string ShopErrorTitle					{ get { return "Winkel fout"; } }
		public string ShopErrorLine1					{ get { return "Er is iets misgegaan."; } }
		/// <summary>
		/// This is the longest shop line, and it is a single literal with no line breaks of its
		/// own.
		/// </summary>
		public string ShopErrorLine2					{ get { return "Controleer uw internetverbinding en de gratis opslagruimte of probeer het later opnieuw."; } }
		public string ShopLockedContentTitle			{ get { return "Vergrendelde inhoud"; } }
		/// <summary>
		/// The curly quotation marks are characters inside the C# string, not delimiters, so the
		/// file's encoding must keep them intact.
		/// </summary>
		public string ShopLockedContentLine1			{ get { return "“Klein” podium is gratis. “Middelgrote” en “grote” etappes vereisen een aankoop met echt geld."; } }
		public string ShopLockedContentLine2			{ get { return "Nu naar de winkel gaan?"; } }

		/// <summary>
		/// Five help lines are returned one per property, each a complete sentence.
		/// </summary>
		public string HelpLine1							{ get { return "Het doel is om over zo veel mogelijk vakjes te gaan."; } }
		public string HelpLine2							{ get { return "Bewegen doe je door op een vakje met een cijfer te tikken."; } }
		public string HelpLine3							{ get { return "Het nummer op het vakje toont aan hoeveel blokjes je zult in die richting verplaatsen."; } }
		public string HelpLine4							{ get { return "Je kunt niet over een vakje verplaatsen waarover je reeds bent geweest."; } }
		public string HelpLine5							{ get { return "Het spel eindigd wanneer je over alle vakjes bent geweest of geen zetten meer kan doen."; } }
		/// <summary>
		/// Help texts for the lantern and dynamite items named in ItemLight and ItemDynamite below.
		/// </summary>
		public string HelpLight							{ get { return "De lantaarn zal u laten verderzien in het donker."; } }
		public string HelpDynamite						{ get { return "Dynamiet zal stenen verwoesten."; } }
		
		/// <summary>
		/// Display names of the three usable items.
		/// </summary>
		public string ItemUndo							{ get { return "Ongedaan maken"; } }
		public string ItemDynamite						{ get { return "Dynamiet"; } }
		public string ItemLight							{ get { return "Lantaarn"; } }
	}
}
