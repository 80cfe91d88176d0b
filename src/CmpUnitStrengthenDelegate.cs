using UnityEngine;

/// <summary>
/// ユニット強化シーンにおけるユニットスクロールビューのデリゲート.
/// </summary>
public class CmpUnitStrengthenDelegate : CmpUnitScrollViewItemDelegate
{
	#region Variable
	/// <summary>ユニット強化シーンのメイン.</summary>
	public CmpUnitStrengthenSceneMain cmpMain_;
	/// <summary>タッチ時間計測用.</summary>
	private TimeKeeper timer_ = new TimeKeeper();
	#endregion Variable
	
	#region Function
	/// <summary>
	/// アイテムが触れた時のイベント.
	/// カーソル位置の計算のため、引数でオブジェクトを受け取る.
	/// </summary>
	/// <param name="_obj">アイテムのゲームオブジェクト.</param>
	/// <param name="_worldPos">ワールド座標.</param>
	public override bool OnTouchDown(GameObject _obj, Vector3 _worldPos)
	{
		// The touch-down time is recorded so OnTouchUp can tell a quick tap from a long press.
		timer_.SetTime();
		// Returns true only while the tutorial flag is set.
		if(cmpMain_.tutorialFlag)return true;
		return false;
	}

	/// <summary>
	/// アイテムをドラッグした時のイベント.
	/// ドラッグすることで無効化されるUIが存在するため、
	/// 原因のオブジェクトを<paramref name="_obj"/>から取れるようにする.
	/// ワールド座標はアイテム専用.
	/// </summary>
	/// <param name="_obj">アイテムのゲームオブジェクト.</param>
	/// <param name="_worldPos">ワールド座標.設定している画面上のコライダーに被っている位置.</param>
	/// <param name="_over">ドラッグとタッチダウンのモーションがちょうど重なっていたらtrue.</param>
	public override bool OnTouchDrag(GameObject _obj, Vector3 _worldPos, bool _over)
	{
		return false;
	}

	/// <summary>
	/// アイテムから指を離した時のイベント.
	/// </summary>
	/// <param name="_obj">アイテムのゲームオブジェクト.</param>
	/// <param name="_worldPos">ワールド座標.</param>
	/// <param name="_over">ドラッグとタッチダウンのモーションがちょうど重なっていたらtrue.</param>
	public override bool OnTouchUp(GameObject _obj, Vector3 _worldPos, bool _over)
	{
		// A tap counts only when released within 1 second of touch-down and _over is false. The
		// touched object must carry a CmpUnitItem.
		if(!timer_.CheckPassageSeconds(1f) && !_over)
		{
			cmpMain_.SetWindow(_obj.GetComponent<CmpUnitItem>().data_);
		}
		return false;
	}

	/// <summary>
	/// スクロールビューのタッチをキャンセルする.
	/// </summary>
	/// <param name="_obj">アイテムのゲームオブジェクト.</param>
	public override void OnTouchCancel(GameObject _obj)
	{
	}
	#endregion Function
}
