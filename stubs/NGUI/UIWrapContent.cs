// Stand-in for part of the NGUI plug-in: UIWrapContent, which lines its children up every itemSize along
// its scroll view's direction (the console never scrolls, so no child has to wrap round).
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	/// <summary>Distance between two children.</summary>
	public int itemSize = 100;

	/// <summary>Sorts the children by where they are along the scroll direction and lines them up from the first.</summary>
	public void SortBasedOnScrollMovement()
	{
		UIScrollView scroll = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (scroll == null)
		{
			return;
		}
		bool horizontal;
		if (scroll.movement == UIScrollView.Movement.Horizontal)
		{
			horizontal = true;
		}
		else if (scroll.movement == UIScrollView.Movement.Vertical)
		{
			horizontal = false;
		}
		else
		{
			return;
		}

		List<Transform> children = new List<Transform>();
		Transform myTrans = transform;
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			children.Add(myTrans.GetChild(i));
		}
		if (horizontal)
		{
			children.Sort(delegate(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); });
		}
		else
		{
			children.Sort(delegate(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); });
		}
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			t.localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
		}
	}
}
