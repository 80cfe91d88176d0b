// Stand-in for part of the NGUI plug-in: UIRect, the base of widgets and panels (alpha, anchors).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor: the target it follows, a relative point on it and a pixel offset.</summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint topAnchor = new AnchorPoint(1f);

	/// <summary>Opacity of the rectangle (a widget's color alpha, a panel's alpha).</summary>
	public abstract float alpha { get; set; }
}
