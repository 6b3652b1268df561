// Stand-in for UnityEngine.AnimationState (engine): one clip's playback in an Animation: time, speed, playing.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Time runs with the game's (scaled) time from when the state was played. A state played past
	/// its end (or back past 0) stops and rewinds to 0, as a clip of the default wrap mode does.
	/// </summary>
	public sealed class AnimationState
	{
		private float baseTime;
		private float anchor;
		private float rate = 1f;
		private bool on;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public float time
		{
			get
			{
				Settle();
				return Current;
			}
			set
			{
				Settle();
				baseTime = value;
				anchor = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public float speed
		{
			get { return rate; }
			set
			{
				float now = time;
				baseTime = now;
				anchor = Math.Max(anchor, Time.time);
				rate = value;
			}
		}

		/// <summary>Whether the state is playing.</summary>
		public bool enabled
		{
			get
			{
				Settle();
				return on;
			}
			set
			{
				if (value)
				{
					Play(0f);
				}
				else
				{
					Settle();
					baseTime = Current;
					on = false;
				}
			}
		}

		private float Current
		{
			get { return on ? baseTime + Math.Max(0f, Time.time - anchor) * rate : baseTime; }
		}

		/// <summary>Plays on from the current time, after a delay (for PlayQueued); a playing state goes on as it is.</summary>
		internal void Play(float delay)
		{
			Settle();
			if (!on)
			{
				on = true;
				anchor = Time.time + delay;
			}
		}

		/// <summary>Seconds of game time until the state ends (infinite at speed 0).</summary>
		internal float Remaining
		{
			get
			{
				if (!enabled)
				{
					return 0f;
				}
				float delay = Math.Max(0f, anchor - Time.time);
				if (rate > 0f)
				{
					return delay + (length - Current) / rate;
				}
				return rate < 0f ? delay + Current / -rate : float.PositiveInfinity;
			}
		}

		internal void Stop()
		{
			on = false;
			baseTime = 0f;
		}

		private void Settle()
		{
			if (on && ((rate > 0f && Current >= length) || (rate < 0f && Current <= 0f)))
			{
				Stop();
			}
		}
	}
}
