// Stand-in for UnityEngine.MonoBehaviour: the base of scripts (lifecycle by reflection, coroutines, Invoke, print).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken_;
		internal bool started_;
		internal bool onEnabled_;

		#region coroutines
		// runs the routine to its first yield now, then once a frame after Update until it ends
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			var m = Engine.FindMethod(GetType(), methodName, null);
			if (m == null || m.GetParameters().Length != 0 || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null));
		}
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine_ == routine); }
		#endregion

		// calls the named method after time seconds of game time
		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }

		public static void print(object message) { Debug.Log(message); }
	}
}
