// Stands in for part of Unity's engine: uGUI's Graphic (the base of Text and Image) and the RectTransform it is laid out by.
namespace UnityEngine
{
	/// <summary>
	/// The rectangle of a uGUI object: its object's local position and its size. (Unity's RectTransform replaces the
	/// object's Transform; here it is a view onto the Transform with the size kept by the Graphic.)
	/// </summary>
	public sealed class RectTransform
	{
		readonly UI.Graphic graphic_;

		internal RectTransform(UI.Graphic graphic) { graphic_ = graphic; }

		public Vector3 localPosition
		{
			get { return graphic_.transform.localPosition; }
			set { graphic_.transform.localPosition = value; }
		}

		public Vector2 sizeDelta
		{
			get { return graphic_.sizeDelta_; }
			set { graphic_.sizeDelta_ = value; }
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		internal Vector2 sizeDelta_ = new Vector2(100f, 100f);

		public Color color { get; set; } = Color.white;
		public Material material { get; set; }

		public RectTransform rectTransform { get { return new RectTransform(this); } }
	}
}
