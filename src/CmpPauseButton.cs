/*
 * Toggles game pause from a single button. Each toggle calls StartPause or FinishPause on
 * HuntingGameManager, swaps the button between its normal and active sprite names, sets the sound
 * type on an attached CmpSEButton, notifies pauseDelegate_, and stops or restarts TimeKeeper.
 * Awake caches the sibling components, and Start loads the UI atlas and shows the normal state.
 */
using UnityEngine;

/// <summary>
/// ポーズボタン制御コンポーネント
/// </summary>
public class CmpPauseButton : MonoBehaviour {
	public enum BtnType {
		Normal = 0,
		Active,
	}

	private UISprite		uiSprite_;
	private UIButton		uiButton_;
	/// <summary>
	/// Toggle state that decides whether the next _OnPuase pauses or resumes.
	/// </summary>
	private bool			isPress_;
	private UIAtlas			atlas_;

	public delegate void OnPauseChanged(bool _isPress);
	public OnPauseChanged pauseDelegate_;

	private CmpSEButton cmpSeButton_;

	private static readonly string BtnName_n_ = "pause_btn_n";
	private static readonly string BtnName_a_ = "pause_btn_a";

	// ゲーム終了時
	private void OnDestroy() {
		uiSprite_			= null;
		uiButton_			= null;
		atlas_				= null;
		pauseDelegate_		= null;
		cmpSeButton_		= null;
	}

	// 初期化処理
	private void Awake() {
		uiSprite_ = GetComponent<UISprite>();
		uiButton_ = GetComponent<UIButton>();
		cmpSeButton_ = GetComponent<CmpSEButton>();

		isPress_ = false;
	}

	private void Start () {
		// The atlas comes from a loaded prefab's UIAtlas component and is assigned to the sprite
		// before the sprite name is set.
		GameObject obj	= Singleton<ResourceLoader>.instance.LoadPrefab("Image/Atlas/UI_1_Atlas");
		this.atlas_		= obj.GetComponent<UIAtlas>();

		this.uiSprite_.atlas = this.atlas_;
		
		SetBtnState(BtnType.Normal);
	}

	// 更新処理
	private void Update () {
	}

	/// <summary>
	/// 起動不可状態にする
	/// </summary>
	//--------------------------------------------------------------------------------------
	public void SetDisable() {
		this.uiButton_.isEnabled = false;
	}

	/// <summary>
	/// 起動可状態にする
	/// </summary>
	//--------------------------------------------------------------------------------------
	public void SetEnable() {
		// Restores the normal look but leaves isPress_ unchanged.
		SetBtnState(BtnType.Normal);
		this.uiButton_.isEnabled = true;
	}

	/// <summary>
	/// ポーズボタンが押されたときに呼ばせる
	/// </summary>
	//--------------------------------------------------------------------------------------
	public void OnPauseButton() {
		// A plain toggle, so it stays correct only while isPress_ matches the manager's pause
		// state.
		this.isPress_ = !isPress_;
		_OnPuase();
	}

	/// <summary>
	/// 内部からポーズ処理を呼び出す
	/// </summary>
	//--------------------------------------------------------------------------------------
	public void ExternalPause() {
		// Only pauses when the game is not already paused, so a repeated call does not call
		// StartPause again.
		if (!HuntingGameManager.instance.isPause) {
			isPress_ = true;
			_OnPuase();
		}
	}

	/// <summary>
	/// 内部からポーズ解除を呼び出す
	/// </summary>
	//--------------------------------------------------------------------------------------
	public void ExternalPauseCancel() {
		if (HuntingGameManager.instance.isPause) {
			isPress_ = false;
			_OnPuase();
		}
	}

	//--------------------------------------------------------------------------------------
	private void _OnPuase() {
		BtnType state = BtnType.Normal;

		if (isPress_) {
			HuntingGameManager.instance.StartPause();
			state = BtnType.Active;
		} else {
			HuntingGameManager.instance.FinishPause();
			state = BtnType.Normal;
		}

		SetBtnState(state);

		if (pauseDelegate_ != null)pauseDelegate_(isPress_);

		// ポーズ中は時間計測を止める
		if (HuntingGameManager.instance.isPause) {
			TimeKeeper.Stop();
		} else {
			TimeKeeper.Start();
		}
	}

	private void SetBtnState(BtnType _type) {
		string sprName = BtnName_n_;
		switch (_type) {
			case BtnType.Normal:
				sprName = BtnName_n_;

				if (cmpSeButton_ != null) cmpSeButton_.seType_ = ButtonSeType.CLOSE;

				break;
			case BtnType.Active:
				sprName = BtnName_a_;

				if (cmpSeButton_ != null) cmpSeButton_.seType_ = ButtonSeType.SELECT;
				break;
		}

		if (uiSprite_) uiSprite_.spriteName = sprName;
		// normalSprite is also updated so the button returns to the matching sprite after hover or
		// press states.
		if (uiButton_) uiButton_.normalSprite = sprName;
	}
}
