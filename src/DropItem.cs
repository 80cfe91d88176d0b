/*
 * Wraps one RewardData as a drop entry: it copies the type, id and volume, and maps rank 1, 2 or 3
 * to a DropGrade. A rank outside that range leaves grade_ at the enum's default value. isNew_ and
 * isTwice_ start false and iconName_ starts empty.
 */
using UnityEngine;

public class DropItem
{
	public Sprite iconSprite_;
	public string spriteName_;
	public DropItem( RewardData _data )
	{
		// とりまドロップのレア度決め.
		if (_data.rank_ == 1) {
			this.grade_ = DropGrade.Common;
		}
		else if (_data.rank_ == 2) {
			this.grade_ = DropGrade.Uncommon;
		}
		else if (_data.rank_ == 3) {
			this.grade_ = DropGrade.Rare;
		}
		this.type_ = _data.type_;
		this.id_ = _data.id_;
		// The reward's volume becomes the count shown for the drop.
		this.count_ = _data.volume_;
		this.isNew_ = false;
		this.isTwice_ = false;
		this.data_ = _data;
		this.iconName_ = string.Empty;
	}
	
	public RewardData.TYPE type_
	{
		get;
		set;
	}
	
	public int id_
	{
		get;
		set;
	}
	
	public string iconName_
	{
		get;
		set;
	}
	
	public DropGrade grade_
	{
		get;
		set;
	}
	
	public int count_
	{
		get;
		set;
	}
	
	public bool isNew_
	{
		get;
		set;
	}
	
	public bool isTwice_
	{
		get;
		set;
	}
	
	public RewardData data_
	{
		get;
		// Only the constructor sets this, so it always refers to the RewardData the item was built
		// from.
		private set;
	}
}
