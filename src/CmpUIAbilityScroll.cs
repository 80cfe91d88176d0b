/*
 * Curves the items of an NGUI wrap-content scroll list sideways as they scroll, and raises
 * intervalPosDelegate_ at each drag start and whenever the list moves more than one item height.
 * _Start hooks the scroll view's drag callbacks, resets the view to the origin and caches the wrap
 * content's children. _Update then lays the items out once on the first frame, and again while
 * scrolling, through UiScrollAnimation, which works from the panel's clip offset y.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CmpUIAbilityScroll : AbstractScrollViewComponent
{
	public CmpUIAbilityScroll()
	{
	}
	private UIDragScrollView uiDragScrollView_;
	public UIWrapContent WrapContent;
	public Transform CenterAnchor;
	public Transform PointAnchor;
	private bool isScroll_;
	private GameObject[] childItems_;
	private UIPanel scrollPanel_;
	private GameObject scrollObject_;

	public OnIntervalPosition intervalPosDelegate_;
	public delegate void OnIntervalPosition();
	private bool isInterval_;
	private float currentIntervalPos_;
	private UiState state_;
	private enum UiState
	{
		Init,
		InitEnd,
		Play
	}

	protected override void _Start()
	{
		if(scrollView)
		{
			scrollView.onDragStarted = onDragStarted;
			scrollView.onDragFinished = onDragFinished;
			scrollView.onMomentumMove = onMomentumMove;
			scrollView.onStoppedMoving = onStoppedMoving;

			scrollPanel_ = scrollView.GetComponent<UIPanel>();
			scrollObject_ = scrollView.gameObject;
			scrollObject_.transform.localPosition = new Vector3(0f,0f,0f);
		}

		isScroll_ = false;

		uiDragScrollView_ = transform.GetComponent<UIDragScrollView>();

		SettingContentItem(false);

		state_ = UiState.Init;
		isInterval_ = true;
		currentIntervalPos_ = 0f;
	}

	public void SettingContentItem(bool _isUpdate)
	{
		// 中身を消す
		if(childItems_ != null)
		{
			for(int i = 0;i < childItems_.Length;++i)
			{
				GameObject childItem = childItems_[i];
				if(childItem == null)
				{
					continue;
				}
				UnityEngine.Object.Destroy(childItem);
			}
			childItems_ = null;
		}

		if(WrapContent)
		{
			childItems_ = new GameObject[WrapContent.transform.childCount];
			for(int i = 0;i < childItems_.Length;++i)
			{
				Transform childItem = WrapContent.transform.GetChild(i);
				if(childItem == null)
				{
					continue;
				}
				GameObject child = childItem.gameObject;
				childItems_[i] = child;
			}
		}

		if(_isUpdate)
		{
			UiScrollAnimation();
		}
	}

	protected override void _Update()
	{
		switch(state_)
		{
		case UiState.Init:
			UiScrollAnimation();
			state_ = UiState.InitEnd;
			break;
		case UiState.InitEnd:
			state_ = UiState.Play;
			break;
		case UiState.Play:
			break;
		}

		// After the first frame, items are re-laid only while isScroll_ is set (from onDragStarted
		// until onStoppedMoving), or on every frame when the panel's usedForUI flag is set.
		if((isScroll_ && scrollPanel_) || scrollPanel_.usedForUI)
		{
			UiScrollAnimation();
		}
	}

	protected override void _OnDestroy()
	{
		uiDragScrollView_ = null;

		WrapContent = null;
		childItems_ = null;
		scrollPanel_ = null;
		scrollObject_ = null;

		intervalPosDelegate_ = null;
	}

	public void UiScrollAnimation()
	{
		float scrollPos = scrollPanel_.clipOffset.y;

		// 位置の一定を超えたら通知する
		float PosY = currentIntervalPos_ - scrollPos;
		if(itemSize.y < Mathf.Abs(PosY))
		{
			if(!isInterval_)
			{
				if(intervalPosDelegate_ != null)
				{
					intervalPosDelegate_();
				}
				isInterval_ = true;
				currentIntervalPos_ = scrollPos;
			}
		}
		else
		{
			isInterval_ = false;
		}

		int count = 0;

		for(int i = 0;i < childItems_.Length;++i)
		{
			GameObject item = childItems_[i];
			if(item == null)
			{
				continue;
			}

			// 無いものは制御しない
			if(!item.activeSelf)
			{
				continue;
			}

			Vector3 itemPos = item.transform.localPosition;

			// baseX is CenterAnchor's x less half of PointAnchor's x, so 300 and 100 give 250. The
			// item's height relative to the scroll offset, together with -baseX, sets the angle
			// that is passed to CommonUtility.MyCos.
			float baseX = CenterAnchor.localPosition.x - PointAnchor.localPosition.x/2;
			float lengthY = itemPos.y - scrollPos;
			float rad = Mathf.Atan2(lengthY,-baseX);
			float px = (PointAnchor.localPosition.x / 2) + (baseX * CommonUtility.MyCos(rad));

			// Only the item's first child moves in x, so the item keeps its wrap-content slot.
			// Every active item needs at least one child.
			Vector3 posChild = item.transform.GetChild(0).localPosition;
			posChild.x = px;
			item.transform.GetChild(0).localPosition = posChild;

			++count;

		}
	}

	// ドラッグでスクロールをするかしないか
	public void SetDraggable(bool _isDrag)
	{
		if(uiDragScrollView_)
		{
			uiDragScrollView_.enabled = _isDrag;
		}
	}

	public bool GetDraggable()
	{
		if(uiDragScrollView_)
		{
			return uiDragScrollView_.enabled;
		}
		return false;
	}


	/// <summary>
	/// Records the current clip offset as the new interval base and notifies at once, so each drag
	/// reports its start before any distance-based notification.
	/// </summary>
	private  void onDragStarted()
	{
		isScroll_ = true;
		currentIntervalPos_ = scrollPanel_.clipOffset.y;
		if(intervalPosDelegate_ != null)
		{
			intervalPosDelegate_();
		}
	}

	private  void onDragFinished()
	{

	}

	private  void onMomentumMove()
	{

	}

	private  void onStoppedMoving()
	{
		isScroll_ = false;
	}
}
