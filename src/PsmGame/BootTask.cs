/*
 * Sets up the game and runs it each frame. Initialise builds the renderer and the sound system,
 * then the resource system from both of them. It then sets the save key for LoFileIO, gathers the
 * shared game objects into one GameContext, and registers every screen with the task manager.
 * Start must follow Initialise and makes the loading screen the first main task. After that, the
 * caller runs Update and then Render every frame. Five screens live in the context and are also
 * registered as tasks, so other screens reach the very instance the task manager runs.
 */
using System;
using System.Text;
using Sce.PlayStation.Core.Graphics;

using Local;
using Local.Renderer;
using Local.ResourceSystem;
using Local.Sounds;

namespace PsmGame
{
	/// <summary>
	/// Made and driven by AppMain: creates the renderer, sound system, resource system, the shared
	/// game objects and every screen, registered under its GameTaskID, and runs them each frame.
	/// </summary>
	class BootTask
	{
		/// <summary>
		/// Passed to the sound system as its MaxPlaying setting.
		/// </summary>
		static readonly int c_maxPlayingSounds = 8;

		/// <summary>
		/// The save files' key before LoFileIO mixes in the account, so saves only open for the
		/// account that wrote them.
		/// </summary>
		static readonly string c_saveKeySource = "PsmGame save data";

		LoRendererInterface m_renderer;
		LoSoundSystemInterface m_soundSystem;
		IResourceSystem m_resourceSystem;
		LoTaskManager m_taskManager;
		GameContext m_gameContext;

		public void Initialise( GraphicsContext graphics )
		{
			LoRendererParamsPsm rendererParams = new LoRendererParamsPsm();
			rendererParams.Graphics = graphics;
			m_renderer = LoRendererFactory.CreateRenderer( rendererParams );
			// Initialised before anything loads from it; RegisterTasks makes ErrorScreen load its
			// font straight away.
			m_renderer.Initialise();

			LoSoundSystemParams soundParams = new LoSoundSystemParams();
			soundParams.MaxPlaying = c_maxPlayingSounds;
			m_soundSystem = LoSoundSystemFactory.CreateSoundSystem( soundParams );
			m_soundSystem.Initialise();

			// Built from the renderer and sound system, so both must already exist and be
			// initialised.
			m_resourceSystem = ResourceSystemFactory.CreateResourceSystem( m_renderer, m_soundSystem );

			// The key is the hash of the UTF-8 bytes of c_saveKeySource. It has to be set before
			// the loading screen's first ReadFile.
			LoFileIO.Initialise( LoHashService.ComputeHash( Encoding.UTF8.GetBytes( c_saveKeySource ) ) );

			// One GameResources instance is shared by the context and by GameRenderer, which draws
			// with its fonts and texture.
			GameResources resources = new GameResources( m_resourceSystem );
			// Complete before RegisterTasks runs, because every screen except ErrorScreen is given
			// this context in its Initialise.
			m_gameContext = new GameContext
			{
				GameResources = resources,
				GameRenderer = new GameRenderer( resources ),
				GameSettings = new GameSettings(),
				GameStats = new GameStats(),
				GameTickets = new GameTickets(),
				StageSettings = new StageSettings(),
				GameTask = new GameTask(),
				ResultsDialog = new ResultsDialog(),
				ShopScreen = new ShopScreen(),
				StageSelectMenu = new StageSelectMenu(),
				StageStatsScreen = new StageStatsScreen(),
			};

			m_taskManager = new LoTaskManager();
			RegisterTasks();
		}

		void RegisterTasks()
		{
			GameContext context = m_gameContext;

			// Loading is registered first; Start switches to its ID.
			LoadingScreen loadingScreen = new LoadingScreen();
			loadingScreen.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.Loading, loadingScreen );

			ErrorScreen errorScreen = new ErrorScreen();
			// Gets only the renderer, so it can still show an error when the context or resources
			// are the cause.
			errorScreen.Initialise( m_renderer );
			m_taskManager.RegisterTask( (int)GameTaskID.Error, errorScreen );

			MainMenu mainMenu = new MainMenu();
			mainMenu.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.MainMenu, mainMenu );

			SettingsScreen settingsScreen = new SettingsScreen();
			settingsScreen.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.SettingsScreen, settingsScreen );

			// Screens held by the context are initialised with the context that contains them,
			// then registered as the same object.
			context.StageSelectMenu.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.StageSelectMenu, context.StageSelectMenu );

			StuffMenu stuffMenu = new StuffMenu();
			stuffMenu.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.StuffMenu, stuffMenu );

			context.GameTask.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.Game, context.GameTask );

			HelpDialog helpDialog = new HelpDialog();
			helpDialog.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.HelpDialog, helpDialog );

			context.ResultsDialog.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.ResultsDialog, context.ResultsDialog );

			UseLightMiniDialog useLightDialog = new UseLightMiniDialog();
			useLightDialog.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.UseLightMiniDialog, useLightDialog );

			UseDynamiteMiniDialog useDynamiteDialog = new UseDynamiteMiniDialog();
			useDynamiteDialog.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.UseDynamiteMiniDialog, useDynamiteDialog );

			MainStatsScreen mainStatsScreen = new MainStatsScreen();
			mainStatsScreen.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.MainStatsScreen, mainStatsScreen );

			context.StageStatsScreen.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.StageStatsScreen, context.StageStatsScreen );

			context.ShopScreen.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.ShopScreen, context.ShopScreen );

			ShopErrorDialog shopErrorDialog = new ShopErrorDialog();
			shopErrorDialog.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.ShopErrorDialog, shopErrorDialog );

			GoToShopDialog goToShopDialog = new GoToShopDialog();
			goToShopDialog.Initialise( m_renderer, m_soundSystem, context );
			m_taskManager.RegisterTask( (int)GameTaskID.GoToShopDialog, goToShopDialog );
		}

		public void Start()
		{
			// Requested and applied here, so Loading is the main task before the first Update.
			m_taskManager.ChangeMainTask( (int)GameTaskID.Loading );
			m_taskManager.ChangeTasks();
		}

		/// <summary>
		/// An exception from a task is kept in LoGlobalExceptionStore and replaces every task with
		/// the error screen.
		/// </summary>
		public void Update()
		{
			try
			{
				// Order within a frame: resources and sound advance first, then the tasks, and
				// task changes requested during Update are applied last.
				m_resourceSystem.Update();
				m_soundSystem.Update();
				m_taskManager.Update();
				m_taskManager.ChangeTasks();
			}
			catch ( Exception exception )
			{
				LoGlobalExceptionStore.SetLastException( exception );
				// Background and foreground are cleared so only the error screen is left running.
				m_taskManager.ChangeBackgroundTask( LoTaskManager.NullTask );
				m_taskManager.ChangeForegroundTask( LoTaskManager.NullTask );
				m_taskManager.ChangeMainTask( (int)GameTaskID.Error );
				// This call is outside the try, so an exception here leaves Update.
				m_taskManager.ChangeTasks();
			}
		}

		public void Render()
		{
			m_taskManager.Render();
			// Swap comes after all tasks have drawn.
			m_renderer.Swap();
		}
	}
}
