/*
 * Fills one reward row with its name, amount and icon taken from a RewardData. The data type
 * decides the icon: a unit uses a 2D sprite and a base frame, while resources use an atlas sprite.
 */
using UnityEngine;

public class CmpWarRewardItem : MonoBehaviour
{
	public UISprite uiSpriteIcon_;

	public UI2DSprite ui2dSpriteIcon_;

	public UISprite ui2dSpriteBase_;

	public UILabel labelName_;

	public UILabel labelValue_;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetData(RewardData _data)
	{
		string spriteName = string.Empty;
		string name = string.Empty;
		// Fills spriteName and name by reference. Both are used below.
		RewardData.GetIconName(_data, ref spriteName, ref name);
		labelName_.text = string.Empty + name;
		labelValue_.text = string.Empty + _data.volume_;
		switch (_data.type_)
		{
		// Unit icons are loaded from the War resource category with an "icon_" prefix, so
		// spriteName "x" loads "icon_x".
		case RewardData.TYPE.Unit:
			uiSpriteIcon_.gameObject.SetActive(false);
			ui2dSpriteIcon_.gameObject.SetActive(true);
			ui2dSpriteBase_.gameObject.SetActive(true);
			ui2dSpriteIcon_.sprite2D = Singleton<ResourceLoader>.instance.GetSprite(RCATEGORY.War, "icon_" + spriteName);
			break;
		// Resource rewards show the atlas sprite and hide the unit sprite and its base. Types with
		// no case leave all three icons' visibility unchanged.
		case RewardData.TYPE.Food:
		case RewardData.TYPE.Gold:
		case RewardData.TYPE.ConstructionMaterial:
		case RewardData.TYPE.Material:
		case RewardData.TYPE.Fitment:
		case RewardData.TYPE.Stone:
		case RewardData.TYPE.FriendPoint:
			uiSpriteIcon_.gameObject.SetActive(true);
			ui2dSpriteIcon_.gameObject.SetActive(false);
			ui2dSpriteBase_.gameObject.SetActive(false);
			uiSpriteIcon_.spriteName = spriteName;
			break;
		}
	}
}
