// Stands in for part of Unity's engine: text layout values (TextAnchor, HorizontalWrapMode, VerticalWrapMode),
// Font, and the IMGUI GUIStyle/GUIContent that the game uses to measure text.
using System;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		MiddleLeft = 3,
		MiddleCenter = 4,
	}

	public enum HorizontalWrapMode
	{
		Wrap = 0,
		Overflow = 1,
	}

	public enum VerticalWrapMode
	{
		Truncate = 0,
		Overflow = 1,
	}

	public class Font : Object
	{
	}

	public class GUIContent
	{
		public string text { get; set; }

		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyle
	{
		/// <summary>Size used when fontSize is 0 (the font's own size).</summary>
		const int DefaultFontSize = 14;

		public Font font { get; set; }
		public int fontSize { get; set; }

		/// <summary>
		/// Width and height the text takes on one line per '\n': a half-width character is half the font size wide,
		/// a full-width one (Japanese) the font size; a line is 1.15 font sizes high.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			int size = fontSize > 0 ? fontSize : DefaultFontSize;
			string[] lines = (content != null && content.text != null ? content.text : "").Split('\n');
			float width = 0f;
			foreach (var line in lines)
			{
				float w = 0f;
				foreach (char c in line) w += c < 0x2000 || (c >= 0xFF61 && c <= 0xFF9F) ? size * 0.5f : size;
				width = Math.Max(width, w);
			}
			return new Vector2(width, (float)Math.Ceiling(lines.Length * size * 1.15f));
		}
	}
}
