using Local;
using Local.Renderer;
using Local.UI;

namespace PsmGame
{
    /// <summary>
    /// The "stuff" menu enables the user to switch between statistics, a help
    /// dialog and the shop.
    /// </summary>
    class StuffMenu : LoTaskBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public StuffMenu()
        {
        }

        /// <summary>
        /// Initialise this task.
        /// </summary>
        /// <param name="renderer">renderer to be used in this task</param>
        /// <param name="soundSystem">sound system to be used in this task</param>
        /// <param name="gameContext">game context</param>
        public void Initialise(
                    LoRendererInterface renderer,
                    Local.Sounds.LoSoundSystemInterface soundSystem,
                    GameContext gameContext)
        {
            m_renderer = renderer;
            m_soundSystem = soundSystem;
            m_gameContext = gameContext;
            m_resources = gameContext.GameResources;

            // The statistics entry is the preselected choice when the menu first opens.
            m_nextTask = GameTaskID.MainStatsScreen;
        }


        /// <summary>
        /// Shutdown of this task.
        /// </summary>
        public void Shutdown()
        {
            m_renderer = null;
            m_soundSystem = null;
            m_gameContext = null;
            m_resources = null;
        }


        /// <summary>
        /// Create the UIComponent's hierarchy for the back panel.
        /// </summary>
        private void CreateBackPanel()
        {
            // The panel spans the whole screen so the flow layout can pin the back button to the
            // bottom left.
            UIPanel panel = m_panel.CreateAddChild<UIPanel>("back_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height;

            m_backButton = panel.CreateAddChild<UIButton>("back");
            m_backButton.Configure(
                        m_renderer,
                        m_resources.MediumBoldFont, Locale.Strings.ButtonBack);

            UIFlowLayout layout = new UIFlowLayout();
            layout.SetHorizontalAlignment(UIHorizontalAlignment.Left);
            layout.SetVerticalAlignment(UIVerticalAlignment.Bottom);
            panel.Layout = layout;
        }


        /// <summary>
        /// Create the UIComponent's hierarchy for the main panel.
        /// </summary>
        private void CreateMainPanel()
        {
            UIPanel panel = m_panel.CreateAddChild<UIPanel>("menu_panel");
            panel.Width = m_panel.Width;
            // Height is reduced by two thirds of the back button's estimated height, taken as font
            // size plus 2*10 padding plus 4, so the centred buttons sit above it.
            panel.Height = m_panel.Height -
                        (m_resources.MediumBoldFont.Size + 2*10 + 4)*2/3;

            // All three buttons share one minimum width of five sevenths of the screen so they
            // line up in the column.
            int minWidth = m_panel.Width*5/7;

            m_statsButton = panel.CreateAddChild<UIButton>("stats_button");
            m_statsButton.MinWidth = minWidth;
            m_statsButton.Configure(
                        m_renderer,
                        m_resources.MediumBoldFont, Locale.Strings.StuffMenuStatistics);

            m_shopButton = panel.CreateAddChild<UIButton>("shop_button");
            m_shopButton.MinWidth = minWidth;
            m_shopButton.Configure(
                        m_renderer,
                        m_resources.MediumBoldFont, Locale.Strings.StuffMenuShop);

            m_helpButton = panel.CreateAddChild<UIButton>("help_button");
            m_helpButton.MinWidth = minWidth;
            m_helpButton.Configure(
                        m_renderer,
                        m_resources.MediumBoldFont, Locale.Strings.StuffMenuHelp);

            UIFlowLayout layout = new UIFlowLayout();
            layout.SetOrientation(UIOrientation.Vertical);
            layout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
            layout.SetVerticalAlignment(UIVerticalAlignment.Middle);
            panel.Layout = layout;
        }



        /// <summary>
        /// Start this task.
        /// </summary>
        public override void Start()
        {
            // create the menu hierarchy
            m_panel = new UIPanel();
            m_panel.Name = "main";
            m_panel.Width = m_renderer.Width;
            m_panel.Height = m_renderer.Height;
            // The main panel must be created before the back panel, since child order presumably
            // drives the stacking.
            CreateMainPanel();
            CreateBackPanel();

            // make layout
            m_panel.UpdateLayout(m_renderer, 0, 0);

            m_buttonInput = new ButtonInputHelper(
                        m_panel,
                        m_resources.GameTexture,
                        m_helpButton,
                        m_backButton);
            // Arguments after the button give its neighbours for directional navigation; stats,
            // shop, help and back form a vertical chain.
            m_buttonInput.AddElement(m_statsButton, null, null, m_shopButton, null);
            m_buttonInput.AddElement(m_shopButton, m_statsButton, null, m_helpButton, null);
            m_buttonInput.AddElement(m_helpButton, m_shopButton, null, m_backButton, m_backButton);
            m_buttonInput.AddElement(m_backButton, m_helpButton, m_helpButton, null, null);

            // Needs m_buttonInput, so it runs only after the helper is built.
            UpdateButtonColors();
        }


        /// <summary>
        /// Stop this task.
        /// </summary>
        public override void Stop()
        {
            // The panel and buttons are rebuilt on each Start; the context references live until
            // Shutdown.
            m_panel = null;
            m_statsButton = null;
            m_shopButton = null;
            m_helpButton = null;
            m_buttonInput = null;
        }


        /// <summary>
        /// Update the menu's button colors.
        /// </summary>
        private void UpdateButtonColors()
        {
            GameColorConstants.ResetButtonColors(m_statsButton);
            GameColorConstants.ResetButtonColors(m_shopButton);
            GameColorConstants.ResetButtonColors(m_helpButton);

            // Exactly one button is highlighted and focused, the one matching m_nextTask.
            if (m_nextTask == GameTaskID.MainStatsScreen)
            {
                GameColorConstants.HighlightButtonColors(m_statsButton);
                m_buttonInput.FocusedElement = m_statsButton;
            }
            else if (m_nextTask == GameTaskID.ShopScreen)
            {
                GameColorConstants.HighlightButtonColors(m_shopButton);
                m_buttonInput.FocusedElement = m_shopButton;
            }
            else if (m_nextTask == GameTaskID.HelpDialog)
            {
                GameColorConstants.HighlightButtonColors(m_helpButton);
                m_buttonInput.FocusedElement = m_helpButton;
            }
        }

        /// <summary>
        /// Go to the stuff.
        /// </summary>
        private void Next()
        {
            // Set on every departure, so the shop returns here no matter which entry was chosen.
            m_gameContext.ShopScreen.OriginatingTask = (int)GameTaskID.StuffMenu;
            // Help opens as a foreground task over this menu; statistics and shop replace the main
            // task.
            if (m_nextTask == GameTaskID.HelpDialog)
            {
                TaskManager.ChangeForegroundTask((int)m_nextTask);
            }
            else
            {
                TaskManager.ChangeMainTask((int)m_nextTask);
            }
        }



        /// <summary>
        /// Returns true when the button was pressed, so Update handles at most one button per
        /// frame.
        /// </summary>
        private bool UpdateButtonInput(UIButton button, GameTaskID gameTaskID)
        {
            if (m_buttonInput.IsPressed(button))
            {
                GameTaskID oldTask = m_nextTask;
                if (m_nextTask != gameTaskID)
                  {
                    m_nextTask = gameTaskID;
                    UpdateButtonColors();
                }

                // With a touch, the first press on another button only moves the highlight and a
                // second press opens it; a button press, or touching the already selected one,
                // opens it at once.
                if ((oldTask == m_nextTask) || !m_buttonInput.IsTouched(button))
                {
                    Next();
                }
                m_soundSystem.Play(m_resources.MenuSound,
                            Local.Sounds.Priority.Low,
                            Local.Sounds.StealOption.Oldest);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Update the task.
        /// </summary>
        public override void Update()
        {
            // Hides the input hints while another task, such as help, holds focus.
            m_buttonInput.Visible = HasFocus;
            if (HasFocus)
            {
                m_buttonInput.Update();
                if (UpdateButtonInput(m_statsButton, GameTaskID.MainStatsScreen))
                {
                    return;
                }
                else if (UpdateButtonInput(m_shopButton, GameTaskID.ShopScreen))
                {
                    return;
                }
                else if (UpdateButtonInput(m_helpButton, GameTaskID.HelpDialog))
                {
                    return;
                }
                else if (m_buttonInput.IsPressed(m_backButton))
                {
                    TaskManager.ChangeMainTask((int)GameTaskID.MainMenu);
                    m_soundSystem.Play(m_resources.MenuBackSound,
                                Local.Sounds.Priority.Low,
                                Local.Sounds.StealOption.Oldest);
                }

            }
        }


        /// <summary>
        /// Render the task.
        /// </summary>
        public override void Render()
        {
            m_renderer.SetClearColor(LoColorConstants.White);
            m_renderer.Begin();
            m_renderer.Clear();
            m_panel.Render(m_renderer);
            m_renderer.End();
        }




        /// <summary>
        /// The renderer to be used in this task.
        /// </summary>
        private LoRendererInterface m_renderer;

        /// <summary>
        /// The sound system to be used in this task.
        /// </summary>
        private Local.Sounds.LoSoundSystemInterface m_soundSystem;

        /// <summary>
        /// The game context.
        /// </summary>
        private GameContext m_gameContext;

        /// <summary>
        /// The game resources.
        /// </summary>
        private GameResources m_resources;

        /// <summary>
        /// The panel of the UI hierarchy.
        /// </summary>
        private UIPanel m_panel;

        /// <summary>
        /// The statistics button.
        /// </summary>
        private UIButton m_statsButton;

        /// <summary>
        /// The shop button.
        /// </summary>
        private UIButton m_shopButton;

        /// <summary>
        /// The help button.
        /// </summary>
        private UIButton m_helpButton;

        /// <summary>
        /// The back button.
        /// </summary>
        private UIButton m_backButton;

        /// <summary>
        /// The button input helper.
        /// </summary>
        private ButtonInputHelper m_buttonInput;

        /// <summary>
        /// The next task after this task.
        /// </summary>
        private GameTaskID m_nextTask;
    }
}
