// Stand-in for UnityEngine.ParticleSystem (engine): a looping effect that plays from Play to Stop (nothing is drawn).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private bool playing;

		/// <summary>Seconds of one cycle.</summary>
		public float duration { get; set; } = 5f;

		public bool isPlaying
		{
			get { return playing; }
		}

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
