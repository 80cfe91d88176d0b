// Stands in for part of Unity's engine: UnityEngine.Renderer, SpriteRenderer, MeshRenderer, MeshFilter and Light.
// Nothing is drawn: each holds its plain state (shown or not, sprite, colour, material, sorting).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material material_;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		/// <summary>The renderer's material (a blank one is made on first use if none was set).</summary>
		public Material material
		{
			get
			{
				// Unlike Unity, reading this never clones a material shared with other renderers.
				if (material_ == null) material_ = new Material { name = "Default-Material" };
				return material_;
			}
			set { material_ = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Light : Behaviour
	{
	}
}
