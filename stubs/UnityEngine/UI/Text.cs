// Stands in for part of Unity's engine: uGUI's UnityEngine.UI.Text (a label: its text and layout settings).
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public VerticalWrapMode verticalOverflow { get; set; }
	}
}
