// Stands in for part of Unity's engine: colliders, rigidbodies, Physics2D raycasts and LayerMask.
// There is no physics world: colliders hold their shape; a 2D raycast hits the active 2D box colliders of the
// masked layers that its ray passes through (boxes axis-aligned, nearest first); 2D box colliders that come to
// overlap send OnTriggerEnter2D / OnTriggerExit2D to each other's scripts (the game uses 2D colliders only as triggers).
// Rigidbody2D (its own file) moves its object plainly under gravity and the forces added to it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Behaviour
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
	}

	public enum RigidbodyConstraints2D
	{
		None = 0,
		FreezePositionY = 2,
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		/// <summary>The nearest active 2D box collider of a masked layer that the ray (a point when direction is zero) meets.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D best = new RaycastHit2D();
			float bestT = float.MaxValue;
			foreach (GameObject obj in Engine.objects_.ToArray())
			{
				if (obj == null || !obj.activeInHierarchy || obj.layer < 0 || (layerMask & (1 << obj.layer)) == 0)
				{
					continue;
				}
				foreach (BoxCollider2D box in obj.GetComponents<BoxCollider2D>())
				{
					if (!box.enabled)
					{
						continue;
					}
					Vector3 scale = obj.transform.lossyScale;
					Vector3 pos = obj.transform.position;
					float cx = pos.x + box.offset.x * scale.x, cy = pos.y + box.offset.y * scale.y;
					float hx = Mathf.Abs(box.size.x * scale.x) / 2f, hy = Mathf.Abs(box.size.y * scale.y) / 2f;
					float t;
					if (HitBox(origin, direction, distance, cx - hx, cx + hx, cy - hy, cy + hy, out t) && t < bestT)
					{
						bestT = t;
						best = new RaycastHit2D { collider = box };
					}
				}
			}
			return best;
		}

		// slab test of the ray (origin + direction * t, 0 <= t <= distance) against an axis-aligned box
		static bool HitBox(Vector2 o, Vector2 d, float distance, float minX, float maxX, float minY, float maxY, out float hitT)
		{
			float tMin = 0f, tMax = (d.x == 0f && d.y == 0f) ? 0f : distance;
			hitT = 0f;
			float[] origin = { o.x, o.y }, dir = { d.x, d.y }, min = { minX, minY }, max = { maxX, maxY };
			for (int i = 0; i < 2; i++)
			{
				if (Mathf.Abs(dir[i]) < 1e-6f)
				{
					if (origin[i] < min[i] || origin[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				tMin = System.Math.Max(tMin, t1);
				tMax = System.Math.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			hitT = tMin;
			return true;
		}
	}

	public struct LayerMask
	{
		static readonly List<string> names_ = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		int mask_;

		public static implicit operator int(LayerMask mask) { return mask.mask_; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { mask_ = intVal }; }

		/// <summary>The layer index of a name: Unity's built-in layers, then each project layer in the order first asked for (from 8).</summary>
		public static int NameToLayer(string layerName)
		{
			lock (names_)
			{
				int i = names_.IndexOf(layerName);
				if (i >= 0 && !string.IsNullOrEmpty(layerName)) return i;
				if (names_.Count >= 32) return -1;
				names_.Add(layerName);
				return names_.Count - 1;
			}
		}
	}

	/// <summary>
	/// The 2D trigger step of the player loop (before Update, as Unity's physics step): each pair of enabled box colliders on
	/// active objects whose boxes (position + offset ± size / 2, unscaled) come to overlap is told OnTriggerEnter2D, and
	/// OnTriggerExit2D when they part or one of them goes.
	/// </summary>
	internal static class Triggers2D
	{
		static readonly HashSet<KeyValuePair<BoxCollider2D, BoxCollider2D>> touching_ = new HashSet<KeyValuePair<BoxCollider2D, BoxCollider2D>>();

		internal static void Step()
		{
			var boxes = new List<BoxCollider2D>();
			foreach (var o in Engine.FindObjects(typeof(BoxCollider2D)))
			{
				var box = (BoxCollider2D)o;
				if (box.enabled) boxes.Add(box);
			}
			// a pair matters only when a script of one of them listens (the messages would reach no one otherwise)
			var listens = new bool[boxes.Count];
			for (int i = 0; i < boxes.Count; i++) listens[i] = Listens(boxes[i].gameObject_);
			var now = new HashSet<KeyValuePair<BoxCollider2D, BoxCollider2D>>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
					if ((listens[i] || listens[j]) && Overlap(boxes[i], boxes[j])) now.Add(new KeyValuePair<BoxCollider2D, BoxCollider2D>(boxes[i], boxes[j]));
			foreach (var pair in new List<KeyValuePair<BoxCollider2D, BoxCollider2D>>(touching_))
			{
				if (now.Contains(pair)) continue;
				touching_.Remove(pair);
				Tell(pair.Key, pair.Value, "OnTriggerExit2D");
			}
			foreach (var pair in now)
			{
				if (!touching_.Add(pair)) continue;
				Tell(pair.Key, pair.Value, "OnTriggerEnter2D");
			}
		}

		static readonly Dictionary<System.Type, bool> listener_ = new Dictionary<System.Type, bool>();

		// whether a script on the object has OnTriggerEnter2D or OnTriggerExit2D
		static bool Listens(GameObject go)
		{
			if (go == null) return false;
			foreach (var c in go.GetComponents<MonoBehaviour>())
			{
				if (c == null) continue;
				var type = c.GetType();
				bool listens;
				if (!listener_.TryGetValue(type, out listens))
				{
					const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
					for (var t = type; t != null && !listens; t = t.BaseType)
						listens = t.GetMethod("OnTriggerEnter2D", all | System.Reflection.BindingFlags.DeclaredOnly) != null
							|| t.GetMethod("OnTriggerExit2D", all | System.Reflection.BindingFlags.DeclaredOnly) != null;
					listener_[type] = listens;
				}
				if (listens) return true;
			}
			return false;
		}

		static bool Overlap(BoxCollider2D a, BoxCollider2D b)
		{
			Vector3 pa = a.transform.position, pb = b.transform.position;
			float dx = Mathf.Abs(pa.x + a.offset.x - pb.x - b.offset.x), dy = Mathf.Abs(pa.y + a.offset.y - pb.y - b.offset.y);
			return dx < (a.size.x + b.size.x) / 2f && dy < (a.size.y + b.size.y) / 2f;
		}

		static void Tell(BoxCollider2D a, BoxCollider2D b, string message)
		{
			if (!a.destroyed_ && a.gameObject_ != null) Engine.Send(a.gameObject_, message, b);
			if (!b.destroyed_ && b.gameObject_ != null) Engine.Send(b.gameObject_, message, a);
		}

		internal static void Reset() { touching_.Clear(); }
	}
}
