// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation, ResourceRequest.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// A running coroutine; the engine steps it once a frame, after Update.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner_;
		internal IEnumerator routine_;
		internal bool done_;
		internal Coroutine parent_;        // the coroutine that yielded this one as a nested enumerator
		internal object wait_;             // what the last yield returned
		internal int waitFrame_;           // frame in which it yielded
		internal float waitUntil_;         // game time for WaitForSeconds
		internal int lastStepFrame_ = -1;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds_;
		public WaitForSeconds(float seconds) { seconds_ = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A wait that lasts while keepWaiting is true (checked once a frame).
	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	// Something that finishes later; a coroutine that yields it waits until isDone.
	// Other engine types (asset bundle requests, …) derive from it and set isDone_/progress_.
	public class AsyncOperation : YieldInstruction
	{
		internal bool isDone_;
		internal float progress_;

		public bool isDone { get { return isDone_; } }
		public float progress { get { return progress_; } }
		public bool allowSceneActivation { get; set; }

		public AsyncOperation() { allowSceneActivation = true; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object asset_;
		public Object asset { get { return asset_; } }
	}
}
