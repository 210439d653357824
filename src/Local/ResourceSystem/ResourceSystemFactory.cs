/*
 * Creates a ResourceSystem that is already initialised and returns it through its interface.
 * Destroy shuts one down, and ignores any IResourceSystem that is not this implementation.
 */
using Local.Renderer;
using Local.Sounds;

namespace Local.ResourceSystem
{
	public class ResourceSystemFactory
	{
		public static IResourceSystem CreateResourceSystem(LoRendererInterface renderer, LoSoundSystemInterface soundSystem)
		{
			ResourceSystem self = new ResourceSystem();
			self.Initialise(renderer, soundSystem);
			return self;
		}

		public static void DestroyResourceSystem(IResourceSystem resourceSystem)
		{
			ResourceSystem self = resourceSystem as ResourceSystem;
			if (self != null)
			{
				self.Shutdown();
			}
		}
	}
}
