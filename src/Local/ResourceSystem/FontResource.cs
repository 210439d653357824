/*
 * Holds one font request for the resource system: the file name, the size and weight asked for,
 * load timestamps, and the renderer font once it has loaded. Its key combines file, size and
 * weight, so one file can back several entries.
 */
using Local.Renderer;

namespace Local.ResourceSystem
{
	/// <summary>
	/// FontResource
	/// </summary>
	internal class FontResource : IResource
	{
		internal string Filename;
		internal long FileSize;
		internal long RequestStartedAt;
		internal long LoadingStartedAt;
		internal LoFont Font;
		internal int FontSize;
		internal bool FontWeightBold;

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public ResourceStatus Status { get; internal set; }

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public T GetResource<T>() where T : class
		{
			// Null until the load succeeds, or when T is not the font's type.
			return Font as T;
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public string GetKey()
		{
			// Must give the same key RequestFont stored the entry under, because
			// DestroyFontResource removes the entry by it.
			return ResourceSystem.MakeFontResourceKey(Filename, FontSize, FontWeightBold);
		}
	}
}
