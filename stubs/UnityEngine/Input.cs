// Stands in for part of Unity's engine: UnityEngine.Input, Touch, TouchPhase and KeyCode.
// The console player has no screen, mouse or keyboard: nothing is ever pressed or touched
// (the player's taps go straight to the objects' click handlers).
using System;

namespace UnityEngine
{
	public static class Input
	{
		public static int touchCount { get { return 0; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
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
