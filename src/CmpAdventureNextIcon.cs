using UnityEngine;

/// <summary>
/// アドベンチャーの「次へ」アイコン (テキストを出し終わった時に点滅する)
/// </summary>
public class CmpAdventureNextIcon : MonoBehaviour
{
	#region 公開変数

	/// <summary>
	/// アイコン.
	/// </summary>
	public UISprite iconSprite_;

	/// <summary>
	/// メインウィンドウ用のアイコン名.
	/// </summary>
	public string windowIconName_;

	/// <summary>
	/// ノベル用のアイコン名.
	/// </summary>
	public string novelIconName_;

	/// <summary>
	/// 点滅の周期(秒).
	/// </summary>
	public float blinkTime_ = 1.0f;

	#endregion

	#region 非公開変数

	private bool isActive_;		// 点滅中か
	private float time_;		// 経過時間

	#endregion

	#region 更新

	private void Update()
	{
		// A period of zero or less would divide by zero, so blinking stops instead.
		if (!isActive_ || iconSprite_ == null || blinkTime_ <= 0.0f) {
			return;
		}
		time_ += Time.deltaTime;
		// rate runs 0 to 1 each period. Alpha is 1-rate in the first half and rate in the second.
		// With blinkTime_ 1, it falls from 1 to 0.5 over 0.5 s, then climbs back, never going
		// below 0.5.
		float rate = (time_ % blinkTime_) / blinkTime_;
		iconSprite_.alpha = (rate < 0.5f) ? 1.0f - rate : rate;
	}

	#endregion

	#region 公開処理

	/// <summary>
	/// 表示・点滅の切替.
	/// </summary>
	public void SetIconActive(bool _active)
	{
		isActive_ = _active;
		// Reset so every activation starts from full alpha.
		time_ = 0.0f;
		if (iconSprite_) {
			iconSprite_.alpha = 1.0f;
			iconSprite_.enabled = _active;
		}
	}

	/// <summary>
	/// アイコンの種類の切替.
	/// </summary>
	/// <param name="_isWindow">メインウィンドウ用か (falseならノベル用)</param>
	public void SetIconType(bool _isWindow)
	{
		string iconName = _isWindow ? windowIconName_ : novelIconName_;
		if (iconSprite_ && !string.IsNullOrEmpty(iconName)) {
			iconSprite_.spriteName = iconName;
			// The size is reset to the new sprite's own size, which GetIconSize then reports.
			iconSprite_.MakePixelPerfect();
		}
	}

	/// <summary>
	/// アイコンの大きさ.
	/// </summary>
	public Vector2 GetIconSize()
	{
		if (iconSprite_ == null) {
			return Vector2.zero;
		}
		return new Vector2(iconSprite_.width, iconSprite_.height);
	}

	#endregion
}
