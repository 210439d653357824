/*
 * Shows the end-of-stage score breakdown over the game. It slides in from above and slides out
 * upward, and a toggle swaps the points table for a coverage histogram, with Back and Retry
 * buttons below. Initialise must run before Start, which builds the panel tree, the button
 * navigation and the graph, then begins the fade-in. Each Update advances the transition first and
 * reads input only when no fade is running, while Render uses the same flags and timer to offset
 * the panel vertically. Retry or Back stores a target in m_nextTask and fades out; when that ends
 * the foreground task is cleared and either the game is reset or the main task changes.
 */
using System;
using System.Diagnostics;

namespace PsmGame
{
	// Psm:
	using Local;
	using Local.Sounds;
	using Local.Renderer;
	using Local.UI;
	
	class ResultsDialog : LoTaskBase
	{
		// Private data
		private LoRendererInterface m_renderer;
		private LoSoundSystemInterface m_soundSystem;
		private GameResources m_resources;
		private GameContext m_gameContext;
		private GameRendererInterface m_gameRenderer;
		private GameTask m_gameTask;
		private Stopwatch m_timer;
		/// <summary>
		/// FadeIn and FadeOut each set one fade flag and clear the other, and UpdateTransition
		/// clears a flag once its time has passed, so at most one fade runs at a time.
		/// </summary>
		private bool m_fadeIn;
		private bool m_fadeOut;
		/// <summary>
		/// Stays true through the fade-in, the idle display and the fade-out, and is cleared only
		/// when the fade-out completes, after which Render draws nothing.
		/// </summary>
		private bool m_visible;
		/// <summary>
		/// Written by the Retry or Back press just before FadeOut, and read only when the fade-out
		/// completes.
		/// </summary>
		private int m_nextTask;
		
		private UIPanel m_panel;
		private UIPanel m_resultsPanel;
		private UIPanel m_graphPanel;
		private UIButton m_playAgainButton;
		private UIButton m_backButton;
		private UIButton m_resultsButton;
		private ButtonInputHelper m_buttonInput;
		
		private UILabel m_coveragePercentLabel;
		private UILabel m_coveragePointsLabel;
		private UILabel m_sizeBonusRatioLabel;
		private UILabel m_sizeBonusPointsLabel;
		private UILabel m_darkBonusRowLabel;
		private UILabel m_darkBonusRatioLabel;
		private UILabel m_darkBonusPointsLabel;
		private UILabel m_rocksBonusRowLabel;
		private UILabel m_rocksBonusRatioLabel;
		private UILabel m_rocksBonusPointsLabel;
		private UILabel m_movesCountLabel;
		private UILabel m_movesPointsLabel;
		private UILabel m_totalPointsLabel;

		public ResultsDialog()
		{
			OriginatingTask = LoTaskManager.NullTask;
		}
		
		/// <summary>
		/// Back switches the main task to this value. It stays LoTaskManager.NullTask unless a
		/// caller sets it.
		/// </summary>
		public int OriginatingTask { get; set; }

		public void Initialise(LoRendererInterface renderer, LoSoundSystemInterface soundSystem, GameContext gameContext)
		{
			m_renderer = renderer;
			m_soundSystem = soundSystem;
			
			m_resources = gameContext.GameResources;
			m_gameContext = gameContext;
			m_gameRenderer = gameContext.GameRenderer;
			m_gameTask = gameContext.GameTask;

			m_timer = new Stopwatch();
		}

		public void Shutdown()
		{
			m_renderer = null;
			m_soundSystem = null;
			
			m_resources = null;
			m_gameRenderer = null;
			
			m_timer = null;
		}

		//-----------------------------------------------------------------
		//	Local methods
		//-----------------------------------------------------------------
		private void AddRow(UITable table, LoFont font, string col0, string col1, string col2, out UILabel col0Label, out UILabel col1Label, out UILabel col2Label)
		{
			// Adds one row of three white labels and hands each one back, so callers keep the
			// labels they later update and pass a throwaway for the rest.
			UITableRow row = table.CreateAddRow();
			col0Label = row.CreateAddLabel(m_renderer, font, LoColorConstants.White, col0);
			col1Label = row.CreateAddLabel(m_renderer, font, LoColorConstants.White, col1);
			col2Label = row.CreateAddLabel(m_renderer, font, LoColorConstants.White, col2);
		}
		
		private void CreatePointsBreakdownPanel(UIPanel panel)
		{
			UITable table = panel.CreateAddChild<UITable>("points_table");
			// Multiplying before dividing keeps the 80% exact in integer maths, e.g. 960 * 8 / 10
			// = 768; 8/10 alone would be 0.
			table.Width = panel.Width * 8/10;
			
			UILabel dummy;
			LoFont smallBold = m_resources.LittleBoldFont;
			LoFont  mediumBold = m_resources.MediumBoldFont;
			
			// German text drops each font one step: the rows use the plain little font and the
			// total row uses the little bold one.
			if (Locale.Strings is GermanLanguageStrings)
			{
				smallBold = m_resources.LittleFont;
				mediumBold = m_resources.LittleBoldFont;
			}
			
			// The second and third columns start with placeholder text, which
			// UpdatePointsBreakdownPanel replaces just below, before the table is laid out.
			AddRow(table, smallBold, Locale.Strings.ResultsCoverage, "100%", "00000", out dummy, out m_coveragePercentLabel, out m_coveragePointsLabel);
			AddRow(table, smallBold, Locale.Strings.ResultsSizeBonus, "x0.00", "00000", out dummy, out m_sizeBonusRatioLabel, out m_sizeBonusPointsLabel);
			// The darkness and rocks rows also keep their first-column label, so
			// UpdatePointsBreakdownPanel can hide the whole row.
			AddRow(table, smallBold, Locale.Strings.ResultsLightsOutBonus, "x0.00", "00000", out m_darkBonusRowLabel, out m_darkBonusRatioLabel, out m_darkBonusPointsLabel);
			AddRow(table, smallBold, Locale.Strings.ResultsCaveInBonus, "x0.00", "00000", out m_rocksBonusRowLabel, out m_rocksBonusRatioLabel, out m_rocksBonusPointsLabel);
			AddRow(table, smallBold, Locale.Strings.ResultsMoves, "00000", "00000", out dummy, out m_movesCountLabel, out m_movesPointsLabel);
			// The total row uses the larger font and leaves its middle column empty.
			AddRow(table, mediumBold, Locale.Strings.ResultsTotal, string.Empty, "00000", out dummy, out dummy, out m_totalPointsLabel);
			
			// Runs before UpdateLayout and UpdateSize, so the table is arranged with the real
			// values and with disabled rows already hidden.
			UpdatePointsBreakdownPanel();
			
			table.UpdateLayout(m_renderer, 0, 0);
			table.UpdateSize(m_renderer);
		}
		
		private void CreateResultsPanel()
		{
			m_resultsPanel = m_panel.CreateAddChild<UIPanel>("results_panel");
			m_resultsPanel.Width = m_panel.Width;
			// Leaves one BigBoldFont size of height free at the bottom of the main panel for the
			// button row.
			m_resultsPanel.Height = m_panel.Height - m_resources.BigBoldFont.Size;
			
			LoFont titleFont = m_resources.BigBoldFont;
			
			// French and German titles use the medium bold font instead of the big one.
			if (Locale.Strings is FrenchLanguageStrings)
			{
				titleFont = m_resources.MediumBoldFont;
			}
			else if (Locale.Strings is GermanLanguageStrings)
			{
				titleFont = m_resources.MediumBoldFont;
			}
			
			UILabel titleLabel = m_resultsPanel.CreateAddChild<UILabel>("title_label");
			titleLabel.Configure(m_renderer, titleFont, Locale.Strings.ResultsTitle, LoColorConstants.White);
			
			CreatePointsBreakdownPanel(m_resultsPanel);
			
			UIFlowLayout panelLayout = new UIFlowLayout();
			panelLayout.SetOrientation(UIOrientation.Vertical);
			panelLayout.SetHorizontalAlignment(UIHorizontalAlignment.Middle);
			panelLayout.SetVerticalAlignment(UIVerticalAlignment.Middle);
			m_resultsPanel.Layout = panelLayout;
			
			m_resultsPanel.UpdateLayout(m_renderer, 0, 0);
		}

		private void CreateBottomLeftPanel()
		{
			UIPanel panel = m_panel.CreateAddChild<UIPanel>("bottom_left_panel");
			panel.Width = m_panel.Width;
			panel.Height = m_panel.Height;

			LoFont font = m_resources.MediumBoldFont;
			m_backButton = panel.CreateAddChild<UIButton>("back");
			m_backButton.Configure(m_renderer, font, Locale.Strings.ButtonBack);
			
			UIFlowLayout layout = new UIFlowLayout();
			layout.SetHorizontalAlignment(UIHorizontalAlignment.Left);
			layout.SetVerticalAlignment(UIVerticalAlignment.Bottom);
			panel.Layout = layout;
		}

		private void CreateBottomRightPanel()
		{
			UIPanel panel = m_panel.CreateAddChild<UIPanel>("bottom_right_panel");
			panel.Width = m_panel.Width;
			panel.Height = m_panel.Height;
			
			LoFont font = m_resources.MediumBoldFont;
			
			m_resultsButton = panel.CreateAddChild<UIButton>("graph_button");
			m_resultsButton.Label.HorizontalAlignment = UIHorizontalAlignment.Middle;
			// Configured with the wider of the two captions so the button keeps one size as its
			// text toggles. It then shows the graph caption, which matches the table being visible
			// first.
			m_resultsButton.Configure(m_renderer, font, LoRendererTextHelper.GetWidestString(m_renderer, font, new string[]{Locale.Strings.ResultsButtonGraph, Locale.Strings.ResultsButtonResults}));
			m_resultsButton.Label.Text = Locale.Strings.ResultsButtonGraph;
			
			m_playAgainButton = panel.CreateAddChild<UIButton>("retry_button");
			m_playAgainButton.Configure(m_renderer, font, Locale.Strings.ResultsButtonRetry);
			GameColorConstants.HintButtonColors(m_playAgainButton);

			UIFlowLayout layout = new UIFlowLayout();
			layout.SetHorizontalAlignment(UIHorizontalAlignment.Right);
			layout.SetVerticalAlignment(UIVerticalAlignment.Bottom);
			panel.Layout = layout;
		}

		public override void Start()
		{
			m_panel = new UIPanel();
			m_panel.Name = "main";
			m_panel.Width = m_renderer.Width;
			m_panel.Height = m_renderer.Height;
			// A black backdrop whose alpha is Globals.FadeAmount.
			m_panel.Background = new float[] { 0.0f, 0.0f, 0.0f, Globals.FadeAmount };

			CreateResultsPanel();
			CreateBottomLeftPanel();
			CreateBottomRightPanel();

			m_buttonInput = new ButtonInputHelper(m_panel, m_resources.GameTexture, m_playAgainButton, m_backButton);
			// Links the bottom row Back, graph toggle, Retry through the second and fourth
			// neighbour slots, so directional input walks along the row.
			m_buttonInput.AddElement(m_backButton, null, m_resultsButton, null, null);
			m_buttonInput.AddElement(m_resultsButton, null, m_playAgainButton, null, m_backButton);
			m_buttonInput.AddElement(m_playAgainButton, null, null, null, m_resultsButton);

			GraphSettings graphSettings = new GraphSettings();
			graphSettings.ParentPanel = m_panel;
			graphSettings.PanelWidth = m_panel.Width * 9/10;
			// The graph height is the panel height less the button font size and two fixed gaps,
			// keeping it clear of the button row.
			graphSettings.PanelHeight = m_panel.Height - m_resources.MediumBoldFont.Size - 14 - 10;
			// The histogram comes from the recorded game stats for this stage ID and the modifier
			// mask built from the stage settings.
			graphSettings.Histogram = new GameStatsCoverageHistogram(m_gameContext.GameStats.Records, m_gameContext.StageSettings.StageID, GameStatsConstants.MakeModifierMask(m_gameContext.StageSettings));
			// Highlights the bucket that holds this game's coverage.
			graphSettings.BarIndexToHighlight = GameStatsCoverageHistogram.CoverageToBucket(m_gameTask.State.Score.Coverage);
			graphSettings.TickLabelFont = m_resources.LittleFont;
			graphSettings.AxisLabelFont = m_resources.LittleBoldFont;
			
			m_graphPanel = GraphHelper.CreateGraphPanel(m_renderer, graphSettings);
			// Centres the graph horizontally, e.g. (960 - 864) / 2 = 48.
			m_graphPanel.RelativeX = (graphSettings.ParentPanel.Width - graphSettings.PanelWidth) / 2;
			// The graph starts hidden while the results panel shows, and the toggle flips both, so
			// exactly one of them is visible.
			m_graphPanel.Visible = false;
			
			FadeIn();
		}
		
		public override void Stop()
		{
			// Drops the whole UI tree. Start builds a fresh one each time the task runs.
			m_panel = null;
			m_resultsPanel = null;
			m_graphPanel = null;
			m_playAgainButton = null;
			m_backButton = null;
			m_resultsButton = null;
			m_buttonInput = null;
		}
		
		private void FadeIn()
		{
			m_fadeIn = true;
			m_fadeOut = false;
			m_visible = true;
			// The buttons and the input helper stay hidden for the whole slide and are shown again
			// only when the fade-in completes. The timer restarts from zero for the animation.
			m_resultsButton.Visible = false;
			m_playAgainButton.Visible = false;
			m_backButton.Visible = false;
			m_buttonInput.Visible = false;
			m_timer.Reset();
			m_timer.Start();
		}

		private void FadeOut()
		{
			m_fadeIn = false;
			m_fadeOut = true;
			m_visible = true;
			// Hides the buttons so nothing can be pressed while the panel slides away.
			m_resultsButton.Visible = false;
			m_playAgainButton.Visible = false;
			m_backButton.Visible = false;
			m_buttonInput.Visible = false;
			m_timer.Reset();
			m_timer.Start();
		}
		
		private void UpdatePointsBreakdownPanel()
		{
			// Rows for disabled stage modifiers are hidden, but their labels still receive text
			// below.
			if (m_gameContext.StageSettings.EnableDarkness == false)
			{
				m_darkBonusRowLabel.Visible = false;
				m_darkBonusRatioLabel.Visible = false;
				m_darkBonusPointsLabel.Visible = false;
			}
			
			if (m_gameContext.StageSettings.EnableRocks == false)
			{
				m_rocksBonusRowLabel.Visible = false;
				m_rocksBonusRatioLabel.Visible = false;
				m_rocksBonusPointsLabel.Visible = false;
			}
			
			GameScoreFactory factory = m_gameTask.ScoreFactory;
			GameScore score = m_gameTask.State.Score;
			
			m_coveragePercentLabel.Text = string.Format("{0}%", score.Coverage);
			m_coveragePointsLabel.Text = string.Format("{0}", score.CoveragePoints);
			
			// Shown with two decimals, e.g. 25 percent gives "x1.25", as the "x0.00" column allows.
			m_sizeBonusRatioLabel.Text = string.Format("x{0:F2}", 1.0f + factory.SizeBonusPercent/100.0f);
			m_sizeBonusPointsLabel.Text = string.Format("{0}", score.SizeBonusPoints);
			
			m_darkBonusRatioLabel.Text = string.Format("x{0:F2}", 1.0f + factory.DarkBonusPercent/100.0f);
			m_darkBonusPointsLabel.Text = string.Format("{0}", score.DarkBonusPoints);
			
			m_rocksBonusRatioLabel.Text = string.Format("x{0:F2}", 1.0f + factory.RocksBonusPercent/100.0f);
			m_rocksBonusPointsLabel.Text = string.Format("{0}", score.RocksBonusPoints);
			
			m_movesCountLabel.Text = string.Format("{0}", score.Moves);
			m_movesPointsLabel.Text = string.Format("{0}", score.MovesPoints);
			
			m_totalPointsLabel.Text = string.Format("{0}", score.TotalPoints);
		}
		
		private void UpdateTransition()
		{
			// Once the fade-in time has passed, the layout is reset to offset 0. The last Render
			// may have left the panel slightly above its resting place, because Update runs before
			// Render.
			if (m_fadeIn == true && m_timer.ElapsedMilliseconds > Globals.FadeInMillis)
			{
				m_fadeIn = false;
				m_panel.UpdateLayout(m_renderer, 0, 0);
				
				m_resultsButton.Visible = true;
				m_playAgainButton.Visible = true;
				m_backButton.Visible = true;
				m_buttonInput.Visible = true;
			}

			// The foreground task is cleared first. Retry resets the game on the current game task
			// without changing the main task, and Back switches to the stored target.
			if (m_fadeOut == true && m_timer.ElapsedMilliseconds > Globals.FadeOutMillis)
			{
				m_fadeOut = false;
				m_visible = false;
				
				TaskManager.ChangeForegroundTask(LoTaskManager.NullTask);

				if (m_nextTask == (int)GameTaskID.Game)
				{
					m_gameTask.ResetGame();
				}
				else
				{
					TaskManager.ChangeMainTask(m_nextTask);
				}
			}
		}

		private void UpdateInput()
		{
			// Input is ignored without focus and during either fade, so a press cannot restart a
			// transition that is already running.
			if (HasFocus == true && m_fadeIn == false && m_fadeOut == false)
			{
				m_buttonInput.Update();
				
				if (m_buttonInput.IsPressed(m_resultsButton) == true)
				{
					// Both visibilities flip together, and the caption names the view that the
					// next press will show.
					m_resultsPanel.Visible = !m_resultsPanel.Visible;
					m_graphPanel.Visible = !m_graphPanel.Visible;
					
					if (m_graphPanel.Visible == true)
					{
						m_resultsButton.Label.Text = Locale.Strings.ResultsButtonResults;
					}
					else
					{
						m_resultsButton.Label.Text = Locale.Strings.ResultsButtonGraph;
					}

					m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
				}
				else if (m_buttonInput.IsPressed(m_playAgainButton) == true)
				{
					// Records the target before FadeOut, because the fade-out completion in
					// UpdateTransition reads it.
					m_nextTask = (int)GameTaskID.Game;
					FadeOut();
					m_soundSystem.Play(m_resources.MenuSound, Priority.Low, StealOption.Oldest);
				}
				else if (m_buttonInput.IsPressed(m_backButton) == true)
				{
					m_nextTask = OriginatingTask;
					FadeOut();
					m_soundSystem.Play(m_resources.MenuBackSound, Priority.Low, StealOption.Oldest);
				}
			}
		}

		public override void Update()
		{
			UpdateTransition();
			UpdateInput();
		}

		public override void Render()
		{
			m_renderer.Begin();
			
			if (m_fadeIn == true)
			{
				// The fade-in offset shrinks from one panel height to 0. E.g. with FadeInMillis
				// 500 and 125 ms elapsed, remaining is 375, delta is 0.25 and relativeY is -0.75 *
				// Height. Clamping remaining at 0 caps delta at 1.
				long remaining = Globals.FadeInMillis - m_timer.ElapsedMilliseconds;
				remaining = Math.Max(0, remaining);

				float delta = (Globals.FadeInMillis - remaining)/(float)Globals.FadeInMillis;
				int relativeY = (int)(-m_panel.Height * (1.0f-delta));
				m_panel.UpdateLayout(m_renderer, 0, relativeY);

				m_panel.Render(m_renderer);
			}
			else if (m_fadeOut == true)
			{
				long remaining = Globals.FadeOutMillis - m_timer.ElapsedMilliseconds;
				remaining = Math.Max(0, remaining);

				// The fade-out offset grows the other way. Delta 0.25 gives -0.25 * Height, and
				// delta 1 moves the panel a full height up, off screen.
				float delta = (Globals.FadeOutMillis - remaining)/(float)Globals.FadeOutMillis;
				int relativeY = (int)(-m_panel.Height * delta);
				m_panel.UpdateLayout(m_renderer, 0, relativeY );

				m_panel.Render(m_renderer);
			}
			else if (m_visible == true)
			{
				// After the fade-out completes, m_visible is false and only Begin and End run.
				m_panel.Render(m_renderer);
			}
			
			m_renderer.End();
		}
	}
}
