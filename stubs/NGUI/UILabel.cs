// Stand-in for part of the NGUI plug-in: UILabel, a widget showing text (text, font size, effect, spacing).
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
		Outline8,
	}

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] int mSpacingY = 0;

	/// <summary>The label's text (null is kept as "").</summary>
	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = Mathf.Max(0, value); }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { mEffectStyle = value; }
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set { mSpacingY = value; }
	}
}
