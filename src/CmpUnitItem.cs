/*
 * Displays one unit as an entry in a scrollable unit list and passes touch input on to the
 * inherited delegate_. SetData fills the portrait, frame piece, rarity sprite and evolution icon;
 * Change rewrites the label for the chosen display mode; SetSelectIndex and ClearDrawState manage
 * the selection overlays. OnTouchDown, OnTouchDragOver, OnTouchDrag and OnTouchUp each send the
 * touch's world position to delegate_. A press starts timer_ and arms longTap_, and Update turns a
 * one-second hold into opening unit details. SetOpenFlag(false) turns the entry into an unrevealed
 * "?" item, and that blocks labels and detail windows.
 */
using System;
using UnityEngine;

public class CmpUnitItem : CmpUnitScrollViewItem
{
	public UIDragScrollView dragScrollView_;

	public UILabel label_;

	public BoxCollider collider_;

	public UI2DSprite sprite_unitImg_;

	public UI2DSprite sprite_typeIcon_;

	public UISprite sprite_base_;

	public UISprite sprite_leader_;

	public UISprite sprite_rarity_;

	public UISprite sprite_formation_;

	public UISprite sprite_select_;

	public UISprite sprite_selectNumber_;

	public GameObject obj_selectNumber2_;

	public UISprite[] sprite_selectNumbers_;

	public UISprite[] sprite_attributeIcons_;

	public UISprite sprite_formationSelect_;

	public UISprite sprite_lock_;

	public UISprite sprite_backBase_;

	public AllInOneUnitData data_;

	/// <summary>
	/// Created by SetData; SetOpenFlag(false) dereferences it, so SetData must run first.
	/// </summary>
	private CmpUnitIconEvolution cmpIconEvolution_;

	/// <summary>
	/// Marks when the press started; Update measures the long-press hold from this time.
	/// </summary>
	private TimeKeeper timer_ = new TimeKeeper();

	private bool drawItem_;

	private bool openFlag_ = true;

	/// <summary>
	/// Set by OnTouchDragOver and cleared by OnTouchUp. While it is true, Update calls OnTouchDrag
	/// every frame.
	/// </summary>
	private bool dragFlag_;

	/// <summary>
	/// Armed on press and cleared by drag, release, a delegate that consumes the touch, or the long
	/// press firing, so a hold fires at most once per press.
	/// </summary>
	private bool longTap_;

	public bool isFromPlayerScene_;

	public bool OpenFlag
	{
		get
		{
			return this.openFlag_;
		}
	}

	public bool drawItem
	{
		get
		{
			return this.drawItem_;
		}
	}

	private void Awake()
	{
	}

	private void OnWillRenderObject()
	{
		TraceLogUtility.Log("OnBecameVisible call");
		// The collider is switched on once the item is rendered.
		this.collider_.enabled = true;
	}

	private void OnBecameInvisible()
	{
		TraceLogUtility.Log("OnBecameInvisible call");
	}

	public void SetData(AllInOneUnitData _unit, Sprite _unitSprite, Sprite _piece, Sprite _typeIcon)
	{
		// The drag-scroll target is bound lazily to the nearest parent scroll view, so pooled
		// items can be reparented.
		if (this.dragScrollView_ != null && this.dragScrollView_.scrollView == null)
		{
			this.dragScrollView_.scrollView = base.GetComponentInParent<UIScrollView>();
		}
		this.data_ = _unit;
		this.sprite_unitImg_.sprite2D = _unitSprite;
		this.sprite_typeIcon_.sprite2D = _typeIcon;
		// Rarity values of 4 and above use the "Piece2" frame child, and lower values use "Piece".
		// For example, rarity 3 gives "Piece" and the sprite "lea_4".
		string text = ((int)_unit.master_.rarity_ < 4) ? string.Empty : "2";
		this.sprite_unitImg_.transform.Find("Piece" + text).GetComponent<UI2DSprite>().sprite2D = _piece;
		this.sprite_rarity_.spriteName = "lea_" + ((int)(_unit.master_.rarity_ + 1)).ToString();
		if (_unit.color_ != null && _unit.color_.Length > 0 && _unit.color_[0] != 0)
		{
			this.sprite_unitImg_.transform.Find("Attribute").GetComponent<UISprite>().spriteName = CmpUnitStrengthenExeUnitSceneMain.GetAttributeSpriteName(_unit.color_);
		}
		else
		{
			this.sprite_unitImg_.transform.Find("Attribute").gameObject.SetActive(false);
		}
		this.sprite_unitImg_.transform.Find("Attribute").gameObject.SetActive(false);
		// SetDrawItem activates the GameObject.
		this.SetDrawItem(true);
		this.cmpIconEvolution_ = CmpUnitIconEvolution.CreateUnitListIconEvolution(base.gameObject, _unit.master_, this.sprite_backBase_.width, 28f, true, true);
	}

	public void Change(CmpUnitScrollViewChange.Mode _mode)
	{
		// The attribute icons are hidden first, so only Attribute mode shows them again.
		for (int i = 0; i < this.sprite_attributeIcons_.Length; i++)
		{
			this.sprite_attributeIcons_[i].gameObject.SetActive(false);
		}
		// An unrevealed unit always shows "?", whatever the mode.
		if (!this.openFlag_)
		{
			this.label_.text = "?";
		}
		else if (this.openFlag_)
		{
			switch (_mode)
			{
			case CmpUnitScrollViewChange.Mode.Name:
				this.label_.text = this.SetLabelUnitName();
				break;
			case CmpUnitScrollViewChange.Mode.Lv:
				this.label_.text = "Lv. " + this.data_.lv_;
				break;
			case CmpUnitScrollViewChange.Mode.Type:
				this.label_.text = MasterUnitData.GetLabel(this.data_.master_.unitType_);
				break;
			case CmpUnitScrollViewChange.Mode.Species:
				this.label_.text = MasterUnitData.GetLabel(this.data_.master_.species_);
				break;
			case CmpUnitScrollViewChange.Mode.Attribute:
				this.label_.text = string.Empty;
				if (this.data_.color_ == null)
				{
					this.label_.text = "なし";
				}
				else if (this.data_.color_.Length == 0)
				{
					this.label_.text = "なし";
				}
				else
				{
					this.label_.text = string.Empty;
					// Exactly two icon slots are filled. For a single colour, slot 1 gets
					// "icon_zokusei0". For two or more, colours 0 and 1 are used.
					for (int i = 0; i < 2; i++)
					{
						this.sprite_attributeIcons_[i].gameObject.SetActive(true);
						if (this.data_.color_.Length == 1 && i == 1)
						{
							this.sprite_attributeIcons_[i].spriteName = "icon_zokusei0";
						}
						else
						{
							this.sprite_attributeIcons_[i].spriteName = "icon_zokusei" + (int)this.data_.color_[i];
						}
					}
				}
				break;
			}
		}
	}

	private void Update()
	{
		if (this.dragFlag_)
		{
			this.OnTouchDrag();
		}
		// The long press fires only when the hold lasts at least 1.0 second, nothing cancelled it,
		// and the unit is revealed.
		if (this.longTap_ && this.openFlag_ && this.timer_.CheckPassageSeconds(1.0))
		{
			this.longTap_ = false;
			if (!this.isFromPlayerScene_)
			{
				// A list delegate shows its reader. Any other case opens the info window straight
				// from the parent scroll view.
				if (base.delegate_ != null && base.delegate_ is CmpUnitListDelegate)
				{
					(base.delegate_ as CmpUnitListDelegate).ShowReader(this);
				}
				else
				{
					this.OpenUnitInfo();
				}
			}
			else
			{
				this.OpenUnitInfo();
			}
			// The touch is cancelled after the long press fires, so the later release is not
			// treated as a tap.
			base.delegate_.OnTouchCancel(base.gameObject);
		}
	}

	public void ClearDrawState()
	{
		this.label_.color = Color.white;
		this.sprite_unitImg_.color = Color.white;
		this.sprite_base_.gameObject.SetActive(false);
		this.sprite_leader_.gameObject.SetActive(false);
		this.sprite_formation_.gameObject.SetActive(false);
		this.sprite_select_.gameObject.SetActive(false);
		this.sprite_lock_.gameObject.SetActive(false);
	}

	public void SetSelectIndex(int _index)
	{
		string str = "select_";
		// Indices below 10 use the single-digit sprite, for example "select_7". Larger indices are
		// split into digits: 13 gives 13/10 = 1 and 13 − 10 = 3, so "select_1" and "select_3".
		// This covers two digits only.
		if (_index < 10)
		{
			if (!this.sprite_selectNumber_.gameObject.activeInHierarchy)
			{
				this.sprite_selectNumber_.gameObject.SetActive(true);
			}
			if (this.obj_selectNumber2_.activeInHierarchy)
			{
				this.obj_selectNumber2_.SetActive(false);
			}
			this.sprite_selectNumber_.spriteName = str + _index;
		}
		else
		{
			if (this.sprite_selectNumber_.gameObject.activeInHierarchy)
			{
				this.sprite_selectNumber_.gameObject.SetActive(false);
			}
			if (!this.obj_selectNumber2_.activeInHierarchy)
			{
				this.obj_selectNumber2_.SetActive(true);
			}
			int num = _index / 10;
			this.sprite_selectNumbers_[0].spriteName = str + num;
			num = _index - num * 10;
			this.sprite_selectNumbers_[1].spriteName = str + num;
		}
	}

	public void OnTouchDown()
	{
		this.timer_.SetTime();
		this.longTap_ = true;
		// If the delegate returns true, it has taken the press, and the long-press timer is
		// disarmed.
		if (base.delegate_.OnTouchDown(base.gameObject, this.GetTouchWorldPosition()))
		{
			this.longTap_ = false;
		}
	}

	public void OnTouchDrag()
	{
		if (this.dragFlag_)
		{
			this.longTap_ = false;
		}
		if (base.delegate_.OnTouchDrag(base.gameObject, this.GetTouchWorldPosition(), this.dragFlag_))
		{
			this.longTap_ = false;
		}
	}

	public void OnTouchUp()
	{
		this.longTap_ = false;
		TraceLogUtility.Log("unitItem up:" + this.dragFlag_);
		base.delegate_.OnTouchUp(base.gameObject, this.GetTouchWorldPosition(), this.dragFlag_);
		this.dragFlag_ = false;
	}

	public void OnTouchDragOver()
	{
		TraceLogUtility.Log("dragOver");
		this.dragFlag_ = true;
	}

	private Vector3 GetTouchWorldPosition()
	{
		// A depth of 1 puts the screen-space mouse point one unit in front of the main camera.
		return Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1f));
	}

	public void OpenUnitInfo()
	{
		if (this.openFlag_)
		{
			CmpUnitScrollView componentInParent = base.GetComponentInParent<CmpUnitScrollView>();
			if (componentInParent != null)
			{
				componentInParent.SetActive_UnitInfoWindow(true, this.data_, this.sprite_unitImg_.sprite2D);
			}
		}
	}

	private string SetLabelUnitName()
	{
		string text = string.Empty;
		if (this.data_ != null)
		{
			text = this.data_.master_.name_;
			// Names longer than 10 characters are cut to 9 and followed by an ellipsis. A
			// 12-character name becomes 9 characters plus "…", so 10 in total.
			if (text.Length > 10)
			{
				text = text.Remove(9, text.Length - 9);
				text += "…";
			}
		}
		return text;
	}

	public void SetOpenFlag(bool _openFlag)
	{
		// The flag can only be closed here. Passing true changes nothing, including openFlag_.
		if (!_openFlag)
		{
			this.sprite_unitImg_.sprite2D = null;
			this.sprite_unitImg_.transform.Find("Question").gameObject.SetActive(true);
			string text = ((int)this.data_.master_.rarity_ < 4) ? string.Empty : "2";
			this.sprite_unitImg_.transform.Find("Piece" + text).GetComponent<UI2DSprite>().sprite2D = null;
			this.sprite_rarity_.spriteName = string.Empty;
			this.cmpIconEvolution_.gameObject.SetActive(false);
			this.sprite_typeIcon_.gameObject.SetActive(false);
			this.openFlag_ = _openFlag;
		}
	}

	public void SetDrawItem(bool _drawItem)
	{
		this.drawItem_ = _drawItem;
		// Hiding the GameObject also stops Update and the touch handling.
		base.gameObject.SetActive(_drawItem);
	}

	public void SetDragScroll(bool _enabled)
	{
		// data_ must be set before this call, because the log reads its master name.
		TraceLogUtility.Log(this.data_.master_.name_ + ":scroll " + _enabled.ToString());
		if (this.dragScrollView_ != null)
		{
			this.dragScrollView_.enabled = _enabled;
		}
	}
}
