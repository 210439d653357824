/*
 * Supplies the same set of on-screen texts as the English class, translated into French, as
 * read-only properties of a LanguageStrings implementation. Each getter returns a constant
 * literal, so there is no state, no required call order and no formatting at run time. Accented
 * letters and typographic quotes appear directly in the literals, so the file's encoding has to
 * preserve them. Property names match the other language classes one for one, and only the
 * returned text differs.
 */
namespace PsmGame
{
	/// <summary>
	/// Properties follow the same sections and order as the English and German classes. This keeps
	/// a side-by-side comparison of the three files straightforward when a text is added or
	/// renamed.
	/// </summary>
	class FrenchLanguageStrings : LanguageStrings
	{
		// generic
		public string Comma { get { return ","; } }
		
		// buttons
		public string ButtonBack { get { return "Retour"; } }
		public string ButtonYes { get { return "Oui"; } }
		public string ButtonNo { get { return "Non"; } }
		public string ButtonDetails { get { return "Détails"; } }
		public string ButtonContinue { get { return "Continuer"; } }
		public string ButtonStart { get { return "Débuter"; } }
		public string ButtonShop { get { return "Boutique"; } }
		public string ButtonPreviousPage { get { return "< Précédent"; } }
		/// <summary>
		/// The paging labels keep the same angle-bracket arrows as the English ones.
		/// </summary>
		public string ButtonNextPage { get { return "Suivant >"; } }
		
		// options
		public string OptionOn { get { return "Activé"; } }
		/// <summary>
		/// Activé and Désactivé are much longer than the English On and Off. Any layout that fits
		/// the English words is not guaranteed to fit these.
		/// </summary>
		public string OptionOff { get { return "Désactivé"; } }
		
		// main
		public string MainMenuPlay { get { return "Jouer"; } }
		public string MainMenuStuff { get { return "Autres"; } }
		public string MainMenuSettings { get { return "Réglages"; } }
		
		// settings
		public string SettingsTitle { get { return "Réglages"; } }
		public string SettingsSound { get { return "Son"; } }
		public string SettingsLanguage { get { return "Langue"; } }
		
		// stuff
		public string StuffMenuStatistics { get { return "Statistiques"; } }
		public string StuffMenuScoreboard { get { return "Tableau des scores"; } }
		public string StuffMenuShop { get { return "Boutique"; } }
		/// <summary>
		/// The help menu entry is a single word here, while English and German use a short phrase.
		/// </summary>
		public string StuffMenuHelp { get { return "Tutoriel"; } }
		
		// stages
		public string StageSmall { get { return "Petit"; } }
		public string StageMedium { get { return "Moyen"; } }
		public string StageLarge { get { return "Grand"; } }
		public string StageSmallDescription { get { return "Le plus petit niveau est idéal pour les débutants"; } }
        public string StageMediumDescription { get { return "Un niveau de taille moyenne"; } }
        public string StageLargeDescription { get { return "La plus grande taille de niveau"; } }
        public string StageLocked { get { return "Verrouillé"; } }
        
        // modifiers
        public string ModifierLightsOut { get { return "Dans le noir"; } }
        public string ModifierCaveIn { get { return "Effondrement"; } }
        public string ModifierLightsOutDescription { get { return "Votre visibilité est réduite"; } }
        public string ModifierCaveInDescription { get { return "Des rochers bloquent le chemin"; } }
        
		// stage dialogs
		public string DialogUseDynamite { get { return "Utiliser de la dynamite?"; } }
		public string DialogUseLight { get { return "Allumer la lanterne?"; } }

		// results
		public string ResultsTitle { get { return "RÉSULTAT DU NIVEAU"; } }
		public string ResultsButtonRetry { get { return "Réessayer"; } }
		public string ResultsButtonGraph { get { return "Graphique"; } }
		public string ResultsButtonResults { get { return "Résultat"; } }
		/// <summary>
		/// The result row labels stay in capitals, as in English, so no case conversion is needed
		/// on this screen.
		/// </summary>
		public string ResultsCoverage { get { return "REUSSITE"; } }
		public string ResultsSizeBonus { get { return "BONUS DE TAILLE"; } }
		public string ResultsLightsOutBonus { get { return "BONUS DANS LE NOIR"; } }
		public string ResultsCaveInBonus { get { return "BONUS EFFONDREMENT"; } }
		public string ResultsMoves { get { return "MOUVEMENTS"; } }
		public string ResultsTotal { get { return "TOTAL"; } }
        public string ResultsGraphNumberOfGames { get { return "Nombre de parties"; } }
        public string ResultsGraphPercentCoverage { get { return "Pourcentage de réussite"; } }
        
        // stats
		public string StatsStageBest { get { return "Meilleur"; } }
		public string StatsRank { get { return "RANG"; } }
		public string StatsCoverage { get { return "RÉUSSITE"; } }
		/// <summary>
		/// StatsCoverageShort returns exactly the same text as StatsCoverage, so in French the
		/// short form is no shorter than the full one.
		/// </summary>
		public string StatsCoverageShort { get { return "RÉUSSITE"; } }
		public string StatsPoints { get { return "POINTS"; } }
		public string StatsMoves { get { return "MOUVEMENTS"; } }
		public string StatsStage { get { return "NIVEAU"; } }
		public string StatsModifiers { get { return "MODIFICATEURS"; } }
		public string StatsDate { get { return "DATE"; } }
		public string StatsName { get { return "NOM"; } }
		/// <summary>
		/// The apostrophes in these literals are plain ASCII single quotes, which need no escaping
		/// inside a C# double-quoted string.
		/// </summary>
		public string StatsPeriodDaily { get { return "Aujourd'hui"; } }
		public string StatsPeriodWeekly { get { return "Cette semaine"; } }
		public string StatsPeriodMonthly { get { return "Ce mois"; } }
		public string StatsPeriodAllTime { get { return "Depuis toujours"; } }
		public string StatsPeriodFriends { get { return "Amis"; } }
		public string StatsHelpItem { get { return "Bonus d'aide"; } }
		public string StatsErrorUnavailable { get { return "Erreur"; } }
		public string StatsPostConfirmation { get { return "Vous voulez poster votre score en ligne?"; } }
		public string StatsPostAlways { get { return "Toujours"; } }
		
		// shop
		public string ShopColumnItem { get { return "Nom de l'article"; } }
		public string ShopColumnPrice { get { return "Prix"; } }
		public string ShopColumnAction { get { return "Action"; } }
		/// <summary>
		/// The [TOTAL] token is kept byte for byte as in the English and German classes. Only the
		/// words around it are translated.
		/// </summary>
		public string ShopAssortedItems { get { return "[TOTAL] articles associés"; } }
		public string ShopActionOwned { get { return "Acquis"; } }
		public string ShopActionFull { get { return "Plein"; } }
		public string ShopActionBuy { get { return "Acheter"; } }
		/// <summary>
		/// This is the longest of the shop status messages across the three languages, so it is the
		/// one most likely to need extra room.
		/// </summary>
		public string ShopPleaseWait { get { return "Patientez s'il vous plait"; } }
		public string ShopSuccessPurchased { get { return "L'article a été acheté avec succès"; } }
		public string ShopSuccessConsumed { get { return "L'article a été consommée avec succès"; } }
		public string ShopErrorTitle { get { return "Erreur dans la boutique"; } }
		public string ShopErrorLine1 { get { return "Quelque chose s'est mal passé."; } }
		public string ShopErrorLine2 { get { return "Vérifiez votre connexion internet et si vous avez de l'espace libre. Ou réessayez plus tard."; } }
		public string ShopLockedContentTitle { get { return "Contenu Verrouillé"; } }
		/// <summary>
		/// The curly quotes around the stage names are non-ASCII characters, like the accented
		/// letters, and rely on the file keeping its encoding.
		/// </summary>
		public string ShopLockedContentLine1 { get { return "Le “Petit” niveau est gratuit. Les niveaux “Moyen” et “Grand” requièrent un achat avec de l'argent réel."; } }
		public string ShopLockedContentLine2 { get { return "Aller à la boutique maintenant?"; } }
		
		// help
		public string HelpLine1 { get { return "L'objectif est de creuser le maximum de cases dans le niveau."; } }
		public string HelpLine2 { get { return "Un déplacement s'effectue en sélectionnant une case adjacente."; } } 
		/// <summary>
		/// Each help sentence is a separate property, matching the English HelpLine1 to HelpLine5,
		/// so the line numbering stays aligned across languages.
		/// </summary>
		public string HelpLine3 { get { return "Le chiffre sur la case équivaut au nombre de cases sur lesquels vous vous déplacerez."; } } 
		public string HelpLine4 { get { return "Vous ne pouvez pas voyager à travers une case que vous avez déjà parcouru."; } } 
		public string HelpLine5 { get { return "Le jeu se termine quand vous ne pouvez plus faire de mouvements."; } }
		public string HelpLight { get { return "La lanterne vous permettra de voir plus loin dans l'obscurité."; } }
		public string HelpDynamite { get { return "La dynamite va détruire les rochers."; } }
		/// <summary>
		/// The item names sit in the help section alongside HelpLight and HelpDynamite, the same
		/// place as in the other language classes.
		/// </summary>
		public string ItemUndo { get { return "Défaire"; } }
		public string ItemDynamite { get { return "Dynamite"; } }
		public string ItemLight { get { return "Lanterne"; } }
	}
}
