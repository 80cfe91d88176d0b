// Stands in for part of Unity's engine: UnityEngine.Animator, AnimatorStateInfo, AnimatorControllerParameter
// and RuntimeAnimatorController. The animations themselves are not in the project: the Animator records what it
// is told (the state played, its parameters, its speed) and a state's normalizedTime grows with Time.time since it
// was played, each state lasting one second, so that "animation finished" checks end.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		/// <summary>Length in seconds of every (blank) state.</summary>
		const float StateLength = 1f;

		int stateHash_;
		bool started_;
		float startTime_;
		float startNormalized_;
		float speed_ = 1f;
		// parameter values by name (a list, so that a cloned Animator gets its own copy)
		List<KeyValuePair<string, object>> values_ = new List<KeyValuePair<string, object>>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public float speed
		{
			get { return speed_; }
			set { Restart(stateHash_, CurrentNormalizedTime()); speed_ = value; }
		}

		/// <summary>The parameters declared by the controller: a blank placeholder controller declares none.</summary>
		public AnimatorControllerParameter[] parameters
		{
			get { return runtimeAnimatorController != null ? runtimeAnimatorController.parameters_.ToArray() : new AnimatorControllerParameter[0]; }
		}

		#region play
		public void Play(int stateNameHash) { Restart(stateNameHash, 0f); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { Restart(stateNameHash, normalizedTime); }

		// A hash of 0 plays the current state again.
		void Restart(int hash, float normalizedTime)
		{
			if (hash != 0) stateHash_ = hash;
			started_ = true;
			startTime_ = Time.time;
			startNormalized_ = normalizedTime;
		}

		float CurrentNormalizedTime()
		{
			// The default state starts when it is first looked at.
			if (!started_) Restart(stateHash_, 0f);
			return startNormalized_ + (Time.time - startTime_) * speed_ / StateLength;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(stateHash_, CurrentNormalizedTime());
		}
		#endregion

		#region parameters
		public void SetBool(string name, bool value) { SetValue(name, value); }
		public bool GetBool(string name) { object v = GetValue(name); return v is bool && (bool)v; }
		public void SetInteger(string name, int value) { SetValue(name, value); }

		void SetValue(string name, object value)
		{
			int i = values_.FindIndex(p => p.Key == name);
			if (i >= 0) values_[i] = new KeyValuePair<string, object>(name, value);
			else values_.Add(new KeyValuePair<string, object>(name, value));
		}

		object GetValue(string name)
		{
			int i = values_.FindIndex(p => p.Key == name);
			return i >= 0 ? values_[i].Value : null;
		}
		#endregion
	}

	public struct AnimatorStateInfo
	{
		readonly int hash_;
		readonly float normalizedTime_;

		internal AnimatorStateInfo(int hash, float normalizedTime) { hash_ = hash; normalizedTime_ = normalizedTime; }

		public int shortNameHash { get { return hash_; } }
		/// <summary>Played lengths of the state: 1 when it has played once.</summary>
		public float normalizedTime { get { return normalizedTime_; } }
		public bool loop { get { return false; } }
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
		internal readonly List<AnimatorControllerParameter> parameters_ = new List<AnimatorControllerParameter>();
	}
}
