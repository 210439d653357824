/*
 * Runs the stage-select screen as a task. Start copies the saved stage and modifier choices into
 * the shared StageSettings, builds a tree of panels (a stage chooser with scroll buttons, two
 * on/off modifier rows, an items panel, and back and play buttons) and registers every button with
 * a ButtonInputHelper for directional navigation. Each Update, while the task has focus, the
 * scroll buttons cycle through three stages and the modifier buttons flip flags on StageSettings.
 * Play either starts the game or opens the shop dialog. Stop drops the UI and writes the selection
 * back to GameSettings, saving it when GameSettings is dirty. Initialise must run before Start,
 * because Start reads every service reference it stores.
 */
using System;
using Local;
using Local.Renderer;
using Local.Sounds;
using Local.UI;

namespace PsmGame
{
    /// <summary>
    /// The UI fields are only non-null between Start and Stop, while the service references live
    /// from Initialise to Shutdown.
    /// </summary>
    class StageSelectMenu : LoTaskBase
    {
        public StageSelectMenu()
        {
        }

        /// <summary>
        /// Write-only. It is ignored unless the back button, play button and animated border all
        /// exist, so setting it before Start or after Stop has no effect.
        /// </summary>
        public bool AreButtonsVisible
        {
            set
            {
                if (m_backButton != null &&
                    m_playButton != null &&
                    m_animatedBorder != null)
                {
                    m_backButton.Visible = value;
                    m_playButton.Visible = value;
                    m_animatedBorder.Visible = value;
                }
            }
        }

        #region Init Methods

        /// <summary>
        /// Only stores references. m_stageSettings is the same StageSettings that Stop later reads
        /// back through m_gameContext, so changes made here are what get persisted.
        /// </summary>
        public void Initialise(LoRendererInterface renderer, LoSoundSystemInterface soundSystem, GameContext gameContext)
        {
            m_renderer = renderer;
            m_soundSystem = soundSystem;
            m_gameContext = gameContext;
            m_resources = gameContext.GameResources;
            m_gameRenderer = gameContext.GameRenderer;
            m_stageSettings = gameContext.StageSettings;
        }

        public void Shutdown()
        {
            m_renderer = null;
            m_soundSystem = null;
            m_resources = null;
            m_gameRenderer = null;
            m_stageSettings = null;
        }

        #endregion

        #region UI Creation Methods

        /// <summary>
        /// The panel is as large as the whole screen, so its flow layout pins the back button to
        /// the screen's bottom-left corner. It must run before PositionItemsPanel, which reads
        /// m_backButton.Width.
        /// </summary>
        void CreateBackPanel()
        {
            UIPanel backPanel = m_panel.CreateAddChild<UIPanel>("back_panel");
            backPanel.Width = m_panel.Width;
            backPanel.Height = m_panel.Height;

            // back button
            m_backButton = backPanel.CreateAddChild<UIButton>("back");
            m_backButton.Configure(m_renderer, m_resources.MediumBoldFont, Locale.Strings.ButtonBack);

            // back button panel layout
            UIFlowLayout backPanelLayout = new UIFlowLayout();
            backPanelLayout.SetHorizontalAlignment(UIHorizontalAlignment.Left);
            backPanelLayout.SetVerticalAlignment(UIVerticalAlignment.Bottom);

            backPanel.Layout = backPanelLayout;
        }

        /// <summary>
        /// The play button is pinned to the bottom-right corner in the same way as the back button.
        /// It gets hint colours and an animated border wrapped around it. It must also run before
        /// PositionItemsPanel.
        /// </summary>
        void CreatePlayPanel()
        {
            UIPanel playPanel = m_panel.CreateAddChild<UIPanel>("play_panel");
            playPanel.Width = m_panel.Width;
            playPanel.Height = m_panel.Height;

            // play button
            m_playButton = playPanel.CreateAddChild<UIButton>("play");
            m_playButton.Configure(m_renderer, m_resources.MediumBoldFont, Locale.Strings.ButtonStart);
            GameColorConstants.HintButtonColors(m_playButton);

            m_animatedBorder = playPanel.CreateAddChild<UIAnimatedBorder>("button_animation");
            m_animatedBorder.Configure(m_playButton, 3, GameColorConstants.LightPastelBlue);

            // play button panel layout
            UIFlowLayout playPanelLayout = new UIFlowLayout();
            playPanelLayout.SetHorizontalAlignment(UIHorizontalAlignment.Right);
            playPanelLayout.SetVerticalAlignment(UIVerticalAlignment.Bottom);

            playPanel.Layout = playPanelLayout;
        }

        /// <summary>
        /// Each label's MinWidth is the given width minus its own margin on both sides, so all
        /// three labels span the bordered area. The texts passed to Configure are placeholders that
        /// UpdateSelectedStage replaces at the end of Start.
        /// </summary>
        void CreateStageInnerPanel(UIPanel parentPanel, int width)
        {
            // This 2-pixel margin leaves a thin strip of the black border panel showing around the
            // white panel.
            int margin = 2;

            UIPanel middlePanel = parentPanel.CreateAddChild<UIPanel>("middle_panel");

            middlePanel.Margin = margin;
            middlePanel.Background = LoColorConstants.White;

            m_stageDescriptionLabel = middlePanel.CreateAddChild<UILabel>("stage_description_label");
            m_stageDescriptionLabel.MinWidth = width - m_stageDescriptionLabel.Margin * 2;
            m_stageDescriptionLabel.HorizontalAlignment = UIHorizontalAlignment.Left;
            m_stageDescriptionLabel.Configure(m_renderer,
                                              m_resources.LittleBoldFont,
                                              "description",
                                              LoColorConstants.Black);

            m_stageSizeLabel = middlePanel.CreateAddChild<UILabel>("stage_size_label");
            m_stageSizeLabel.MinWidth = width - m_stageSizeLabel.Margin * 2;
            m_stageSizeLabel.HorizontalAlignment = UIHorizontalAlignment.Right;
            m_stageSizeLabel.Configure(m_renderer,
                                       m_resources.LittleBoldFont,
                                       "0x0",
                                       LoColorConstants.Black);


            m_stageTitleLabel = middlePanel.CreateAddChild<UILabel>("stage_title_label");
            m_stageTitleLabel.MinWidth = width - m_stageTitleLabel.Margin * 2;
            m_stageTitleLabel.HorizontalAlignment = UIHorizontalAlignment.Right;
            m_stageTitleLabel.Configure(m_renderer,
                                        m_resources.BigBoldFont,
                                        "title",
                                        LoColorConstants.Black);

            // middle panel layout
            UIFlowLayout middlePanelLayout = new UIFlowLayout();
            middlePanelLayout.SetOrientation(UIOrientation.Vertical);
            middlePanelLayout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
            middlePanelLayout.SetVerticalAlignment(UIVerticalAlignment.Middle);

            middlePanel.Layout = middlePanelLayout;
        }

        /// <summary>
        /// Builds the row laid out as left scroll button, bordered stage info, right scroll button.
        /// The scroll buttons must end up as tall as the bordered panel, and that height is only
        /// known once the row has been laid out.
        /// </summary>
        void CreateStagePanel(UIPanel parentPanel)
        {
            UIPanel stagePanel = parentPanel.CreateAddChild<UIPanel>("stage_panel");
            stagePanel.Width = parentPanel.Width;

            // scroll left button
            int buttonMargin = 5;
            // This is read before the row has any content, so it is only an initial height. The
            // MinHeight set after the early layout pass is what decides the buttons' final height.
            int buttonHeight = stagePanel.Height - buttonMargin * 2;

            m_scrollLeftButton = stagePanel.CreateAddChild<UIButton>("scroll_left");
            m_scrollLeftButton.MinWidth = 0;
            m_scrollLeftButton.Height = buttonHeight;
            m_scrollLeftButton.Configure(m_renderer, m_resources.MediumBoldFont, "<");

            // inner panel for border
            UIPanel middlePanelBorder = stagePanel.CreateAddChild<UIPanel>("middle_panel_border");
            middlePanelBorder.Margin = 5;
            middlePanelBorder.Background = LoColorConstants.Black;

            // inner border panel
            int middlePanelBorderWidth = stagePanel.Width -
                                (m_scrollLeftButton.Width + m_scrollLeftButton.Margin*2)*2 +
                                ((buttonMargin+1) & ~1) - 10;

            CreateStageInnerPanel(middlePanelBorder, middlePanelBorderWidth);

            // scroll right button
            m_scrollRightButton = stagePanel.CreateAddChild<UIButton>("scroll_right");
            m_scrollRightButton.MinWidth = 0;
            m_scrollRightButton.Height = buttonHeight;
            m_scrollRightButton.Configure(m_renderer, m_resources.MediumBoldFont, ">");

            // stage panel layout
            UIFlowLayout stagePanelLayout = new UIFlowLayout();
            stagePanelLayout.SetOrientation(UIOrientation.Horizontal);
            stagePanelLayout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
            stagePanelLayout.SetVerticalAlignment(UIVerticalAlignment.Top);

            stagePanel.Layout = stagePanelLayout;

            // early layout and size processing is required so the buttons can be stretched to the new size.
            stagePanel.UpdateLayout(m_renderer, 0, 0);
            stagePanel.UpdateSize(m_renderer);

            // Both buttons take the height of the bordered panel measured by the pass above. A
            // second UpdateSize then grows the row to fit them.
            m_scrollLeftButton.MinHeight = middlePanelBorder.Height;
            m_scrollRightButton.MinHeight = middlePanelBorder.Height;

            // re-size after the height change
            stagePanel.UpdateSize(m_renderer);
        }

        /// <summary>
        /// Stacks a title label over a description label. French and Brazilian Portuguese switch
        /// the description to the tiny font. The layout and size pass runs here so the caller can
        /// read the panel's size. The caller finds the description as Children[1], so the order in
        /// which the children are added matters.
        /// </summary>
        UIPanel CreateModifierDescriptionPanel(UIPanel parentPanel, string title, string description)
        {
            UIPanel panel = parentPanel.CreateAddChild<UIPanel>("modifier_description_panel");

            // title label
            LoFont titleFont = m_resources.LittleBoldFont;
            LoFont smallFont = m_resources.LittleFont;

            float[] colour = LoColorConstants.White;

            if (Locale.Strings is FrenchLanguageStrings)
            {
                smallFont = m_resources.TinyFont;
            }
            else if (Locale.Strings is PortugueseBrazilLanguageStrings)
            {
                smallFont = m_resources.TinyFont;
            }

            UILabel titleLabel = panel.CreateAddChild<UILabel>("title_label");
            titleLabel.Configure(m_renderer, titleFont, title, colour);

            UILabel descriptionLabel = panel.CreateAddChild<UILabel>("title_label");
            descriptionLabel.Configure(m_renderer, smallFont, description, colour);

            // panel layout
            UIFlowLayout layout = new UIFlowLayout();

            layout.SetOrientation(UIOrientation.Vertical);
            layout.SetHorizontalAlignment(UIHorizontalAlignment.Left);
            layout.SetVerticalAlignment(UIVerticalAlignment.Middle);

            panel.Layout = layout;

            // sizing and layout pass
            panel.UpdateLayout(m_renderer, 0, 0);
            panel.UpdateSize(m_renderer);

            return panel;
        }

        /// <summary>
        /// Both buttons get the same MinWidth: the wider of the two localised captions plus 14. For
        /// example, captions 30 and 36 pixels wide give 50 for each. French and Brazilian
        /// Portuguese use the smaller bold font.
        /// </summary>
        UIPanel CreateModifierButtonsPanel(UIPanel parentPanel, out UIButton onButton, out UIButton offButton)
        {
            UIPanel panel = parentPanel.CreateAddChild<UIPanel>("modifier_buttons_panel");

            // on and off buttons
            LoFont font = m_resources.MediumBoldFont;

            if (Locale.Strings is FrenchLanguageStrings)
            {
                font = m_resources.LittleBoldFont;
            }
            else if (Locale.Strings is PortugueseBrazilLanguageStrings)
            {
                font = m_resources.LittleBoldFont;
            }

            int onWidth = m_renderer.GetTextWidth(font, Locale.Strings.OptionOn);
            int offWidth = m_renderer.GetTextWidth(font, Locale.Strings.OptionOff);
            int buttonWidth = Math.Max(onWidth, offWidth) + 14;

            // on button
            onButton = panel.CreateAddChild<UIButton>("on_button");
            onButton.MinWidth = buttonWidth;
            onButton.Configure(m_renderer, font, Locale.Strings.OptionOn);

            // off button
            offButton = panel.CreateAddChild<UIButton>("off_button");
            offButton.MinWidth = buttonWidth;
            offButton.Configure(m_renderer, font, Locale.Strings.OptionOff);

            // panel layout
            UIFlowLayout layout = new UIFlowLayout();

            layout.SetOrientation(UIOrientation.Horizontal);
            layout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
            layout.SetVerticalAlignment(UIVerticalAlignment.Middle);

            panel.Layout = layout;

            // layout and size pass
            panel.UpdateLayout(m_renderer, 0, 0);
            panel.UpdateSize(m_renderer);

            return panel;
        }

        /// <summary>
        /// Builds one grey modifier row with the description on the left and the on/off buttons on
        /// the right. The on/off buttons are returned through the out parameters so the caller can
        /// store them in its own fields.
        /// </summary>
        void CreateModifierPanel(UIPanel parentPanel, string title, string description, out UIButton onButton, out UIButton offButton)
        {
            UIPanel itemPanel = parentPanel.CreateAddChild<UIPanel>("modifier_panel");

            itemPanel.Background = LoColorConstants.Gray;
            itemPanel.Margin = 5;

            UIPanel descPanel = CreateModifierDescriptionPanel(itemPanel, title, description);
            UIPanel buttonPanel = CreateModifierButtonsPanel(itemPanel,
                                                                      out onButton,
                                                                      out offButton);

            // Widening the description label to the parent's width minus the buttons panel (and
            // minus the label's margins) pushes the buttons to the same x in every row. If the
            // description panel has fewer than two children, this step is skipped.
            UILabel descText = descPanel.Children.Count > 1 ? descPanel.Children[1] as UILabel : null;
            if (descText != null)
            {
                descText.MinWidth = parentPanel.Width - buttonPanel.Width - descText.Margin*2;
                // The description panel is re-measured after its label is widened, so the row's
                // layout pass below sees the new width.
                descPanel.UpdateSize(m_renderer);
            }

            // item panel layout
            UIFlowLayout layout = new UIFlowLayout();

            layout.SetOrientation(UIOrientation.Horizontal);
            layout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
            layout.SetVerticalAlignment(UIVerticalAlignment.Middle);

            itemPanel.Layout = layout;


            itemPanel.UpdateLayout(m_renderer, 0, 0);
            itemPanel.UpdateSize(m_renderer);
        }

        /// <summary>
        /// Fills the area between the screen top and the bottom button row: 95% of the screen
        /// width, centred horizontally. For example, with a 960-wide screen it is 912 wide at x =
        /// 24. Its height subtracts the same button-row height (font size + 24) that
        /// PositionItemsPanel uses, so the two formulas must stay in step.
        /// </summary>
        void CreateMainPanel()
        {
            // main panel between title and menu buttons
            UIPanel mainPanel = m_panel.CreateAddChild<UIPanel>("main_panel");
            mainPanel.Width = m_panel.Width*95/100;
            mainPanel.Height = m_panel.Height -
                               m_resources.MediumBoldFont.Size - 10 - 10 - 4; // button panel height + 2 x button panel padding + 2 x margin
            mainPanel.RelativeX = (m_panel.Width - mainPanel.Width) / 2;

            // stage panel that holds the stage chooser
            CreateStagePanel(mainPanel);

            // seperate panels so the On and Off buttons line up nicely
            CreateModifierPanel(mainPanel, Locale.Strings.ModifierLightsOut, Locale.Strings.ModifierLightsOutDescription,
                                out m_darkOnButton, out m_darkOffButton);

            CreateModifierPanel(mainPanel, Locale.Strings.ModifierCaveIn, Locale.Strings.ModifierCaveInDescription,
                                out m_rocksOnButton, out m_rocksOffButton);

            // main panel layout
            UIFlowLayout mainPanelLayout = new UIFlowLayout();
            mainPanelLayout.SetOrientation(UIOrientation.Vertical);
            mainPanelLayout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
            mainPanelLayout.SetVerticalAlignment(UIVerticalAlignment.Middle);

            mainPanel.Layout = mainPanelLayout;
        }

        /// <summary>
        /// The x shift adds half the back button's width and subtracts half the play button's
        /// width, so the items panel is centred in the gap between the two buttons. For example, a
        /// back button 80 wide and a play button 120 wide move it 20 to the left.
        /// </summary>
        void PositionItemsPanel(UIPanel panel)
        {
            int backPlayButtonsHeight = m_resources.MediumBoldFont.Size + 10 + 10 + 4;

            // Move the items panel relative to the back and play buttons
            panel.RelativeX += m_backButton.Width / 2;
            panel.RelativeX -= m_playButton.Width / 2;

            // Sits at the bottom. A panel shorter than the button row is centred vertically in it.
            // For example, with row 44 and panel 20: 44 - 12 = 32 above the bottom.
            panel.RelativeY = m_panel.Height - Math.Max(panel.Height, backPlayButtonsHeight - ((backPlayButtonsHeight - panel.Height) / 2));
        }

        #endregion

        /// <summary>
        /// The flags are copied into StageSettings before any UI is built, because
        /// UpdateSelectedStage and UpdateButtonColors read them at the end of this method.
        /// </summary>
        public override void Start()
        {
            m_stageID = m_gameContext.GameSettings.StageID;
            m_stageSettings.EnableDarkness = m_gameContext.GameSettings.EnableDarkness;
            m_stageSettings.EnableRocks = m_gameContext.GameSettings.EnableRocks;


            // Panels and buttons

            m_panel = new UIPanel();
            m_panel.Name = "main";
            // The root panel covers the whole render target, and every child panel below sizes
            // itself from it.
            m_panel.Width = m_renderer.Width;
            m_panel.Height = m_renderer.Height;

            CreateMainPanel();

            // French and Brazilian Portuguese switch the items panel to the tiny font, as the
            // modifier panels do.
            LoFont itemsFont = m_resources.LittleFont;

            if (Locale.Strings is FrenchLanguageStrings)
            {
                itemsFont = m_resources.TinyFont;
            }
            else if (Locale.Strings is PortugueseBrazilLanguageStrings)
            {
                itemsFont = m_resources.TinyFont;
            }

            UIPanel itemsPanel = ItemsPanelHelper.CreateItemsPanel(m_panel, m_renderer, m_resources.GameTexture,
                                                                   m_resources.TinyFont, itemsFont,
                                                                   m_gameContext.GameTickets, abbreviate: true);

            // The back and play panels are created after the main panel and the items panel.
            // PositionItemsPanel has to wait until both buttons exist, because it uses their
            // widths.
            CreateBackPanel();
            CreatePlayPanel();
            PositionItemsPanel(itemsPanel);

            // Initial overall layout
            m_panel.UpdateLayout(m_renderer, 0, 0);


            // Setup input

            m_buttonInput = new ButtonInputHelper(m_panel, m_resources.GameTexture, m_playButton, m_backButton);

            // Scroll buttons
            m_buttonInput.AddElement(m_scrollLeftButton, null, m_scrollRightButton, m_darkOnButton, null);
            m_buttonInput.AddElement(m_scrollRightButton, null, null, m_darkOffButton, m_scrollLeftButton);

            // Dark buttons
            m_buttonInput.AddElement(m_darkOnButton, m_scrollRightButton, m_darkOffButton, m_rocksOnButton, null);
            m_buttonInput.AddElement(m_darkOffButton, m_scrollRightButton, null, m_rocksOffButton, m_darkOnButton);

            // Rocks buttons
            m_buttonInput.AddElement(m_rocksOnButton, m_darkOnButton, m_rocksOffButton, m_playButton, null);
            m_buttonInput.AddElement(m_rocksOffButton, m_darkOffButton, null, m_playButton, m_rocksOnButton);

            // Back and play buttons
            m_buttonInput.AddElement(m_backButton, m_rocksOnButton, m_playButton, null, null);
            m_buttonInput.AddElement(m_playButton, m_rocksOffButton, null, null, m_backButton);


            // enable everything
            UpdateSelectedStage();
            UpdateButtonColors();

        }

        /// <summary>
        /// Clearing the UI references makes AreButtonsVisible a no-op until the next Start.
        /// </summary>
        public override void Stop()
        {
            m_panel = null;

            m_scrollLeftButton = null;
            m_scrollRightButton = null;

            m_darkOnButton = null;
            m_darkOffButton = null;

            m_rocksOnButton = null;
            m_rocksOffButton = null;

            m_playButton = null;
            m_backButton = null;

            m_animatedBorder = null;

            m_buttonInput = null;

            m_stageTitleLabel = null;
            m_stageSizeLabel = null;
            m_stageDescriptionLabel = null;


            // The chosen stage and the flags read back through m_gameContext.StageSettings are
            // copied into GameSettings. They are written to storage only when GameSettings reports
            // IsDirty.
            m_gameContext.GameSettings.StageID = m_stageID;
            m_gameContext.GameSettings.EnableDarkness = m_gameContext.StageSettings.EnableDarkness;
            m_gameContext.GameSettings.EnableRocks = m_gameContext.StageSettings.EnableRocks;

            if (m_gameContext.GameSettings.IsDirty)
            {
                GameSaveData.WriteSettings(m_gameContext.GameSettings);
            }
        }

        /// <summary>
        /// MakeStage fills m_stageSettings for the selected stage, and the size label is built from
        /// its Width and Height. The Small stage is never locked. Medium and Large are locked
        /// unless AllStagesUnlocked is set. A locked 12x8 stage shows as "(locked text) 12x8". A
        /// StageID outside the three cases keeps the previous settings and description.
        /// </summary>
        void UpdateSelectedStage()
        {
            bool isLocked = false;

            if (m_stageID == StageID.Small)
            {
                StageSettingsHelper.MakeStage(m_stageID, m_stageSettings);
                m_stageDescriptionLabel.Text = Locale.Strings.StageSmallDescription;
            }
            else if (m_stageID == StageID.Medium)
            {
                StageSettingsHelper.MakeStage(m_stageID, m_stageSettings);
                m_stageDescriptionLabel.Text = Locale.Strings.StageMediumDescription;
                isLocked = !m_gameContext.GameTickets.AllStagesUnlocked;
            }
            else if (m_stageID == StageID.Large)
            {
                StageSettingsHelper.MakeStage(m_stageID, m_stageSettings);
                m_stageDescriptionLabel.Text = Locale.Strings.StageLargeDescription;
                isLocked = !m_gameContext.GameTickets.AllStagesUnlocked;
            }

            m_stageTitleLabel.Text = Locale.GetStageString(m_stageID);
            m_stageSizeLabel.Text = string.Format("{0}x{1}", m_stageSettings.Width, m_stageSettings.Height);

            if (isLocked)
            {
                m_stageSizeLabel.Text = string.Format("({0}) {1}", Locale.Strings.StageLocked, m_stageSizeLabel.Text);
            }
        }

        /// <summary>
        /// In each on/off pair, exactly one button is highlighted: the one that matches the current
        /// StageSettings flag.
        /// </summary>
        void UpdateButtonColors()
        {
            if (m_stageSettings.EnableDarkness)
            {
                GameColorConstants.HighlightButtonColors(m_darkOnButton);
                GameColorConstants.ResetButtonColors(m_darkOffButton);
            }
            else
            {
                GameColorConstants.ResetButtonColors(m_darkOnButton);
                GameColorConstants.HighlightButtonColors(m_darkOffButton);
            }

            if (m_stageSettings.EnableRocks)
            {
                GameColorConstants.HighlightButtonColors(m_rocksOnButton);
                GameColorConstants.ResetButtonColors(m_rocksOffButton);
            }
            else
            {
                GameColorConstants.ResetButtonColors(m_rocksOnButton);
                GameColorConstants.HighlightButtonColors(m_rocksOffButton);
            }
        }

        /// <summary>
        /// Treats StageID as the integers 0 to 2 and wraps around in both directions. Left computes
        /// (id + 2) % 3, so 0 becomes 2. Right computes (id + 1) % 3, so 2 becomes 0. The two
        /// buttons are tested independently, so presses on both in one frame cancel out, but the
        /// sound still plays twice.
        /// </summary>
        void UpdateScrollInput()
        {
            if (m_buttonInput.IsPressed(m_scrollLeftButton))
            {
                m_stageID = (StageID) (((int) m_stageID + 3 - 1)%3);
                UpdateSelectedStage();
                m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
            }

            if (m_buttonInput.IsPressed(m_scrollRightButton))
            {
                m_stageID = (StageID) (((int) m_stageID + 1)%3);
                UpdateSelectedStage();
                m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
            }
        }

        /// <summary>
        /// Because of the else-if, the on button wins if both register as pressed in the same
        /// frame. The colours and the click sound only change on an actual press.
        /// </summary>
        void UpdateDarkOptionInput()
        {
            if (m_buttonInput.IsPressed(m_darkOnButton))
            {
                m_stageSettings.EnableDarkness = true;
                UpdateButtonColors();
                m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
            }
            else if (m_buttonInput.IsPressed(m_darkOffButton))
            {
                m_stageSettings.EnableDarkness = false;
                UpdateButtonColors();
                m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
            }
        }

        /// <summary>
        /// Uses the same rules as the darkness option, applied to EnableRocks and the rocks
        /// buttons.
        /// </summary>
        void UpdateRocksOptionInput()
        {
            if (m_buttonInput.IsPressed(m_rocksOnButton))
            {
                m_stageSettings.EnableRocks = true;
                UpdateButtonColors();
                m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
            }
            else if (m_buttonInput.IsPressed(m_rocksOffButton))
            {
                m_stageSettings.EnableRocks = false;
                UpdateButtonColors();
                m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
            }
        }

        public override void Update()
        {
            // The helper's visibility follows focus every frame. While another task, such as the
            // shop dialog, is in the foreground, this menu ignores all input.
            m_buttonInput.Visible = HasFocus;

            if (HasFocus)
            {
                m_buttonInput.Update();

                UpdateScrollInput();
                UpdateDarkOptionInput();
                UpdateRocksOptionInput();

                if (m_buttonInput.IsPressed(m_playButton))
                {
                    // Small can always be played. Before switching to the game, the menu records
                    // itself as the originating task so the results dialog knows where it came
                    // from. Otherwise a locked stage opens the shop dialog as a foreground task on
                    // top of this menu, which stays the main task.
                    if (m_stageID == StageID.Small || m_gameContext.GameTickets.AllStagesUnlocked)
                    {
                        m_gameContext.ResultsDialog.OriginatingTask = (int)GameTaskID.StageSelectMenu;
                        TaskManager.ChangeMainTask((int)GameTaskID.Game);
                    }
                    else
                    {
                        TaskManager.ChangeForegroundTask((int)GameTaskID.GoToShopDialog);
                    }

                    m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
                }
                else if (m_buttonInput.IsPressed(m_backButton))
                {
                    TaskManager.ChangeMainTask((int)GameTaskID.MainMenu);
                    m_soundSystem.Play(m_resources.MenuBackSound, Priority.Low, StealOption.Oldest);
                }
            }
        }

        /// <summary>
        /// Clears the screen to white and draws the whole panel tree in a single Begin/End pair.
        /// </summary>
        public override void Render()
        {
            m_renderer.SetClearColor(LoColorConstants.White);

            // 2d stuff
            m_renderer.Begin();

            m_renderer.Clear();

            m_panel.Render(m_renderer);

            // end 2d stuff
            m_renderer.End();
        }

        #region Private Members

        LoRendererInterface m_renderer;
        LoSoundSystemInterface m_soundSystem;
        GameContext m_gameContext;
        GameResources m_resources;
        GameRendererInterface m_gameRenderer;
        /// <summary>
        /// The shared stage settings object. MakeStage and the modifier buttons change it in place.
        /// </summary>
        StageSettings m_stageSettings;

        UIPanel m_panel;

        UIButton m_scrollLeftButton;
        UIButton m_scrollRightButton;

        // Dark panel
        UIButton m_darkOnButton;
        UIButton m_darkOffButton;

        // Rocks panel
        UIButton m_rocksOnButton;
        UIButton m_rocksOffButton;

        UIButton m_playButton;
        UIButton m_backButton;

        UIAnimatedBorder m_animatedBorder;

        ButtonInputHelper m_buttonInput;

        UILabel m_stageTitleLabel;
        UILabel m_stageSizeLabel;
        UILabel m_stageDescriptionLabel;


        /// <summary>
        /// The currently shown stage. It is read from GameSettings in Start, changed by the scroll
        /// buttons, and written back in Stop.
        /// </summary>
        StageID m_stageID;

        #endregion
    }
}
