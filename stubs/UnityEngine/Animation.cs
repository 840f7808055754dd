// Stand-in of the Unity engine: legacy Animation. No clip is sampled: an animation keeps one state
// per name, made when first asked for, with the values set on it, and which state is playing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Loop = 2
	}

	public enum AnimationPlayMode
	{
		Stop = 0
	}

	public sealed class AnimationClip : Object
	{
	}

	public sealed class AnimationState
	{
		public string name;
		public float speed = 1f;
		public float weight;
		public float time;
		public float normalizedTime;
		public float length;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;

		public void AddMixingTransform(Transform mix, bool recursive) { }
	}

	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					s = new AnimationState();
					s.name = name;
					states[name] = s;
				}
				return s;
			}
		}

		public int GetClipCount() { return states.Count; }

		public bool Play(string animation) { return Play(animation, AnimationPlayMode.Stop); }

		public bool Play(string animation, AnimationPlayMode mode)
		{
			foreach (AnimationState s in states.Values)
				s.enabled = false;
			AnimationState state = this[animation];
			state.enabled = true;
			state.time = 0f;
			state.weight = 1f;
			return true;
		}

		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop()
		{
			foreach (AnimationState s in states.Values)
				s.enabled = false;
		}

		public void Sample() { }
	}
}
