/*
 * Tracks one sound request: its file, its measured size, the request and load times, and, while
 * loading, the open stream and the byte buffer being filled. Sound holds the loaded object, and
 * the key is the filename.
 */
using Local.Sounds;
using System.IO;

namespace Local.ResourceSystem
{
	/// <summary>
	/// SoundResource
	/// </summary>
	internal class SoundResource : IResource
	{
		internal string Filename;
		internal long FileSize;
		internal long RequestStartedAt;
		internal long LoadingStartedAt;
		internal FileStream Stream;
		internal byte[] FileImage;
		internal LoSound Sound;

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public ResourceStatus Status { get; internal set; }

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public T GetResource<T>() where T : class
		{
			// Null until the load succeeds, or when T does not match the sound type.
			return Sound as T;
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public string GetKey()
		{
			// Matches the filename key that RequestSound and DestroySoundResource use.
			return Filename;
		}
	}
}
