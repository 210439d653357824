/*
 * Resources are requested by filename, fonts also by size and weight, and come back as IResource
 * handles whose Status says whether the data is loading, loaded, unloaded or failed. Each kind has
 * its own Release call, and the full system adds byte counters and a per-frame Update.
 */
namespace Local.ResourceSystem
{
	public enum ResourceStatus
	{
		Loading = 0,
		Loaded = 1,
		Unloaded = 2,
		Error = 3,
	} // enum ResourceStatus

	public interface IResource
	{
		ResourceStatus Status { get; }

		T GetResource<T>() where T : class;
		string GetKey();
	} // interface IResource

	public interface IResourceProvider
	{
		IResource RequestTexture(string filename);
		IResource RequestFont(string filename, int fontSize, bool bold);
		IResource RequestSound(string filename);
		void ReleaseTexture(IResource resource);
		void ReleaseFont(IResource resource);
		void ReleaseSound(IResource resource);
	} // interface IResourceProvider

	public interface IResourceSystem : IResourceProvider
	{
		long BytesRequested { get; }
		long BytesRead { get; }

		void ResetMetrics();
		void Update();
	} // interface IResourceSystem
} // namespace Local.ResourceSystem
