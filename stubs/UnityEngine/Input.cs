// Stands in for part of Unity's engine: UnityEngine.Input, Touch, TouchPhase and KeyCode.
// The console player has no screen, mouse or keyboard: nothing is pressed (its taps go straight to the objects' click
// handlers), but the one finger of its touch, drag and hold commands is a touch (EnginePlayer.Touch), and the pointer's
// position follows it.
using System;

namespace UnityEngine
{
	public static class Input
	{
		internal static Touch? touch_;
		// where the finger was last (a mouse stays where it was left; a touch screen reports the last touch there)
		internal static Vector2 lastPosition_;

		public static int touchCount { get { return touch_.HasValue ? 1 : 0; } }
		public static Vector3 mousePosition { get { return new Vector3(lastPosition_.x, lastPosition_.y, 0f); } }

		public static Touch GetTouch(int index)
		{
			if (index != 0 || !touch_.HasValue) throw new ArgumentException("Index out of bounds.");
			return touch_.Value;
		}

		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetKey(KeyCode key) { return false; }
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Ended = 3,
		Canceled = 4,
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}
}
