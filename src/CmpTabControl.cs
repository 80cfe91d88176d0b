using UnityEngine;

/// <summary>
/// タブボタンの選択状態の見た目を切り替える
/// </summary>
public class CmpTabControl : MonoBehaviour
{
	#region 公開変数

	/// <summary>
	/// 選択中に表示するオブジェクト.
	/// </summary>
	public GameObject objOn_;

	/// <summary>
	/// 非選択中に表示するオブジェクト.
	/// </summary>
	public GameObject objOff_;

	#endregion

	#region 公開処理

	/// <summary>
	/// タブの選択状態が変わった.
	/// </summary>
	/// <param name="_bEnable">選択されたか</param>
	public void OnTabToggleChangeDelegate(bool _bEnable)
	{
		// Either object may be unassigned. When both are set, exactly one of them is active.
		if (objOn_) {
			objOn_.SetActive(_bEnable);
		}
		if (objOff_) {
			objOff_.SetActive(!_bEnable);
		}
	}

	#endregion
}
