/*
 * Tracks one texture request: its file, its measured size, the request and load times, and, while
 * loading, the open stream and the buffer being filled chunk by chunk. Texture holds the renderer
 * texture once loaded, and the key is the filename.
 */
using Local.Renderer;
using System.IO;

namespace Local.ResourceSystem
{
	/// <summary>
	/// TextureResource
	/// </summary>
	internal class TextureResource : IResource
	{
		internal string Filename;
		internal long FileSize;
		internal long RequestStartedAt;
		internal long LoadingStartedAt;
		internal FileStream Stream;
		internal byte[] FileImage;
		internal LoTexture Texture;

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public ResourceStatus Status { get; internal set; }

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public T GetResource<T>() where T : class
		{
			// Null until the load succeeds, or when T does not match the texture type.
			return Texture as T;
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public string GetKey()
		{
			// Matches the filename key used by RequestTexture and DestroyTextureResource.
			return Filename;
		}
	}
}
