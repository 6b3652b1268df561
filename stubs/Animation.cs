// Stand-in for UnityEngine.Animation (engine): named clips and their states; playing lasts the clip's length of game time.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		// Which Animation owns each clip list: a copied component (Instantiate) shares its source's
		// list at first, and then takes a copy of its own and fresh states built from the same clips.
		private static readonly ConditionalWeakTable<List<KeyValuePair<string, AnimationClip>>, Animation> owners =
			new ConditionalWeakTable<List<KeyValuePair<string, AnimationClip>>, Animation>();

		private AnimationClip defaultClip;
		private List<KeyValuePair<string, AnimationClip>> clips = new List<KeyValuePair<string, AnimationClip>>();
		private List<AnimationState> states;

		public bool playAutomatically { get; set; } = true;

		/// <summary>The default clip; it is also added as a state under its own name.</summary>
		public AnimationClip clip
		{
			get { return defaultClip; }
			set
			{
				defaultClip = value;
				if (value != null && this[value.name] == null)
				{
					AddClip(value, value.name);
				}
			}
		}

		private List<AnimationState> States
		{
			get
			{
				Animation owner;
				if (!owners.TryGetValue(clips, out owner) || !ReferenceEquals(owner, this))
				{
					if (!ReferenceEquals(owner, null))
					{
						clips = new List<KeyValuePair<string, AnimationClip>>(clips);
					}
					owners.Add(clips, this);
					states = new List<AnimationState>();
					foreach (KeyValuePair<string, AnimationClip> entry in clips)
					{
						states.Add(new AnimationState(entry.Value, entry.Key));
					}
				}
				return states;
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in States)
				{
					if (state.name == name)
					{
						return state;
					}
				}
				return null;
			}
		}

		/// <summary>Adds a clip under a name; a clip already under that name is replaced.</summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			List<AnimationState> states = States;
			int index = clips.FindIndex(e => e.Key == newName);
			AnimationState state = new AnimationState(clip, newName);
			if (index >= 0)
			{
				clips[index] = new KeyValuePair<string, AnimationClip>(newName, clip);
				states[states.FindIndex(s => s.name == newName)] = state;
			}
			else
			{
				clips.Add(new KeyValuePair<string, AnimationClip>(newName, clip));
				states.Add(state);
			}
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = this[name];
			return state != null ? state.clip : null;
		}

		/// <summary>Plays the default clip.</summary>
		public bool Play()
		{
			return defaultClip != null && Play(defaultClip.name);
		}

		/// <summary>Plays the named state (on from its current time) and stops the others.</summary>
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState state in States)
			{
				if (state != target)
				{
					state.Stop();
				}
			}
			target.Play(0f);
			return true;
		}

		/// <summary>Plays the named state from its start once every playing state has ended.</summary>
		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return null;
			}
			float wait = 0f;
			foreach (AnimationState state in States)
			{
				if (state != target)
				{
					wait = Mathf.Max(wait, state.Remaining);
				}
			}
			if (!target.enabled)
			{
				target.time = 0f;
				target.Play(wait);
			}
			return target;
		}

		/// <summary>Stops every state and rewinds it.</summary>
		public void Stop()
		{
			foreach (AnimationState state in States)
			{
				state.Stop();
			}
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.Stop();
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in States)
				{
					if (state.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		/// <summary>Samples the playing states at their current times.</summary>
		public void Sample()
		{
			foreach (AnimationState state in States)
			{
				if (state.enabled && state.clip != null)
				{
					state.clip.Sample(gameObject, state.time);
				}
			}
		}

		/// <summary>Enumerates the states.</summary>
		public IEnumerator GetEnumerator()
		{
			return States.ToArray().GetEnumerator();
		}
	}
}
