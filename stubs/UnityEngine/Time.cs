// Stand-in for UnityEngine.Time: a frame is 1/60 s of game time (scaled by timeScale).
namespace UnityEngine
{
	/// <summary>
	/// Frames last a fixed Engine.FrameTime rather than Unity's measured frame time; only
	/// realtimeSinceStartup reads a clock.
	/// </summary>
	public static class Time
	{
		public static float deltaTime { get { return Engine.FrameTime * Engine.timeScale_; } }
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		public static float time { get { return Engine.time_; } }
		public static float unscaledTime { get { return Engine.unscaledTime_; } }
		public static float realtimeSinceStartup { get { return (float)Engine.clock_.Elapsed.TotalSeconds; } }
		public static int frameCount { get { return Engine.frame_; } }
		public static float timeScale
		{
			get { return Engine.timeScale_; }
			set { Engine.timeScale_ = value < 0f ? 0f : value; }
		}
	}
}
