/*
 * The sound system loads sounds from an in-memory file image and plays them with a priority and a
 * steal option, which default to Low and Oldest when omitted.
 */
namespace Local.Sounds
{
	public enum Priority
	{
		Low = 0,
		High = 1,
		Always = 2,
	} // enum Priority

	public enum StealOption
	{
		Droppable = 0,
		Newest = 1,
		Oldest = 2,
	} // enum StealOption

	public interface LoSoundSystemInterface
	{
		LoSoundSystemMetrics Metrics { get; }

		void Initialise();
		void Shutdown();
		void Update();
		LoSound LoadSound(byte[] fileImage);
		void UnloadSound(LoSound sound);
		void SetVolume(float volume);
		void Play(LoSound sound, Priority priority = Priority.Low, StealOption steal = StealOption.Oldest);
	} // interface LoSoundSystemInterface
} // namespace Local.Sounds
