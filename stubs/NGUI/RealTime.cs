// Stand-in for part of the NGUI plug-in: RealTime, time that ignores Time.timeScale.
using UnityEngine;

public static class RealTime
{
	/// <summary>Seconds since the start, unaffected by the time scale.</summary>
	public static float time
	{
		get { return Time.unscaledTime; }
	}

	/// <summary>Length of the last frame, unaffected by the time scale.</summary>
	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
