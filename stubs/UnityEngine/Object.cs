// Stand-in for UnityEngine.Object: names, instance ids, Instantiate, Destroy and the destroyed-object == null rule.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each object takes its id from one static counter starting at 1, and each clone takes a fresh
	/// one; an object flagged destroyed_ compares equal to null and converts to false.
	/// </summary>
	public class Object
	{
		static int nextId_ = 1;
		int id_ = nextId_++;
		internal bool destroyed_;

		internal string name_;
		public virtual string name { get { return name_; } set { name_ = value; } }

		internal Object CloneShallow()
		{
			var o = (Object)MemberwiseClone();
			o.id_ = nextId_++;
			o.name_ = name_ + "(Clone)";
			return o;
		}

		public int GetInstanceID() { return id_; }

		public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed_; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		#region instantiate and destroy
		// clones a whole object hierarchy (references inside it remapped to the clones) and awakens the clone
		public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, null); }

		// at the end of the frame
		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }
		#endregion

		#region find
		public static Object FindObjectOfType(Type type) { foreach (var o in Engine.FindObjects(type)) return o; return null; }
		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Engine.FindObjects(type)).ToArray(); }
		#endregion
	}
}
