// Stand-in for part of the NGUI plug-in: UISprite, a widget showing a named sprite of an atlas (fill amount as a bar).
using UnityEngine;

public class UISprite : UIWidget
{
	// Kept as an Object: an atlas is a prefab the sprite points at, not a part of it, so the engine stand-in's
	// scene wiring must not give each sprite a blank atlas child.
	[SerializeField] Object mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] float mFillAmount = 1f;

	public UIAtlas atlas
	{
		get { return mAtlas as UIAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	/// <summary>How much of the sprite is drawn, 0..1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	/// <summary>Takes the size of the sprite in the atlas (when the atlas holds it with a size).</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UIAtlas a = atlas;
		UISpriteData sd = a != null ? a.GetSprite(mSpriteName) : null;
		if (sd != null && sd.width > 0 && sd.height > 0)
		{
			SetDimensions(sd.width, sd.height);
		}
	}
}
