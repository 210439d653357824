/*
 * Shows a yes/no strip at the bottom of the screen asking whether to use dynamite, and reports the
 * answer to the game task. Initialise stores the context and creates the stopwatch; it must come
 * before Start. Start builds a screen-wide, button-high panel with a translucent black background,
 * a centred question, No at the left and Yes at the right, then starts the slide-in. Each Update
 * first advances the stopwatch-driven transition and then reads input, which is accepted only when
 * no slide is running. Either answer calls into GameTask and starts the slide-out; when that ends,
 * the foreground goes to the null task.
 */
using Sce.PlayStation.Core;

namespace PsmGame
{
    class UseDynamiteMiniDialog : Local.LoTaskBase
    {
        Local.Renderer.LoRendererInterface m_renderer;
        Local.Sounds.LoSoundSystemInterface m_soundSystem;
        GameResources m_resources;
        GameContext m_gameContext;
        GameRendererInterface m_gameRenderer;
        GameTask m_gameTask;

        /// <summary>
        /// Measures the current slide; FadeIn and FadeOut reset and restart it.
        /// </summary>
        System.Diagnostics.Stopwatch m_timer;
        /// <summary>
        /// At most one of m_fadeIn and m_fadeOut is set at a time; with both clear, the panel rests
        /// on screen and accepts input.
        /// </summary>
        bool m_fadeIn;
        bool m_fadeOut;
        /// <summary>
        /// Render draws the panel only while this is true; it is cleared when the slide-out
        /// finishes.
        /// </summary>
        bool m_visible;

        Local.UI.UIPanel m_panel;
        Local.UI.UIButton m_yesButton;
        Local.UI.UIButton m_noButton;
        ButtonInputHelper m_buttonInput;

        public UseDynamiteMiniDialog()
        {
        }

        public void Initialise(Local.Renderer.LoRendererInterface renderer,
                               Local.Sounds.LoSoundSystemInterface soundSystem,
                               GameContext gameContext)
        {
            m_renderer = renderer;
            m_soundSystem = soundSystem;
            m_resources = gameContext.GameResources;
            m_gameContext = gameContext;
            m_gameRenderer = gameContext.GameRenderer;
            m_gameTask = gameContext.GameTask;
            // The stopwatch lives from Initialise to Shutdown and is reused by each Start.
            m_timer = new System.Diagnostics.Stopwatch();
        }

        public void Shutdown()
        {
            m_renderer = null;
            m_soundSystem = null;
            m_resources = null;
            m_gameRenderer = null;
            m_timer = null;
        }

        Local.UI.UIPanel CreateMiddlePanel()
        {
            var panel = m_panel.CreateAddChild<Local.UI.UIPanel>("bottom_middle_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height;

            Local.Renderer.LoFont font = m_resources.LittleBoldFont;

            var label = panel.CreateAddChild<Local.UI.UILabel>("label");
            // The question wraps at 90% of the screen width.
            label.MaxWidth = panel.Width * 9 / 10;
            label.HorizontalAlignment = Local.UI.UIHorizontalAlignment.Middle;
            label.Configure(m_renderer, font, Locale.Strings.DialogUseDynamite, Local.Renderer.LoColorConstants.White);

            var middleLayout = new Local.UI.UIFlowLayout();
            middleLayout.SetHorizontalAlignment(Local.UI.UIHorizontalAlignment.Middle);
            middleLayout.SetVerticalAlignment(Local.UI.UIVerticalAlignment.Middle);
            panel.Layout = middleLayout;

            return panel;
        }

        void CreateBottomLeftPanel()
        {
            var panel = m_panel.CreateAddChild<Local.UI.UIPanel>("bottom_left_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height;

            m_noButton = panel.CreateAddChild<Local.UI.UIButton>("no");
            m_noButton.Configure(m_renderer, m_resources.MediumBoldFont, Locale.Strings.ButtonNo);

            var buttonsLayout = new Local.UI.UIFlowLayout();
            buttonsLayout.SetHorizontalAlignment(Local.UI.UIHorizontalAlignment.Left);
            buttonsLayout.SetVerticalAlignment(Local.UI.UIVerticalAlignment.Bottom);
            panel.Layout = buttonsLayout;
        }

        void CreateBottomRightPanel()
        {
            var panel = m_panel.CreateAddChild<Local.UI.UIPanel>("bottom_right_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height;

            m_yesButton = panel.CreateAddChild<Local.UI.UIButton>("yes");
            m_yesButton.Configure(m_renderer, m_resources.MediumBoldFont, Locale.Strings.ButtonYes);
            GameColorConstants.HintButtonColors(m_yesButton);

            var buttonsLayout = new Local.UI.UIFlowLayout();
            buttonsLayout.SetHorizontalAlignment(Local.UI.UIHorizontalAlignment.Right);
            buttonsLayout.SetVerticalAlignment(Local.UI.UIVerticalAlignment.Bottom);
            panel.Layout = buttonsLayout;
        }


        public override void Start()
        {
            m_panel = new Local.UI.UIPanel();
            m_panel.Name = "main";
            m_panel.Width = m_renderer.Width;
            // Just tall enough for a MediumBoldFont button row plus 24 pixels, the same reserve
            // HelpDialog leaves at its bottom. With a 24-pixel font on a 544-pixel screen, the
            // height is 48 and RelativeY is 496.
            m_panel.Height = m_resources.MediumBoldFont.Size + 10 + 10 + 4;
            m_panel.RelativeY = m_renderer.Height - m_panel.Height;
            m_panel.Background = new float[] { 0f, 0f, 0f, Globals.FadeAmount };

            var middlePanel = CreateMiddlePanel();
            CreateBottomLeftPanel();
            CreateBottomRightPanel();

            // Centres the question between the buttons, as HelpDialog does with its counter. With
            // No 80 and Yes 100 pixels wide, the shift is 40 - 50 = -10.
            middlePanel.RelativeX += m_noButton.Width / 2;
            middlePanel.RelativeX -= m_yesButton.Width / 2;

            m_panel.UpdateLayout(m_renderer, 0, 0);

            m_buttonInput = new ButtonInputHelper(m_panel, m_resources.GameTexture, m_yesButton, m_noButton);
            m_buttonInput.AddElement(m_noButton, null, m_yesButton, null, null);
            m_buttonInput.AddElement(m_yesButton, null, null, null, m_noButton);

            // m_buttonInput must exist before this call, since FadeIn hides it.
            FadeIn();
        }

        public override void Stop()
        {
            m_panel = null;
            m_yesButton = null;
            m_noButton = null;
        }

        void FadeIn()
        {
            m_fadeIn = true;
            m_fadeOut = false;
            m_visible = true;
            // Button input stays hidden for the whole slide; UpdateTransition shows it again when
            // the slide-in completes.
            m_buttonInput.Visible = false;

            m_timer.Reset();
            m_timer.Start();
        }

        void FadeOut()
        {
            m_fadeIn = false;
            m_fadeOut = true;
            m_visible = true;
            m_buttonInput.Visible = false;

            m_timer.Reset();
            m_timer.Start();
        }

        void UpdateTransition()
        {
            if (m_fadeIn)
            {
                // Time left in the slide-in; zero or below means the transition is over.
                long remainingMillis = Globals.FadeInMillis - m_timer.ElapsedMilliseconds;

                if (remainingMillis <= 0)
                {
                    m_fadeIn = false;
                    // A final layout at offset 0 settles the panel exactly in place, whatever
                    // offset the last partial frame used.
                    m_panel.UpdateLayout(m_renderer, 0, 0);
                    m_buttonInput.Visible = true;
                }
                else
                {
                    // Fraction of the slide done. The offset shrinks from the full height to 0:
                    // with height 48 and half the time gone, amount is 0.5 and the offset is 24.
                    float amount = (float)(Globals.FadeInMillis - remainingMillis) / (float)Globals.FadeInMillis;
                    int bottomOffset = (int)(m_panel.Height - m_panel.Height * amount);
                    m_panel.UpdateLayout(m_renderer, 0, bottomOffset);
                }
            }

            if (m_fadeOut)
            {
                long remainingMillis = Globals.FadeOutMillis - m_timer.ElapsedMilliseconds;

                if (remainingMillis <= 0)
                {
                    m_fadeOut = false;
                    m_visible = false;
                    // Handing the foreground to the null task closes the dialog once it has slid
                    // out.
                    TaskManager.ChangeForegroundTask(Local.LoTaskManager.NullTask);
                }
                else
                {
                    float amount = (float)(Globals.FadeOutMillis - remainingMillis) / (float)Globals.FadeOutMillis;
                    // Mirror of the slide-in: the offset grows from 0 toward the full panel height
                    // as time passes.
                    int bottomOffset = (int)(m_panel.Height - m_panel.Height * (1f - amount));
                    m_panel.UpdateLayout(m_renderer, 0, bottomOffset);
                }
            }
        }

        void UpdateInput()
        {
            // Presses are ignored without focus and during either slide, so a second answer cannot
            // start a new slide-out.
            if (HasFocus && !m_fadeIn && !m_fadeOut)
            {
                m_buttonInput.Update();
                if (m_buttonInput.IsPressed(m_yesButton))
                {
                    // Yes tells the game task to use the dynamite; No reports the refusal. Either
                    // way the strip then slides out.
                    m_gameContext.GameTask.UseDynamite();
                    FadeOut();
                }
                else if (m_buttonInput.IsPressed(m_noButton))
                {
                    m_gameContext.GameTask.DoNotUseDynamite();
                    FadeOut();
                }
            }
        }

        public override void Update()
        {
            // The transition runs before input, so on the frame the slide-in ends, presses are
            // already accepted.
            UpdateTransition();
            UpdateInput();
        }

        public override void Render()
        {
            // Begin and End run every frame; only the panel drawing depends on m_visible.
            m_renderer.Begin();
            if (m_visible)
            {
                m_panel.Render(m_renderer);
            }
            m_renderer.End();
        }
    }
}
