// Stands in for part of Unity's engine: colliders, rigidbodies, Physics2D raycasts and LayerMask.
// There is no physics world: colliders hold their shape, raycasts hit nothing and triggers never fire.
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
		/// <summary>Nothing is there to hit: always an empty hit.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			return new RaycastHit2D();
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
}
