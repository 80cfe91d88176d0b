using UnityEngine;

/// <summary>
/// アドベンチャーの名前ウィンドウ (話しているキャラクターの名前)
/// </summary>
public class CmpAdventureNameWindow : MonoBehaviour
{
	#region 定義

	/// <summary>
	/// 話し手 (AdventureData.speakerNumber_).
	/// </summary>
	private enum SPEAKER
	{
		/// <summary>
		/// Starts at 1 to match speakerNumber_ in the data.
		/// </summary>
		Left = 1,		///< 左のキャラクター
		Right,			///< 右のキャラクター
		Center,			///< 中央
		None,			///< 名前なし
	}

	/// <summary>
	/// プレイヤー名に置き換える文字.
	/// </summary>
	private const string textPlayerName_ = "[player:name]";

	#endregion

	#region 公開変数

	/// <summary>
	/// 名前ウィンドウの画像.
	/// </summary>
	public UISprite windowSprite_;

	/// <summary>
	/// 名前.
	/// </summary>
	public UILabel nameLabel_;

	/// <summary>
	/// 左右に置く時の中央からの距離(X).
	/// </summary>
	public float sideDistance_ = 400.0f;

	#endregion

	#region 非公開変数

	private CmpAdventureMain cmpMain_;		// メインのクラス
	private Vector3 defaultPos_;			// 初期位置

	#endregion

	#region 公開処理

	/// <summary>
	/// アドベンチャーmainのクラスを取得する.
	/// </summary>
	public void mainPath(CmpAdventureMain _cmpMain)
	{
		cmpMain_ = _cmpMain;
		// The start position is captured here, so mainPath must run before SetCharNameWindow. Left
		// and Right are offset from this saved position, not the current one, so repeated calls
		// don't add up.
		defaultPos_ = transform.localPosition;
		CleanScreen();
	}

	/// <summary>
	/// 名前ウィンドウを消す.
	/// </summary>
	public void CleanScreen()
	{
		if (nameLabel_) {
			nameLabel_.text = string.Empty;
		}
		SetVisible(false);
	}

	/// <summary>
	/// 話し手の位置に名前を出す.
	/// </summary>
	/// <param name="_speakerNumber">話し手 (1:左 2:右 3:中央 4:なし)</param>
	/// <param name="_name">名前</param>
	public void SetCharNameWindow(int _speakerNumber, string _name)
	{
		// A null or empty name, or speaker None, hides the window. NextExe is still called so
		// main's completion count advances.
		if (string.IsNullOrEmpty(_name) || _speakerNumber == (int)SPEAKER.None) {
			CleanScreen();
			NextExe();
			return;
		}

		// プレイヤーの名前
		if (cmpMain_ != null && _name.Contains(textPlayerName_)) {
			_name = _name.Replace(textPlayerName_, cmpMain_.playerName);
		}

		Vector3 pos = defaultPos_;
		// Center and any value outside the enum keep the default X. E.g. with default x 0 and
		// sideDistance_ 400, Left goes to -400 and Right to +400.
		switch ((SPEAKER)_speakerNumber) {
		case SPEAKER.Left:
			pos.x = defaultPos_.x - sideDistance_;
			break;
		case SPEAKER.Right:
			pos.x = defaultPos_.x + sideDistance_;
			break;
		}
		transform.localPosition = pos;

		if (nameLabel_) {
			nameLabel_.text = _name;
		}
		SetVisible(true);
		NextExe();
	}

	#endregion

	#region 内部処理

	/// <summary>
	/// 名前の表示が済んだことをmainに伝える (テキスト表示の段階はキャラクター2人・テキスト・名前の4つの完了を待つ).
	/// </summary>
	private void NextExe()
	{
		if (cmpMain_ != null) {
			cmpMain_.NextExe();
		}
	}

	private void SetVisible(bool _visible)
	{
		if (windowSprite_) {
			windowSprite_.enabled = _visible;
		}
		if (nameLabel_) {
			nameLabel_.enabled = _visible;
		}
	}

	#endregion
}
