/*
 * Loads the save data one step per Update, driven by m_state, so each frame does a bounded amount
 * of work while the screen stays plain white. First it waits for the game's resources. Then it
 * applies the settings, using the defaults when no settings file was read. Then it reads the
 * profile from one reader: tickets first, then a stats header and the records in batches. Done
 * asks for the main menu.
 */
using System;
using System.IO;
using Local;
using Local.Renderer;
using Local.ResourceSystem;
using Local.Sounds;

namespace PsmGame
{
	/// <summary>
	/// First task: waits for the resources, reads and applies the settings, reads the profile
	/// (tickets, then the stats records a few at a time), then opens the main menu. A missing or
	/// refused save file leaves the defaults.
	/// </summary>
	class LoadingScreen : LoTaskBase
	{
		/// <summary>
		/// For example, 250 records take three Updates: 100, 100, then 50.
		/// </summary>
		static readonly int c_recordsPerUpdate = 100;

		LoRendererInterface m_renderer;
		LoSoundSystemInterface m_soundSystem;
		GameContext m_gameContext;

		LoadingState m_state;
		byte[] m_data;
		/// <summary>
		/// Wraps the profile bytes and keeps its position across Updates, from the tickets through
		/// to the last record.
		/// </summary>
		BinaryReader m_reader;
		int m_recordsLeft;
		int m_recordVersion;

		public void Initialise( LoRendererInterface renderer, LoSoundSystemInterface soundSystem, GameContext gameContext )
		{
			m_renderer = renderer;
			m_soundSystem = soundSystem;
			m_gameContext = gameContext;
		}

		public override void Start()
		{
			// Each time the task starts, it begins again by waiting for the resources.
			m_state = LoadingState.LoadingResources;
		}

		public override void Stop()
		{
			// Drops the file bytes and the reader once the task is no longer running.
			m_data = null;
			m_reader = null;
		}

		public override void Update()
		{
			switch ( m_state )
			{
				case LoadingState.LoadingResources:
					ResourceStatus status = m_gameContext.GameResources.Status;
					if ( status == ResourceStatus.Error )
					{
						// Thrown to BootTask.Update, which stores it and switches to the error
						// screen.
						throw new Exception( "The game's resources could not be loaded" );
					}
					if ( status == ResourceStatus.Loaded )
					{
						m_state = LoadingState.LoadingSettings;
					}
					break;

				case LoadingState.LoadingSettings:
					m_data = LoFileIO.ReadFile( GameSaveData.SettingsFilename, false );
					m_state = LoadingState.ProcessingSettings;
					break;

				case LoadingState.ProcessingSettings:
					GameSettings settings = m_gameContext.GameSettings;
					if ( m_data != null )
					{
						settings.Read( new MemoryStream( m_data ) );
					}
					// Language and volume are applied even with no settings file, from the default
					// GameSettings.
					Locale.LanguageID = settings.Language;
					m_soundSystem.SetVolume( settings.SoundVolume );
					m_state = LoadingState.LoadingProfile;
					break;

				case LoadingState.LoadingProfile:
					m_data = LoFileIO.ReadFile( GameSaveData.ProfileFilename, true );
					// Without a profile, tickets and stats keep their defaults and loading goes
					// straight to Done.
					m_state = ( m_data != null ) ? LoadingState.ProcessingProfileTickets : LoadingState.Done;
					break;

				case LoadingState.ProcessingProfileTickets:
					m_reader = new BinaryReader( new MemoryStream( m_data ) );
					// Tickets are read through BaseStream, so the reader carries on where they
					// end.
					m_gameContext.GameTickets.Read( m_reader.BaseStream );
					m_state = LoadingState.ProcessingProfileStatsStart;
					break;

				case LoadingState.ProcessingProfileStatsStart:
					// The stats header holds the record count first, then the record version used
					// for all of them.
					m_recordsLeft = m_reader.ReadInt32();
					m_recordVersion = m_reader.ReadInt32();
					m_state = LoadingState.ProcessingProfileStatsNext;
					break;

				case LoadingState.ProcessingProfileStatsNext:
					int count = Math.Min( m_recordsLeft, c_recordsPerUpdate );
					m_gameContext.GameStats.ReadRecords( m_reader, m_recordVersion, count );
					m_recordsLeft -= count;
					// A count of 0 reads nothing and finishes on the first pass.
					if ( m_recordsLeft == 0 )
					{
						m_state = LoadingState.Done;
					}
					break;

				case LoadingState.Done:
					// Repeated on each Update while Done is the state.
					TaskManager.ChangeMainTask( (int)GameTaskID.MainMenu );
					break;
			}
		}

		public override void Render()
		{
			m_renderer.SetClearColor( LoColorConstants.White );
			m_renderer.Begin();
			m_renderer.Clear();
			m_renderer.End();
		}
	}
}
