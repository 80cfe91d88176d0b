// Stands in for part of Unity's engine: UnityEngine.Camera (an orthographic camera and its screen/world mapping).

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		/// <summary>Viewport rectangle, as fractions of the screen.</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The camera of the object tagged MainCamera, else the first camera in the scene, else null.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (var o in Object.FindObjectsOfType(typeof(Camera)))
				{
					var cam = (Camera)o;
					if (!cam.isActiveAndEnabled) continue;
					if (cam.CompareTag("MainCamera")) return cam;
					if (first == null) first = cam;
				}
				return first;
			}
		}

		// World units per screen pixel: the orthographic size is half the view's height.
		float UnitsPerPixel { get { return 2f * orthographicSize / (Screen.height * rect.height); } }

		Vector2 ViewCenter
		{
			get { return new Vector2(Screen.width * (rect.x + rect.width * 0.5f), Screen.height * (rect.y + rect.height * 0.5f)); }
		}

		/// <summary>Pixel position of a world point; z is its distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float k = 1f / UnitsPerPixel;
			Vector2 c = ViewCenter;
			return new Vector3(c.x + (position.x - cam.x) * k, c.y + (position.y - cam.y) * k, position.z - cam.z);
		}

		/// <summary>World point under a pixel position; z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float k = UnitsPerPixel;
			Vector2 c = ViewCenter;
			return new Vector3(cam.x + (position.x - c.x) * k, cam.y + (position.y - c.y) * k, cam.z + position.z);
		}
	}
}
