/*
 * Touch handler for the unit dictionary list. A press returns true and a drag returns false. On
 * release with _over false, it plays the button sound, or the cancel sound when the item's
 * OpenFlag is false, and then opens that unit's info.
 */
using UnityEngine;

public class CmpUnitDictionaryDelegate : CmpUnitScrollViewItemDelegate {
	
	public override bool OnTouchDown( GameObject _obj, Vector3 _worldPos){
		return true;
	}
	
	public override bool OnTouchDrag( GameObject _obj, Vector3 _worldPos, bool _over){
		return false;
	}

	public override bool OnTouchUp( GameObject _obj, Vector3 _worldPos, bool _over){
		if( !_over){
			CmpUnitItem item = (CmpUnitItem)_obj.GetComponent<CmpUnitItem>();
			SoundResource.SE_COMMON_TYPE type = SoundResource.SE_COMMON_TYPE.BUTTON;
			if( item.OpenFlag == false){
				type = SoundResource.SE_COMMON_TYPE.CANCEL_CLOSE;
			}
			Singleton<SoundManager>.instance.Play( SoundType.SE, SoundResource.CommonSE( type), 1);
			_obj.GetComponent<CmpUnitItem>().OpenUnitInfo();
		}
		return false;
	}

	public override void OnTouchCancel( GameObject _obj){
	}
}
