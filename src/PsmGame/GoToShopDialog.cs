using Local;
using Local.Renderer;
using Local.UI;
using System.Diagnostics;

namespace PsmGame
{
    /// <summary>
    /// The dialog which is shown while trying to play a locked stage.
    /// The user can decide to go to the shop.
    /// </summary>
    class GoToShopDialog : LoTaskBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GoToShopDialog()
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

            m_timer = new Stopwatch();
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

            m_timer = null;
        }


        /// <summary>
        /// Create the UIComponent's hierarchy for the main panel.
        /// </summary>
        private void CreateMiddlePanel()
        {
            UIPanel panel = m_panel.CreateAddChild<UIPanel>("menu_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height - m_resources.MediumBoldFont.Size - 2*10 - 4;

            UILabel label;
            label = panel.CreateAddChild<UILabel>("label");
            label.MaxWidth = panel.Width * 9/10;
            label.Margin = m_resources.LittleFont.Size;
            label.HorizontalAlignment = UIHorizontalAlignment.Middle;
            label.Configure(
                        m_renderer,
                        m_resources.BigBoldFont,
                        Locale.Strings.ShopLockedContentTitle,
                        LoColorConstants.White);

            label = panel.CreateAddChild<UILabel>("label");
            label.MaxWidth = panel.Width * 9/10;
            label.HorizontalAlignment = UIHorizontalAlignment.Middle;
            label.Configure(
                        m_renderer,
                        m_resources.LittleFont,
                        Locale.Strings.ShopLockedContentLine1,
                        LoColorConstants.White);

            label = panel.CreateAddChild<UILabel>("label");
            label.MaxWidth = panel.Width * 9/10;
            label.Margin = m_resources.LittleFont.Size;
            label.HorizontalAlignment = UIHorizontalAlignment.Middle;
            label.Configure(
                        m_renderer,
                        m_resources.LittleFont,
                        Locale.Strings.ShopLockedContentLine2,
                        LoColorConstants.White);

            UIFlowLayout layout = new UIFlowLayout();
            layout.SetOrientation(UIOrientation.Vertical);
            layout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
            layout.SetVerticalAlignment(UIVerticalAlignment.Middle);
            panel.Layout = layout;

            panel.UpdateLayout(m_renderer, 0, 0);
        }


        /// <summary>
        /// Create the UIComponent's hierarchy for the bottom left panel.
        /// </summary>
        private void CreateBottomLeftPanel()
        {
            UIPanel panel = m_panel.CreateAddChild<UIPanel>("bottom_left_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height;

            m_noButton = panel.CreateAddChild<UIButton>("back");
            m_noButton.Configure(
                        m_renderer,
                        m_resources.MediumBoldFont, Locale.Strings.ButtonBack);

            UIFlowLayout layout = new UIFlowLayout();
            layout.SetHorizontalAlignment(UIHorizontalAlignment.Left);
            layout.SetVerticalAlignment(UIVerticalAlignment.Bottom);
            panel.Layout = layout;
        }


        /// <summary>
        /// Create the UIComponent's hierarchy for the bottom right panel.
        /// </summary>
        private void CreateBottomRightPanel()
        {
            UIPanel panel = m_panel.CreateAddChild<UIPanel>("bottom_right_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height;

            m_yesButton = panel.CreateAddChild<UIButton>("next");
            m_yesButton.Configure(
                        m_renderer,
                        m_resources.MediumBoldFont, Locale.Strings.ButtonShop + " >");
            GameColorConstants.HintButtonColors(m_yesButton);

            UIFlowLayout layout = new UIFlowLayout();
            layout.SetHorizontalAlignment(UIHorizontalAlignment.Right);
            layout.SetVerticalAlignment(UIVerticalAlignment.Bottom);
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
            // Semi-transparent black backdrop dims the stage select menu behind the dialog.
            m_panel.Background = new float[] {0,0,0,Globals.FadeAmount};

            CreateMiddlePanel();
            CreateBottomLeftPanel();
            CreateBottomRightPanel();

            // make layout
            m_panel.UpdateLayout(m_renderer, 0, 0);
            m_buttonInput = new ButtonInputHelper(
                        m_panel, m_resources.GameTexture, m_yesButton, m_noButton)
                        ;
            // Left from back reaches the shop button and right from the shop button reaches back;
            // up and down stay empty.
            m_buttonInput.AddElement(m_noButton, null, m_yesButton, null, null);
            m_buttonInput.AddElement(m_yesButton, null, null, null, m_noButton);

            // Hides the stage menu's buttons while the dialog is up; Stop shows them again.
            m_gameContext.StageSelectMenu.AreButtonsVisible = false;

            FadeIn();
        }


        /// <summary>
        /// Stop this task.
        /// </summary>
        public override void Stop()
        {
            m_panel = null;
            m_noButton = null;
            m_yesButton = null;
            m_buttonInput = null;

            m_gameContext.StageSelectMenu.AreButtonsVisible = true;
        }


        /// <summary>
        /// Start the fade-in.
        /// </summary>
        private void FadeIn()
        {
            m_fadeIn = true;
            m_fadeOut = false;
            m_visible = true;
            // Buttons stay hidden and input is ignored until the slide-in finishes, so no choice
            // can be made mid-transition.
            m_noButton.Visible = false;
            m_yesButton.Visible = false;
            m_buttonInput.Visible = false;
            m_timer.Reset();
            m_timer.Start();
        }


        /// <summary>
        /// Start the fade-out.
        /// </summary>
        private void FadeOut()
        {
            m_fadeIn = false;
            m_fadeOut = true;
            m_visible = true;
            m_noButton.Visible = false;
            m_yesButton.Visible = false;
            m_buttonInput.Visible = false;
            m_timer.Reset();
            m_timer.Start();
        }


        /// <summary>
        /// Update the fade-in and fade-out transitions of the dialog.
        /// </summary>
        private void UpdateTransition()
        {
            // Is the fade-in active?
            if (m_fadeIn)
            {
                // Get the remaining time.
                long remainingMillis =
                            Globals.FadeInMillis - m_timer.ElapsedMilliseconds;
                if (remainingMillis <= 0.0f)
                {
                    // stop fade-in
                    m_fadeIn = false;
                    // A final layout at zero offset settles the panel exactly in place.
                    m_panel.UpdateLayout(m_renderer, 0, 0);
                    m_noButton.Visible = true;
                    m_yesButton.Visible = true;
                    m_buttonInput.Visible = true;
                }
                else
                {
                    // update layout
                    float progress =
                                ((float)(Globals.FadeInMillis) - remainingMillis) /
                                ((float)(Globals.FadeInMillis));
                    // The panel starts one full height above the screen and slides down to zero.
                    int shift = (int)(-m_panel.Height * (1.0f-progress));
                    m_panel.UpdateLayout(m_renderer, 0, shift);

                }
            }

            // Is the fade-out active?
            if (m_fadeOut)
            {
                // Get the remaining time.
                long remainingMillis =
                            Globals.FadeOutMillis - m_timer.ElapsedMilliseconds;
                if (remainingMillis <= 0.0f)
                {
                    // stop fade-out
                    m_fadeOut = false;
                    // Hidden first so Render draws nothing once the foreground task is released.
                    m_visible = false;
                    // The dialog removes itself before any change of main task.
                    TaskManager.ChangeForegroundTask(LoTaskManager.NullTask);

                    // Go to next task
                    if (m_goToShop)
                    {
                        // Tells the shop to return to stage select.
                        m_gameContext.ShopScreen.OriginatingTask = (int)GameTaskID.StageSelectMenu;
                        TaskManager.ChangeMainTask((int)GameTaskID.ShopScreen);
                    }
                }
                else
                {
                    // update layout
                    float progress =
                                ((float)(Globals.FadeOutMillis) - remainingMillis) /
                                ((float)(Globals.FadeOutMillis));
                    // Fade-out mirrors fade-in, sliding the panel up from zero to one full height.
                    int shift = (int)(-m_panel.Height * progress);
                    m_panel.UpdateLayout(m_renderer, 0, shift);

                }
            }
        }


        /// <summary>
        /// Update user input.
        /// </summary>
        private void UpdateInput()
        {
            // get focus?
            if (HasFocus && (! m_fadeIn) && (! m_fadeOut))
            {
                // input
                m_buttonInput.Update();

                if (m_buttonInput.IsPressed(m_noButton))
                {
                    // FadeOut does not read m_goToShop; the flag is only used when the fade-out
                    // ends.
                    FadeOut();
                    m_goToShop = false;
                    m_soundSystem.Play(m_resources.MenuBackSound,
                                Local.Sounds.Priority.Low,
                                Local.Sounds.StealOption.Oldest);
                }
                else if (m_buttonInput.IsPressed(m_yesButton))
                {
                    FadeOut();
                    m_goToShop = true;
                    m_soundSystem.Play(m_resources.MenuSound,
                                Local.Sounds.Priority.Low,
                                Local.Sounds.StealOption.Oldest);
                }
            }
        }

        /// <summary>
        /// Update the task.
        /// </summary>
        public override void Update()
        {
            // Transition runs before input, so the buttons shown when the fade-in ends can be
            // pressed in that same frame.
            UpdateTransition();
            UpdateInput();
        }


        /// <summary>
        /// Render the task.
        /// </summary>
        public override void Render()
        {
            // No clear call, so the stage select screen drawn underneath stays visible behind the
            // panel.
            m_renderer.Begin();
            if (m_visible)
            {
                m_panel.Render(m_renderer);
            }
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
        /// A stopwatch.
        /// </summary>
        private Stopwatch m_timer;

        /// <summary>
        /// Set with in the fade-in transition.
        /// </summary>
        private bool m_fadeIn;

        /// <summary>
        /// Set with in the fade-out transition.
        /// </summary>
        private bool m_fadeOut;

        /// <summary>
        /// Is the dialog visible?
        /// </summary>
        private bool m_visible;

        /// <summary>
        /// The panel of the UI hierarchy.
        /// </summary>
        private UIPanel m_panel;

        /// <summary>
        /// The back-button.
        /// </summary>
        private UIButton m_noButton;

        /// <summary>
        /// The next-button.
        /// </summary>
        private UIButton m_yesButton;

        /// <summary>
        /// The button input helper.
        /// </summary>
        private ButtonInputHelper m_buttonInput;

        /// <summary>
        /// Go to shop if true, go back to previous screen if false.
        /// </summary>
        private bool m_goToShop;
    }
}
