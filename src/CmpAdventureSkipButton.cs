using UnityEngine;

/// <summary>
/// アドベンチャーのスキップボタン
/// </summary>
public class CmpAdventureSkipButton : MonoBehaviour
{
	#region 非公開変数

	private CmpAdventureMain cmpMain_;		// メインのクラス
	private bool isOverlap_;				// 重複操作防止

	#endregion

	#region 公開処理

	/// <summary>
	/// アドベンチャーmainのクラスを取得する.
	/// </summary>
	public void mainPath(CmpAdventureMain _cmpMain)
	{
		cmpMain_ = _cmpMain;
		isOverlap_ = false;
	}

	/// <summary>
	/// スキップボタン押下 (最後まで飛ばす).
	/// </summary>
	public void OnClick()
	{
		if (isOverlap_ || cmpMain_ == null) {
			return;
		}
		// Set before calling main so repeated clicks skip only once. Only mainPath clears it.
		isOverlap_ = true;
		cmpMain_.SkipButton();
	}

	#endregion
}
