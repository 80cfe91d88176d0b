// Stand-in for part of the NGUI plug-in: UIPanel, the rectangle that draws (and clips) the widgets under it.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	// Clip region in the panel's space: center x, y and size z (width), w (height); a zero size means the whole screen.
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 0f, 0f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Sorting order of the panel's draw calls among the renderers.</summary>
	public int sortingOrder
	{
		get { return mSortingOrder; }
		set { mSortingOrder = value; }
	}

	/// <summary>How far the clipped content has been scrolled.</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>Sets the clip region: center x, y, width, height.</summary>
	public void SetRect(float x, float y, float width, float height)
	{
		mClipRange = new Vector4(x, y, width, height);
	}

	/// <summary>Size of the visible area: the clip region's size, or the screen's for an unclipped panel.</summary>
	public Vector2 GetViewSize()
	{
		if (mClipRange.z > 0f && mClipRange.w > 0f)
		{
			return new Vector2(mClipRange.z, mClipRange.w);
		}
		return new Vector2(Screen.width, Screen.height);
	}

	public float height
	{
		get { return GetViewSize().y; }
	}

	/// <summary>The clip region moved by the clip offset: center x, y, width, height.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = GetViewSize();
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
		}
	}

	/// <summary>Corners of the visible area in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			// NGUI reads an unclipped panel's corners off its camera; this stub puts a
			// screen-sized rectangle around the panel's clip center.
			Vector4 cr = finalClipRegion;
			float x0 = cr.x - 0.5f * cr.z;
			float y0 = cr.y - 0.5f * cr.w;
			float x1 = x0 + cr.z;
			float y1 = y0 + cr.w;
			Transform t = transform;
			return new Vector3[]
			{
				t.TransformPoint(new Vector3(x0, y0, 0f)),
				t.TransformPoint(new Vector3(x0, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y0, 0f)),
			};
		}
	}

	/// <summary>Whether the panel is drawn by a UI camera (one is live in the scene).</summary>
	public bool usedForUI
	{
		get { return UICamera.first != null; }
	}
}
