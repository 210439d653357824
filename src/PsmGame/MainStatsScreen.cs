/*
 * Shows the player's best results as a table with a heading row and four data rows: overall best,
 * small, medium and large stages. Initialise stores the shared objects and must run before Start.
 * Start builds the panel, table and two buttons, lays them out, and links pad navigation between
 * the row borders and buttons. It then reads GameStats.Records into MainStats and writes those
 * figures into the rows. Update turns presses into a new row selection, a switch to
 * StageStatsScreen with a stage filter, or a return to StuffMenu. m_selectedRowIndex is set only
 * in Initialise, so the selection is kept between visits.
 */
using System.Linq;
using System.Collections.Generic;
using Local;
using Local.Renderer;
using Local.UI;
using Local.Sounds;

namespace PsmGame
{
    /// <summary>
    /// One line of the best-results table: best coverage, points and moves for one stage group.
    /// </summary>
    internal class MainStatsRow
    {
        public string Stage
        {
            get;
            set;
        }

        public int Coverage
        {
            get;
            set;
        }

        public int Points
        {
            get;
            set;
        }

        public int Moves
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The overall best row plus one row for each stage size, each filled on start.
    /// </summary>
    internal class MainStats
    {
        public MainStats()
        {
            Best = new MainStatsRow();
            Small = new MainStatsRow();
            Medium = new MainStatsRow();
            Large = new MainStatsRow();
        }

        public MainStatsRow Best
        {
            get;
            set;
        }

        public MainStatsRow Small
        {
            get;
            set;
        }

        public MainStatsRow Medium
        {
            get;
            set;
        }

        public MainStatsRow Large
        {
            get;
            set;
        }
    }

    internal class MainStatsScreen : LoTaskBase
    {
        private LoRendererInterface m_renderer;
        private LoSoundSystemInterface m_soundSystem;
        /// <summary>
        /// Source of GameStats for the figures and of StageStatsScreen, which ShowDetails
        /// configures before switching to it.
        /// </summary>
        private GameContext m_gameContext;
        private GameResources m_resources;
        private GameRendererInterface m_gameRenderer;
        private UIPanel m_panel;
        private UITable m_table;
        /// <summary>
        /// Made fresh in each Start and filled by CreateMainStatsPanel; its index order is what
        /// every other method relies on.
        /// </summary>
        private List<UITableRow> m_rows;
        private UIButton m_backButton;
        private UIButton m_detailsButton;
        /// <summary>
        /// Exists only between Start and Stop; Update uses it, so Update must not run after Stop.
        /// </summary>
        private ButtonInputHelper m_buttonInput;
        private MainStats m_stats;
        /// <summary>
        /// Index into m_rows; row 0 is the heading, so valid selections run from 1 to 4.
        /// </summary>
        private int m_selectedRowIndex;

        /// <summary>
        /// Does nothing; all setup is in Initialise and Start.
        /// </summary>
        public MainStatsScreen()
        {
        }

        /// <summary>
        /// Must run once before Start, which reads m_renderer, m_resources and m_gameContext.
        /// </summary>
        public void Initialise(LoRendererInterface renderer, LoSoundSystemInterface soundSystem, GameContext gameContext)
        {
            m_renderer = renderer;
            m_soundSystem = soundSystem;
            m_gameContext = gameContext;
            m_resources = gameContext.GameResources;
            m_gameRenderer = gameContext.GameRenderer;

            m_stats = new MainStats();
            // Starts on the first data row, the overall best row, and skips the heading.
            m_selectedRowIndex = 1;
        }

        public void Shutdown()
        {
            m_stats = null;
            m_renderer = null;
            m_soundSystem = null;
            m_resources = null;
            m_gameRenderer = null;
        }

        /// <summary>
        /// The panel covers the whole screen, and its flow layout puts the single button in the
        /// bottom left corner.
        /// </summary>
        private void CreateBackPanel()
        {
            var back_panel = m_panel.CreateAddChild<UIPanel>("back_panel");
            back_panel.Width = m_panel.Width;
            back_panel.Height = m_panel.Height;
            m_backButton = back_panel.CreateAddChild<UIButton>("back");
            m_backButton.Configure(m_renderer, m_resources.MediumBoldFont, Locale.Strings.ButtonBack);

            var back_layout = new UIFlowLayout();
            back_layout.SetHorizontalAlignment(UIHorizontalAlignment.Left);
            back_layout.SetVerticalAlignment(UIVerticalAlignment.Bottom);
            back_panel.Layout = back_layout;
        }

        /// <summary>
        /// Also covers the whole screen, which puts the details button bottom right. The hint
        /// colours mark it as the suggested action.
        /// </summary>
        private void CreateBottomRightPanel()
        {
            var br_panel = m_panel.CreateAddChild<UIPanel>("bottom_right_panel");
            br_panel.Width = m_panel.Width;
            br_panel.Height = m_panel.Height;
            m_detailsButton = br_panel.CreateAddChild<UIButton>("details");
            m_detailsButton.Configure(m_renderer, m_resources.MediumBoldFont, string.Format("{0} >", Locale.Strings.ButtonDetails));
            GameColorConstants.HintButtonColors(m_detailsButton);

            var br_layout = new UIFlowLayout();
            br_layout.SetHorizontalAlignment(UIHorizontalAlignment.Right);
            br_layout.SetVerticalAlignment(UIVerticalAlignment.Bottom);
            br_panel.Layout = br_layout;
        }

        /// <summary>
        /// Every heading cell is a button with a black border, gray inner panel and white text;
        /// only the last cell uses col3Font.
        /// </summary>
        private UITableRow CreateHeadingRow(UITable table, LoFont font, LoFont col3Font, float[] borderColor, float[] backgroundColor, float[] textColor, string col0, string col1, string col2, string col3)
        {
            var row = table.CreateAddRow();
            row.VerticalAlignment = UIVerticalAlignment.Middle;
            var btn = row.CreateAddButton(m_renderer, font, textColor, col0);
            btn.Background = borderColor;
            btn.InnerPanel.Background = backgroundColor;
            var btn1 = row.CreateAddButton(m_renderer, font, textColor, col1);
            btn1.Background = borderColor;
            btn1.InnerPanel.Background = backgroundColor;
            var btn2 = row.CreateAddButton(m_renderer, font, textColor, col2);
            btn2.Background = borderColor;
            btn2.InnerPanel.Background = backgroundColor;
            var btn3 = row.CreateAddButton(m_renderer, col3Font, textColor, col3);
            btn3.Background = borderColor;
            btn3.InnerPanel.Background = backgroundColor;
            // The last heading may use a smaller font, so its height is matched to the other
            // headings to keep the row even.
            btn3.MinHeight = btn2.Height;

            return row;
        }

        /// <summary>
        /// The first column is a centred label and the other three are buttons; the gray colours
        /// set here are replaced by UpdateMainStatsRowHighlight.
        /// </summary>
        private UITableRow CreateRow(UITable table, LoFont font, float[] borderColor, float[] backgroundColor, float[] buttonTextColor, float[] labelTextColor, string col0, string col1, string col2, string col3)
        {
            var row = table.CreateAddRow();
            row.VerticalAlignment = UIVerticalAlignment.Middle;
            var label = row.CreateAddLabel(m_renderer, font, labelTextColor, col0);
            label.HorizontalAlignment = UIHorizontalAlignment.Middle;
            var btn1 = row.CreateAddButton(m_renderer, font, buttonTextColor, col1);
            btn1.Background = borderColor;
            btn1.InnerPanel.Background = backgroundColor;
            var btn2 = row.CreateAddButton(m_renderer, font, buttonTextColor, col2);
            btn2.Background = borderColor;
            btn2.InnerPanel.Background = backgroundColor;
            var btn3 = row.CreateAddButton(m_renderer, font, buttonTextColor, col3);
            btn3.Background = borderColor;
            btn3.InnerPanel.Background = backgroundColor;

            return row;
        }

        /// <summary>
        /// For example, a coverage of 87 shows as "87%"; points and moves are shown as plain
        /// numbers.
        /// </summary>
        private static void UpdateMainStatsRow(UITableRow uiRow, MainStatsRow statsRow)
        {
            uiRow.UpdateLabels(
                statsRow.Stage,
                string.Format("{0}%", statsRow.Coverage),
                string.Format("{0}", statsRow.Points),
                string.Format("{0}", statsRow.Moves));
        }

        private void UpdateMainStatsRowHighlight()
        {
            // Starts at 1 because the heading row is never highlighted or focused.
            for (int i = 1; i < m_rows.Count; ++i)
            {
                var row = m_rows[i];
                if (m_selectedRowIndex == i)
                {
                    // The selected row gets a yellow border and background; the rows not selected
                    // go back to black on white.
                    row.BorderColor = GameColorConstants.DarkPastelYellow;
                    row.BackgroundColor = GameColorConstants.LightPastelYellow;
                    if (row.Columns.Count > 0)
                    {
                        var label = row.Columns[0].Element as UILabel;
                        if (label != null)
                        {
                            label.Foreground = LoColorConstants.Black;
                        }
                    }
                    // Keeps keyboard focus on the highlighted row so the pad and touch input
                    // agree.
                    m_buttonInput.FocusedElement = row.BorderElement;
                }
                else
                {
                    row.BorderColor = LoColorConstants.Black;
                    row.BackgroundColor = LoColorConstants.White;
                    if (row.Columns.Count > 0)
                    {
                        var label = row.Columns[0].Element as UILabel;
                        if (label != null)
                        {
                            label.Foreground = LoColorConstants.Black;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The indexes follow the order rows are added in CreateMainStatsPanel: heading first, then
        /// best, small, medium, large.
        /// </summary>
        private void UpdateMainStatsPanel()
        {
            // Each call replaces the widest-text placeholders in one row with real values.
            UpdateMainStatsRow(m_rows[1], m_stats.Best);
            UpdateMainStatsRow(m_rows[2], m_stats.Small);
            UpdateMainStatsRow(m_rows[3], m_stats.Medium);
            UpdateMainStatsRow(m_rows[4], m_stats.Large);

            // Runs after the values are written, so the saved selection is highlighted and focused
            // again on every Start.
            UpdateMainStatsRowHighlight();
        }

        /// <summary>
        /// Expects m_rows to be an empty list, as Start creates it just before; the heading must be
        /// added first to sit at index 0.
        /// </summary>
        private void CreateMainStatsPanel()
        {
            var table_panel = m_panel.CreateAddChild<UIPanel>("main_stats_panel");
            table_panel.Width = m_panel.Width;
            // Leaves room at the bottom for the button row: the button font height plus the
            // spacing taken off below it.
            table_panel.Height = m_panel.Height - m_resources.MediumBoldFont.Size - 10 - 10 - 4;

            m_table = table_panel.CreateAddChild<UITable>("main_stats_table");
            m_table.RowSpacing = 5;

            // Create the table rows.
            var headerLabelFont = m_resources.LittleBoldFont;
            // Both heading fonts start the same; only the French strings give the last heading a
            // smaller font.
            var headerLabelFont2 = headerLabelFont;
            var rowLabelFont = m_resources.MediumBoldFont;
            // Some languages need smaller fonts so their longer headings and stage names fit the
            // columns.
            if (Locale.Strings is FrenchLanguageStrings)
            {
                headerLabelFont = m_resources.LittleFont;
                headerLabelFont2 = m_resources.TinyFont;
            }
            else if (Locale.Strings is PortugueseBrazilLanguageStrings)
            {
                rowLabelFont = m_resources.LittleBoldFont;
            }
            var headingRow = CreateHeadingRow(m_table, headerLabelFont, headerLabelFont2, LoColorConstants.Black, LoColorConstants.Gray, LoColorConstants.White, Locale.Strings.StatsStage, Locale.Strings.StatsCoverageShort, Locale.Strings.StatsPoints, Locale.Strings.StatsMoves);
            m_rows.Add(headingRow);
            // Rows are first filled with the widest possible text so the table measures its
            // columns once; the real values replace it later.
            var widestStageHeader = LoRendererTextHelper.GetWidestString(m_renderer, rowLabelFont, new[] { Locale.Strings.StatsStageBest, Locale.Strings.StageSmall, Locale.Strings.StageMedium, Locale.Strings.StageLarge });
            // Placeholders sized for up to three digits and a percent sign, five digits of points
            // and three digits of moves.
            string widestCoverage = "000%";
            string widestPoints = "00000";
            string widestMoves = "000";

            // Counts the heading, so the loop below adds four data rows.
            var rowCount = 5;
            // One heading row plus four data rows; ButtonInputHelper and ShowDetails rely on
            // exactly this order.
            for (int i = 0; i < rowCount - 1; ++i)
            {
                var row = CreateRow(m_table, rowLabelFont, LoColorConstants.Gray, LoColorConstants.Gray, LoColorConstants.White, LoColorConstants.White, widestStageHeader, widestCoverage, widestPoints, widestMoves);
                row.BorderThickness = 2;
                m_rows.Add(row);
            }
            // The table is measured here, while it still holds the placeholders, so the real
            // values later fit the columns already sized.
            m_table.UpdateLayout(m_renderer, 0, 0);
            m_table.UpdateSize(m_renderer);

            var table_layout = new UIFlowLayout();
            table_layout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
            table_layout.SetVerticalAlignment(UIVerticalAlignment.Middle);
            table_panel.Layout = table_layout;
        }

        /// <summary>
        /// Each figure is the highest value on its own, so the three may come from different runs.
        /// An empty record set gives zeros.
        /// </summary>
        private static void GatherMainStatsRow(MainStatsRow row, IEnumerable<GameStatsRecord> records, string stageName)
        {
            // Records are enumerated three times, once for each figure, so a deferred query passed
            // in runs three times.
            row.Stage = stageName;

            // The value is negated to sort from high to low with OrderBy.
            var coverageRecord = records.OrderBy(recordIt => -recordIt.Coverage).FirstOrDefault();
            row.Coverage = (coverageRecord != null) ? coverageRecord.Coverage : 0;

            var pointsRecord = records.OrderBy(recordIt => -recordIt.Points).FirstOrDefault();
            row.Points = (pointsRecord != null) ? pointsRecord.Points : 0;

            var movesRecord = records.OrderBy(recordIt => -recordIt.Moves).FirstOrDefault();
            row.Moves = (movesRecord != null) ? movesRecord.Moves : 0;
        }

        /// <summary>
        /// The table must be built and laid out before input wiring, because the navigation links
        /// point at row border elements.
        /// </summary>
        public override void Start()
        {
            // A new list drops rows left from a previous visit, which Stop already cleared.
            m_rows = new List<UITableRow>();
            m_panel = new UIPanel();
            m_panel.Name = "main";
            m_panel.Width = m_renderer.Width;
            m_panel.Height = m_renderer.Height;

            // The rows must exist before the navigation below reads m_rows[1] to m_rows[4].
            CreateMainStatsPanel();
            CreateBackPanel();
            CreateBottomRightPanel();

            // Lays out the whole panel so the row borders and buttons have their positions before
            // input wiring.
            m_panel.UpdateLayout(m_renderer, 0, 0);

            m_buttonInput = new ButtonInputHelper(m_panel, m_resources.GameTexture, m_backButton, m_backButton);
            // Up/down navigation chains the rows in order; the last row leads to the back button.
            m_buttonInput.AddElement(m_rows[1].BorderElement,
                                     null,
                                     null,
                                     m_rows[2].BorderElement,
                                     null);
            m_buttonInput.AddElement(m_rows[2].BorderElement,
                                     m_rows[1].BorderElement,
                                     null,
                                     m_rows[3].BorderElement,
                                     null);
            m_buttonInput.AddElement(m_rows[3].BorderElement,
                                     m_rows[2].BorderElement,
                                     null,
                                     m_rows[4].BorderElement,
                                     null);
            m_buttonInput.AddElement(m_rows[4].BorderElement,
                                     m_rows[3].BorderElement,
                                     null,
                                     m_backButton,
                                     null);
            // The slots after the element read as up, right, down, left: the back button at bottom
            // left points right to details, and details points left to back; both lead up to the
            // last row.
            m_buttonInput.AddElement(m_detailsButton, m_rows[4].BorderElement, null, null, m_backButton);
            m_buttonInput.AddElement(m_backButton, m_rows[4].BorderElement, m_detailsButton, null, null);

            // All records for all stages; the Best row is gathered from these unfiltered.
            var records = m_gameContext.GameStats.Records;
            // These queries are deferred and only run when GatherMainStatsRow enumerates them.
            var smallStageRecords = records.Where(record => record.StageID == StageID.Small);
            var mediumStageRecords = records.Where(record => record.StageID == StageID.Medium);
            var largeStageRecords = records.Where(record => record.StageID == StageID.Large);

            GatherMainStatsRow(m_stats.Best, records, Locale.Strings.StatsStageBest);
            GatherMainStatsRow(m_stats.Small, smallStageRecords, Locale.Strings.StageSmall);
            GatherMainStatsRow(m_stats.Medium, mediumStageRecords, Locale.Strings.StageMedium);
            GatherMainStatsRow(m_stats.Large, largeStageRecords, Locale.Strings.StageLarge);

            // Runs last, after MainStats is filled, so the rows show this visit's figures.
            UpdateMainStatsPanel();
        }

        /// <summary>
        /// Only the UI objects are dropped; m_stats and m_selectedRowIndex survive until the next
        /// Start refills the rows.
        /// </summary>
        public override void Stop()
        {
            m_panel = null;
            m_table = null;
            m_rows = null;
            m_backButton = null;
            m_detailsButton = null;
            m_buttonInput = null;
        }

        /// <summary>
        /// Maps the selected row to the stage filter, e.g. row 3 sets StageID.Medium; row 1 and any
        /// other index set null.
        /// </summary>
        private void ShowDetails()
        {
            switch (m_selectedRowIndex)
            {
                case 2:
                    m_gameContext.StageStatsScreen.Stage = StageID.Small;
                    break;
                case 3:
                    m_gameContext.StageStatsScreen.Stage = StageID.Medium;
                    break;
                case 4:
                    m_gameContext.StageStatsScreen.Stage = StageID.Large;
                    break;
                // Row 1, the overall best, opens the details screen with no stage filter.
                default:
                    m_gameContext.StageStatsScreen.Stage = null;
                    break;
            }

            // The stage stored above is set before the switch, so StageStatsScreen can read it
            // when it starts.
            TaskManager.ChangeMainTask((int)GameTaskID.StageStatsScreen);
        }

        public override void Update()
        {
            // Input is ignored unless this task has focus.
            if (HasFocus)
            {
                m_buttonInput.Update();

                for (int i = 1; i < m_rows.Count; ++i)
                {
                    if (m_buttonInput.IsPressed(m_rows[i]))
                    {
                        // A press on a row that is already selected opens its details. A touch on
                        // a new row only selects it, while a pad press opens it at once.
                        var lastSelectedRowIndex = m_selectedRowIndex;
                        if (m_selectedRowIndex != i)
                        {
                            m_selectedRowIndex = i;
                            UpdateMainStatsRowHighlight();
                        }

                        // Trace: with row 1 selected, touching row 3 makes last 1 and selected 3,
                        // and a touch does not open it. Touching row 3 again gives 3 == 3, so
                        // details open. A pad press on row 2 is not a touch, so it opens at once.
                        if (lastSelectedRowIndex == m_selectedRowIndex || !m_buttonInput.IsTouched(m_rows[i]))
                        {
                            ShowDetails();
                        }

                        // The menu sound plays on every row press, whether or not details opened.
                        m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
                        // Only one row press is handled per update.
                        break;
                    }
                }

                // Opens details for whichever row is selected now.
                if (m_buttonInput.IsPressed(m_detailsButton))
                {
                    ShowDetails();
                    m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
                }

                // Returns to StuffMenu with the back sound rather than the menu sound.
                if (m_buttonInput.IsPressed(m_backButton))
                {
                    TaskManager.ChangeMainTask((int)GameTaskID.StuffMenu);
                    m_soundSystem.Play(m_resources.MenuBackSound, Priority.Low, StealOption.Oldest);
                }
            }
        }

        /// <summary>
        /// Clears to white and draws the panel; m_panel is null after Stop, so this runs only
        /// between Start and Stop.
        /// </summary>
        public override void Render()
        {
            m_renderer.SetClearColor(LoColorConstants.White);
            m_renderer.Begin();
            m_renderer.Clear();
            m_panel.Render(m_renderer);
            m_renderer.End();
        }
    }
}
