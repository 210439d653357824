/*
 * Runs the settings screen: sound on or off, cycling the interface language, and Back to the main
 * menu. A hidden block shows the last stored exception text after the sound button is pressed ten
 * times. Initialise must run before Start, which records the score-posting permission and then
 * builds the UI. A language change rebuilds the whole UI so every label picks up the new strings.
 * On Stop the recorded permission decides whether to ask about posting scores again, and the
 * settings are saved if they are dirty.
 */
using System;

namespace PsmGame
{
	// PsmLocal:
	using Local;
	using Local.Sounds;
	using Local.Renderer;
	using Local.UI;
	
	class SettingsScreen : LoTaskBase
	{
		/// <summary>
		/// Drawn in black at the bottom right by CreateVersionPanel.
		/// </summary>
		static readonly string c_versionString = "v1.02";
		
		// Private data
		private LoRendererInterface m_renderer;
		private LoSoundSystemInterface m_soundSystem;
		private GameResources m_resources;
		private GameRendererInterface m_gameRenderer;
		private GameSettings m_gameSettings;

		private UIPanel m_panel;
		private UIButton m_soundButton;
		private UIButton m_languageButton;
		private UIButton m_backButton;
		private UILabel m_lastExceptionMessage;
		private UILabel m_lastExceptionLine0;
		private UILabel m_lastExceptionLine1;
		private UILabel m_lastExceptionLine2;
		private UILabel m_version;
		private ButtonInputHelper m_buttonInput;
		/// <summary>
		/// The value of AllowedToPostScores when Start ran, compared against the current value in
		/// Stop.
		/// </summary>
		private bool m_previousAllowedToPostScores;
		/// <summary>
		/// Counts sound toggles since the UI was last built. The tenth press reveals the exception
		/// labels, and CreateUI sets it back to 0, so a language change restarts the count.
		/// </summary>
		private int m_changedSoundCount;

		public SettingsScreen()
		{
		}

		public void Initialise(LoRendererInterface renderer, LoSoundSystemInterface soundSystem, GameContext gameContext)
		{
			m_renderer = renderer;
			m_soundSystem = soundSystem;
			
			m_resources = gameContext.GameResources;
			m_gameRenderer = gameContext.GameRenderer;
			m_gameSettings = gameContext.GameSettings;
		}

		public void Shutdown()
		{
			m_renderer = null;
			m_soundSystem = null;
			
			m_resources = null;
			m_gameRenderer = null;
			m_gameSettings = null;
		}

		//-----------------------------------------------------------------
		//	Local methods
		//-----------------------------------------------------------------
		private void CreateBackPanel()
		{
			UIPanel backPanel = m_panel.CreateAddChild<UIPanel>("back_panel");
			backPanel.Width = m_panel.Width;
			backPanel.Height = m_panel.Height;
			
			m_backButton = backPanel.CreateAddChild<UIButton>("back_button");
			m_backButton.Configure(m_renderer, m_resources.MediumBoldFont, Locale.Strings.ButtonBack);
			
			UIFlowLayout backLayout = new UIFlowLayout();
			backLayout.SetHorizontalAlignment(UIHorizontalAlignment.Left);
			backLayout.SetVerticalAlignment(UIVerticalAlignment.Bottom);
			backPanel.Layout = backLayout;
		}
		
		private void CreateExceptionPanel()
		{
			UIPanel exceptionPanel = m_panel.CreateAddChild<UIPanel>("panel");
			exceptionPanel.Width = m_panel.Width;
			// The height leaves the back button font size plus 24 free at the bottom, so the
			// bottom-aligned exception lines sit above the back button row.
			exceptionPanel.Height = m_panel.Height - m_resources.MediumBoldFont.Size - 24;

			m_lastExceptionMessage = exceptionPanel.CreateAddChild<UILabel>("label");
			// Each line takes its text from LoGlobalExceptionStore at build time. CreateUI hides
			// all four lines straight after building them.
			m_lastExceptionMessage.Configure(m_renderer, m_resources.TinyFont, LoGlobalExceptionStore.LastExceptionMessage, LoColorConstants.DarkGray);
				
			m_lastExceptionLine0 = exceptionPanel.CreateAddChild<UILabel>("label");
			m_lastExceptionLine0.Configure(m_renderer, m_resources.TinyFont, LoGlobalExceptionStore.LastExceptionLine0, LoColorConstants.DarkGray);

			m_lastExceptionLine1 = exceptionPanel.CreateAddChild<UILabel>("label");
			m_lastExceptionLine1.Configure(m_renderer, m_resources.TinyFont, LoGlobalExceptionStore.LastExceptionLine1, LoColorConstants.DarkGray);
				
			m_lastExceptionLine2 = exceptionPanel.CreateAddChild<UILabel>("label");
			m_lastExceptionLine2.Configure(m_renderer, m_resources.TinyFont, LoGlobalExceptionStore.LastExceptionLine2, LoColorConstants.DarkGray);

			UIFlowLayout exceptionLayout = new UIFlowLayout();
			exceptionLayout.SetOrientation(UIOrientation.Vertical);
			exceptionLayout.SetHorizontalAlignment(UIHorizontalAlignment.Left);
			exceptionLayout.SetVerticalAlignment(UIVerticalAlignment.Bottom);
			exceptionPanel.Layout = exceptionLayout;
		}
		
		private void CreateVersionPanel()
		{
			UIPanel versionPanel = m_panel.CreateAddChild<UIPanel>("panel");
			versionPanel.Width = m_panel.Width;
			versionPanel.Height = m_panel.Height;
			
			m_version = versionPanel.CreateAddChild<UILabel>("label");
			m_version.Configure(m_renderer, m_resources.TinyFont, c_versionString, LoColorConstants.Black);

			UIFlowLayout versionLayout = new UIFlowLayout();
			versionLayout.SetOrientation(UIOrientation.Vertical);
			versionLayout.SetHorizontalAlignment(UIHorizontalAlignment.Right);
			versionLayout.SetVerticalAlignment(UIVerticalAlignment.Bottom);
			versionPanel.Layout = versionLayout;
		}
		
		private void CreateScreenTitle(string title)
		{
			UIPanel panel = m_panel.CreateAddChild<UIPanel>("title_panel");
			panel.Width = m_panel.Width;
			panel.Height = m_panel.Height;

			LoFont font = m_resources.MediumBoldFont;
			UILabel label = panel.CreateAddChild<UILabel>("title_label");
			// The title margin is half the font size, e.g. 12 for a 24 size font.
			label.Margin = font.Size / 2;
			label.Configure(m_renderer, font, title, LoColorConstants.Black);
			
			UIFlowLayout layout = new UIFlowLayout();
			layout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
			layout.SetVerticalAlignment(UIVerticalAlignment.Top);
			panel.Layout = layout;
		}
		
		private void CreateSettingsLabelsPanel(UIPanel parentPanel)
		{
			UIPanel panel = parentPanel.CreateAddChild<UIPanel>("settings_labels_panel");
			// The labels take the left half less 10, starting at x 5, and the buttons start at
			// width/2 + 5. For a width of 960 the columns span 5 to 475 and 485 to 955, leaving a
			// 10 pixel gap in the middle.
			panel.Width = parentPanel.Width/2 - 10;
			panel.Height = parentPanel.Height;
			panel.RelativeX = 5;

			LoFont font = m_resources.LittleFont;
			UILabel soundLabel = panel.CreateAddChild<UILabel>("sound_label");
			soundLabel.Margin = soundLabel.Margin + 7;
			soundLabel.Configure(m_renderer, font, Locale.Strings.SettingsSound, LoColorConstants.Black);

			UILabel languageLabel = panel.CreateAddChild<UILabel>("language_label");
			languageLabel.Margin = languageLabel.Margin + 7;
			languageLabel.Configure(m_renderer, font, Locale.Strings.SettingsLanguage, LoColorConstants.Black);

			UIFlowLayout layout = new UIFlowLayout();
			layout.SetOrientation(UIOrientation.Vertical);
			layout.SetHorizontalAlignment(UIHorizontalAlignment.Right);
			layout.SetVerticalAlignment(UIVerticalAlignment.Middle);
			panel.Layout = layout;
		}
		
		private void CreateSettingsButtonsPanel(UIPanel parentPanel)
		{
			UIPanel panel = parentPanel.CreateAddChild<UIPanel>("settings_buttons_panel");
			panel.Width = parentPanel.Width/2 - 10;
			panel.Height = parentPanel.Height;
			panel.RelativeX = parentPanel.Width/2 + 5;

			LoFont font = m_resources.LittleFont;
			// Both buttons are sized for the widest of all language names and the on, off, yes and
			// no captions, so either button fits any of these captions at the same width.
			String stringWidest = LoRendererTextHelper.GetWidestString(m_renderer, font, Locale.LanguageNames);
			stringWidest = LoRendererTextHelper.GetWidestString(m_renderer, font, new String[]{stringWidest, Locale.Strings.OptionOn, Locale.Strings.OptionOff, Locale.Strings.ButtonYes, Locale.Strings.ButtonNo});

			m_soundButton = panel.CreateAddChild<UIButton>("sound_button");
			m_soundButton.Configure(m_renderer, font, stringWidest);

			m_languageButton = panel.CreateAddChild<UIButton>("language_button");
			m_languageButton.Configure(m_renderer, font, stringWidest);

			UIFlowLayout layout = new UIFlowLayout();
			layout.SetOrientation(UIOrientation.Vertical);
			layout.SetHorizontalAlignment(UIHorizontalAlignment.Left);
			layout.SetVerticalAlignment(UIVerticalAlignment.Middle);
			panel.Layout = layout;
		}
		
		private void CreateSettingsPanel()
		{
			UIPanel panel = m_panel.CreateAddChild<UIPanel>("settings_panel");
			panel.Width = m_panel.Width;
			panel.Height = m_panel.Height;
			
			CreateSettingsLabelsPanel(m_panel);
			CreateSettingsButtonsPanel(m_panel);
			
			UIFlowLayout layout = new UIFlowLayout();
			layout.SetOrientation(UIOrientation.Horizontal);
			layout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
			layout.SetVerticalAlignment(UIVerticalAlignment.Middle);
			panel.Layout = layout;
		}
		
		private void CreateUI()
		{
			m_panel = new UIPanel();
			m_panel.Width = m_renderer.Width;
			m_panel.Height = m_renderer.Height;
			
			CreateScreenTitle(Locale.Strings.SettingsTitle);
			CreateSettingsPanel();
			CreateBackPanel();
			CreateExceptionPanel();
			CreateVersionPanel();
			m_panel.UpdateLayout(m_renderer, 0, 0);
			
			// Links sound, language and back vertically through the first and third neighbour
			// slots.
			m_buttonInput = new ButtonInputHelper(m_panel, m_resources.GameTexture, m_backButton, m_backButton);
			m_buttonInput.AddElement(m_soundButton, null, null, m_languageButton, null);
			m_buttonInput.AddElement(m_languageButton, m_soundButton, null, m_backButton, null);
			m_buttonInput.AddElement(m_backButton, m_languageButton, null, null, null);
			
			// Button captions are set only after every button was configured with the widest
			// string.
			UpdateSoundButton();
			UpdateLanguageButton();
			
			m_lastExceptionMessage.Visible = false;
			m_lastExceptionLine0.Visible = false;
			m_lastExceptionLine1.Visible = false;
			m_lastExceptionLine2.Visible = false;
			
			m_changedSoundCount = 0;
		}
		
		public override void Start()
		{
			// The snapshot is taken before the UI exists, and Stop compares it with the value at
			// exit.
			m_previousAllowedToPostScores = m_gameSettings.AllowedToPostScores;
			CreateUI();
		}
		
		public override void Stop()
		{
			m_panel = null;
			m_soundButton = null;
			m_languageButton = null;
			m_backButton = null;
			m_buttonInput = null;
			
			//
			// turning on/off scoring
			//
			if (m_gameSettings.AllowedToPostScores)
			{
				m_gameSettings.AskToPostScores = false;
			}
			
			if (m_gameSettings.AllowedToPostScores == false && m_previousAllowedToPostScores == true)
			{
				m_gameSettings.AskToPostScores = true;
			}

			// The settings are written only when they changed.
			if (m_gameSettings.IsDirty == true)
			{
				GameSaveData.WriteSettings(m_gameSettings);
			}
		}
		
		private void UpdateSoundButton()
		{
			// Any nonzero volume reads as On.
			m_soundButton.Label.Text = m_gameSettings.SoundVolume != 0.0f ? Locale.Strings.OptionOn : Locale.Strings.OptionOff;
		}
		
		private void UpdateLanguageButton()
		{
			m_languageButton.Label.Text = Locale.GetCurrentLanguageName();
		}

		public override void Update()
		{
			if (HasFocus == true)
			{
				m_buttonInput.Update();

				if (m_buttonInput.IsPressed(m_soundButton) == true)
				{
					// The press flips the volume between 1 and 0. A value such as 0.3 would become
					// 0.7 and still show On.
					m_gameSettings.SoundVolume = 1.0f - m_gameSettings.SoundVolume;
					m_soundSystem.SetVolume(m_gameSettings.SoundVolume);
					UpdateSoundButton();

					m_changedSoundCount++;
					// The check is for equality, so only the tenth press reveals the labels. They
					// stay visible until the next rebuild.
					if (m_changedSoundCount == 10)
					{
						m_lastExceptionMessage.Visible = true;
						m_lastExceptionLine0.Visible = true;
						m_lastExceptionLine1.Visible = true;
						m_lastExceptionLine2.Visible = true;
					}

					m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
				}
				else if (m_buttonInput.IsPressed(m_languageButton) == true)
				{
					// The next language comes from passing the incremented index through
					// ConvertToLanguageID, and Locale switches to it before the rebuild so the new
					// strings are used.
					m_gameSettings.Language = Locale.ConvertToLanguageID((int)m_gameSettings.Language + 1);
					Locale.LanguageID = m_gameSettings.Language;
					
					// The touch state is read before CreateUI replaces m_buttonInput and all of
					// the buttons.
					bool isTouched = m_buttonInput.IsTouched(m_languageButton);

					// The rebuild creates new buttons, a new input helper and a zero toggle count,
					// so focus has to be set on the new language button.
					CreateUI();
					
					m_buttonInput.FocusedElement = m_languageButton;
					if (isTouched == true)
					{
						m_buttonInput.Visible = false;
						m_buttonInput.Visible = true;
					}

					m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
				}
				else if (m_buttonInput.IsPressed(m_backButton) == true)
				{
					// The main menu becomes the main task, and Stop then runs the posting checks
					// and the save.
					TaskManager.ChangeMainTask((int)GameTaskID.MainMenu);
					m_soundSystem.Play(m_resources.MenuBackSound, Priority.Low, StealOption.Oldest);
				}
			}
		}

		public override void Render()
		{
			// The whole screen is cleared to white every frame before the panel is drawn.
			m_renderer.SetClearColor(LoColorConstants.White);
			m_renderer.Begin();
			m_renderer.Clear();
			
			m_panel.Render(m_renderer);
			
			m_renderer.End();
		}
	}
}
