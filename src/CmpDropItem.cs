using UnityEngine;

/// <summary>
/// 狩り結果のドロップアイテム1個 (宝箱が現れ → 開いて中身を見せる)
/// </summary>
public class CmpDropItem : MonoBehaviour
{
	#region 定義

	/// <summary>
	/// 状態.
	/// </summary>
	public enum State
	{
		/// <summary>
		/// The declaration order matters: OnPress accepts touches only from Contents onward
		/// (Contents, Lost, LostFinish, Double, DoubleFinish).
		/// </summary>
		None,			///< アイテムなし
		Start,			///< 出現待ち
		Active,			///< 出現中
		Wait,			///< 開封待ち
		Open,			///< 開封中
		New,			///< 新規ユニットの情報表示中
		Contents,		///< 中身表示
		Lost,			///< 消失中
		LostFinish,		///< 消失済み
		Double,			///< 倍化中
		DoubleFinish,	///< 倍化済み
	}

	/// <summary>
	/// アイコンが押された/離された.
	/// </summary>
	public delegate void OnIconTouch(CmpDropItem _item, bool _isDown);

	/// <summary>
	/// 新規ユニットを開けた.
	/// </summary>
	public delegate void OnShowNewUnit(CmpDropItem _item);

	/// <summary>
	/// Durations in seconds, measured by Passed from the last reset of time_.
	/// </summary>
	private static readonly float ActiveTime = 0.2f;	// 出現時間(秒)
	private static readonly float OpenTime = 0.3f;		// 開封時間(秒)
	private static readonly float LostTime = 0.5f;		// 消失時間(秒)
	private static readonly float DoubleTime = 0.5f;	// 倍化時間(秒)

	#endregion

	#region 公開変数

	/// <summary>
	/// 宝箱.
	/// </summary>
	public UISprite box_;

	/// <summary>
	/// 中身.
	/// </summary>
	public GameObject objContents_;

	/// <summary>
	/// 中身のアイコン (画像).
	/// </summary>
	public UI2DSprite icon_;

	/// <summary>
	/// 中身のアイコン (アトラス).
	/// </summary>
	public UISprite iconSprite_;

	/// <summary>
	/// 個数.
	/// </summary>
	public UILabel countLabel_;

	/// <summary>
	/// NEW表示.
	/// </summary>
	public GameObject objNew_;

	/// <summary>
	/// 2倍表示.
	/// </summary>
	public GameObject objDouble_;

	/// <summary>
	/// 消失表示.
	/// </summary>
	public GameObject objLost_;

	/// <summary>
	/// アイコンが押された時.
	/// </summary>
	public OnIconTouch iconTouchDelegate_;

	/// <summary>
	/// 新規ユニットを開けた時.
	/// </summary>
	public OnShowNewUnit showNewUnitDelegate_;

	#endregion

	#region 非公開変数

	private float time_;		// 状態の経過時間

	#endregion

	#region プロパティ

	/// <summary>
	/// 状態.
	/// </summary>
	public State state_
	{
		get; private set;
	}

	/// <summary>
	/// ドロップアイテム.
	/// </summary>
	public DropItem dropItem_
	{
		get; private set;
	}

	#endregion

	#region 初期化

	private void OnDestroy()
	{
		iconTouchDelegate_ = null;
		showNewUnitDelegate_ = null;
		dropItem_ = null;
	}

	#endregion

	#region 更新

	private void Update()
	{
		// Only the timed states advance here. Start, Wait, New and Contents wait for outside
		// calls.
		switch (state_) {
		case State.Active:
			if (Passed(ActiveTime)) {
				SetWait();
			}
			break;
		case State.Open:
			if (Passed(OpenTime)) {
				FinishOpen();
			}
			break;
		case State.Lost:
			if (Passed(LostTime)) {
				state_ = State.LostFinish;
			}
			break;
		case State.Double:
			if (Passed(DoubleTime)) {
				state_ = State.DoubleFinish;
			}
			break;
		}
	}

	#endregion

	#region 公開処理

	/// <summary>
	/// 表示・非表示.
	/// </summary>
	public void SetVisible(bool _visible)
	{
		gameObject.SetActive(_visible);
	}

	/// <summary>
	/// ドロップアイテム設定 (nullならアイテムなし).
	/// </summary>
	public void SetDropItem(DropItem _item)
	{
		dropItem_ = _item;
		time_ = 0.0f;
		SetVisible(false);
		// A null item leaves the card hidden in None, with the child objects as they were.
		// dropItem_ must be set before SetContents reads it.
		state_ = (_item != null) ? State.Start : State.None;
		if (_item == null) {
			return;
		}

		SetContents();
		if (objContents_) {
			objContents_.SetActive(false);
		}
		if (objNew_) {
			objNew_.SetActive(false);
		}
		if (objDouble_) {
			objDouble_.SetActive(false);
		}
		if (objLost_) {
			objLost_.SetActive(false);
		}
		if (box_) {
			box_.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 出現開始.
	/// </summary>
	public void StartActive()
	{
		// Only Start can begin the appearance, so repeated calls do nothing.
		if (state_ != State.Start) {
			return;
		}
		SetVisible(true);
		time_ = 0.0f;
		state_ = State.Active;
	}

	/// <summary>
	/// 出現を飛ばす.
	/// </summary>
	public void ActiveSkip()
	{
		// Shows the box at once and jumps to Wait, whether or not the appearance had started.
		if (state_ == State.Start || state_ == State.Active) {
			SetVisible(true);
			SetWait();
		}
	}

	/// <summary>
	/// 開封開始.
	/// </summary>
	public void StartOpen()
	{
		if (state_ != State.Wait) {
			return;
		}
		time_ = 0.0f;
		state_ = State.Open;
		Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BUTTON), 1f);
	}

	/// <summary>
	/// 開封を飛ばす (中身をすぐ表示).
	/// </summary>
	public void OpenSkip()
	{
		// Goes straight to Contents without FinishOpen. The New state, objNew_ and
		// showNewUnitDelegate_ are not triggered by a skip.
		if (state_ == State.Wait || state_ == State.Open) {
			ShowContents();
			state_ = State.Contents;
		}
	}

	/// <summary>
	/// 新規ユニットの情報表示が終わった.
	/// </summary>
	public void OpenComplete()
	{
		// New is left only through this call, so a new unit holds here until its info display
		// ends.
		if (state_ == State.New) {
			state_ = State.Contents;
		}
	}

	/// <summary>
	/// 消失演出開始 (ギャンブル失敗).
	/// </summary>
	public void StartLostAnimation()
	{
		// This has no state guard. With no item it goes straight to LostFinish without showing
		// anything.
		time_ = 0.0f;
		if (dropItem_ == null) {
			state_ = State.LostFinish;
			return;
		}
		if (objContents_) {
			objContents_.SetActive(false);
		}
		if (objLost_) {
			objLost_.SetActive(true);
		}
		state_ = State.Lost;
	}

	/// <summary>
	/// 倍化演出開始 (ギャンブル成功).
	/// </summary>
	/// <param name="_item">倍になったドロップアイテム</param>
	public void StartDoubleAnimation(DropItem _item)
	{
		time_ = 0.0f;
		// A null item keeps the current item and contents, but the double effect still plays.
		if (_item != null) {
			dropItem_ = _item;
			SetContents();
		}
		if (objDouble_) {
			objDouble_.SetActive(true);
		}
		state_ = State.Double;
	}

	#endregion

	#region タッチ

	/// <summary>
	/// アイコンの押下 (中身を表示している時だけ).
	/// </summary>
	private void OnPress(bool _isPressed)
	{
		if (dropItem_ == null || state_ < State.Contents) {
			return;
		}
		if (iconTouchDelegate_ != null) {
			iconTouchDelegate_(this, _isPressed);
		}
	}

	#endregion

	#region 内部処理

	/// <summary>
	/// 経過時間を進めて、指定時間を過ぎたか.
	/// </summary>
	private bool Passed(float _time)
	{
		// Each call adds a frame's deltaTime, so call it once per frame. At 60 fps, ActiveTime 0.2
		// passes after about 12 frames.
		time_ += Time.deltaTime;
		return time_ >= _time;
	}

	/// <summary>
	/// 開封待ちにする.
	/// </summary>
	private void SetWait()
	{
		time_ = 0.0f;
		state_ = State.Wait;
	}

	/// <summary>
	/// 開封が終わった (新規ユニットなら情報表示を待つ).
	/// </summary>
	private void FinishOpen()
	{
		ShowContents();
		// Only a new Unit reward stops in New. Every other item goes straight to Contents.
		if (dropItem_.isNew_ && dropItem_.type_ == RewardData.TYPE.Unit) {
			state_ = State.New;
			if (objNew_) {
				objNew_.SetActive(true);
			}
			if (showNewUnitDelegate_ != null) {
				showNewUnitDelegate_(this);
			}
		} else {
			state_ = State.Contents;
		}
	}

	/// <summary>
	/// 中身を表示する.
	/// </summary>
	private void ShowContents()
	{
		if (box_) {
			box_.gameObject.SetActive(false);
		}
		if (objContents_) {
			objContents_.SetActive(true);
		}
	}

	/// <summary>
	/// 中身のアイコンと個数を設定.
	/// </summary>
	private void SetContents()
	{
		if (icon_) {
			icon_.sprite2D = dropItem_.iconSprite_;
		}
		// An empty spriteName_ leaves the atlas sprite as it was.
		if (iconSprite_ && !string.IsNullOrEmpty(dropItem_.spriteName_)) {
			iconSprite_.spriteName = dropItem_.spriteName_;
		}
		if (countLabel_) {
			// For example, a count of 3 shows "×3".
			countLabel_.text = "×" + dropItem_.count_;
		}
	}

	#endregion
}
