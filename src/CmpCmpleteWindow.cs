/*
 * Full-clear window for an area: SetAreaId writes the area name from the hunting-area master into
 * TEXT_COMPLETE, and a screen tap calls nextTapScreenDelegate_ at most once per opening.
 */
using UnityEngine;

/// <summary>
/// エリア完全制覇ウィンドウ
/// 画面タップで次へ進む
/// </summary>
public class CmpCmpleteWindow : CmpUIWindow
{
	#region 定義

	/// <summary>
	/// 画面がタップされた.
	/// </summary>
	public delegate void OnNextTapScreen();

	/// <summary>
	/// 完全制覇の文言.
	/// </summary>
	public static readonly string TEXT_COMPLETE = "{0}\n完全制覇！";

	#endregion

	#region 公開変数

	/// <summary>
	/// エリア名.
	/// </summary>
	public UILabel labelAreaName_;

	/// <summary>
	/// 画面タップ時.
	/// </summary>
	public OnNextTapScreen nextTapScreenDelegate_;

	#endregion

	#region 非公開変数

	/// <summary>
	/// 重複操作防止.
	/// </summary>
	private bool isOverlap_ = true;

	#endregion

	#region 初期化

	protected override void OnDestroy()
	{
		base.OnDestroy();
		labelAreaName_ = null;
		nextTapScreenDelegate_ = null;
	}

	protected override void OpenSetup()
	{
		base.OpenSetup();
		// isOverlap_ starts true, so taps are ignored until the window has opened; each opening
		// allows one more tap.
		isOverlap_ = false;
	}

	#endregion

	#region 公開処理

	/// <summary>
	/// 制覇したエリアを設定.
	/// </summary>
	/// <param name="_areaId">エリアID</param>
	public void SetAreaId(int _areaId)
	{
		// If the master fails to load or lacks the ID, the label shows "-" in place of the name.
		string areaName = "-";
		var areaList = MasterHuntingAreaData.Load();
		if (areaList != null && areaList.ContainsKey(_areaId)) {
			areaName = areaList[_areaId].name_;
		}
		if (labelAreaName_) {
			labelAreaName_.text = string.Format(TEXT_COMPLETE, areaName);
		}
	}

	/// <summary>
	/// 画面タップ.
	/// </summary>
	public void OnTapScreen()
	{
		if (isOverlap_) {
			return;
		}
		// Set before calling the delegate, so further taps while it runs are ignored.
		isOverlap_ = true;

		if (nextTapScreenDelegate_ != null) {
			nextTapScreenDelegate_();
		}
	}

	#endregion
}
