// Stands in for part of Unity's engine: the art asset types (Sprite, Texture, Texture2D, Material, Mesh).
// The game's art is not in the project: these are blank placeholders that hold only their plain state.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		/// <summary>A (blank) sprite showing the given part of a texture, named after the texture.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { name = texture != null ? texture.name : "" };
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats_ = new Dictionary<string, float>();
		readonly Dictionary<string, Color> colors_ = new Dictionary<string, Color>();

		public Texture mainTexture { get; set; }

		/// <summary>The main colour (the shader's "_Color").</summary>
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetFloat(string name, float value) { floats_[name] = value; }
		public void SetColor(string name, Color value) { colors_[name] = value; }

		Color GetColor(string name)
		{
			Color c;
			return colors_.TryGetValue(name, out c) ? c : Color.white;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public Vector2[] uv { get; set; }
		public int[] triangles { get; set; }

		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
	}
}
