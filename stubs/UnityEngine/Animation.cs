// Stands in for part of Unity's engine: the legacy UnityEngine.Animation, AnimationState and AnimationClip.
// The clips are not in the project: each named state holds a blank placeholder clip of that name,
// and playing shows nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
	}

	public class AnimationState
	{
		public AnimationClip clip { get; internal set; }
	}

	public class Animation : Behaviour
	{
		List<AnimationState> states_ = new List<AnimationState>();

		/// <summary>The default clip, played by Play().</summary>
		public AnimationClip clip { get; set; }

		/// <summary>The state of the named clip.</summary>
		public AnimationState this[string name]
		{
			get
			{
				var state = states_.Find(s => s.clip.name == name);
				if (state == null)
				{
					state = new AnimationState { clip = new AnimationClip { name = name } };
					states_.Add(state);
				}
				return state;
			}
		}

		/// <summary>Plays the default clip (nothing is shown): false when there is none.</summary>
		public bool Play() { return clip != null; }
	}
}
