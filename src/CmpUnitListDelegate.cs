/*
 * Handles touches on unit list items. Down and drag do nothing beyond logging and return false. A
 * release with _over false either shows the leader-setting window, when the item came from the
 * player scene, or plays the button sound and opens unit info. Every handler returns false.
 */
using UnityEngine;

public class CmpUnitListDelegate : CmpUnitScrollViewItemDelegate
{
	public CmpUnitListScene cmpMain_;

	public override bool OnTouchDown (GameObject _obj, Vector3 _worldPos)
	{
		TraceLogUtility.Log("delegate: down");
		return false;
	}
	
	public override bool OnTouchDrag (GameObject _obj, Vector3 _worldPos, bool _over)
	{
		return false;
	}
	
	public override bool OnTouchUp(GameObject _obj, Vector3 _worldPos, bool _over)
	{
		TraceLogUtility.Log("delegate: up");

		// オブジェクト内にドロップしていたら
		if (!_over)
		{
			var unit = _obj.GetComponent<CmpUnitItem>();
			// プレイヤーシーンから起動していた場合は、ユニット情報を開かず閲覧可能かどうかのUIを表示させる
			if (unit.isFromPlayerScene_) {
				ShowReader(unit);
			}
			else {
				SoundResource.SE_COMMON_TYPE seType = SoundResource.SE_COMMON_TYPE.BUTTON;
				Singleton<SoundManager>.instance.Play( SoundType.SE, SoundResource.CommonSE(seType), 1f);

				if (unit != null) {
					unit.OpenUnitInfo();
				}
			}
		}
		// Returns false whatever happened above.
		return false;
	}
	
	public override void OnTouchCancel(GameObject _obj)
	{
		TraceLogUtility.Log("delegate: cancel");
	}


	// プレイヤーシーンから起動したときは、そのユニットの表示可能かどうかのメッセージを表示させる
	public void ShowReader(CmpUnitItem _unit)
	{
		// The cancel sound plays when the unit is already the friend-shown one; otherwise the
		// button sound plays and the window opens.
		SoundResource.SE_COMMON_TYPE seType = SoundResource.SE_COMMON_TYPE.CANCEL_CLOSE;
		// 所有してるユニットじゃなかったら
		if (_unit.data_.partyId_ != Singleton<UserDataManager>.instance.FriendlyOwnunitId)
		{
			seType = SoundResource.SE_COMMON_TYPE.BUTTON;
			// The window is parented to this delegate's own GameObject.
			GameObject window = NGUITools.AddChild(gameObject, Singleton<ResourceLoader>.instance.LoadPrefab(CmpUnitSetLeaderWindow.PrefabPath));
			CmpUnitSetLeaderWindow cmp = window.GetComponent<CmpUnitSetLeaderWindow>();
			cmp.SetData(cmpMain_, _unit.data_);		// コールバック用
			// The list redraws after the request ends, whether it succeeded or not.
			cmp.connectEndDelegate_ = delegate(bool _success) {
				cmpMain_.Renewal();
			};
		}

		Singleton<SoundManager>.instance.Play( SoundType.SE, SoundResource.CommonSE(seType), 1f);
	}
}
