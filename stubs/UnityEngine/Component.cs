// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: a part of a GameObject (gameObject, transform, component look-ups, messages).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObject_;

		public GameObject gameObject { get { return gameObject_; } }
		public Transform transform { get { return gameObject_ != null ? gameObject_.transform_ : null; } }
		public override string name { get { return gameObject_ != null ? gameObject_.name : name_; } set { if (gameObject_ != null) gameObject_.name = value; else name_ = value; } }
		public bool CompareTag(string tag) { return gameObject_.CompareTag(tag); }

		public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject_.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject_.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject_.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject_.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject_.GetComponentInParent<T>(); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { gameObject_.SendMessageUpwards(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabled_ = true;

		// OnEnable/OnDisable run when the change takes effect on an active object
		public bool enabled
		{
			get { return enabled_; }
			set { Engine.SetEnabled(this, value); }
		}
		public bool isActiveAndEnabled { get { return enabled_ && gameObject_ != null && gameObject_.activeInHierarchy; } }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
