// Stand-in for UnityEngine.AudioListener (engine): the master volume.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;

		// Engine.Reset restores the full volume (hooked once, when the class is first used).
		static AudioListener()
		{
			Engine.Resetting += () => volume = 1f;
		}
	}
}
