// Stand-in for UnityEngine.Transform: the parent/children hierarchy and plain position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// World position, rotation and scale are worked out from the parent chain on each read and
	/// stored back as local values. World scale is the plain product of the local scales, so under
	/// rotation it differs from Unity's lossyScale, which follows the world matrix.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform parent_;
		internal readonly List<Transform> children_ = new List<Transform>();
		Vector3 localPosition_ = new Vector3(0f, 0f, 0f);
		Quaternion localRotation_ = new Quaternion(0f, 0f, 0f, 1f);
		Vector3 localScale_ = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		#region hierarchy
		public Transform parent
		{
			get { return parent_; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parent_) return;
			for (var t = p; t != null; t = t.parent_)
				if (t == this) { Debug.LogError("Cannot make a transform its own child"); return; }
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject_.activeInHierarchy;
			if (parent_ != null) parent_.children_.Remove(this);
			parent_ = p;
			if (p != null) p.children_.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = p != null ? p.lossyScale : new Vector3(1f, 1f, 1f);
				localScale_ = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.HierarchyChanged(gameObject_, wasActive);
		}
		public int childCount { get { return children_.Count; } }
		public Transform GetChild(int index) { return children_[index]; }

		// a path of child names "A/B/C", below this transform (inactive children included)
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (var c in t.children_) if (c.gameObject_.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }

		public IEnumerator GetEnumerator() { return children_.ToArray().GetEnumerator(); }
		#endregion

		#region position, rotation, scale
		public Vector3 localPosition { get { return localPosition_; } set { localPosition_ = value; } }
		public Quaternion localRotation { get { return localRotation_; } set { localRotation_ = value; } }
		public Vector3 localScale { get { return localScale_; } set { localScale_ = value; } }

		public Vector3 position
		{
			get { return parent_ == null ? localPosition_ : parent_.TransformPoint(localPosition_); }
			set { localPosition_ = parent_ == null ? value : parent_.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parent_ == null ? localRotation_ : parent_.rotation * localRotation_; }
			set { localRotation_ = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get
			{
				if (parent_ == null) return localScale_;
				var p = parent_.lossyScale;
				return new Vector3(p.x * localScale_.x, p.y * localScale_.y, p.z * localScale_.z);
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var s = lossyScale;
			return rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + position;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale;
			var v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		public void Rotate(Vector3 eulers) { localRotation_ = localRotation_ * Quaternion.Euler(eulers); }

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		internal void CopyLocal(Transform from)
		{
			localPosition_ = from.localPosition_;
			localRotation_ = from.localRotation_;
			localScale_ = from.localScale_;
		}
		#endregion
	}
}
