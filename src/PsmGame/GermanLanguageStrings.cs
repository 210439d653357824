/*
 * Supplies the game's on-screen texts in German as read-only properties of a LanguageStrings
 * implementation, with the same property names as the English and French classes. Every getter
 * returns a fixed literal, so reading a property has no side effects, needs no setup and always
 * yields the same text. Umlauts, ß and typographic quotes are written directly into the literals,
 * so the source encoding must keep them.
 */
namespace PsmGame
{
	/// <summary>
	/// Sections and property order mirror the English and French classes. A text added to one
	/// language can then be placed at the same position here.
	/// </summary>
	class GermanLanguageStrings : LanguageStrings
	{
		// generic
		public string Comma { get { return ","; } }
		
		// buttons
		public string ButtonBack { get { return "Zurück"; } }
		public string ButtonYes { get { return "Ja"; } }
		public string ButtonNo { get { return "Nein"; } }
		public string ButtonDetails { get { return "Details"; } }
		public string ButtonContinue { get { return "Weiter"; } }
		public string ButtonStart { get { return "Start"; } }
		public string ButtonShop { get { return "Einkaufen"; } }
		/// <summary>
		/// These paging labels carry no angle brackets, unlike the English and French ones, so any
		/// arrow has to come from somewhere other than this text.
		/// </summary>
		public string ButtonPreviousPage { get { return "Vorherige"; } }
		public string ButtonNextPage { get { return "Nächste"; } }
		
		// options
		public string OptionOn { get { return "An"; } }
		public string OptionOff { get { return "Aus"; } }
		
		// main
		public string MainMenuPlay { get { return "Spiel"; } }
		public string MainMenuStuff { get { return "Mehr"; } }
		/// <summary>
		/// SettingsTitle below repeats this same word, so the menu entry and the settings screen
		/// title read identically.
		/// </summary>
		public string MainMenuSettings { get { return "Einstellungen"; } }
		
		// settings
		public string SettingsTitle { get { return "Einstellungen"; } }
		public string SettingsSound { get { return "Sound"; } }
		public string SettingsLanguage { get { return "Sprache"; } }
		
		// stuff
		public string StuffMenuStatistics { get { return "Statistiken"; } }
		public string StuffMenuScoreboard { get { return "Ergebnisanzeige"; } }
		public string StuffMenuShop { get { return "Einkaufen"; } }
		public string StuffMenuHelp { get { return "Wie man spielt"; } }
		
		// stages
		public string StageSmall { get { return "Klein"; } }
		public string StageMedium { get { return "Mittel"; } }
		/// <summary>
		/// Groß keeps the ß, while the all-capital ResultsSizeBonus writes KARTENGRÖSSE. Each
		/// string is stored exactly as displayed, and nothing in this class changes its case.
		/// </summary>
		public string StageLarge { get { return "Groß"; } }
		public string StageSmallDescription { get { return "Die kleinste Kartengröße ideal für Anfänger"; } }
        public string StageMediumDescription { get { return "Mittlere Kartengröße"; } }
        public string StageLargeDescription { get { return "Die größte Karte"; } }
        public string StageLocked { get { return "Gesperrt"; } }
        
        // modifiers
        public string ModifierLightsOut { get { return "Lichter aus"; } }
        public string ModifierCaveIn { get { return "Stolleneinsturz"; } }
        public string ModifierLightsOutDescription { get { return "Sie können nicht sehr weit sehen"; } }
        public string ModifierCaveInDescription { get { return "Gestein versperrt den Weg"; } }
        
		// stage dialogs
		public string DialogUseDynamite { get { return "Dynamit verwenden?"; } }
		public string DialogUseLight { get { return "Licht verwenden?"; } }

		// results
		public string ResultsTitle { get { return "ERGEBNIS"; } }
		public string ResultsButtonRetry { get { return "Nochmal"; } }
		public string ResultsButtonGraph { get { return "Diagramm"; } }
		public string ResultsButtonResults { get { return "Ergebnis"; } }
		public string ResultsCoverage { get { return "ABGEDECKTES GEBIET"; } }
		public string ResultsSizeBonus { get { return "BONUS KARTENGRÖSSE"; } }
		public string ResultsLightsOutBonus { get { return "BONUS LICHTER AUS"; } }
		public string ResultsCaveInBonus { get { return "BONUS STOLLENEINSTURZ"; } }
		public string ResultsMoves { get { return "ZÜGE"; } }
		/// <summary>
		/// INSGESAMT is much longer than the English TOTAL, which matters wherever the total label
		/// shares a row with its number.
		/// </summary>
		public string ResultsTotal { get { return "INSGESAMT"; } }
        public string ResultsGraphNumberOfGames { get { return "Anzahl der Spiele"; } }
        public string ResultsGraphPercentCoverage { get { return "Abdeckung in Prozent"; } }
        
        // stats
		public string StatsStageBest { get { return "Beste"; } }
		public string StatsRank { get { return "Rang"; } }
		public string StatsCoverage { get { return "Abdeckung"; } }
		/// <summary>
		/// The short coverage label is an abbreviation ending in a full stop, making it clearly
		/// shorter than Abdeckung.
		/// </summary>
		public string StatsCoverageShort { get { return "Abd."; } }
		public string StatsPoints { get { return "Punkte"; } }
		public string StatsMoves { get { return "Züge"; } }
		public string StatsStage { get { return "Karte"; } }
		public string StatsModifiers { get { return "Spielmodus"; } }
		public string StatsDate { get { return "Datum"; } }
		public string StatsName { get { return "Name"; } }
		public string StatsPeriodDaily { get { return "Heute"; } }
		public string StatsPeriodWeekly { get { return "Diese Woche"; } }
		public string StatsPeriodMonthly { get { return "Dieser Monat"; } }
		public string StatsPeriodAllTime { get { return "Alle"; } }
		public string StatsPeriodFriends { get { return "Freunde"; } }
		public string StatsHelpItem { get { return "Hilfsgegenstand"; } }
		public string StatsErrorUnavailable { get { return "Fehler"; } }
		public string StatsPostConfirmation { get { return "Das Ergebnis online veröffentlichen?"; } }
		public string StatsPostAlways { get { return "Immer"; } }
		
		// shop
		public string ShopColumnItem { get { return "Bezeichnung"; } }
		public string ShopColumnPrice { get { return "Preis"; } }
		public string ShopColumnAction { get { return "Handlung"; } }
		/// <summary>
		/// The [TOTAL] token is kept exactly as in the other language classes. Only the surrounding
		/// words are German.
		/// </summary>
		public string ShopAssortedItems { get { return "[TOTAL] diverse Gegenstände"; } }
		public string ShopActionOwned { get { return "In Besitz"; } }
		public string ShopActionFull { get { return "Voll"; } }
		public string ShopActionBuy { get { return "Kaufen"; } }
		public string ShopPleaseWait { get { return "Bitte warten"; } }
		public string ShopSuccessPurchased { get { return "Artikel wurde erfolgreich gekauft"; } }
		public string ShopSuccessConsumed { get { return "Artikel wurde erfolgreich eingesetzt"; } }
		public string ShopErrorTitle { get { return "Shop Fehler"; } }
		public string ShopErrorLine1 { get { return "Irgendetwas ist schiefgegangen."; } }
		public string ShopErrorLine2 { get { return "Überprüfen Sie Ihre Internetverbindung und den freien Speicherplatz oder versuchen Sie es später erneut."; } }
		public string ShopLockedContentTitle { get { return "Inhalt gesperrt"; } }
		/// <summary>
		/// The typographic quotes and the inflected stage names are part of the literal text.
		/// Nothing in this class builds the sentence from StageSmall or the other stage properties.
		/// </summary>
		public string ShopLockedContentLine1 { get { return "Die “kleine” Karte ist kostenlos. “Mittlere” und “Große” Karten erfordern einen Echtgeld-Kauf."; } }
		public string ShopLockedContentLine2 { get { return "Jetzt einkaufen?"; } }
		
		// help
		public string HelpLine1 { get { return "Ziel ist es, so viel von der Karte wie möglich abzudecken."; } }
		public string HelpLine2 { get { return "Bewegen Sie sich indem Sie ein angrenzendes Feld auswählen."; } } 
		public string HelpLine3 { get { return "Die Zahl auf dem Feld entspricht der Anzahl der Spielzüge."; } } 
		public string HelpLine4 { get { return "Sie können nicht über ein Feld ziehen, über welches Sie bereits gegangen sind."; } } 
		public string HelpLine5 { get { return "Das Spiel endet, wenn Sie keine Züge mehr machen können."; } }
		public string HelpLight { get { return "Mit der Laterne können Sie im Dunkeln weiter sehen."; } }
		public string HelpDynamite { get { return "Dynamit beseitigt Geröll."; } }
		/// <summary>
		/// Rückgängig machen is far longer than the English Undo, so space that fits the English
		/// word may not fit this one.
		/// </summary>
		public string ItemUndo { get { return "Rückgängig machen"; } }
		public string ItemDynamite { get { return "Dynamit"; } }
		public string ItemLight { get { return "Laterne"; } }
	}
}
