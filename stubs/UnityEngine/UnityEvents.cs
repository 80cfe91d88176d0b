// Stands in for part of Unity's engine: UnityEngine.Events (UnityAction, UnityEvent<T>): a list of listeners called in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners_ = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners_.Add(call); }

		/// <summary>Calls every listener with the value.</summary>
		public void Invoke(T0 arg0)
		{
			foreach (var l in listeners_.ToArray()) l(arg0);
		}
	}
}
