/*
 * Brazilian Portuguese text for every LanguageStrings key, each getter returning a fixed literal
 * with no state. Some keys share wording (Opções for the settings entry and title, Loja for both
 * shop entries, Movimentos and Cobertura across results and stats). Accented letters such as ã, ç,
 * é and ô appear throughout, so the font that draws this text needs those glyphs.
 */
namespace PsmGame
{
	internal class PortugueseBrazilLanguageStrings : LanguageStrings
	{
		/// <summary>
		/// Plain ASCII comma, where the Japanese class returns '、'.
		/// </summary>
		public string Comma { get { return ","; } }
		public string ButtonBack { get { return "Voltar"; } }
		public string ButtonYes { get { return "Sim"; } }
		public string ButtonNo { get { return "Não"; } }
		public string ButtonDetails { get { return "Detalhes"; } }
		public string ButtonContinue { get { return "Continue"; } }
		public string ButtonStart { get { return "Começar"; } }
		public string ButtonShop { get { return "Loja"; } }
		public string ButtonPreviousPage { get { return "Anterior"; } }
		public string ButtonNextPage { get { return "Próxima"; } }
		/// <summary>
		/// Full words for on and off, where Japanese keeps the short Latin ON and OFF; these take
		/// far more width on screen.
		/// </summary>
		public string OptionOn { get { return "Ligado"; } }
		public string OptionOff { get { return "Desligado"; } }
		public string MainMenuPlay { get { return "Jogar"; } }
		public string MainMenuStuff { get { return "Extras"; } }
		public string MainMenuSettings { get { return "Opções"; } }
		public string SettingsTitle { get { return "Opções"; } }
		public string SettingsSound { get { return "Sons"; } }
		public string SettingsLanguage { get { return "Linguagem"; } }
		public string StuffMenuStatistics { get { return "Estatísticas"; } }
		public string StuffMenuScoreboard { get { return "Classificação online"; } }
		public string StuffMenuShop { get { return "Loja"; } }
		public string StuffMenuHelp { get { return "Tutorial"; } }
		/// <summary>
		/// Whole words for the stage sizes, where Japanese uses single letters.
		/// ShopLockedContentLine1 quotes these same three words, so changing one here means
		/// changing it there too.
		/// </summary>
		public string StageSmall { get { return "Pequena"; } }
		public string StageMedium { get { return "Média"; } }
		public string StageLarge { get { return "Grande"; } }
		public string StageSmallDescription { get { return "A menor fase, ideal para iniciantes"; } }
		public string StageMediumDescription { get { return "Tamanho de fase mais ou menos"; } }
		public string StageLargeDescription { get { return "O maior tamanho de fase"; } }
		public string StageLocked { get { return "Bloqueado"; } }
		public string ModifierLightsOut { get { return "Blecaute"; } }
		public string ModifierCaveIn { get { return "Soterrado"; } }
		/// <summary>
		/// Modifier descriptions end with a full stop; the stage descriptions above do not.
		/// </summary>
		public string ModifierLightsOutDescription { get { return "Você não consegue ver longe."; } }
		public string ModifierCaveInDescription { get { return "Rochas impedem a passagem."; } }
		public string DialogUseDynamite { get { return "Usar dinamite?"; } }
		public string DialogUseLight { get { return "Usar a lanterna?"; } }
		public string ResultsTitle { get { return "Resultados da fase"; } }
		public string ResultsButtonRetry { get { return "Novo jogo"; } }
		public string ResultsButtonGraph { get { return "Gráfico"; } }
		public string ResultsButtonResults { get { return "Resultados"; } }
		public string ResultsCoverage { get { return "Cobertura"; } }
		public string ResultsSizeBonus { get { return "Bônus de tamanho"; } }
		public string ResultsLightsOutBonus { get { return "Bônus de blecaute"; } }
		public string ResultsCaveInBonus { get { return "Bônus de soterrado"; } }
		public string ResultsMoves { get { return "Movimentos"; } }
		public string ResultsTotal { get { return "Total"; } }
		public string ResultsGraphNumberOfGames { get { return "Número de jogos"; } }
		public string ResultsGraphPercentCoverage { get { return "Percentual de cobertura"; } }
		public string StatsStageBest { get { return "Melhor"; } }
		public string StatsRank { get { return "Classificação"; } }
		public string StatsCoverage { get { return "Cobertura"; } }
		public string StatsCoverageShort { get { return "Cobertura"; } }
		public string StatsPoints { get { return "Pontos"; } }
		public string StatsMoves { get { return "Movimentos"; } }
		public string StatsStage { get { return "Fase"; } }
		public string StatsModifiers { get { return "Modificadores"; } }
		public string StatsDate { get { return "Data"; } }
		public string StatsName { get { return "Nome"; } }
		public string StatsPeriodDaily { get { return "Diário"; } }
		public string StatsPeriodWeekly { get { return "Semanal"; } }
		public string StatsPeriodMonthly { get { return "Mensal"; } }
		public string StatsPeriodAllTime { get { return "Todos os tempos"; } }
		public string StatsPeriodFriends { get { return "Amigos"; } }
		public string StatsHelpItem { get { return "нεℓρ ιτεм"; } }
		public string StatsErrorUnavailable { get { return "Erro"; } }
		public string StatsPostConfirmation { get { return "Colocar resultados na classificação online?"; } }
		public string StatsPostAlways { get { return "Sempre"; } }
		public string ShopColumnItem { get { return "Nome do item"; } }
		public string ShopColumnPrice { get { return "Preço"; } }
		public string ShopColumnAction { get { return "Ação"; } }
		/// <summary>
		/// Only the [TOTAL] token appears here.
		/// </summary>
		public string ShopAssortedItems { get { return "[TOTAL] Itens diversos"; } }
		public string ShopActionOwned { get { return "Comprou"; } }
		public string ShopActionFull { get { return "Lotado"; } }
		public string ShopActionBuy { get { return "Comprar"; } }
		public string ShopPleaseWait { get { return "Por favor, aguarde"; } }
		public string ShopSuccessPurchased { get { return "Item foi comprado com sucesso"; } }
		public string ShopSuccessConsumed { get { return "Item foi usado com sucesso"; } }
		/// <summary>
		/// The shop error title is "Erro da loja" while StatsErrorUnavailable is plain "Erro"; the
		/// two keys keep their own wording.
		/// </summary>
		public string ShopErrorTitle { get { return "Erro da loja"; } }
		public string ShopErrorLine1 { get { return "Algo deu errado."; } }
		/// <summary>
		/// Ordinary spaces separate the words, unlike the '・'-segmented Japanese versions of these
		/// lines.
		/// </summary>
		public string ShopErrorLine2 { get { return "Veja a sua conexão de internet e espaço disponível ou tente novamente depois."; } }
		public string ShopLockedContentTitle { get { return "Conteúdo bloqueado"; } }
		/// <summary>
		/// Curly quotation marks rather than ASCII quotes surround the stage names.
		/// </summary>
		public string ShopLockedContentLine1 { get { return "Fase “Pequena” é grátis. Fases “Média” e “Grande” devem ser compradas usando dinheiro de verdade."; } }
		public string ShopLockedContentLine2 { get { return "Deseja ir a loja agora?"; } }
		/// <summary>
		/// Each help line is one full sentence ending with a full stop.
		/// </summary>
		public string HelpLine1 { get { return "O objetivo é completar o máximo de fase possível."; } }
		public string HelpLine2 { get { return "Mova-se selecionando um quadrado adjacente."; } }
		public string HelpLine3 { get { return "O número no quadrado é a distância que você irá percorrer."; } }
		public string HelpLine4 { get { return "Você não pode pular um quadrado que você já passou."; } }
		public string HelpLine5 { get { return "O jogo termina quando não há mais movimentos possíveis."; } }
		public string HelpLight { get { return "A lanterna faz com que você enxergue mais longe no escuro."; } }
		public string HelpDynamite { get { return "Dinamite irá destruir as rochas."; } }
		/// <summary>
		/// Lanterna is also the word used in DialogUseLight and HelpLight.
		/// </summary>
		public string ItemUndo { get { return "Desfazer"; } }
		public string ItemDynamite { get { return "Dinamite"; } }
		public string ItemLight { get { return "Lanterna"; } }
	} // class PortugueseBrazilLanguageStrings
} // namespace PsmGame
