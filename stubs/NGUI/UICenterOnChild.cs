// Stand-in for part of the NGUI plug-in: UICenterOnChild, which scrolls its scroll view so that a chosen
// child (or the one nearest the middle) sits at the panel's center, then reports it through onCenter.
// The move is made at once (NGUI springs it over a few frames); it centers again when a drag of the view ends.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	/// <summary>How fast the spring moves (kept; the stand-in moves at once).</summary>
	public float springStrength = 8f;

	public OnCenterCallback onCenter;

	[System.NonSerialized] GameObject mCenteredObject;

	/// <summary>The child last centered on.</summary>
	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	void Start()
	{
		// a drag of the scroll view that ends centers on the child nearest the middle
		UIScrollView scroll = FindScrollView();
		if (scroll != null)
		{
			scroll.onDragFinished = Recenter;
		}
		Recenter();
	}

	UIScrollView FindScrollView()
	{
		return NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	static Vector3 PanelCenter(UIPanel panel)
	{
		Vector3[] corners = panel.worldCorners;
		return (corners[2] + corners[0]) * 0.5f;
	}

	/// <summary>Centers on the active child nearest the panel's center.</summary>
	public void Recenter()
	{
		UIScrollView scroll = FindScrollView();
		if (scroll == null || transform.childCount == 0)
		{
			return;
		}
		Vector3 center = PanelCenter(scroll.panel);
		Transform closest = null;
		float min = float.MaxValue;
		Transform myTrans = transform;
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!t.gameObject.activeInHierarchy)
			{
				continue;
			}
			float sqr = (t.position - center).sqrMagnitude;
			if (sqr < min)
			{
				min = sqr;
				closest = t;
			}
		}
		CenterOn(closest);
	}

	/// <summary>Scrolls so that the target sits at the panel's center, records it and calls onCenter.</summary>
	public void CenterOn(Transform target)
	{
		mCenteredObject = target != null ? target.gameObject : null;
		UIScrollView scroll = FindScrollView();
		if (target != null && scroll != null)
		{
			Transform panelTrans = scroll.panel.transform;
			Vector3 cp = panelTrans.InverseTransformPoint(target.position);
			Vector3 cc = panelTrans.InverseTransformPoint(PanelCenter(scroll.panel));
			Vector3 localOffset = cp - cc;
			if (!scroll.canMoveHorizontally)
			{
				localOffset.x = 0f;
			}
			if (!scroll.canMoveVertically)
			{
				localOffset.y = 0f;
			}
			localOffset.z = 0f;
			scroll.MoveRelative(-localOffset);
		}
		if (onCenter != null)
		{
			onCenter(mCenteredObject);
		}
	}
}
