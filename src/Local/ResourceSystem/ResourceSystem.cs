/*
 * Loads textures, sounds and fonts in small time slices on the caller's thread. A Request call
 * registers an entry in a per-type dictionary and, for new or failed entries, checks the file and
 * queues it. Update then runs passes of UpdateOnce until all loaders are idle or 50 ms have
 * passed; each pass moves one queued item per type to current and advances it. Textures and sounds
 * are read in 32 KB chunks over several passes before the bytes go to the renderer or the sound
 * system, while a font loads in one call. Initialise must run first, and Shutdown destroys every
 * entry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using Sce.PlayStation.Core.Audio;
using Local.Renderer;
using Local.Sounds;

namespace Local.ResourceSystem
{
	/// <summary>
	/// ResourceSystem
	/// </summary>
	internal class ResourceSystem : IResourceSystem, IResourceProvider
	{
		/// <summary>
		/// Time budget for one Update call, in milliseconds. It is checked only after a full pass,
		/// so a single slow pass can run past it.
		/// </summary>
		private const long c_allowedMillis = 50;
		/// <summary>
		/// Largest number of bytes copied from a file in one pass.
		/// </summary>
		private const int c_readSize = 32768;

		/// <summary>
		/// Started in Initialise and left running. It gives Update its budget clock and supplies
		/// the request and loading timestamps stored on entries.
		/// </summary>
		private Stopwatch m_timer;
		private LoRendererInterface m_renderer;
		private LoSoundSystemInterface m_soundSystem;

		/// <summary>
		/// Texture entries keyed by filename. An entry stays here from its first request until it
		/// is released or the system shuts down.
		/// </summary>
		private Dictionary<string, TextureResource> m_textures;
		/// <summary>
		/// FIFO of textures waiting to load. Only the head moves to m_currentTextureLoad, and only
		/// when that field is null.
		/// </summary>
		private List<TextureResource> m_queuedTextureLoads;
		/// <summary>
		/// The single texture being streamed in, or null when idle. It is cleared on completion,
		/// failure or destroy, so the next queued texture can start.
		/// </summary>
		private TextureResource m_currentTextureLoad;

		/// <summary>
		/// Same layout as the texture fields, applied to sounds.
		/// </summary>
		private Dictionary<string, SoundResource> m_sounds;
		private List<SoundResource> m_queuedSoundLoads;
		private SoundResource m_currentSoundLoad;

		/// <summary>
		/// Font entries keyed by MakeFontResourceKey, so the same file at another size or weight is
		/// a separate entry.
		/// </summary>
		private Dictionary<string, FontResource> m_fonts;
		private List<FontResource> m_queuedFontLoads;
		private FontResource m_currentFontLoad;
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		internal ResourceSystem()
		{
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		internal void Initialise(LoRendererInterface renderer, LoSoundSystemInterface soundSystem)
		{
			// All stored times are this stopwatch's elapsed milliseconds since Initialise.
			m_timer = new Stopwatch();
			m_timer.Start();

			m_renderer = renderer;
			m_soundSystem = soundSystem;

			m_textures = new Dictionary<string, TextureResource>();
			m_queuedTextureLoads = new List<TextureResource>();
			m_currentTextureLoad = null;
			
			m_sounds = new Dictionary<string, SoundResource>();
			m_queuedSoundLoads = new List<SoundResource>();
			m_currentSoundLoad = null;

			m_fonts = new Dictionary<string, FontResource>();
			m_queuedFontLoads = new List<FontResource>();
			m_currentFontLoad = null;
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		internal void Shutdown()
		{
			m_timer = null;
			
			// free textures
			List<TextureResource> textures = new List<TextureResource>(m_textures.Values);
			// Values is copied first because DestroyTextureResource removes from m_textures while
			// this loop runs.
			foreach (TextureResource t in textures)
			{
				DestroyTextureResource(t);
			}
			// Once the collections are nulled, Initialise must run again before any other call.
			m_textures = null;
			m_queuedTextureLoads = null;
			m_currentTextureLoad = null;
			
			// free sounds
			List<SoundResource> sounds = new List<SoundResource>(m_sounds.Values);
			// Copied for the same reason: destroying a sound removes it from the dictionary.
			foreach (SoundResource s in sounds)
			{
				DestroySoundResource(s);
			}
			m_sounds = null;
			m_queuedSoundLoads = null;
			m_currentSoundLoad = null;

			// free fonts
			List<FontResource> fonts = new List<FontResource>(m_fonts.Values);
			// Copied for the same reason as the textures and sounds above.
			foreach (FontResource f in fonts)
			{
				DestroyFontResource(f);
			}
			m_fonts = null;
			m_queuedFontLoads = null;
			m_currentFontLoad = null;
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public long BytesRequested { get; private set; }
		/// <summary>
		/// BytesRequested grows by each file size when the file is enqueued. BytesRead grows by
		/// each chunk, or by a whole font, as loading proceeds. Comparing the two shows load
		/// progress until ResetMetrics zeroes both.
		/// </summary>
		public long BytesRead { get; private set; }

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public void ResetMetrics()
		{
			BytesRequested = 0;
			BytesRead = 0;
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private void ReadStream(Stream stream, byte[] buffer)
		{
			// Each chunk is written into the file image at the offset equal to the stream
			// position, so the chunks land in order. For example, a 100000-byte file is read as
			// 32768, 32768, 32768 and 1696 bytes over four passes.
			int bytesLeft = (int)(stream.Length - stream.Position);
			int bytesToRead = Math.Min(bytesLeft, c_readSize);
			stream.Read(buffer, (int)stream.Position, bytesToRead);
			BytesRead += bytesToRead;
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private bool UpdateOnce()
		{
			// Process queued texture loads
			if (m_queuedTextureLoads.Count != 0 && m_currentTextureLoad == null)
			{
				// Only one load per type is in flight; the next queued item starts only after the
				// current one is cleared.
				m_currentTextureLoad = m_queuedTextureLoads[0];
				m_queuedTextureLoads.RemoveAt(0);
			}

			// Process queued sound loads
			if (m_queuedSoundLoads.Count != 0 && m_currentSoundLoad == null)
			{
				m_currentSoundLoad = m_queuedSoundLoads[0];
				m_queuedSoundLoads.RemoveAt(0);
			}

			// Process queued font loads
			if (m_queuedFontLoads.Count != 0 && m_currentFontLoad == null)
			{
				m_currentFontLoad = m_queuedFontLoads[0];
				m_queuedFontLoads.RemoveAt(0);
			}
			
			// Top level update lets us batch requests efficiently: each kind advances every pass
			bool busy =
				UpdateLoadTextureResource(m_currentTextureLoad) |
				UpdateLoadSoundResource(m_currentSoundLoad) |
				UpdateLoadFontResource(m_currentFontLoad);
			// The non-short-circuit | runs all three loaders on every pass; with ||, a busy
			// texture would stall sounds and fonts. The result is true if any loader did work.
			return busy;
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public void Update()
		{
			long startTime = m_timer.ElapsedMilliseconds;

			bool busy;
			// At least one pass always runs. More passes follow while work remains and less than
			// 50 ms has passed since entry; for example, a large texture advances one 32 KB chunk
			// per pass until it finishes or the budget runs out.
			do
			{
				busy = UpdateOnce();
			}
			while(busy && (m_timer.ElapsedMilliseconds - startTime) < c_allowedMillis);
		}
		
		//--------------------------------------------------------------
		//
		// FONT METHODS
		//
		//--------------------------------------------------------------
		public IResource RequestFont(string filename, int fontSize, bool bold)
		{
			FontResource resource = null;
			// The key folds size and weight into the name; for example, "menu.ttf", 24, true gives
			// "menu.ttf:24:True".
			string key = MakeFontResourceKey(filename, fontSize, bold);

			if (!m_fonts.ContainsKey(key))
			{
				resource = CreateFontResource(filename, fontSize, bold);
			}
			else
			{
				resource = m_fonts[key];
			}
			
			// New and failed entries are queued, so requesting again retries a failed load.
			// Entries that are loading or loaded come back unchanged. Every call returns the
			// shared entry, whose Status callers poll.
			switch (resource.Status)
			{
				case ResourceStatus.Unloaded :
				case ResourceStatus.Error :
				{
						EnqueueFontResource(resource);
						break;
				}
				case ResourceStatus.Loading :
				case ResourceStatus.Loaded :
				{
					break;
				}
			}
			
			return resource;
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public void ReleaseFont(IResource resource)
		{
			// Anything that is not a FontResource is ignored. No request count is kept, so one
			// release unloads the entry for every holder.
			if (resource as FontResource != null)
			{
				DestroyFontResource(resource as FontResource);
			}
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		internal static string MakeFontResourceKey(string filename, int fontSize, bool fontWeightBold)
		{
			return filename + ":" + fontSize + ":" + fontWeightBold;
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private static string GetStorageFilename(FontResource resource)
		{
			// A null or empty name passes through unchanged, so EnqueueFontResource can tell a
			// missing name from a path. Any other name is placed under the application's font
			// folder.
			if (string.IsNullOrEmpty(resource.Filename))
			{
				return resource.Filename;
			}
			else
			{
				return string.Format("/Application/resources/fonts/{0}", resource.Filename);
			}
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private FontResource CreateFontResource(string filename, int fontSize, bool fontWeightBold)
		{
			FontResource resource = new FontResource();
			
			resource.Status = ResourceStatus.Unloaded;
			resource.Filename = filename;
			// -1 means the size has not been measured yet; EnqueueFontResource sets it.
			resource.FileSize = -1;
			resource.Font = null;
			resource.FontSize = fontSize;
			resource.FontWeightBold = fontWeightBold;
			
			// Dictionary.Add throws on a duplicate key, so callers must check ContainsKey first,
			// as RequestFont does.
			m_fonts.Add(MakeFontResourceKey(filename, fontSize, fontWeightBold), resource);
			
			return resource;
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private void DestroyFontResource(FontResource resource)
		{
			// The entry is detached from the current slot and the queue first, so UpdateOnce never
			// advances an entry that has left the dictionary.
			if (m_currentFontLoad == resource)
			{
				m_currentFontLoad = null;
			}
			m_queuedFontLoads.Remove(resource);
			
			// Removed by GetKey, which must match the key RequestFont used when storing it.
			m_fonts.Remove(resource.GetKey());
			
			if (resource.Font != null)
			{
				m_renderer.UnloadFont(resource.Font);
				resource.Font = null;
			}
			
			// A holder that still has this object sees Unloaded. Requesting the same key later
			// creates a fresh entry.
			resource.Status = ResourceStatus.Unloaded;
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private void EnqueueFontResource(FontResource resource)
		{
			try
			{
				// Allow zero-length (missing) resource filenames
				string pathAndFilename = GetStorageFilename(resource);
				
				// A null or empty name skips the file check: the entry is queued with size 0, and
				// the renderer receives the name as given.
				if (!string.IsNullOrEmpty(pathAndFilename))
				{
					FileInfo info = new FileInfo(pathAndFilename);
					if (info.Exists)
					{
						resource.FileSize = info.Length;

						// Don't count size if we already have resource or one in the queue
						bool counted = false;
						// Several entries can share one file at different sizes or weights. The
						// file's bytes are added to BytesRequested only if no entry for the same
						// file is already loaded or queued. This entry is still Unloaded or Error
						// at this point, so it never matches itself.
						foreach (FontResource t in m_fonts.Values)
						{
							if (t.Filename.Equals(resource.Filename) && t.Status == ResourceStatus.Loaded)
							{
								counted = true;
							}
						}
						foreach (FontResource t in m_queuedFontLoads)
						{
							if (t.Filename.Equals(resource.Filename))
							{
								counted = true;
							}
						}
						if (!counted)
						{
							BytesRequested += resource.FileSize;
						}
						
						// Loading is set at enqueue time, before any work starts, so a repeat
						// request in the meantime does not queue the entry twice.
						resource.Status = ResourceStatus.Loading;
						resource.RequestStartedAt = m_timer.ElapsedMilliseconds;
						m_queuedFontLoads.Add(resource);
					}
					else
					{
						// A missing file goes straight to Error without being queued; the next
						// request checks the file again.
						LoLog.WriteLine("File not found: \"{0}\"", info.FullName);
						resource.Status = ResourceStatus.Error;
					}
				}
				else
				{
					resource.FileSize = 0;
					resource.Status = ResourceStatus.Loading;
					m_queuedFontLoads.Add(resource);					
				}
			}
			catch (System.Exception ex)
			{
				LoLog.WriteLine("Exception using FileInfo");
				LoLog.WriteLine(ex);
				resource.Status = ResourceStatus.Error;
			}
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private bool UpdateLoadFontResource(FontResource resource)
		{
			bool busy = false;
			if (resource != null && resource.Status == ResourceStatus.Loading)
			{
				busy = true;
				try
				{
					// A font loads in one synchronous call within a single pass rather than in
					// chunks, and its whole file size counts as read at once.
					resource.LoadingStartedAt = m_timer.ElapsedMilliseconds;

					resource.Font = m_renderer.LoadFont(GetStorageFilename(resource), resource.FontSize, resource.FontWeightBold);
					BytesRead += resource.FileSize;

					if (resource.Font != null)
					{
						resource.Status = ResourceStatus.Loaded;
					}
					else
					{
						LoLog.WriteLine("Failed to load resource \"{0}\"", resource.Filename);
						resource.Status = ResourceStatus.Error;
					}
					// The current slot is cleared on success and on a null font alike, so the next
					// queued font starts on the following pass.
					m_currentFontLoad = null;
				}
				catch (System.Exception e)
				{
					LoLog.WriteLine("Exception loading resource \"{0}\"", resource.Filename);
					LoLog.WriteLine(e);
					resource.Status = ResourceStatus.Error;
					m_currentFontLoad = null;
				}
			}
			return busy;
		}

		//--------------------------------------------------------------
		//
		// SOUND METHODS
		//
		//--------------------------------------------------------------
		public IResource RequestSound(string filename)
		{
			SoundResource resource = null;
			// Sounds are keyed by filename alone; the state handling below matches RequestFont.
			if (!m_sounds.ContainsKey(filename))
			{
				resource = CreateSoundResource(filename);
			}
			else
			{
				resource = m_sounds[filename];
			}
			
			switch (resource.Status)
			{
				case ResourceStatus.Unloaded :
				case ResourceStatus.Error :
				{
						EnqueueSoundResource(resource);
						break;
				}
				case ResourceStatus.Loading :
				case ResourceStatus.Loaded :
				{
					break;
				}
			}
			
			return resource;
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public void ReleaseSound(IResource resource)
		{
			// Non-sound resources are ignored; one release unloads the entry for every holder.
			if (resource as SoundResource != null)
			{
				DestroySoundResource(resource as SoundResource);
			}
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private static string GetStorageFilename(SoundResource resource)
		{
			return string.Format("/Application/resources/sounds/{0}", resource.Filename);
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private SoundResource CreateSoundResource(string filename)
		{
			SoundResource resource = new SoundResource();
			
			resource.Status = ResourceStatus.Unloaded;
			resource.Filename = filename;
			resource.FileSize = -1;
			resource.Stream = null;
			resource.FileImage = null;
			resource.Sound = null;
			
			m_sounds.Add(resource.Filename, resource);
			
			return resource;
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private void DestroySoundResource(SoundResource resource)
		{
			if (m_currentSoundLoad == resource)
			{
				m_currentSoundLoad = null;
			}
			m_queuedSoundLoads.Remove(resource);
			
			// The sound object is unloaded before the stream is closed. A close that fails is only
			// logged, so the release still completes.
			m_sounds.Remove(resource.Filename);
			
			if (resource.Sound != null)
			{
				m_soundSystem.UnloadSound(resource.Sound);
				resource.Sound = null;
			}
			
			resource.Status = ResourceStatus.Unloaded;
			resource.FileImage = null;
			try
			{
				if (resource.Stream != null)
				{
					resource.Stream.Close();
					resource.Stream.Dispose();
					resource.Stream = null;
				}
			}
			catch (System.Exception ex)
			{
				LoLog.WriteLine("Exception using Stream");
				LoLog.WriteLine(ex);
			}
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private void EnqueueSoundResource(SoundResource resource)
		{
			try
			{
				FileInfo info = new FileInfo(GetStorageFilename(resource));
				if (info.Exists)
				{
					resource.FileSize = info.Length;
					// Every enqueue adds the full file size, including a retry after an error.
					BytesRequested += resource.FileSize;
					
					resource.Status = ResourceStatus.Loading;
					resource.RequestStartedAt = m_timer.ElapsedMilliseconds;
					m_queuedSoundLoads.Add(resource);
				}
				else
				{
					LoLog.WriteLine("File not found: \"{0}\"", info.FullName);
					resource.Status = ResourceStatus.Error;
				}
			}
			catch (System.Exception ex)
			{
				LoLog.WriteLine("Exception using FileInfo");
				LoLog.WriteLine(ex);
				resource.Status = ResourceStatus.Error;
			}
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private bool UpdateLoadSoundResource(SoundResource resource)
		{
			bool busy = false;
			if (resource != null && resource.Status == ResourceStatus.Loading)
			{
				busy = true;
				try
				{
					// A null stream marks the first pass. The file is opened and a buffer the size
					// of the whole file is allocated; later passes fill it.
					if (resource.Stream == null)
					{
						resource.LoadingStartedAt = m_timer.ElapsedMilliseconds;
						string pathAndFilename = GetStorageFilename(resource);
						resource.Stream = new FileStream(pathAndFilename, FileMode.Open, FileAccess.Read);
						resource.FileImage = new byte[resource.Stream.Length];
					}
					
					ReadStream(resource.Stream, resource.FileImage);

					// Once every byte is read, the file is closed, the image goes to the sound
					// system, and the buffer is dropped whether or not decoding worked.
					if (resource.Stream.Length == resource.Stream.Position)
					{
						resource.Stream.Close();
						resource.Stream.Dispose();
						resource.Stream = null;
						
						resource.Sound = m_soundSystem.LoadSound(resource.FileImage);

						if (resource.Sound != null)
						{
							resource.Status = ResourceStatus.Loaded;
						}
						else
						{
							LoLog.WriteLine("Failed to load resource \"{0}\"", resource.Filename);
							resource.Status = ResourceStatus.Error;
						}
						
						resource.FileImage = null;

						// Clearing the current slot lets UpdateOnce start the next queued sound on
						// the following pass.
						m_currentSoundLoad = null;
					}
				}
				catch (System.Exception ex)
				{
					LoLog.WriteLine("Exception loading resource \"{0}\"", resource.Filename);
					LoLog.WriteLine(ex);
					// Any failure leaves the entry in Error with its stream and buffer released,
					// so a later RequestSound retries from scratch.
					resource.Status = ResourceStatus.Error;
					
					if (resource.Stream != null)
					{
						resource.Stream.Close();
						resource.Stream.Dispose();
						resource.Stream = null;
					}
					
					resource.FileImage = null;
					
					m_currentSoundLoad = null;
				}
			}
			return busy;
		}

		//--------------------------------------------------------------
		//
		// TEXTURE METHODS
		//
		//--------------------------------------------------------------
		public IResource RequestTexture(string filename)
		{
			TextureResource resource = null;
			// Textures are keyed by filename and follow the same request and state flow as sounds.
			if (!m_textures.ContainsKey(filename))
			{
				resource = CreateTextureResource(filename);
			}
			else
			{
				resource = m_textures[filename];
			}
			
			switch (resource.Status)
			{
				case ResourceStatus.Unloaded :
				case ResourceStatus.Error :
				{
						EnqueueTextureResource(resource);
						break;
				}
				case ResourceStatus.Loading :
				case ResourceStatus.Loaded :
				{
					break;
				}
			}
			
			return resource;
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public void ReleaseTexture(IResource resource)
		{
			// Non-texture resources are ignored; one release unloads the entry for every holder.
			if (resource as TextureResource != null)
			{
				DestroyTextureResource(resource as TextureResource);
			}
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private static string GetStorageFilename(TextureResource resource)
		{
			return string.Format("/Application/resources/textures/{0}", resource.Filename);
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private TextureResource CreateTextureResource(string filename)
		{
			TextureResource resource = new TextureResource();
			
			resource.Status = ResourceStatus.Unloaded;
			resource.Filename = filename;
			resource.FileSize = -1;
			resource.Stream = null;
			resource.FileImage = null;
			resource.Texture = null;
			
			m_textures.Add(resource.Filename, resource);
			
			return resource;
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private void DestroyTextureResource(TextureResource resource)
		{
			// The entry is detached from loading first; then its renderer texture and any open
			// stream are released.
			if (m_currentTextureLoad == resource)
			{
				m_currentTextureLoad = null;
			}
			m_queuedTextureLoads.Remove(resource);
			
			m_textures.Remove(resource.Filename);
			
			if (resource.Texture != null)
			{
				m_renderer.UnloadTexture(resource.Texture);
				resource.Texture = null;
			}
			
			resource.Status = ResourceStatus.Unloaded;
			resource.FileImage = null;
			try
			{
				if (resource.Stream != null)
				{
					resource.Stream.Close();
					resource.Stream.Dispose();
					resource.Stream = null;
				}
			}
			catch (System.Exception ex)
			{
				LoLog.WriteLine("Exception using Stream");
				LoLog.WriteLine(ex);
			}
		}
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private void EnqueueTextureResource(TextureResource resource)
		{
			try
			{
				FileInfo info = new FileInfo(GetStorageFilename(resource));
				if (info.Exists)
				{
					resource.FileSize = info.Length;
					// Every enqueue adds the full file size, including a retry after an error.
					BytesRequested += resource.FileSize;

					resource.Status = ResourceStatus.Loading;
					resource.RequestStartedAt = m_timer.ElapsedMilliseconds;
					m_queuedTextureLoads.Add(resource);
				}
				else
				{
					LoLog.WriteLine("File not found: \"{0}\"", info.FullName);
					resource.Status = ResourceStatus.Error;
				}
			}
			catch (System.Exception ex)
			{
				LoLog.WriteLine("Exception using FileInfo");
				LoLog.WriteLine(ex);
				resource.Status = ResourceStatus.Error;
			}
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		private bool UpdateLoadTextureResource(TextureResource resource)
		{
			bool busy = false;
			if (resource != null && resource.Status == ResourceStatus.Loading)
			{
				busy = true;
				try
				{
					// On the first pass the file is opened and a buffer the size of the whole file
					// is allocated; each later pass reads one more chunk into it.
					if (resource.Stream == null)
					{
						resource.LoadingStartedAt = m_timer.ElapsedMilliseconds;
						string pathAndFilename = GetStorageFilename(resource);
						resource.Stream = new FileStream(pathAndFilename, FileMode.Open, FileAccess.Read);
						resource.FileImage = new byte[resource.Stream.Length];
					}
					
					ReadStream(resource.Stream, resource.FileImage);

					if (resource.Stream.Length == resource.Stream.Position)
					{
						resource.Stream.Close();
						resource.Stream.Dispose();
						resource.Stream = null;
						
						// The renderer receives the complete file bytes. A null result counts as a
						// failure, and the buffer is dropped either way.
						resource.Texture = m_renderer.LoadTexture(resource.FileImage);

						if (resource.Texture != null)
						{
							resource.Status = ResourceStatus.Loaded;
						}
						else
						{
							LoLog.WriteLine("Failed to load resource \"{0}\"", resource.Filename);
							resource.Status = ResourceStatus.Error;
						}
						
						resource.FileImage = null;

						m_currentTextureLoad = null;
					}
				}
				catch (System.Exception ex)
				{
					LoLog.WriteLine("Exception loading resource \"{0}\"", resource.Filename);
					LoLog.WriteLine(ex);
					// The entry ends in Error with its stream closed and its buffer freed, and the
					// slot is cleared so the next queued texture can proceed.
					resource.Status = ResourceStatus.Error;
					
					if (resource.Stream != null)
					{
						resource.Stream.Close();
						resource.Stream.Dispose();
						resource.Stream = null;
					}
					
					resource.FileImage = null;

					m_currentTextureLoad = null;
				}
			}
			return busy;
		}
	}
}
