// Stand-in for UnityEngine.AudioSource (engine): a sound player's clip, volume and playing state (nothing is heard).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A clip plays for its length of real (unscaled) time, or until stopped when it loops.</summary>
	public class AudioSource : Behaviour
	{
		/// <summary>The names of the clips given to PlayClipAtPoint, in order (for the host and tests).</summary>
		public static readonly List<string> PlayedAtPoint = new List<string>();

		private bool playing;
		private float startTime;
		private float pausedAt = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool ignoreListenerVolume { get; set; }

		public bool isPlaying
		{
			get
			{
				if (playing && !loop && (clip == null || Time.realtimeSinceStartup - startTime >= clip.length))
				{
					playing = false;
				}
				return playing;
			}
		}

		/// <summary>Plays the clip from the start, or on from where Pause left it.</summary>
		public void Play()
		{
			startTime = Time.realtimeSinceStartup - (pausedAt >= 0f ? pausedAt : 0f);
			pausedAt = -1f;
			playing = clip != null;
		}

		public void Pause()
		{
			if (isPlaying)
			{
				pausedAt = Time.realtimeSinceStartup - startTime;
				playing = false;
			}
		}

		public void Stop()
		{
			playing = false;
			pausedAt = -1f;
		}

		/// <summary>Plays a clip once at a point; recorded by name in PlayedAtPoint.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			PlayClipAtPoint(clip, position, 1f);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null)
			{
				Debug.LogError("AudioSource.PlayClipAtPoint: the clip is missing");
				return;
			}
			PlayedAtPoint.Add(clip.name);
		}

		// Engine.Reset empties the record (hooked once, when the class is first used).
		static AudioSource()
		{
			Engine.Resetting += () => PlayedAtPoint.Clear();
		}
	}
}
