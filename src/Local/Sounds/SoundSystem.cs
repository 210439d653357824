/*
 * Wraps the platform audio API. LoSound holds a loaded Sound, and SoundSystemPsm tracks every
 * loaded sound along with a capped list of playing players, each tagged with a priority. Play
 * starts a new player while the count is under MaxPlaying. At the cap it picks a playing sound of
 * equal or lower priority to steal, and reuses that player when it plays the same sound. Update
 * must be called regularly to dispose of finished players and rebuild the metrics, which
 * LoSoundSystemMetrics can draw as text.
 */
using System;
using System.Collections.Generic;
using Local.Renderer;
using Sce.PlayStation.Core.Audio;

namespace Local.Sounds
{
	public class LoSound
	{
		/// <summary>
		/// Set by LoadSound and set to null once UnloadSound disposes it.
		/// </summary>
		internal Sound m_sound;

		internal LoSound()
		{
		}
	}

	public class LoSoundSystemParams
	{
		/// <summary>
		/// Cap on simultaneous players; it also sets the starting capacity of both play lists.
		/// </summary>
		public int MaxPlaying;
	}

	public class LoSoundSystemFactory
	{
		public static LoSoundSystemInterface CreateSoundSystem(LoSoundSystemParams initialiser)
		{
			return new SoundSystemPsm(initialiser);
		}
	}

	public class LoSoundSystemMetrics
	{
		public int MaxPlaying;
		public int TotalPlaying;
		public int LowPriorityPlaying;
		public int HighPriorityPlaying;
		public int AlwaysPriorityPlaying;

		//-----------------------------------
		// Constructor
		//-----------------------------------
		public LoSoundSystemMetrics()
		{
			Reset();
		}

		//-----------------------------------
		// Reset
		//-----------------------------------
		public void Reset()
		{
			MaxPlaying = 0;
			TotalPlaying = 0;
			LowPriorityPlaying = 0;
			HighPriorityPlaying = 0;
			AlwaysPriorityPlaying = 0;
		}

		//-----------------------------------
		// Render
		//-----------------------------------
		public void Render(LoRendererInterface renderer, LoTexture fontAtlasTexture)
		{
			// Default placement is x 400, y 0.
			Render(renderer, fontAtlasTexture, 400, 0);
		}

		//-----------------------------------
		// Render
		//-----------------------------------
		public void Render(LoRendererInterface renderer, LoTexture fontAtlasTexture, int x, int y)
		{
			renderer.Begin();
			renderer.SetColor(LoColorConstants.White);
			renderer.SetTextureEnable(true);
			renderer.SetColorKeyEnable(true);
			// Draws two mono text lines, the second 16 pixels lower; each count is padded to width
			// 2.
			LoFontTexture.DrawTextMono(renderer, fontAtlasTexture, x, y, string.Format("Playing: {0,2}/{1,2}", TotalPlaying, MaxPlaying));
			LoFontTexture.DrawTextMono(renderer, fontAtlasTexture, x, y + 16, string.Format("Low: {0,2} High: {1,2} Always: {2,2}", LowPriorityPlaying, HighPriorityPlaying, AlwaysPriorityPlaying));
			renderer.End();
		}
	}

	/***************************************/
	/***************************************/
	class PlayingSound
	{
		/// <summary>
		/// One active player. Play compares Priority when choosing a sound to steal.
		/// </summary>
		public LoSound Sound;
		public Priority Priority;
		public SoundPlayer SoundPlayer;
	}

	/***************************************/
	/***************************************/
	public class SoundSystemPsm : LoSoundSystemInterface
	{
		private List<LoSound> m_sounds;
		/// <summary>
		/// Playing sounds in start order. Play appends to the end, so index 0 is the oldest; a
		/// recycled player also moves to the end.
		/// </summary>
		private List<PlayingSound> m_playingSounds;
		/// <summary>
		/// Scratch copy, so players can be removed from m_playingSounds while it is being iterated.
		/// </summary>
		private List<PlayingSound> m_workPlayingSounds;
		/// <summary>
		/// Volume applied to every new or recycled player, kept in the range 0 to 1.
		/// </summary>
		private float m_volume;

		//-------------------------------
		// Constructor
		//-------------------------------
		public SoundSystemPsm(LoSoundSystemParams initialiser)
		{
			m_sounds = new List<LoSound>();
			m_playingSounds = new List<PlayingSound>(initialiser.MaxPlaying);
			m_workPlayingSounds = new List<PlayingSound>(initialiser.MaxPlaying);
			m_volume = 1.0f;

			Metrics = new LoSoundSystemMetrics();

			MaxPlaying = initialiser.MaxPlaying;
		}

		//-------------------------------
		// Metrics
		//-------------------------------
		public LoSoundSystemMetrics Metrics
		{
			get;
			private set;
		}

		//-------------------------------
		// MaxPlaying
		//-------------------------------
		public int MaxPlaying
		{
			get;
			private set;
		}

		//-------------------------------
		// Initialise
		//-------------------------------
		public void Initialise()
		{
		}

		//-------------------------------
		// Shutdown
		//-------------------------------
		public void Shutdown()
		{
			// Every player is stopped and disposed before the sounds they play are unloaded.
			foreach (PlayingSound playingSound in m_playingSounds)
			{
				playingSound.SoundPlayer.Stop();
				playingSound.SoundPlayer.Dispose();
				playingSound.SoundPlayer = null;
				playingSound.Sound = null;
			}
			m_playingSounds.Clear();
			m_workPlayingSounds.Clear();

			// Copied because UnloadSound removes from m_sounds.
			List<LoSound> sounds = new List<LoSound>(m_sounds);
			foreach (LoSound sound in sounds)
			{
				UnloadSound(sound);
			}
		}

		//-------------------------------
		// Update
		//-------------------------------
		public void Update()
		{
			// The metrics are rebuilt from scratch on each call, so they count only the players
			// still running after pruning.
			Metrics.Reset();
			Metrics.MaxPlaying = MaxPlaying;

			// Prune out finished sounds
			m_workPlayingSounds.Clear();
			m_workPlayingSounds.AddRange(m_playingSounds);
			foreach (PlayingSound playingSound in m_workPlayingSounds)
			{
				// A stopped player is disposed here, and this is where a finished sound frees its
				// slot toward MaxPlaying.
				if (playingSound.SoundPlayer.Status == SoundStatus.Stopped)
				{
					// Stop
					playingSound.SoundPlayer.Stop();
					playingSound.SoundPlayer.Dispose();
					playingSound.SoundPlayer = null;
					playingSound.Sound = null;
					m_playingSounds.Remove(playingSound);
				}
				else
				{
					// Update metrics
					++Metrics.TotalPlaying;
					if (playingSound.Priority == Priority.Low)
					{
						++Metrics.LowPriorityPlaying;
					}
					else if (playingSound.Priority == Priority.High)
					{
						++Metrics.HighPriorityPlaying;
					}
					else if (playingSound.Priority == Priority.Always)
					{
						++Metrics.AlwaysPriorityPlaying;
					}
				}
			}
		}

		//-------------------------------
		// LoadSound
		//-------------------------------
		public LoSound LoadSound(byte[] fileImage)
		{
			LoSound sound = new LoSound();
			// The Sound is built from the full file bytes. Listing it in m_sounds lets Shutdown
			// release it later.
			sound.m_sound = new Sound(fileImage);
			m_sounds.Add(sound);
			return sound;
		}

		//-------------------------------
		// UnloadSound
		//-------------------------------
		public void UnloadSound(LoSound sound)
		{
			if (sound != null)
			{
				m_workPlayingSounds.Clear();
				m_workPlayingSounds.AddRange(m_playingSounds);
				// Any player still using this sound is stopped and disposed before the Sound
				// itself is disposed.
				foreach (PlayingSound playingSound in m_workPlayingSounds)
				{
					// Kill if sound is being used
					if (playingSound.Sound == sound)
					{
						RemovePlayingSound(playingSound);
					}
				}

				// Release sound resources
				if (sound.m_sound != null)
				{
					sound.m_sound.Dispose();
					sound.m_sound = null;
				}

				m_sounds.Remove(sound);
			}
		}

		//-------------------------------
		// SetVolume
		//-------------------------------
		public void SetVolume(float volume)
		{
			// The value is clamped to the range 0 to 1; for example, 1.5 becomes 1.0 and -0.2
			// becomes 0.0. It applies at once to every current player.
			m_volume = Math.Max(0.0f, Math.Min(1.0f, volume));
			foreach (PlayingSound playingSound in m_playingSounds)
			{
				playingSound.SoundPlayer.Volume = m_volume;
			}
		}

		//-------------------------------
		// RemoveOrRecyclePlayingSound
		//-------------------------------
		private bool RemoveOrRecyclePlayingSound(PlayingSound oldPlayingSound, LoSound newSound)
		{
			// When the victim plays the same sound, its player is only stopped and taken out of
			// the list, and true tells Play to restart that player. Otherwise the player is fully
			// disposed, and false tells Play to create a new one.
			if (oldPlayingSound.Sound == newSound)
			{
				// Recycle old
				m_playingSounds.Remove(oldPlayingSound);
				oldPlayingSound.SoundPlayer.Stop();
				return true;
			}
			else
			{
				// Stop old
				RemovePlayingSound(oldPlayingSound);
				return false;
			}	
		}

		//-------------------------------
		// RemovePlayingSound
		//-------------------------------
		private void RemovePlayingSound(PlayingSound playingSound)
		{
			m_playingSounds.Remove(playingSound);
			playingSound.SoundPlayer.Stop();
			playingSound.SoundPlayer.Dispose();
			playingSound.SoundPlayer = null;
			playingSound.Sound = null;
		}
		
		//-------------------------------
		// ReallyPlaySound
		//-------------------------------
		private void ReallyPlaySound(LoSound sound, Priority priority)
		{
			// Play new sound
			PlayingSound playingSound = new PlayingSound();
			playingSound.Sound = sound;
			playingSound.Priority = priority;
			// Each play gets its own player from the loaded Sound. Appending keeps the list in
			// start order.
			playingSound.SoundPlayer = sound.m_sound.CreatePlayer();
			playingSound.SoundPlayer.Volume = m_volume;
			playingSound.SoundPlayer.Play();
			m_playingSounds.Add(playingSound);
		}

		//-------------------------------
		// Play
		//-------------------------------
		public void Play(LoSound sound, Priority priority, StealOption steal)
		{
			// Below the cap the sound always plays. At the cap, one playing sound must be stolen,
			// or the request is dropped.
			if (m_playingSounds.Count < MaxPlaying)
			{
				// Play the sound
				ReallyPlaySound(sound, priority);
			}
			else
			{
				// Make sound, steal one
				PlayingSound lowestPriority = null;
				PlayingSound newest = null;
				Priority priorityFound = Priority.Always;
				// Only sounds with a priority no higher than the request are candidates.
				// lowestPriority ends as the earliest-started sound at the lowest level found, and
				// newest as the latest-started at that level. For example, with [High a, Low b,
				// Low c, High d] and a High request, lowestPriority is b and newest is c.
				for (int i = 0; i < m_playingSounds.Count; ++i)
				{
					PlayingSound playingSound = m_playingSounds[i];
					if (playingSound.Priority <= priority)
					{
						if (lowestPriority == null)
						{
							lowestPriority = playingSound;
						}
						
						if (newest == null)
						{
							newest = playingSound;
						}
						
						if (playingSound.Priority < priorityFound)
						{
							priorityFound = playingSound.Priority;
							lowestPriority = playingSound;
							newest = playingSound;
						}
						else if (playingSound.Priority == priorityFound)
						{
							newest = playingSound;
						}
					}
				}

				PlayingSound toSteal = null;
				// Droppable steals only a strictly lower-priority sound, except that an Always
				// request takes the lowest candidate even at equal priority. Oldest takes
				// lowestPriority whenever any candidate exists, and Newest takes newest.
				if (steal == StealOption.Droppable)
				{
					if (lowestPriority != null)
					{
						// case: steal anyway in the case of "Always"
						if (lowestPriority.Priority < priority || priority == Priority.Always)
						{
							toSteal = lowestPriority;
						}
					}
				}
				else if (steal == StealOption.Newest)
				{
					if (newest != null)
					{
						toSteal = newest;
					}
				}
				else if (steal == StealOption.Oldest)
				{
					if (lowestPriority != null)
					{
						toSteal = lowestPriority;
					}
				}

				// If nothing was chosen, the new sound does not play.
				if (toSteal != null)
				{
					// Try to recycle
					bool freshSoundBuffer = RemoveOrRecyclePlayingSound(toSteal, sound);
					if (freshSoundBuffer)
					{
						// The recycled player takes the new priority, rejoins the end of the list
						// and restarts at the current volume.
						PlayingSound playingSound = toSteal;
						playingSound.Priority = priority;
						m_playingSounds.Add(playingSound);

						playingSound.SoundPlayer.Volume = m_volume;
						playingSound.SoundPlayer.Play();
					}
					else
					{
						ReallyPlaySound(sound, priority);
					}
				}
			}
		}
	}
}
