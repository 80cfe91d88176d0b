/*
 * Base for one tabbed scroll list of items, each built from a prefab into a UIGrid. Update runs a
 * small state machine: Idle sets scrollTopPos_ to -1, and ViewSetup records the scroll view's y
 * position once before moving to View. Subclasses fill the list and move its state forward, while
 * DeleteList destroys the items and returns to Idle. Hiding moves the list 1000 units down instead
 * of deactivating it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public abstract class ToggleScrollViewBase : MonoBehaviour
{
	public static readonly Vector3	InvisibleAnchor 	= new Vector3(0.0f, -1000.0f, 0.0f);
	public static readonly Vector3 	VisibleAnchor 		= Vector3.zero;


	/**
	 * 状態
	 */
	public enum State
	{
		Idle,
		Setting,
		ViewSetup,
		View,
		AreaView,
	}
	
	public 	UIToggle		toggleTop_;
	public 	UIScrollView 	scrollView_;

	public	Transform		centerAnchor_;
	public 	UIGrid			uiGrid_;

	protected		GameObject prefab_;
	protected 		State			state_;
	protected 		float 			scrollTopPos_ = 0.0f;
	protected		List<GameObject>	scrollItemList_ = new List<GameObject>();

	public	bool	isVisible_	{get; private set;}
	public 	int		index_		{get; private set;}

	void Update ()
	{
		switch(state_)
		{
			case State.Idle:
				scrollTopPos_ = -1.0f;
				break;
				
			case State.Setting:
				break;
				
			case State.ViewSetup:
				// -1 marks the position as not yet recorded, so a list that passes through
				// ViewSetup again keeps its first top position.
				if(scrollTopPos_ == -1.0f)
				{
					scrollTopPos_ = scrollView_.transform.localPosition.y;
				}
				state_ = State.View;
				break;

			case State.View:
				break;
				
			case State.AreaView:
				break;
				
			default:
				break;
		}
	}

	public void Reset()
	{
		if (uiGrid_)
		{
			uiGrid_.Reposition();
		}
		
		if (scrollView_)
		{
			scrollView_.ResetPosition();
		}
	}
	
	public int GetIndex ()
	{
		return index_;
	}
	
	public void SetIndex(int index)
	{
		index_ = index;
	}

	protected GameObject CreateStageItem (int index, string item_name, GameObject prefab)
	{
		// The name is formatted with index, and the item is parented to the grid only when a grid
		// is set. Its scale is then forced to 1.
		GameObject 		obj = (GameObject)Instantiate(prefab);
		
		obj.name 			= string.Format(item_name, index);
		
		if (uiGrid_)
		{
			obj.transform.parent 	= uiGrid_.transform;
			uiGrid_.AddChild(obj.transform);
		}

		obj.transform.localScale	= new Vector3(1.0f, 1.0f, 1.0f);

		return (obj);
	}

	public IEnumerator DeleteList()
	{
		state_ = State.Idle;

		// 現在あるアイテム削除
		if (uiGrid_)
		{
			// Destroy takes effect at the end of the frame, so the children are still present
			// during the Reposition call below.
			foreach (Transform n in uiGrid_.transform)
			{
				Destroy(n.gameObject);
			}
		}
		
		if (uiGrid_)
		{
			uiGrid_.Reposition();
		}
		
		if (scrollView_)
		{
			scrollView_.ResetPosition();
		}
		
		yield return 0;
	}

	
	public void SetVisible(bool _visible)
	{
		isVisible_ = _visible;

		if (isVisible_)
		{
			transform.localPosition = VisibleAnchor;

			// Showing a list that is in AreaView returns it to View.
			if (state_ == State.AreaView)
			{
				state_ = State.View;
			}
		}else
		{
			transform.localPosition = InvisibleAnchor;
		}
	}

	/**
	 * タップできる項目の名前 (プレハブ名_番号)
	 */
	protected string GetClickableObjectName(int _index)
	{
		return string.Format("{0}_{1}", prefab_.name, _index);
	}

	/**
	 * 項目の並び (グリッドの1行の数・セルの幅・高さ)
	 */
	protected int UI_ITEM_GRID_NUM()
	{
		// A maxPerLine of 0 or less is treated as one item per row.
		return (uiGrid_.maxPerLine > 0) ? uiGrid_.maxPerLine : 1;
	}

	protected float UI_ITEM_WIDTH()
	{
		return uiGrid_.cellWidth;
	}

	protected float UI_ITEM_HEIGHT()
	{
		return uiGrid_.cellHeight;
	}

	public UIToggle getToggleTop()
	{
		return toggleTop_;
	}

	public State GetState()
	{
		return (state_);
	}
}
