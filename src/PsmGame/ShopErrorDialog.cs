/*
 * Shows a modal error screen that slides down from above, waits for the player to press Back, then
 * slides up and leaves the shop. Start builds a full-screen panel with a translucent black
 * backdrop, a centred block of title and message labels, and a Back button in the bottom-left
 * corner. Update then runs two steps each frame. UpdateTransition moves the panel according to a
 * Stopwatch, and UpdateInput only accepts the Back press once neither fade is running. When the
 * slide-out ends, the dialog clears the foreground task and sets the main task to the task
 * recorded in the shop's OriginatingTask.
 */
using System.Diagnostics;
using Sce.PlayStation.Core;
using Local;
using Local.UI;
using Local.Renderer;
using Local.Sounds;

namespace PsmGame
{
    class ShopErrorDialog : LoTaskBase
    {
        private LoRendererInterface m_renderer;
        private LoSoundSystemInterface m_soundSystem;
        private GameContext m_gameContext;
        private GameResources m_resources;
        /// <summary>
        /// Measures the time since the current fade began; FadeIn and FadeOut each reset and
        /// restart it, so one timer serves both directions.
        /// </summary>
        private Stopwatch m_timer;
        /// <summary>
        /// At most one of m_fadeIn and m_fadeOut is true at a time, because FadeIn and FadeOut
        /// always set both.
        /// </summary>
        private bool m_fadeIn;
        private bool m_fadeOut;
        /// <summary>
        /// Stays true for the whole slide-out and turns false only once it finishes, so the panel
        /// is drawn right up to the task switch.
        /// </summary>
        private bool m_visible;
        private UIPanel m_panel;
        private UIButton m_backButton;
        private ButtonInputHelper m_buttonInput;

        public ShopErrorDialog ()
        {
        }

        /// <summary>
        /// Must run before Start, because Start and the layout helpers read the renderer, the
        /// resources and the timer stored here.
        /// </summary>
        public void Initialise (LoRendererInterface renderer,
                                LoSoundSystemInterface soundSystem,
                                GameContext gameContext)
        {
            m_renderer = renderer;
            m_soundSystem = soundSystem;
            m_gameContext = gameContext;
            m_resources = gameContext.GameResources;
            m_timer = new Stopwatch ();
        }

        public void Shutdown ()
        {
            m_renderer = null;
            m_soundSystem = null;
            m_gameContext = null;
            m_resources = null;
            m_timer = null;
        }

        private void CreateMiddlePanel ()
        {
            UIPanel panel = m_panel.CreateAddChild<UIPanel> ("menu_panel");
            panel.Width = m_panel.Width;
            // Leaves a strip at the bottom for the Back button: its font height plus 24 pixels of
            // padding. For example, a 544-high panel with a 24-pixel font gives 544 - 24 - 24 =
            // 496.
            panel.Height = m_panel.Height - m_resources.MediumBoldFont.Size - 10 - 10 - 4;

            UILabel label0 = panel.CreateAddChild<UILabel> ("label");
            label0.MaxWidth = panel.Width * 9 / 10;
            label0.Margin = m_resources.LittleFont.Size;
            label0.HorizontalAlignment = UIHorizontalAlignment.Middle;
            label0.Configure (m_renderer,
                              m_resources.BigBoldFont,
                              Locale.Strings.ShopErrorTitle,
                              LoColorConstants.White);

            UILabel label1 = panel.CreateAddChild<UILabel> ("label");
            label1.MaxWidth = panel.Width * 9 / 10;
            label1.HorizontalAlignment = UIHorizontalAlignment.Middle;
            label1.Configure (m_renderer,
                              m_resources.LittleFont,
                              Locale.Strings.ShopErrorLine1,
                              LoColorConstants.White);

            UILabel label2 = panel.CreateAddChild<UILabel> ("label");
            label2.MaxWidth = panel.Width * 9 / 10;
            label2.Margin = m_resources.LittleFont.Size;
            label2.HorizontalAlignment = UIHorizontalAlignment.Middle;
            label2.Configure (m_renderer,
                              m_resources.LittleFont,
                              Locale.Strings.ShopErrorLine2,
                              LoColorConstants.White);

            UIFlowLayout layout = new UIFlowLayout ();
            layout.SetOrientation (UIOrientation.Vertical);
            layout.SetHorizontalAlignment (UIHorizontalAlignment.Middle);
            layout.SetVerticalAlignment (UIVerticalAlignment.Middle);
            panel.Layout = layout;

            // Lays out the child labels now so that their positions exist before the parent panel
            // is laid out and offset during the slide.
            panel.UpdateLayout (m_renderer, 0, 0);
        }

        private void CreateBottomLeftPanel ()
        {
            UIPanel panel = m_panel.CreateAddChild<UIPanel> ("bottom_left_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height;

            m_backButton = panel.CreateAddChild<UIButton> ("back");
            m_backButton.Configure (m_renderer,
                                    m_resources.MediumBoldFont,
                                    Locale.Strings.ButtonBack);

            UIFlowLayout layout = new UIFlowLayout ();
            layout.SetHorizontalAlignment (UIHorizontalAlignment.Left);
            layout.SetVerticalAlignment (UIVerticalAlignment.Bottom);
            panel.Layout = layout;
        }

        public override void Start ()
        {
            m_panel = new UIPanel ();
            m_panel.Name = "main";
            m_panel.Width = m_renderer.Width;
            m_panel.Height = m_renderer.Height;
            // The colour array is read as RGBA, giving black at the shared fade alpha. Render
            // never clears the screen, so whatever was drawn earlier shows through this backdrop.
            m_panel.Background = new float[] { 0, 0, 0, Globals.FadeAmount };

            CreateMiddlePanel ();
            CreateBottomLeftPanel ();

            m_panel.UpdateLayout (m_renderer, 0, 0);
            // The helper is built after the layout pass, and the Back button is its only
            // registered element, with no neighbours in any direction.
            m_buttonInput = new ButtonInputHelper (m_panel, m_resources.GameTexture, m_backButton, m_backButton);
            m_buttonInput.AddElement (m_backButton, null, null, null, null);

            // Starting the slide-in at once also keeps the Back button hidden until the panel has
            // settled.
            FadeIn ();
        }

        public override void Stop ()
        {
            m_panel = null;
            m_backButton = null;
            m_buttonInput = null;
        }

        private void FadeIn ()
        {
            m_fadeIn = true;
            m_fadeOut = false;
            m_visible = true;
            m_backButton.Visible = false;
            m_buttonInput.Visible = false;
            m_timer.Reset ();
            m_timer.Start ();
        }

        private void FadeOut ()
        {
            m_fadeIn = false;
            m_fadeOut = true;
            m_visible = true;
            m_backButton.Visible = false;
            m_buttonInput.Visible = false;
            m_timer.Reset ();
            m_timer.Start ();
        }

        /// <summary>
        /// Converts the elapsed time into a vertical offset and lays out the whole panel again with
        /// that offset each frame.
        /// </summary>
        private void UpdateTransition ()
        {
            if (m_fadeIn)
            {
                long remaining = Globals.FadeInMillis - m_timer.ElapsedMilliseconds;

                if (remaining <= 0)
                {
                    m_fadeIn = false;
                    m_panel.UpdateLayout (m_renderer, 0, 0);
                    m_backButton.Visible = true;
                    m_buttonInput.Visible = true;
                }
                else
                {
                    float percentCompleted = (float)(Globals.FadeInMillis - remaining) / (float)Globals.FadeInMillis;
                    // The panel starts one full height above the screen and moves down to zero.
                    // For example, with a 400 ms fade, 100 ms elapsed and a 500-high panel:
                    // remaining is 300, completion is 0.25, and the offset is -500 × 0.75 = -375.
                    int yOffset = (int)(-m_panel.Height * (1.0f - percentCompleted));
                    m_panel.UpdateLayout (m_renderer, 0, yOffset);
                }
            }

            if (m_fadeOut)
            {
                long remaining = Globals.FadeOutMillis - m_timer.ElapsedMilliseconds;

                if (remaining <= 0)
                {
                    m_fadeOut = false;
                    m_visible = false;
                    // Clears the foreground slot that held this dialog and returns to the task the
                    // shop was opened from, so the shop is left as well.
                    TaskManager.ChangeForegroundTask (LoTaskManager.NullTask);
                    TaskManager.ChangeMainTask (m_gameContext.ShopScreen.OriginatingTask);
                }
                else
                {
                    float percentCompleted = (float)(Globals.FadeOutMillis - remaining) / (float)Globals.FadeOutMillis;
                    // This is the mirror of the slide-in: the offset runs from 0 to minus the full
                    // height as completion grows.
                    int yOffset = (int)(-m_panel.Height * percentCompleted);
                    m_panel.UpdateLayout (m_renderer, 0, yOffset);
                }
            }
        }

        private void UpdateInput ()
        {
            // Input is ignored during both fades, so a second Back press cannot restart FadeOut
            // while the panel is already moving.
            if (HasFocus && !m_fadeIn && !m_fadeOut)
            {
                m_buttonInput.Update ();

                if (m_buttonInput.IsPressed (m_backButton))
                {
                    FadeOut ();
                    m_soundSystem.Play (m_resources.MenuBackSound,
                                        Priority.Low,
                                        StealOption.Oldest);
                }
            }
        }

        public override void Update ()
        {
            UpdateTransition ();
            UpdateInput ();
        }

        public override void Render ()
        {
            m_renderer.Begin ();

            if (m_visible)
            {
                m_panel.Render (m_renderer);
            }

            m_renderer.End ();
        }
    }
}
