using UnityEngine;

/// <summary>
/// 経験値カード (ユニットのアイコン・レベル・経験値ゲージ)
/// ボーナス表示 → 経験値加算 (レベルアップ) の順に更新する
/// </summary>
public class CmpExpCard : MonoBehaviour
{
	#region 定義

	/// <summary>
	/// 更新状態.
	/// </summary>
	public enum State
	{
		/// <summary>
		/// Callers move a card forward with StartBonusUpdate, then StartExpUpdate. Update only
		/// advances Bonus and Exp.
		/// </summary>
		None,		///< 未開始
		Bonus,		///< ボーナス表示中
		BonusEnd,	///< ボーナス表示終了
		Exp,		///< 経験値加算中
		End,		///< 終了
	}

	/// <summary>
	/// ボーナス表示時間(秒).
	/// </summary>
	private static readonly float BonusTime = 0.5f;

	/// <summary>
	/// 経験値加算時間(秒).
	/// </summary>
	private static readonly float ExpTime = 1.5f;

	#endregion

	#region 公開変数

	/// <summary>
	/// ユニットアイコン.
	/// </summary>
	public UI2DSprite icon_;

	/// <summary>
	/// レベル.
	/// </summary>
	public UILabel labelLevel_;

	/// <summary>
	/// 得た経験値.
	/// </summary>
	public UILabel labelExp_;

	/// <summary>
	/// 経験値ゲージ.
	/// </summary>
	public UISprite gauge_;

	/// <summary>
	/// レベルアップ表示.
	/// </summary>
	public GameObject objLevelUp_;

	/// <summary>
	/// ボーナス表示.
	/// </summary>
	public GameObject objBonus_;

	/// <summary>
	/// 戦闘不能表示.
	/// </summary>
	public GameObject objDead_;

	#endregion

	#region 非公開変数

	private ExpCard card_;			// カードデータ
	private bool isBonus_;			// ボーナスあり
	private float time_;			// 経過時間
	private int startExp_;			// 加算前の経験値
	private int endExp_;			// 加算後の経験値
	private int viewLevel_;			// 表示中のレベル

	#endregion

	#region プロパティ

	/// <summary>
	/// 更新状態.
	/// </summary>
	public State state_
	{
		get; private set;
	}

	/// <summary>
	/// カードを使っているか.
	/// </summary>
	public bool isUse
	{
		get { return card_ != null; }
	}

	#endregion

	#region 初期化

	private void OnDestroy()
	{
		card_ = null;
	}

	#endregion

	#region 更新

	private void Update()
	{
		switch (state_) {
		case State.Bonus:
			time_ += Time.deltaTime;
			if (time_ >= BonusTime) {
				state_ = State.BonusEnd;
			}
			break;

		case State.Exp:
			time_ += Time.deltaTime;
			// For example, start 100, end 250, ExpTime 1.5: at 0.75 s the rate is 0.5 and the
			// shown exp is 175.
			float rate = Mathf.Clamp01(time_ / ExpTime);
			SetExp(startExp_ + Mathf.RoundToInt((endExp_ - startExp_) * rate));
			// The clamp makes the last frame show exactly endExp_.
			if (rate >= 1.0f) {
				state_ = State.End;
			}
			break;
		}
	}

	#endregion

	#region 公開処理

	/// <summary>
	/// カードデータ設定 (nullならカードを隠す).
	/// </summary>
	/// <param name="_card">カードデータ</param>
	/// <param name="_bonus">ボーナスあり</param>
	public void SetAcquisition(ExpCard _card, bool _bonus)
	{
		card_ = _card;
		isBonus_ = _bonus;
		time_ = 0.0f;
		state_ = State.None;

		// A null card hides the object and returns, leaving the earlier exp values in place.
		gameObject.SetActive(card_ != null);
		if (card_ == null) {
			return;
		}

		startExp_ = card_.currentExp_;
		endExp_ = card_.GetAfterExp();
		viewLevel_ = card_.level;

		if (icon_) {
			icon_.sprite2D = card_.iconSprite_;
		}
		if (labelExp_) {
			// Shows the gain, e.g. 100 to 250 gives "+150 EXP".
			labelExp_.text = "+" + (endExp_ - startExp_) + " EXP";
		}
		if (objLevelUp_) {
			objLevelUp_.SetActive(false);
		}
		if (objBonus_) {
			objBonus_.SetActive(false);
		}
		if (objDead_) {
			// The knocked-out marker shows when the unit did not survive.
			objDead_.SetActive(!card_.isSurvival_);
		}
		SetExp(startExp_);
	}

	/// <summary>
	/// ボーナス表示開始 (ボーナスがなければすぐ終了).
	/// </summary>
	public void StartBonusUpdate()
	{
		if (card_ == null) {
			return;
		}
		time_ = 0.0f;
		// The bonus is shown only for survivors. Otherwise the card moves straight to BonusEnd.
		if (isBonus_ && card_.isSurvival_) {
			if (objBonus_) {
				objBonus_.SetActive(true);
			}
			state_ = State.Bonus;
		} else {
			state_ = State.BonusEnd;
		}
	}

	/// <summary>
	/// 経験値加算開始.
	/// </summary>
	public void StartExpUpdate()
	{
		if (card_ == null) {
			return;
		}
		time_ = 0.0f;
		// With no gain, the card ends at once.
		state_ = (startExp_ < endExp_) ? State.Exp : State.End;
		if (state_ == State.End) {
			SetExp(endExp_);
		}
	}

	/// <summary>
	/// 経験値加算を飛ばして結果を表示.
	/// </summary>
	public void SetExpSkip()
	{
		if (card_ == null) {
			return;
		}
		if (objBonus_) {
			objBonus_.SetActive(isBonus_ && card_.isSurvival_);
		}
		SetExp(endExp_);
		state_ = State.End;
	}

	#endregion

	#region 内部処理

	/// <summary>
	/// 経験値の表示.
	/// </summary>
	/// <param name="_exp">累計経験値</param>
	private void SetExp(int _exp)
	{
		// card_ must be set. Every caller checks it first.
		int lv = card_.GetLevel(_exp);
		// viewLevel_ only goes up, and the level-up marker stays shown once it appears.
		if (lv > viewLevel_) {
			// レベルアップ
			viewLevel_ = lv;
			if (objLevelUp_) {
				objLevelUp_.SetActive(true);
			}
		}
		if (labelLevel_) {
			labelLevel_.text = "Lv." + viewLevel_;
		}
		if (gauge_) {
			gauge_.fillAmount = card_.GetRate(_exp);
		}
	}

	#endregion
}
