/*
 * Japanese text for every LanguageStrings key. Each getter returns a fixed literal, so the class
 * holds no state and any instance gives the same text. Several keys share a translation (設定 for
 * the settings menu entry and title, 達成率 for all four coverage labels) but remain separate keys,
 * so one can change without the others.
 */
namespace PsmGame
{
	internal class JapaneseLanguageStrings : LanguageStrings
	{
		/// <summary>
		/// The ideographic comma '、', where the Portuguese class returns ASCII ','.
		/// </summary>
		public string Comma { get { return "、"; } }
		public string ButtonBack { get { return "戻る"; } }
		public string ButtonYes { get { return "はい"; } }
		public string ButtonNo { get { return "いいえ"; } }
		public string ButtonDetails { get { return "詳細"; } }
		public string ButtonContinue { get { return "選択"; } }
		public string ButtonStart { get { return "スタート"; } }
		public string ButtonShop { get { return "ショップ"; } }
		public string ButtonPreviousPage { get { return "前へ"; } }
		public string ButtonNextPage { get { return "次へ"; } }
		/// <summary>
		/// The on and off labels stay in Latin letters rather than katakana.
		/// </summary>
		public string OptionOn { get { return "ON"; } }
		public string OptionOff { get { return "OFF"; } }
		public string MainMenuPlay { get { return "プレイ"; } }
		public string MainMenuStuff { get { return "その他"; } }
		public string MainMenuSettings { get { return "設定"; } }
		public string SettingsTitle { get { return "設定"; } }
		public string SettingsSound { get { return "サウンド"; } }
		public string SettingsLanguage { get { return "言語"; } }
		public string StuffMenuStatistics { get { return "ステータス"; } }
		public string StuffMenuScoreboard { get { return "スコアボード"; } }
		public string StuffMenuShop { get { return "ショップ"; } }
		public string StuffMenuHelp { get { return "マニュアル"; } }
		/// <summary>
		/// Stage names are single letters, and ShopLockedContentLine1 spells the stages as Sステージ,
		/// Mステージ and Lステージ, so renaming a stage here means editing that line too.
		/// </summary>
		public string StageSmall { get { return "S"; } }
		public string StageMedium { get { return "M"; } }
		public string StageLarge { get { return "L"; } }
		/// <summary>
		/// Stage descriptions have no closing '。', unlike the modifier descriptions below.
		/// </summary>
		public string StageSmallDescription { get { return "初心者向けの小さいステージです"; } }
		public string StageMediumDescription { get { return "中サイズのステージです"; } }
		public string StageLargeDescription { get { return "最も大きなステージです"; } }
		public string StageLocked { get { return "ロック中"; } }
		public string ModifierLightsOut { get { return "ライト消灯"; } }
		public string ModifierCaveIn { get { return "落盤"; } }
		public string ModifierLightsOutDescription { get { return "視界が狭くなります。"; } }
		public string ModifierCaveInDescription { get { return "岩が道を塞ぎます。"; } }
		/// <summary>
		/// Both prompts end with a full-width question mark.
		/// </summary>
		public string DialogUseDynamite { get { return "ダイナマイトを使いますか？"; } }
		public string DialogUseLight { get { return "ライトを使いますか？"; } }
		public string ResultsTitle { get { return "ステージスコア"; } }
		public string ResultsButtonRetry { get { return "リトライ"; } }
		public string ResultsButtonGraph { get { return "グラフ"; } }
		public string ResultsButtonResults { get { return "スコア"; } }
		public string ResultsCoverage { get { return "達成率"; } }
		public string ResultsSizeBonus { get { return "サイズボーナス"; } }
		public string ResultsLightsOutBonus { get { return "ライト消灯ボーナス"; } }
		public string ResultsCaveInBonus { get { return "落盤ボーナス"; } }
		public string ResultsMoves { get { return "移動回数"; } }
		public string ResultsTotal { get { return "合計"; } }
		public string ResultsGraphNumberOfGames { get { return "記録回数"; } }
		public string ResultsGraphPercentCoverage { get { return "達成率"; } }
		public string StatsStageBest { get { return "ベスト"; } }
		public string StatsRank { get { return "ランク"; } }
		public string StatsCoverage { get { return "達成率"; } }
		public string StatsCoverageShort { get { return "達成率"; } }
		public string StatsPoints { get { return "ポイント"; } }
		public string StatsMoves { get { return "移動回数"; } }
		public string StatsStage { get { return "ステージ"; } }
		public string StatsModifiers { get { return "モード"; } }
		public string StatsDate { get { return "日付"; } }
		public string StatsName { get { return "名前"; } }
		public string StatsPeriodDaily { get { return "今日"; } }
		public string StatsPeriodWeekly { get { return "今週"; } }
		public string StatsPeriodMonthly { get { return "今月"; } }
		public string StatsPeriodAllTime { get { return "全て"; } }
		public string StatsPeriodFriends { get { return "フレンド"; } }
		public string StatsHelpItem { get { return "アイテム"; } }
		public string StatsErrorUnavailable { get { return "エラー"; } }
		public string StatsPostConfirmation { get { return "オンラインスコアボードに投稿しますか？"; } }
		public string StatsPostAlways { get { return "常に投稿"; } }
		public string ShopColumnItem { get { return "アイテム"; } }
		public string ShopColumnPrice { get { return "価格"; } }
		public string ShopColumnAction { get { return "選択"; } }
		/// <summary>
		/// Holds two bracketed tokens, [TYPE_COUNT] and [TOTAL], while the Brazilian Portuguese
		/// text holds only [TOTAL], so whatever fills them in has to cope with either token being
		/// absent.
		/// </summary>
		public string ShopAssortedItems { get { return "[TYPE_COUNT]種類合計 [TOTAL]個"; } }
		public string ShopActionOwned { get { return "購入済み"; } }
		public string ShopActionFull { get { return "所持数最大"; } }
		public string ShopActionBuy { get { return "購入"; } }
		public string ShopPleaseWait { get { return "しばらくお待ちください"; } }
		public string ShopSuccessPurchased { get { return "全てのステージをアンロックしました。"; } }
		public string ShopSuccessConsumed { get { return "消費アイテムを購入しました。"; } }
		public string ShopErrorTitle { get { return "エラー"; } }
		/// <summary>
		/// These shop lines, and ShopLockedContentTitle, are broken into segments by '・' separators
		/// between words and phrases; the help lines below contain none.
		/// </summary>
		public string ShopErrorLine1 { get { return "ショップ・と・の・接続・に・エラー・が・発生・しました。"; } }
		public string ShopErrorLine2 { get { return "インターネット・の・接続・や・ストレージ・の・容量・を・確認してください。・または・時間・を・置いて・から・試・し・て・く・だ・さ・い。"; } }
		public string ShopLockedContentTitle { get { return "ロックされた・コンテンツ"; } }
		public string ShopLockedContentLine1 { get { return "Sステージ・は・無料です。・Mステージ・と・Lステージ・は・ショップ・で・購入・が・必要です。"; } }
		public string ShopLockedContentLine2 { get { return "ショップへ移動しますか？"; } }
		/// <summary>
		/// Each help key is one complete sentence ending in '。'.
		/// </summary>
		public string HelpLine1 { get { return "できるだけ多くのマスを移動してください。"; } }
		public string HelpLine2 { get { return "移動するには隣のマスを選択します。"; } }
		public string HelpLine3 { get { return "マスの数字は移動量を表します。"; } }
		public string HelpLine4 { get { return "一度通ったマスは通ることはできません。"; } }
		public string HelpLine5 { get { return "これ以上移動できなくなったら終了です。"; } }
		public string HelpLight { get { return "ランタンは暗闇を照らし視界を広げます。"; } }
		public string HelpDynamite { get { return "ダイナマイトは岩を爆破します。"; } }
		/// <summary>
		/// ItemUndo uses the ASCII digit 1 rather than a kanji numeral.
		/// </summary>
		public string ItemUndo { get { return "1つ戻る"; } }
		public string ItemDynamite { get { return "ダイナマイト"; } }
		public string ItemLight { get { return "ランタン"; } }
	} // class JapaneseLanguageStrings
} // namespace PsmGame
