// Stands in for part of Unity's engine: UnityEngine.Rigidbody2D, a body that falls under gravity and is pushed by forces.
// Plain integration once a frame (Unity's default mass 1, gravity -9.81, forces applied over one 0.02 s physics step).
// It is stepped by the player loop's Update, so it is written as a MonoBehaviour (Unity's is a plain Component).
namespace UnityEngine
{
	public class Rigidbody2D : MonoBehaviour
	{
		const float Gravity = -9.81f;
		const float FixedStep = 0.02f;
		const float Mass = 1f;

		Vector2 velocity_;
		Vector2 force_;

		public RigidbodyConstraints2D constraints { get; set; }

		/// <summary>Adds a force (in newtons) that acts during the next physics step.</summary>
		public void AddForce(Vector2 force) { force_ += force; }

		void Update()
		{
			float dt = Time.deltaTime;
			velocity_ += force_ * (FixedStep / Mass);
			force_ = Vector2.zero;
			velocity_.y += Gravity * dt;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) velocity_.y = 0f;
			if (velocity_.x == 0f && velocity_.y == 0f) return;
			transform.position = transform.position + (Vector3)(velocity_ * dt);
		}
	}
}
