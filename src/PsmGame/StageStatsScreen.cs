/*
 * Shows a ranked table of saved game-stat records, optionally filtered to one stage, and lets the
 * player switch the ranking between coverage, points and moves. Initialise stores the renderer,
 * sound and game context, then Start builds the panel tree: a table panel, a back panel and a
 * bottom-right panel of stat-type buttons. Start preallocates one header row plus as many data
 * rows as fit. UpdateStageStatsPanel queries the records, sorts them, fills the preallocated rows
 * and hides the rest. Update polls button input and reruns that refresh when the stat type
 * changes; Stop drops all UI objects so the next Start rebuilds them.
 */
using System;
using System.Linq;
using System.Collections.Generic;


using Local.Renderer;
using Local.UI;


namespace PsmGame
{
    /// <summary>
    /// A screen task driven by Start, Update, Render and Stop; Initialise must run before Start,
    /// since Start reads the renderer, resources and context it stores.
    /// </summary>
    class StageStatsScreen : Local.LoTaskBase
    {
        /// <summary>
        /// Optionally provide a stage it is used by other views
        /// </summary>
        public StageID? Stage
        {
            // Null shows records from every stage; a value filters the table to that stage, and
            // Medium or Large also adds the shop panel while not all stages are unlocked.
            get;
            set;
        }

        public StageStatsScreen()
        {
        }

        public void Initialise(Local.Renderer.LoRendererInterface renderer, Local.Sounds.LoSoundSystemInterface soundSystem, GameContext gameContext)
        {
            m_renderer = renderer;
            m_soundSystem = soundSystem;
            m_gameContext = gameContext;
            m_resources = gameContext.GameResources;
            m_gameRenderer = gameContext.GameRenderer;

            // Created here rather than in Start, so it outlives Stop; Stop only clears it.
            m_stats = new List<StageStatsRow>();
            // Coverage is the stat shown and highlighted on the first Start; the choice then
            // persists across Stop and Start.
            m_mainStatType = StatType.Coverage;
        }

        public void Shutdown()
        {
            m_stats = null;
            m_renderer = null;
            m_soundSystem = null;
            m_resources = null;
            m_gameRenderer = null;
        }

        void CreateBackPanel()
        {
            // The panel covers the whole screen so that its flow layout can pin the back button to
            // the bottom-left corner.
            UIPanel backPanel = m_panel.CreateAddChild<UIPanel>("back_panel");
            backPanel.Width = m_panel.Width;
            backPanel.Height = m_panel.Height;

            m_backButton = backPanel.CreateAddChild<UIButton>("back");
            m_backButton.Configure(m_renderer, m_resources.MediumBoldFont, Locale.Strings.ButtonBack);

            UIFlowLayout layout = new UIFlowLayout();
            layout.SetHorizontalAlignment(UIHorizontalAlignment.Left);
            layout.SetVerticalAlignment(UIVerticalAlignment.Bottom);
            backPanel.Layout = layout;
        }

        void UpdateStatTypeButtonColors()
        {
            // Exactly the button whose StatType equals m_mainStatType gets highlight colours;
            // every other button is reset, so calling this after each change leaves one
            // highlighted.
            foreach (StatTypeButtonGroupItem item in m_statTypeButtonGroup)
            {
                if (m_mainStatType != item.StatType)
                {
                    GameColorConstants.ResetButtonColors(item.UIButton);
                }
                else // Current stat type
                {
                    GameColorConstants.HighlightButtonColors(item.UIButton);
                }
            }
        }

        void CreateBottomRightPanel()
        {
            UIPanel panel = m_panel.CreateAddChild<UIPanel>("bottom_right_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height;

            LoFont buttonFont = m_resources.LittleFont;
            // Half the size difference between the back button's font and the smaller button font,
            // e.g. sizes 24 and 16 give an offset of 4. The panel is then shifted left and up by
            // 4.
            int offset = (m_resources.MediumBoldFont.Size - buttonFont.Size) / 2;
            panel.RelativeX -= offset;
            panel.RelativeY -= offset;

            m_coverageButton = panel.CreateAddChild<UIButton>("coverage");
            m_coverageButton.Configure(m_renderer, buttonFont, Locale.Strings.StatsCoverage);

            m_pointsButton = panel.CreateAddChild<UIButton>("points");
            m_pointsButton.Configure(m_renderer, buttonFont, Locale.Strings.StatsPoints);

            m_movesButton = panel.CreateAddChild<UIButton>("moves");
            m_movesButton.Configure(m_renderer, buttonFont, Locale.Strings.StatsMoves);

            UIFlowLayout layout = new UIFlowLayout();
            layout.SetHorizontalAlignment(UIHorizontalAlignment.Right);
            layout.SetVerticalAlignment(UIVerticalAlignment.Bottom);
            panel.Layout = layout;
        }

        UITableRow CreateHeadingRow(UITable table, LoFont font, float[] borderColor, float[] backgroundColor, float[] textColor, string col0, string col1, string col2, string col3, string col4)
        {
            // Builds the header as five buttons, each drawn with borderColor as its outer
            // background and backgroundColor on its inner panel.
            UITableRow tableRow = table.CreateAddRow();
            tableRow.VerticalAlignment = UIVerticalAlignment.Middle;

            UIButton uiButton0 = tableRow.CreateAddButton(m_renderer, font, textColor, col0);
            uiButton0.Background = borderColor;
            uiButton0.InnerPanel.Background = backgroundColor;

            UIButton uiButton1 = tableRow.CreateAddButton(m_renderer, font, textColor, col1);
            uiButton1.Background = borderColor;
            uiButton1.InnerPanel.Background = backgroundColor;

            UIButton uiButton2 = tableRow.CreateAddButton(m_renderer, font, textColor, col2);
            uiButton2.Background = borderColor;
            uiButton2.InnerPanel.Background = backgroundColor;

            UIButton uiButton3 = tableRow.CreateAddButton(m_renderer, font, textColor, col3);
            uiButton3.Background = borderColor;
            uiButton3.InnerPanel.Background = backgroundColor;

            UIButton uiButton4 = tableRow.CreateAddButton(m_renderer, font, textColor, col4);
            uiButton4.Background = borderColor;
            uiButton4.InnerPanel.Background = backgroundColor;

            return tableRow;
        }

        UITableRow CreateRow(UITable table, LoFont font, float[] borderColor ,float[] backgroundColor, float[] buttonTextColor, float[] labelTextColor, string col0, string col1, string col2, string col3, string col4)
        {
            UITableRow tableRow = table.CreateAddRow();
            tableRow.VerticalAlignment = UIVerticalAlignment.Middle;

            // Data rows are labels, not buttons, and all are centred; their text is a sizing
            // placeholder until UpdateRow replaces it.
            UILabel uiLabel0 = tableRow.CreateAddLabel(m_renderer, font, labelTextColor, col0);
            uiLabel0.HorizontalAlignment = UIHorizontalAlignment.Middle;

            UILabel uiLabel1 = tableRow.CreateAddLabel(m_renderer, font, labelTextColor, col1);
            uiLabel1.HorizontalAlignment = UIHorizontalAlignment.Middle;

            UILabel uiLabel2 = tableRow.CreateAddLabel(m_renderer, font, labelTextColor, col2);
            uiLabel2.HorizontalAlignment = UIHorizontalAlignment.Middle;

            // The modifiers column uses TinyFont regardless of the font argument.
            UILabel uiLabel3 = tableRow.CreateAddLabel(m_renderer, m_resources.TinyFont, labelTextColor, col3);
            uiLabel3.HorizontalAlignment = UIHorizontalAlignment.Middle;

            UILabel uiLabel4 = tableRow.CreateAddLabel(m_renderer, font, labelTextColor, col4);
            uiLabel4.HorizontalAlignment = UIHorizontalAlignment.Middle;

            return tableRow;
        }

        static void UpdateRow(UITableRow uiRow, StageStatsRow statsRow)
        {
            // Label order must match the columns built by CreateRow: rank, main stat, stage,
            // modifiers, date.
            uiRow.UpdateLabels(new string[]{
                String.Format("{0}", statsRow.Rank),
                statsRow.MainStat,
                statsRow.Stage,
                statsRow.Modifiers,
                statsRow.Date
            });

            // Records set in the current session get a darker background so they stand out from
            // older entries.
            if (statsRow.SetThisSession == true)
            {
                uiRow.BackgroundColor = LoColorConstants.DarkGray;
            }
            else
            {
                uiRow.BackgroundColor = LoColorConstants.Gray;
            }
        }

        static void HideRow(UITableRow uiRow)
        {
            uiRow.HideLabels();
            // The background is reset so a row that was dark for the current session does not stay
            // dark once its labels are hidden.
            uiRow.BackgroundColor = LoColorConstants.Gray;
        }

        /// <summary>
        /// Update the stats based on the stats type and stage type.
        /// </summary>
        void UpdateStageStatsPanel()
        {
            // The query is deferred: the filter and sorts run only when ToList is called in the
            // switch below.
            var query = m_gameContext.GameStats.Records
                .Where(record =>
                {
                    if (Stage != null)
                    {
                        return record.StageID == (StageID)Stage;
                    }

                    return true;
                })
                .OrderBy(record => -record.Coverage)
                .OrderBy(record => -record.Points)
                .OrderBy(record => -record.Moves)
                .OrderBy(record => record.TimeStamp / (60*60*24));

            // http://www.mono-project.com/docs/about-mono/languages/csharp/#differences_between._net_and_mono
            List<GameStatsRecord> stats = null;
            // Set only by a matching case; an unmatched StatType leaves stats and statFunc null,
            // and the table then shows no data rows.
            Func<GameStatsRecord, string> statFunc = null;

            switch (m_mainStatType)
            {
                case StatType.Coverage:
                    {
                        // A record with 87 coverage is shown as "87%".
                        stats = query.OrderByDescending(record => (record.Coverage)).ToList();
                        statFunc = (record) => { return String.Format("{0}%", record.Coverage); };
                        break;
                    }
                case StatType.Points:
                    {
                        stats = query.OrderByDescending(record => (record.Points)).ToList();
                        statFunc = (record) => { return String.Format("{0}", record.Points); };
                        break;
                    }
                case StatType.Moves:
                    {
                        stats = query.OrderByDescending(record => (record.Moves)).ToList();
                        statFunc = (record) => { return String.Format("{0}", record.Moves); };
                        break;
                    }
            }                        

            // Rebuilt from scratch each call, so stale rows from the previous stat type never
            // remain.
            m_stats.Clear();

            //@note Don't really need to copy as the stat collections are short and rarely updated and writes are metered.
            if (stats != null && statFunc != null)
            {
                uint sessionID = m_gameContext.GameStats.SessionID;
                // Row 0 of m_rows is the header, so record i-1 goes to display row i and gets rank
                // i. The loop stops at whichever runs out first, e.g. 3 records and 8 rows give
                // ranks 1 to 3.
                for (int i = 1; i < m_rows.Count && i - 1 < stats.Count; i++)
                {
                    GameStatsRecord record = stats[i - 1];

                    StageStatsRow row = new StageStatsRow();

                    // Marks records whose SessionID equals the current session's ID.
                    bool thisSession = record.SessionID == sessionID;
                    row.Rank = i;
                    row.MainStat = statFunc(record);
                    row.Stage = Locale.GetStageString(record.StageID);
                    row.Modifiers = GameStatsConstants.MakeModifierString(record.ModifierBits);
                    // Two-digit year, month and day, matching the "00/00/00" placeholder that
                    // sized the column.
                    row.Date = GameStats.MakeDateTime(record.TimeStamp).ToString("yy/MM/dd");

                    row.SetThisSession = thisSession;

                    m_stats.Add(row);
                }
            }

            // update table headers
            if (m_rows.Count > 0 && m_rows[0].Columns.Count > 1)
            {
                // Column 1 of the header shows the main stat name; it was sized with the widest
                // name, so any of the three fits.
                UIButton button = m_rows[0].Columns[1].Element as UIButton;
                if (button != null)
                {
                    // Indexes the names array by the enum's numeric value, so the array order
                    // built in Start must match StatType.
                    button.Label.Text = m_statTypeNames[(int)m_mainStatType];
                }
            }

            // update preallocated
            for (int i = 0; i < m_stats.Count && i+1 < m_rows.Count; i++)
            {
                UpdateRow(m_rows[i+1], m_stats[i]);
            }

            // hide remaining rows
            for (int i = m_stats.Count; i + 1 < m_rows.Count; i++)
            {
                HideRow(m_rows[i+1]);
            }             
        }

        void CreateLockedContentPanel()
        {
            UIPanel panel = m_panel.CreateAddChild<UIPanel>("help_panel");
            panel.Width = m_panel.Width;

            // Same available height as the stats panel, halved, with RelativeY set to that half,
            // so this panel fills the lower half while the halved table sits above it.
            panel.Height = m_panel.Height - m_resources.MediumBoldFont.Size - 10 - 10 - 4; // margin top and stat bar height and margin bottom and gap
            panel.Height /= 2;
            panel.RelativeY = panel.Height;
            
            UILabel label = panel.CreateAddChild<UILabel>("label");
            label.Margin = 10;
            // Keeps the wrapped text inside the panel with a 10-unit margin on each side.
            label.MaxWidth = panel.Width - label.Margin * 2;
            label.HorizontalAlignment = UIHorizontalAlignment.Middle;
            label.Configure(m_renderer, m_resources.LittleFont, Locale.Strings.ShopLockedContentLine1, LoColorConstants.Black);

            // Only created here, so m_shopButton stays null whenever this panel is not built;
            // Start and Update check for that.
            m_shopButton = panel.CreateAddChild<UIButton>("shop_button");
            m_shopButton.Configure(m_renderer, m_resources.MediumBoldFont, Locale.Strings.StuffMenuShop);
            GameColorConstants.HintButtonColors(m_shopButton);
            
            UIFlowLayout layout = new UIFlowLayout();
            layout.SetOrientation(UIOrientation.Vertical);
            layout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
            layout.SetVerticalAlignment(UIVerticalAlignment.Middle);
            panel.Layout = layout;
        }

        void CreateStageStatsPanel()
        {
            UIPanel panel = m_panel.CreateAddChild<UIPanel>("stage_stats_panel");
            panel.Width = m_panel.Width;

            panel.Height = m_panel.Height - m_resources.MediumBoldFont.Size - 10 - 10 - 4; // margin top and stat bar height and margin bottom and gap
                        
            // Holds AllStagesUnlocked without using it, so its value can be inspected while
            // debugging.
            bool unlocked = m_gameContext.GameTickets.AllStagesUnlocked; // keep variable for debugging

            if (Stage == StageID.Medium || Stage == StageID.Large)
            {
                if (!m_gameContext.GameTickets.AllStagesUnlocked)
                {
                    // Halves the table's space to make room for the locked-content panel below it;
                    // this also reduces the number of rows preallocated.
                    panel.Height /= 2;
                    CreateLockedContentPanel();
                }
            }

            m_table = panel.CreateAddChild<UITable>("stage_stats_table");
            m_table.RowSpacing = 5;

            LoFont buttonFont = m_resources.LittleBoldFont;
            LoFont labelFont = m_resources.LittleFont;

            if (Locale.Strings is FrenchLanguageStrings)
            {
                // French and Brazilian Portuguese headings are too wide for the bold button font,
                // so those locales use TinyFont instead.
                buttonFont = m_resources.TinyFont; // use smaller font to fit the heading in button
            }
            else if (Locale.Strings is PortugueseBrazilLanguageStrings)
            {
                buttonFont = m_resources.TinyFont; // use smaller font to fit the heading in button
            }

            // Index 0 is always the header row added next; every later index is a data row.
            m_rows.Clear();
            
            // table headings buttons
            string widest = LoRendererTextHelper.GetWidestString(m_renderer, buttonFont, m_statTypeNames);

            // The header cells are sized with their longest possible text, so the table layout
            // does not change when the stat type switches.
            UITableRow headerRow = CreateHeadingRow(m_table, buttonFont, LoColorConstants.Black, LoColorConstants.Gray, LoColorConstants.White, Locale.Strings.StatsRank, widest, Locale.Strings.StatsStage, Locale.Strings.StatsModifiers, Locale.Strings.StatsDate);
            m_rows.Add(headerRow);

            // calculate the number of rows that will fit in the available space 
            string col0 = "0";
            // These placeholders are the widest expected content per column, e.g. a five-digit
            // main stat and the modifier string with both Dark and Rocks bits set. They size the
            // columns before any real record is shown.
            string col1 = "00000";
            string col2 = LoRendererTextHelper.GetWidestString(m_renderer, labelFont, new string[] { Locale.Strings.StageSmall, Locale.Strings.StageMedium, Locale.Strings.StageLarge });
            string col3 = GameStatsConstants.MakeModifierString(GameStatsConstants.STAGE_MODIFIER_DARK | GameStatsConstants.STAGE_MODIFIER_ROCKS);
            string col4 = "00/00/00";

            int rowHeight = labelFont.Size + 10 + m_table.RowSpacing; // row layout margin around font
            // The panel height divided by one row's height, counting the header, e.g. height 300,
            // font 20 and spacing 5 give 300 / 35 = 8 rows: one header and seven data rows. Max(1,
            // ...) keeps at least the header, which leaves no data rows.
            int visibleRows = Math.Max(1, panel.Height / rowHeight);
            
            for (int i = 1; i < visibleRows; i++) // preallocate number of rows based on required font
            {
                UITableRow row = CreateRow(m_table, labelFont, LoColorConstants.Black, LoColorConstants.White, LoColorConstants.Black, LoColorConstants.White, col0, col1, col2, col3, col4);
                row.BackgroundColor = LoColorConstants.Gray;

                m_rows.Add(row);
            }

            // Laid out once with placeholder text, so column widths come from the widest values
            // rather than from the current records.
            m_table.UpdateLayout(m_renderer, 0, 0);
            m_table.UpdateSize(m_renderer);            

            UIFlowLayout layout = new UIFlowLayout();
            layout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
            layout.SetVerticalAlignment(UIVerticalAlignment.Middle);
            panel.Layout = layout;
        }

        public override void Start()
        {
            // The order must follow StatType's numeric values, since UpdateStageStatsPanel indexes
            // this array by (int)m_mainStatType.
            m_statTypeNames = new string[] { Locale.Strings.StatsCoverageShort, Locale.Strings.StatsPoints, Locale.Strings.StatsMoves };

            m_rows = new List<UITableRow>();

            m_panel = new UIPanel();
            m_panel.Name = "main";
            m_panel.Width = m_renderer.Width;
            m_panel.Height = m_renderer.Height;

            // The stats panel must be built first; it may create m_shopButton, which the input
            // wiring below refers to.
            CreateStageStatsPanel();
            CreateBackPanel();
            CreateBottomRightPanel();
            // Lays out the whole tree once the three child panels exist.
            m_panel.UpdateLayout(m_renderer, 0, 0);

            // Pairs each stat-type button with the stat it selects, for both highlighting and
            // press handling.
            m_statTypeButtonGroup = new StatTypeButtonGroupItem[]
            {
                new StatTypeButtonGroupItem(m_coverageButton, StatType.Coverage),
                new StatTypeButtonGroupItem(m_pointsButton, StatType.Points),
                new StatTypeButtonGroupItem(m_movesButton, StatType.Moves)
            };

            // Back, coverage, points and moves are wired as a chain, each also naming the shop
            // button, which is null when that panel was not built. The shop button itself is only
            // registered when it exists.
            m_buttonInput = new ButtonInputHelper(m_panel, m_resources.GameTexture, m_backButton, m_backButton);
            m_buttonInput.AddElement(m_backButton, m_shopButton, m_coverageButton, null, null);
            m_buttonInput.AddElement(m_coverageButton, m_shopButton, m_pointsButton, null, m_backButton);
            m_buttonInput.AddElement(m_pointsButton, m_shopButton, m_movesButton, null, m_coverageButton);
            m_buttonInput.AddElement(m_movesButton, m_shopButton, null, null, m_pointsButton);            
            if (m_shopButton != null)
            {
                m_buttonInput.AddElement(m_shopButton, null, null, m_backButton, null);
            }
                
            // Fills the table and highlights the current stat type, so the first rendered frame is
            // already complete.
            UpdateStageStatsPanel();
            UpdateStatTypeButtonColors();
        }

        public override void Stop()
        {
            // Needs Initialise to have run, since m_stats is created there; the list is kept for
            // the next Start.
            m_stats.Clear();

            m_panel = null;
            m_table = null;
            m_rows = null;
            m_backButton = null;
            m_coverageButton = null;
            m_pointsButton = null;
            m_movesButton = null;
            m_shopButton = null;
            m_statTypeButtonGroup = null;
            m_buttonInput = null;
            m_statTypeNames = null;
        }

        public override void Update()
        {
            // Input is handled only while this task has focus.
            if (HasFocus == true)
            {
                m_buttonInput.Update();

                // Update main stat type
                foreach (StatTypeButtonGroupItem item in m_statTypeButtonGroup)
                {
                    // Only the first pressed stat button is handled per frame. Pressing the
                    // already-selected type skips the refresh but still plays the menu sound.
                    if (m_buttonInput.IsPressed(item.UIButton))
                    {
                        if (m_mainStatType != item.StatType)
                        {
                            m_mainStatType = item.StatType;
                            UpdateStageStatsPanel();
                            UpdateStatTypeButtonColors();
                        }

                        m_soundSystem.Play(m_resources.MenuSound, Local.Sounds.Priority.Low, Local.Sounds.StealOption.Oldest);
                        break;
                    }
                }

                // Go to shop
                if (m_shopButton != null && m_buttonInput.IsPressed(m_shopButton))
                {
                    // Records this screen's task ID on the shop screen before switching to it.
                    m_gameContext.ShopScreen.OriginatingTask = (int)GameTaskID.StageStatsScreen;
                    TaskManager.ChangeMainTask((int)GameTaskID.ShopScreen);
                    m_soundSystem.Play(m_resources.MenuSound, Local.Sounds.Priority.Low, Local.Sounds.StealOption.Oldest);
                }

                // Back
                if (m_buttonInput.IsPressed(m_backButton))
                {
                    // Back always returns to the main stats screen, whichever stage is shown.
                    TaskManager.ChangeMainTask((int)GameTaskID.MainStatsScreen);
                    m_soundSystem.Play(m_resources.MenuBackSound, Local.Sounds.Priority.Low, Local.Sounds.StealOption.Oldest);
                }
            }
        }

        public override void Render()
        {
            // Clears to white, then draws the whole panel tree between Begin and End.
            m_renderer.SetClearColor(LoColorConstants.White);
            m_renderer.Begin();
            m_renderer.Clear();

            m_panel.Render(m_renderer);

            m_renderer.End();
        }

        Local.Renderer.LoRendererInterface m_renderer;
        Local.Sounds.LoSoundSystemInterface m_soundSystem;

        GameContext m_gameContext;
        GameResources m_resources;
        GameRendererInterface m_gameRenderer;

        UIPanel m_panel;
        UITable m_table;
        /// <summary>
        /// Index 0 is the header row; indices 1 and up are data rows, preallocated in
        /// CreateStageStatsPanel and reused on every refresh.
        /// </summary>
        List<UITableRow> m_rows;
        UIButton m_backButton;

        UIButton m_coverageButton;
        UIButton m_pointsButton;
        UIButton m_movesButton;
        UIButton m_shopButton;
        StatTypeButtonGroupItem[] m_statTypeButtonGroup;

        ButtonInputHelper m_buttonInput;

        /// <summary>
        /// Display rows for the current stat type and stage; it never holds more entries than there
        /// are data rows.
        /// </summary>
        List<StageStatsRow> m_stats;
        StatType m_mainStatType;

        /// <summary>
        /// Localised stat names indexed by the numeric value of StatType.
        /// </summary>
        string[] m_statTypeNames;
    }
}
