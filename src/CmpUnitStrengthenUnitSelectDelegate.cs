/*
 * Touch handler for unit items in the unit-select scene. A release within 1 s of the press, with
 * _over false, passes the item to the scene's SetUnitData and tints the item's image with the
 * returned color.
 */
using UnityEngine;

public class CmpUnitStrengthenUnitSelectDelegate : CmpUnitScrollViewItemDelegate
{
	private CmpUnitStrengthenUnitSelectSceneMain cmpMain_;

	private TimeKeeper timer_ = new TimeKeeper();

	private void Start()
	{
		cmpMain_ = GameObject.Find("RootObject/Script").GetComponent<CmpUnitStrengthenUnitSelectSceneMain>();
	}

	public override bool OnTouchDown(GameObject _obj, Vector3 _worldPos)
	{
		// The press time is recorded first. The method returns true only while the scene's
		// tutorialFlag is set.
		timer_.SetTime();
		if (cmpMain_.tutorialFlag)
		{
			return true;
		}
		return false;
	}

	public override bool OnTouchDrag(GameObject _obj, Vector3 _worldPos, bool _over)
	{
		return false;
	}

	public override bool OnTouchUp(GameObject _obj, Vector3 _worldPos, bool _over)
	{
		if (!timer_.CheckPassageSeconds(1.0))
		{
			UI2DSprite sprite_unitImg_ = _obj.GetComponent<CmpUnitItem>().sprite_unitImg_;
			if (!_over)
			{
				sprite_unitImg_.color = cmpMain_.SetUnitData(_obj);
			}
		}
		return false;
	}

	public override void OnTouchCancel(GameObject _obj)
	{
	}
}
