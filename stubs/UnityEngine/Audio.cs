// Stands in for part of Unity's engine: UnityEngine.AudioClip, AudioSource and AudioListener.
// There is no sound: clips are blank placeholders (length 0) and a source records the clip it plays.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Length in seconds (0 for a blank placeholder clip).</summary>
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		/// <summary>Shortest time a clip counts as playing, for blank clips of length 0.</summary>
		const float MinPlayTime = 0.1f;

		bool playing_;
		bool paused_;
		float playStart_;
		float pausedAt_;

		public AudioClip clip { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;

		/// <summary>True from Play until Stop; a clip that does not loop stops by itself after its length.</summary>
		public bool isPlaying
		{
			get
			{
				if (!playing_ || paused_) return false;
				if (loop) return true;
				float length = clip != null ? clip.length : 0f;
				if (Time.time - playStart_ >= (length > MinPlayTime ? length : MinPlayTime)) playing_ = false;
				return playing_;
			}
		}

		public void Play()
		{
			playing_ = clip != null;
			paused_ = false;
			playStart_ = Time.time;
		}

		public void Stop() { playing_ = false; paused_ = false; }

		public void Pause()
		{
			if (!playing_ || paused_) return;
			paused_ = true;
			pausedAt_ = Time.time;
		}

		public void UnPause()
		{
			if (!paused_) return;
			paused_ = false;
			playStart_ += Time.time - pausedAt_;
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
