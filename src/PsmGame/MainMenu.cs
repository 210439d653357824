/*
 * Runs the main menu as a task, with Play and Stuff buttons side by side in a middle panel and a
 * Settings button right-aligned in a full-width panel. Initialise stores the renderer, sound
 * system and resources and creates the animated background. Start builds the panels and registers
 * the buttons with a ButtonInputHelper. While the task has focus, Update switches the main task to
 * the screen for whichever button was pressed. Render draws the background under the panel. The
 * lifecycle runs Initialise, Start, Update/Render, Stop, Shutdown.
 */
using System;
using System.Linq;
using Local;
using Local.Renderer;
using Local.Sounds;
using Local.UI;
using Sce.PlayStation.Core;
namespace PsmGame
{
    internal class MainMenu : LoTaskBase
    {
        private LoRendererInterface m_renderer;
        private LoSoundSystemInterface m_soundSystem;
        private GameResources m_resources;

        private UIPanel m_panel;
        private UIButton m_playButton;
        private UIButton m_stuffButton;
        private UIButton m_settingsButton;

        private ButtonInputHelper m_buttonInput;

        private AnimatedBackground m_background;

        public MainMenu()
        {
        }

        /// <summary>
        /// Must run before Start, which reads the renderer, resources and background stored here.
        /// </summary>
        public void Initialise( LoRendererInterface renderer, LoSoundSystemInterface soundSystem, GameContext gameContext )
        {
            m_renderer = renderer;
            m_soundSystem = soundSystem;
            m_resources = gameContext.GameResources;

            m_background = new AnimatedBackground( renderer );
        }

        /// <summary>
        /// Must come after Stop, which calls Shutdown on the background this method drops.
        /// </summary>
        public void Shutdown()
        {
            m_renderer = null;
            m_soundSystem = null;
            m_resources = null;

            m_background = null;
        }

        private UIPanel CreateSettingsPanel()
        {
            UIPanel settingsPanel = m_panel.CreateAddChild<UIPanel>( "settings_panel" );

            m_settingsButton = settingsPanel.CreateAddChild<UIButton>( "settings" );
            m_settingsButton.Configure( m_renderer, m_resources.MediumBoldFont, Locale.Strings.MainMenuSettings );

            UIFlowLayout settingsLayout = new UIFlowLayout();
            settingsLayout.SetHorizontalAlignment( UIHorizontalAlignment.Right );
            settingsPanel.Layout = settingsLayout;

            // Sizing first fits the panel to its button; stretching it to the full menu width then
            // lets the right alignment push the button to the panel's right edge.
            settingsPanel.UpdateSize( m_renderer );
            settingsPanel.Width = m_panel.Width;

            settingsPanel.UpdateLayout( m_renderer, 0, 0 );

            return settingsPanel;
        }

        private UIPanel CreateMiddlePanel()
        {
            UIPanel middlePanel = m_panel.CreateAddChild<UIPanel>( "middle_panel" );

            // Both minimums use the width, giving square buttons: at a width of 960 they are 288
            // by 288 with a margin of 19.
            Int32 minItemWidth = m_panel.Width * 3 / 10;
            Int32 minItemHeight = m_panel.Width * 3 / 10;
            Int32 itemMargin = m_panel.Width * 2 / 100;

            m_playButton = middlePanel.CreateAddChild<UIButton>( "play" );
            m_playButton.Margin = itemMargin;
            m_playButton.MinWidth = minItemWidth;
            m_playButton.MinHeight = minItemHeight;
            m_playButton.Configure( m_renderer, m_resources.BigBoldFont, Locale.Strings.MainMenuPlay );

            m_stuffButton = middlePanel.CreateAddChild<UIButton>( "stuff" );
            m_stuffButton.Margin = itemMargin;
            m_stuffButton.MinWidth = minItemWidth;
            m_stuffButton.MinHeight = minItemHeight;
            m_stuffButton.Configure( m_renderer, m_resources.BigBoldFont, Locale.Strings.MainMenuStuff );

            // Both minimum widths become the larger of the two button widths, so the two buttons
            // end up equally wide whatever the text lengths.
            m_playButton.MinWidth = Math.Max( m_playButton.Width, m_stuffButton.Width );
            m_stuffButton.MinWidth = Math.Max( m_playButton.Width, m_stuffButton.Width );

            // Calls UpdateSize so the new minimum widths take effect before the layout positions
            // the buttons.
            m_playButton.UpdateSize( m_renderer );
            m_stuffButton.UpdateSize( m_renderer );

            UIFlowLayout middleLayout = new UIFlowLayout();
            middleLayout.SetOrientation( UIOrientation.Horizontal );
            middleLayout.SetHorizontalAlignment( UIHorizontalAlignment.Middle );
            middleLayout.SetVerticalAlignment( UIVerticalAlignment.Middle );
            middlePanel.Layout = middleLayout;

            middlePanel.Width = m_panel.Width;
            middlePanel.Height = m_panel.Height;

            middlePanel.UpdateLayout( m_renderer, 0, 0 );

            return middlePanel;
        }

        public override void Start()
        {
            m_panel = new UIPanel();

            m_panel.Name = "main";
            m_panel.Width = m_renderer.Width;
            m_panel.Height = m_renderer.Height;

            // The panels are added to the root panel in this order: middle first, then settings.
            CreateMiddlePanel();
            CreateSettingsPanel();

            // Needs the buttons built above; the Play button is passed to the helper's
            // constructor.
            m_buttonInput = new ButtonInputHelper( m_panel,
                                                   m_resources.GameTexture,
                                                   m_playButton,
                                                   null );


            // Each button is registered together with up to four other buttons or null; the
            // settings button is linked to Stuff twice.
            m_buttonInput.AddElement( m_playButton, m_settingsButton, m_stuffButton, null, null );
            m_buttonInput.AddElement( m_stuffButton, m_settingsButton, m_settingsButton, null, m_playButton );
            m_buttonInput.AddElement( m_settingsButton, null, null, m_stuffButton, m_stuffButton );

            m_background.Initialise( m_resources );
        }

        public override void Stop()
        {
            m_panel = null;
            m_playButton = null;
            m_stuffButton = null;
            m_settingsButton = null;

            m_buttonInput = null;

            // Only the UI built in Start is dropped here; the background object stays alive so
            // Start can initialise it again.
            m_background.Shutdown();
        }

        public override void Update()
        {
            // Without focus, input is ignored while the background keeps animating.
            if ( this.HasFocus )
            {
                m_buttonInput.Update();

                // The else-if chain acts on at most one button per frame, with Play checked first.
                if ( m_buttonInput.IsPressed( m_playButton ) )
                {
                    TaskManager.ChangeMainTask( (int)GameTaskID.StageSelectMenu );

                    m_soundSystem.Play( m_resources.MenuSound, Priority.Low, StealOption.Oldest );
                }
                else if ( m_buttonInput.IsPressed( m_stuffButton ) )
                {
                    TaskManager.ChangeMainTask( (int)GameTaskID.StuffMenu );

                    m_soundSystem.Play( m_resources.MenuSound, Priority.Low, StealOption.Oldest );
                }
                else if ( m_buttonInput.IsPressed( m_settingsButton ) )
                {
                    TaskManager.ChangeMainTask( (int)GameTaskID.SettingsScreen );

                    m_soundSystem.Play( m_resources.MenuSound, Priority.Low, StealOption.Oldest );
                }
            }

            m_background.Update();
        }

        public override void Render()
        {
            // The white clear colour fills any area the background does not cover.
            m_renderer.SetClearColor( LoColorConstants.White );
            m_renderer.Begin();
            m_renderer.Clear();

            // The background is drawn before the panel so the buttons appear on top.
            m_background.Render();
            m_panel.Render( m_renderer );

            m_renderer.End();
        }
    }
}
