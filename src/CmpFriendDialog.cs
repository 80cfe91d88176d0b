/*
 * Fills a friend-unit dialog from one API.FriendlyTroops record: the unit level, the owner name
 * with a suffix, the mercenary level and the friend-point text are set at once, while the unit
 * icon and type icon load in a coroutine. SetFriendUnit starts that coroutine before writing the
 * labels, and the coroutine's first yield lets those label writes finish first. The caller's
 * callback runs after the unit icon is assigned.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;


public class CmpFriendDialog : CmpUIDialog
{
	public	UI2DSprite	unitIcon_ = null;
	public	UI2DSprite	typeIcon_ = null;
	public	UILabel		unitLevel_ = null;
	public	UILabel		unitName_ = null;
	public	UILabel		mercenaryLevel_ = null;
	public	UILabel		friendPointText_ = null;

	const string GetPointLabel = "本日獲得済み";

	/// <summary>
	/// Kept so the coroutine and its load callbacks can read the record after SetFriendUnit
	/// returns; OnDestroy clears it.
	/// </summary>
	private API.FriendlyTroops friendData_;

	protected override void OnDestroy()
	{
		base.OnDestroy ();
		
		this.unitIcon_ = null;
		this.unitLevel_ = null;
		this.unitName_ = null;
		this.mercenaryLevel_ = null;
		this.friendPointText_ = null;
		this.friendData_ = null;
		this.typeIcon_ = null;
	}


	void Start()
	{
	
	}
	
	void Update()
	{
	
	}
	
	public void SetFriendUnit(API.FriendlyTroops _friendData, Action<bool> _callback)
	{
		this.friendData_ = _friendData;
		StartCoroutine (Setup (_callback));
		
		var level = this.friendData_.lv_;
		if (this.unitLevel_) {
			this.unitLevel_.text = string.Format ("Lv{0}", level);
		}
		
		var name = this.friendData_.userName_;
		var mercLevel = this.friendData_.userLv_;
		this.SetFriendUnitInfo (name + "さん", mercLevel);
		
		// A fixed 5 always takes the positive branch of SetFriendPoint, so the fixed label is not
		// shown from this path.
		this.SetFriendPoint (5);
	}
	
	IEnumerator Setup(Action<bool> _callback)
	{
		yield return 0;
		
		bool ret = true;
		Sprite iconSprite = null;
		var masterUnit = this.friendData_.master_;
		// The image name is read before any load starts, so the unit asset request uses the record
		// as it was at this point.
		string imgName = masterUnit.imgName_;
		UnitOptionAsset.Load(_data => 
			{
				// Rechecked inside the callback because the load may finish after OnDestroy has
				// cleared friendData_.
				if (this.friendData_ != null && this.friendData_.master_ != null)
				{
					var _sprite = _data.GetIcon (this.friendData_.master_.unitType_);
			
		
					if (this.typeIcon_) {
						this.typeIcon_.sprite2D = _sprite;
						this.typeIcon_.enabled = true;
					}
				}	
			}, true);
		
		// iconSprite is still null here, so the unit asset load always runs.
		if (iconSprite == null)
		{
			bool fin = false;
			UnitAsset unitAsset = null;
			UnitAsset.Load(imgName, _data =>
			               {
				unitAsset = _data;
				fin = true;
			});
			// Polls once per frame until the load callback sets fin; if the callback never fires,
			// this coroutine never reaches the callback below.
			while (fin == false)
			{
				yield return (0);
			}
		
			// A failed load leaves iconSprite null, and that null is still assigned to the unit
			// icon.
			if (unitAsset != null)
			{
				unitAsset.ReadIconSprite();
				iconSprite = unitAsset.GetIconSprite();
			}
			yield return 0;
		}
	
		if (this.unitIcon_) {
			this.unitIcon_.sprite2D = iconSprite;
		}
		// ret is never changed, so the callback always receives true. It does not wait for the
		// type-icon load started above.
		if (_callback != null) {
			_callback (ret);
		}
	}
	
	public void SetFriendUnitInfo(string _unitName, int _mercenaryLevel)
	{
		if (this.unitName_) {
			this.unitName_.text = _unitName;
		}
		if (this.mercenaryLevel_) {
			this.mercenaryLevel_.text = string.Format ("傭兵団Lv{0}", _mercenaryLevel);
		}
	}
	
	public void SetFriendPoint(int _point)
	{
		if (this.friendPointText_) {
			// Zero or negative points show the fixed label instead of a count.
			if (_point > 0) {
				this.friendPointText_.text = string.Format ("友軍ポイント {0} 獲得！", _point);
			}
			else {
				this.friendPointText_.text = GetPointLabel;
			}
	
		}
	}	
}
