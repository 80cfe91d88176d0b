// Stand-in for UnityEngine.GameObject: a named object holding components, active flag, tag, layer, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components_ = new List<Component>();
		internal Transform transform_;
		internal bool activeSelf_ = true;
		internal bool inScene_;          // false for prefab templates
		internal bool dontDestroy_;
		string tag_ = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			name_ = name;
			Engine.RegisterGameObject(this);
			transform_ = new Transform();
			Engine.Attach(this, transform_);
		}

		public Transform transform { get { return transform_; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelf_; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed_) return false;
				for (var t = transform_; t != null; t = t.parent_)
					if (!t.gameObject_.activeSelf_) return false;
				return true;
			}
		}
		/// <summary>
		/// Any string is taken as a tag here, while Unity throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get { return tag_; } set { tag_ = value; } }
		/// <summary>
		/// No range check here, while Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool CompareTag(string tag) { return tag_ == tag; }

		// Awake/OnEnable or OnDisable run for the scripts below when their active state changes
		public void SetActive(bool value) { Engine.SetActive(this, value); }

		#region components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return transform_;
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.type_ != null && GetComponent(r.type_) == null) AddComponent(r.type_);
			var c = (Component)Activator.CreateInstance(componentType, true);
			Engine.Attach(this, c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in components_) if (!c.destroyed_ && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var l = new List<T>();
			foreach (var c in components_) if (!c.destroyed_ && c is T) l.Add((T)(object)c);
			return l.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			foreach (var c in ChildrenComponents(typeof(T), false)) return (T)(object)c;
			return default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			foreach (var c in ChildrenComponents(typeof(T), includeInactive)) l.Add((T)(object)c);
			return l.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform_; t != null; t = t.parent_)
			{
				if (!t.gameObject_.activeInHierarchy) continue;
				var c = t.gameObject_.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		IEnumerable<Component> ChildrenComponents(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (var c in components_.ToArray()) if (!c.destroyed_ && type.IsInstanceOfType(c)) yield return c;
			foreach (var child in transform_.children_.ToArray())
				foreach (var c in child.gameObject_.ChildrenComponents(type, includeInactive)) yield return c;
		}
		#endregion

		#region messages
		// calls the named method (any access, 0 or 1 argument) on every script of this object
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		// the same on this object and each of its parents
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			for (var t = transform_; t != null; t = t.parent_) any |= Engine.Send(t.gameObject_, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		#endregion

		// an active object by name, or by path "A/B" ("/A/B": A is a root)
		public static GameObject Find(string name) { return Engine.Find(name); }
	}
}
