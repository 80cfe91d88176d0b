// Stand-in for part of the NGUI plug-in: UIWidget, a rectangle drawn by a panel (color, alpha, depth, size, pivot).
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	public int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, minWidth); }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, minHeight); }
	}

	/// <summary>Width and height in the widget's own space.</summary>
	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>Snaps the widget to whole pixels (its art decides the size where it has one).</summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		pos.x = (float)System.Math.Round(pos.x);
		pos.y = (float)System.Math.Round(pos.y);
		pos.z = (float)System.Math.Round(pos.z);
		t.localPosition = pos;
	}

}
