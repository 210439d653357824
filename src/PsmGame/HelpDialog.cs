/*
 * Runs a paged help screen as a task. Initialise stores the renderer, sound system and game
 * resources, and must come before Start, which reads them to build the widget tree. Start creates
 * a bordered white area that holds a top caption, a picture and a bottom caption, with a back
 * button, a page counter and previous/next buttons along the bottom. It then shows page 0. Update
 * turns previous and next presses into UpdatePage calls, which cycle through five pages, refill
 * the shared widgets from parallel arrays and run the layout again. Back hands the foreground to
 * the null task. Render draws a dark full-screen fade under the panel.
 */
namespace PsmGame
{
    class HelpDialog : Local.LoTaskBase
    {
        /// <summary>
        /// Number of pages. UpdatePage indexes all three per-page arrays built in Start with a
        /// value in 0..c_pageCount-1, so each array needs at least this many entries.
        /// </summary>
        static readonly int c_pageCount = 5;

        Local.Renderer.LoRendererInterface m_renderer;
        Local.Sounds.LoSoundSystemInterface m_soundSystem;
        GameResources m_resources;
        GameRendererInterface m_gameRenderer;

        Local.UI.UIPanel m_panel;
        Local.UI.UILabel m_topHelpLabel;
        Local.UI.UILabel m_bottomHelpLabel;
        Local.UI.UITexture m_middleHelpTexture;
        Local.UI.UILabel m_pageLabel;
        Local.UI.UIButton m_backButton;
        Local.UI.UIButton m_previousPageButton;
        Local.UI.UIButton m_nextPageButton;
        Local.UI.UIAnimatedBorder m_animatedBorder;

        ButtonInputHelper m_buttonInput;
        /// <summary>
        /// Parallel per-page arrays: entry i of the top strings, bottom strings and textures
        /// together make up page i.
        /// </summary>
        string[] m_topHelpStrings;
        string[] m_bottomHelpStrings;
        Local.Renderer.LoTexture[] m_helpTextures;
        /// <summary>
        /// Zero-based index of the page on screen; UpdatePage keeps it in [0, c_pageCount).
        /// </summary>
        int m_page;

        public HelpDialog()
        {
        }

        /// <summary>
        /// Only stores references taken from the game context; no widgets exist until Start.
        /// </summary>
        public void Initialise(Local.Renderer.LoRendererInterface renderer,
                               Local.Sounds.LoSoundSystemInterface soundSystem,
                               GameContext gameContext)
        {
            m_renderer = renderer;
            m_soundSystem = soundSystem;
            m_resources = gameContext.GameResources;
            m_gameRenderer = gameContext.GameRenderer;
        }

        /// <summary>
        /// Clears what Initialise stored; Initialise has to run again before another Start, since
        /// Start dereferences these fields.
        /// </summary>
        public void Shutdown()
        {
            m_renderer = null;
            m_soundSystem = null;
            m_resources = null;
            m_gameRenderer = null;
        }

        /// <summary>
        /// The panel covers all of m_panel, so the flow layout's bottom-left alignment, not a
        /// position, is what puts the back button in the corner.
        /// </summary>
        void CreateBottomLeftPanel()
        {
            var panel = m_panel.CreateAddChild<Local.UI.UIPanel>("bottom_left_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height;

            m_backButton = panel.CreateAddChild<Local.UI.UIButton>("back");
            m_backButton.Configure(m_renderer, m_resources.MediumBoldFont, Locale.Strings.ButtonBack);

            var backLayout = new Local.UI.UIFlowLayout();
            backLayout.SetHorizontalAlignment(Local.UI.UIHorizontalAlignment.Left);
            backLayout.SetVerticalAlignment(Local.UI.UIVerticalAlignment.Bottom);
            panel.Layout = backLayout;
        }

        /// <summary>
        /// Returns its panel so Start can shift it sideways once the button widths are known.
        /// </summary>
        Local.UI.UIPanel CreateBottomMiddlePanel()
        {
            var panel = m_panel.CreateAddChild<Local.UI.UIPanel>("bottom_middle_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height;

            Local.Renderer.LoFont font = m_resources.LittleBoldFont;

            m_pageLabel = panel.CreateAddChild<Local.UI.UILabel>("page_label");
            // Starts empty; UpdatePage writes the "n/total" text.
            m_pageLabel.Configure(m_renderer, font, string.Empty, Local.Renderer.LoColorConstants.White);
            // Lifts the label 7 pixels, plus half the height difference between the button font
            // and this smaller font, so the counter lines up with the bottom-aligned button text.
            // With sizes 24 and 16 the lift is 7 + 4 = 11.
            panel.RelativeY -= 7;
            panel.RelativeY -= (m_resources.MediumBoldFont.Size - font.Size) / 2;

            var pageLayout = new Local.UI.UIFlowLayout();
            pageLayout.SetHorizontalAlignment(Local.UI.UIHorizontalAlignment.Middle);
            pageLayout.SetVerticalAlignment(Local.UI.UIVerticalAlignment.Bottom);
            panel.Layout = pageLayout;

            return panel;
        }

        void CreateBottomRightPanel()
        {
            var panel = m_panel.CreateAddChild<Local.UI.UIPanel>("bottom_right_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height;

            Local.Renderer.LoFont rightButtonFont = m_resources.MediumBoldFont;
            // The French strings get the smaller LittleFont for the previous/next buttons.
            if (Locale.Strings is FrenchLanguageStrings)
            {
                rightButtonFont = m_resources.LittleFont;
            }

            // Half the size gap between the usual button font and the one chosen, for example (24
            // - 16) / 2 = 4. It is zero when the fonts match, which leaves the panel unshifted.
            int rightButtonMargin = (m_resources.MediumBoldFont.Size - rightButtonFont.Size) / 2;
            panel.RelativeX -= rightButtonMargin;
            panel.RelativeY -= rightButtonMargin;

            m_previousPageButton = panel.CreateAddChild<Local.UI.UIButton>("prev_page_button");
            m_previousPageButton.Configure(m_renderer, rightButtonFont, Locale.Strings.ButtonPreviousPage);

            m_nextPageButton = panel.CreateAddChild<Local.UI.UIButton>("next_page_button");
            m_nextPageButton.Configure(m_renderer, rightButtonFont, Locale.Strings.ButtonNextPage);
            GameColorConstants.HintButtonColors(m_nextPageButton);

            // The border is a child of m_panel, not of this panel. It first wraps the next button,
            // and UpdatePage may move it to the back button.
            m_animatedBorder = m_panel.CreateAddChild<Local.UI.UIAnimatedBorder>("button_animation");
            m_animatedBorder.Configure(m_nextPageButton, 3, GameColorConstants.LightPastelBlue);

            var rightButtonsLayout = new Local.UI.UIFlowLayout();
            rightButtonsLayout.SetHorizontalAlignment(Local.UI.UIHorizontalAlignment.Right);
            rightButtonsLayout.SetVerticalAlignment(Local.UI.UIVerticalAlignment.Bottom);
            panel.Layout = rightButtonsLayout;
        }

        void CreateMainPanel()
        {
            int borderWidth = 2;

            var borderPanel = m_panel.CreateAddChild<Local.UI.UIPanel>("border_panel");
            borderPanel.Margin = 5;
            borderPanel.Width = m_panel.Width - borderPanel.Margin * 2;
            // The height leaves room at the bottom for the button row (font size + 24) and for the
            // top and bottom margins. With a 544-pixel screen, a 24-pixel font and a margin of 5,
            // the result is 544 - 24 - 24 - 10 = 486.
            borderPanel.Height = m_panel.Height - m_resources.MediumBoldFont.Size - 10 - 10 - 4 - borderPanel.Margin * 2;
            borderPanel.Background = Local.Renderer.LoColorConstants.Black;

            var mainPanel = borderPanel.CreateAddChild<Local.UI.UIPanel>("main_panel");
            // Insetting the white panel by borderWidth on every side leaves a 2-pixel black frame
            // from borderPanel's background.
            mainPanel.Width = borderPanel.Width - borderWidth * 2;
            mainPanel.Height = borderPanel.Height - borderWidth * 2;
            mainPanel.RelativeX = borderWidth;
            mainPanel.RelativeY = borderWidth;
            mainPanel.Background = Local.Renderer.LoColorConstants.White;

            Local.Renderer.LoFont font = m_resources.LittleFont;

            m_topHelpLabel = mainPanel.CreateAddChild<Local.UI.UILabel>("top_help_label");
            // A fixed 90% width and a minimum of two text lines; the HelpLine1 text set here is
            // replaced by UpdatePage.
            m_topHelpLabel.MinHeight = font.Size * 2;
            m_topHelpLabel.MinWidth = mainPanel.Width * 9 / 10;
            m_topHelpLabel.MaxWidth = mainPanel.Width * 9 / 10;
            m_topHelpLabel.HorizontalAlignment = Local.UI.UIHorizontalAlignment.Middle;
            m_topHelpLabel.Configure(m_renderer, font, Locale.Strings.HelpLine1, Local.Renderer.LoColorConstants.Black);

            // Ratio of the first help texture's width to the inner panel width, multiplied by
            // renderer.Width / 960. For example, an 800-pixel texture in a 946-pixel panel on a
            // 960-wide screen gives about 0.846. UpdatePage later swaps only the Texture, so every
            // page keeps this scale.
            float middleScale = (float)m_resources.HelpTexture0.Width / (float)mainPanel.Width;
            middleScale = middleScale * m_renderer.Width / 960f;

            m_middleHelpTexture = mainPanel.CreateAddChild<Local.UI.UITexture>("texture");
            m_middleHelpTexture.Margin = 0;
            m_middleHelpTexture.Configure(m_resources.HelpTexture0, mainPanel.Width, mainPanel.Height, middleScale);

            m_bottomHelpLabel = mainPanel.CreateAddChild<Local.UI.UILabel>("bottom_help_label");
            m_bottomHelpLabel.MinHeight = font.Size * 2;
            m_bottomHelpLabel.MinWidth = mainPanel.Width * 9 / 10;
            m_bottomHelpLabel.MaxWidth = mainPanel.Width * 9 / 10;
            m_bottomHelpLabel.HorizontalAlignment = Local.UI.UIHorizontalAlignment.Middle;
            m_bottomHelpLabel.Configure(m_renderer, font, Locale.Strings.HelpLine1, Local.Renderer.LoColorConstants.Black);

            var helpLayout = new Local.UI.UIFlowLayout();
            helpLayout.SetOrientation(Local.UI.UIOrientation.Vertical);
            helpLayout.SetHorizontalAlignment(Local.UI.UIHorizontalAlignment.Middle);
            helpLayout.SetVerticalAlignment(Local.UI.UIVerticalAlignment.Middle);
            mainPanel.Layout = helpLayout;
        }

        public override void Start()
        {
            // The bottom caption is empty on pages 1, 4 and 5.
            m_topHelpStrings = new string[] {
                Locale.Strings.HelpLine1,
                Locale.Strings.HelpLine2,
                Locale.Strings.HelpLine4,
                Locale.Strings.HelpLight,
                Locale.Strings.HelpDynamite
            };

            m_bottomHelpStrings = new string[] {
                string.Empty,
                Locale.Strings.HelpLine3,
                Locale.Strings.HelpLine5,
                string.Empty,
                string.Empty
            };

            m_helpTextures = new Local.Renderer.LoTexture[] {
                m_resources.HelpTexture0,
                m_resources.HelpTexture1,
                m_resources.HelpTexture2,
                m_resources.HelpTexture3,
                m_resources.HelpTexture4
            };


            // Root panel the size of the screen; all the create methods below add children to it.
            m_panel = new Local.UI.UIPanel();
            m_panel.Width = m_renderer.Width;
            m_panel.Height = m_renderer.Height;

            // The create methods run in this order so the button widths are known before the page
            // counter is positioned.
            CreateMainPanel();
            CreateBottomLeftPanel();
            var panel = CreateBottomMiddlePanel();
            CreateBottomRightPanel();


            // Centres the counter in the gap between the back button and the right-hand pair. The
            // gap's centre lies at W/2 + back/2 - prev/2 - next/2, and that is the offset applied
            // here.
            panel.RelativeX += m_backButton.Width / 2;
            panel.RelativeX -= m_previousPageButton.Width / 2;
            panel.RelativeX -= m_nextPageButton.Width / 2;


            // Registers all three buttons for keyboard/pad navigation; the null arguments leave
            // those slots of an element empty.
            m_buttonInput = new ButtonInputHelper(m_panel, m_resources.GameTexture, m_nextPageButton, m_backButton);
            m_buttonInput.AddElement(m_nextPageButton, null, null, null, m_previousPageButton);
            m_buttonInput.AddElement(m_previousPageButton, null, m_nextPageButton, null, m_backButton);
            m_buttonInput.AddElement(m_backButton, null, m_previousPageButton, null, null);


            // UpdatePage(0) fills page 0 and also runs the first layout of the whole tree.
            m_page = 0;
            UpdatePage(0);
        }

        /// <summary>
        /// Drops everything Start built but keeps the Initialise references, so Start can rebuild
        /// the screen.
        /// </summary>
        public override void Stop()
        {
            m_panel = null;
            m_topHelpLabel = null;
            m_bottomHelpLabel = null;
            m_middleHelpTexture = null;
            m_pageLabel = null;
            m_backButton = null;
            m_previousPageButton = null;
            m_nextPageButton = null;
            m_animatedBorder = null;
            m_buttonInput = null;

            m_topHelpStrings = null;
            m_bottomHelpStrings = null;
            m_helpTextures = null;
        }

        void UpdatePage(int movePage)
        {
            // Adding c_pageCount before the modulo keeps the sum non-negative, so the pages wrap
            // both ways. From page 0 with -1: (0 + 5 - 1) % 5 = 4. From page 4 with +1: (4 + 5 +
            // 1) % 5 = 0.
            int prevPage = m_page;
            m_page = (m_page + c_pageCount + movePage) % c_pageCount;

            m_topHelpLabel.Text = m_topHelpStrings[m_page];
            m_topHelpLabel.UpdateSize(m_renderer);

            m_middleHelpTexture.Texture = m_helpTextures[m_page];

            m_bottomHelpLabel.Text = m_bottomHelpStrings[m_page];
            m_bottomHelpLabel.UpdateSize(m_renderer);

            // Shown one-based, for example "3/5".
            m_pageLabel.Text = string.Format("{0}/{1}", m_page + 1, c_pageCount);
            m_pageLabel.UpdateSize(m_renderer);

            // Only on a forward step from the second-to-last page to the last page do the hint
            // colours and the animated border move from the next button to the back button. Later
            // moves leave them on back.
            if (prevPage == c_pageCount - 2 && m_page == c_pageCount - 1)
            {
                GameColorConstants.ResetButtonColors(m_nextPageButton);
                GameColorConstants.HintButtonColors(m_backButton);
                m_animatedBorder.Content = m_backButton;
            }

            // The captions and the counter changed size, so the whole tree is laid out again.
            m_panel.UpdateLayout(m_renderer, 0, 0);
        }


        /// <summary>
        /// Ignores input without focus. At most one press is handled per frame, checked in the
        /// order previous, next, back.
        /// </summary>
        public override void Update()
        {
            if (HasFocus)
            {
                m_buttonInput.Update();
                if (m_buttonInput.IsPressed(m_previousPageButton))
                {
                    UpdatePage(-1);
                    m_soundSystem.Play(m_resources.MenuSound, Local.Sounds.Priority.Low, Local.Sounds.StealOption.Oldest);
                }
                else if (m_buttonInput.IsPressed(m_nextPageButton))
                {
                    UpdatePage(+1);
                    m_soundSystem.Play(m_resources.MenuSound, Local.Sounds.Priority.Low, Local.Sounds.StealOption.Oldest);
                }
                else if (m_buttonInput.IsPressed(m_backButton))
                {
                    // Switching the foreground task to the null task closes this dialog; the back
                    // sound plays afterwards.
                    TaskManager.ChangeForegroundTask(Local.LoTaskManager.NullTask);
                    m_soundSystem.Play(m_resources.MenuBackSound, Local.Sounds.Priority.Low, Local.Sounds.StealOption.Oldest);
                }
            }
        }

        /// <summary>
        /// Fills the whole screen with black at the given alpha; 0 draws nothing visible and 1 is
        /// opaque. Texturing is off for the plain fill. Blend, colour and texture state are then
        /// put back to white, textured and unblended, so the panel drawn next is not tinted.
        /// </summary>
        void DrawFullscreenFade(float alpha)
        {
            m_renderer.SetBlendEnable(true);
            m_renderer.SetTextureEnable(false);
            m_renderer.SetColor(new float[] { 0f, 0f, 0f, alpha });
            m_renderer.DrawRectangle(0, 0, m_renderer.Width, m_renderer.Height);
            m_renderer.SetColor(Local.Renderer.LoColorConstants.White);
            m_renderer.SetTextureEnable(true);
            m_renderer.SetBlendEnable(false);
        }

        public override void Render()
        {
            m_renderer.Begin();
            // The fade is drawn before the panel so it darkens the scene behind the dialog but not
            // the dialog itself.
            DrawFullscreenFade(Globals.FadeAmount);
            m_panel.Render(m_renderer);
            m_renderer.End();
        }
    }
}
