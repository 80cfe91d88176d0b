// Stand-in for part of the NGUI plug-in: UIDragScrollView, put on items so that dragging them drags the
// scroll view they belong to (found in their parents unless set): their press and drag are handed on to it.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	[System.NonSerialized] UIScrollView mScroll;

	/// <summary>The scroll view this item drags: the one set, else the nearest in the parents.</summary>
	public UIScrollView scrollView
	{
		get
		{
			if (mScroll == null)
			{
				mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
			}
			return mScroll;
		}
		set
		{
			mScroll = value;
		}
	}

	void OnPress(bool pressed)
	{
		if (enabled && scrollView != null)
		{
			scrollView.Press(pressed);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && scrollView != null)
		{
			scrollView.Drag(delta);
		}
	}
}
