// Stand-in for part of the NGUI plug-in: TweenAlpha, which fades the alpha of the widget or panel on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	[System.NonSerialized] bool mCached = false;
	[System.NonSerialized] UIRect mRect;
	[System.NonSerialized] float mAlpha = 1f;

	void Cache()
	{
		mCached = true;
		mRect = GetComponent<UIRect>();
	}

	/// <summary>The target's alpha.</summary>
	public float value
	{
		get
		{
			if (!mCached)
			{
				Cache();
			}
			return mRect != null ? mRect.alpha : mAlpha;
		}
		set
		{
			if (!mCached)
			{
				Cache();
			}
			if (mRect != null)
			{
				mRect.alpha = value;
			}
			else
			{
				mAlpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
