/*
 * Shows a tutorial explanation window with a title and an image. ShowWindow takes the first Table
 * row whose tutorial state and number the user data matches, stores its title and image name, and
 * opens the window. OpenSetup disables the buttons, sets the title and starts LoadImage. LoadImage
 * loads the asset through a callback and reads its sprite. It then waits until the window reaches
 * View before it shows the image and enables the buttons. When the close animation finishes, the
 * image, title and asset are cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpTutorialInfoWindow : CmpUIWindow {
	/// <summary>
	/// One tutorial entry: the state and number checked against user data, plus the title and image
	/// asset name to show.
	/// </summary>
	public class InfoData {
		public TutorialState state_;
		public int number_;
		public string title_;
		public string imageName_;

		public InfoData(TutorialState _state, int _number, string _title, string _imageName) {
			state_ = _state;
			number_ = _number;
			title_ = _title;
			imageName_ = _imageName;
		}
	}

	/// <summary>
	/// クローズボタン
	/// </summary>
	public UIButton closeButton_;

	/// <summary>
	/// OKボタン
	/// </summary>
	public UIButton okButton_;

	/// <summary>
	/// イメージのスプライト
	/// </summary>
	public UI2DSprite imageSprite_;

	/// <summary>
	/// テーブルの内容表示
	/// </summary>
	public static readonly InfoData[] Table = new InfoData[] {
		new InfoData(TutorialState.State_4	, 1, "移動について"					, "tutorial_hunt_desc_1"),
		new InfoData(TutorialState.State_5	, 1, "前衛、中衛、後衛について"		, "tutorial_hunt_desc_2"),
		new InfoData(TutorialState.State_6	, 1, "ユニットタイプについて"		, "tutorial_hunt_desc_3"),
		new InfoData(TutorialState.State_11	, 1, "アビリティについて"			, "tutorial_hunt_desc_4"),
		new InfoData(TutorialState.State_12	, 1, "アビリティチャージについて"	, "tutorial_hunt_desc_5"),
		new InfoData(TutorialState.State_15	, 1, "敵の出現について"				, "tutorial_hunt_desc_6"),
		new InfoData(TutorialState.State_16	, 1, "陣形の向きについて"			, "tutorial_hunt_desc_7"),
		new InfoData(TutorialState.State_17	, 1, "アビリティの種類について"		, "tutorial_hunt_desc_8"),
	};

	/// <summary>
	/// 表示するタイトル名
	/// </summary>
	private string titleName_;

	/// <summary>
	/// 表示する画像
	/// </summary>
	private string infoImageName_;
	private Sprite sprite_;
	/// <summary>
	/// Loaded asset. It stays null when loading fails and is cleared when the window finishes
	/// closing.
	/// </summary>
	private TutorialInfoAsset asset_;

	#region Monobehaviour
	protected override void OnDestroy() {
		base.OnDestroy();
		closeButton_	= null;
		okButton_		= null;
		imageSprite_	= null;
		sprite_			= null;
		asset_			= null;
	}

	protected override void Awake() {
		base.Awake();
	}
	#endregion	// Monobehaviour

	#region Builting
	/// <summary>
	/// オープンするときの設定
	/// </summary>
	//--------------------------------------------------------------------------------------
	protected override void OpenSetup() {
		base.OpenSetup();

		// Buttons stay disabled until LoadImage has shown the image, so the window cannot be
		// closed while loading.
		SetButtonEnable(false);
		SetTitle(titleName_);

		StartCoroutine(LoadImage());
	}

	/// <summary>
	/// ビュー状態に移行する際のセットアップ
	/// </summary>
	//--------------------------------------------------------------------------------------
	protected override void ViewSetup() {
		base.ViewSetup();
	}

	/// <summary>
	/// UIControlのアニメーション終了時に呼ばれる
	/// </summary>
	/// <param name="_uiControl"></param>
	//--------------------------------------------------------------------------------------
	public override void OnAnimationFinish(CmpUITweenControl _uiControl) {
		// Cleanup happens only after the close animation, not when an open animation finishes.
		if (state_ == State.Close) {
			if (imageSprite_) imageSprite_.sprite2D = null;
			titleName_ = string.Empty;
			asset_ = null;
		}
		base.OnAnimationFinish(_uiControl);
	}
	#endregion	// Building

	#region Function
	/// <summary>
	/// NOTIFYの表示
	/// </summary>
	/// <returns>表示が必要な物かどうか</returns>
	//--------------------------------------------------------------------------------------
	public bool ShowWindow() {
		bool isShow = false;
		// Rows are checked in table order and the loop stops at the first match, so earlier rows
		// take priority.
		foreach (var sam in Table) {
			TutorialState state = sam.state_;

			if (Singleton<UserDataManager>.instance.CompareTutorial(state, sam.number_)) {
				titleName_		= sam.title_;
				infoImageName_	= sam.imageName_;
				isShow = true;
				break;
			}
		}

		// Nothing opens when no row matches, and false tells the caller no window is needed.
		if (isShow) Open();

		return isShow;
	}

	/// <summary>
	/// UIウィンドウのボタンの操作を可能にするか
	/// </summary>
	/// <param name="_enable"></param>
	//--------------------------------------------------------------------------------------
	private void SetButtonEnable(bool _enable) {
		if (closeButton_)	closeButton_.enabled = _enable;
		if (okButton_)		okButton_.enabled = _enable;
	}

	/// <summary>
	/// イメージのロード
	/// </summary>
	/// <returns></returns>
	//--------------------------------------------------------------------------------------
	public IEnumerator LoadImage() {
		// Waits one frame before loading.
		yield return 0;

		// Set by the load callback and polled below, because TutorialInfoAsset.Load reports its
		// result only through the callback.
		bool ret = false;
		TutorialInfoAsset.Load(infoImageName_,
			(TutorialInfoAsset _asset) => {
				// A null or failed asset leaves asset_ as it was, which is null after a close
				// reset, so no icon is read.
				if (_asset != null && _asset.isSuccess()) {
					asset_ = _asset;
				}

				ret = true;
			}
		);

		while (!ret) yield return 0;

		// 画像の読み込み
		if (asset_ != null) {
			// Yielding the started coroutine waits until ReadIcon has finished and delivered its
			// sprite.
			yield return StartCoroutine(asset_.ReadIcon(
				(Sprite _sprite) => {
					sprite_ = _sprite;
				}
			));
		} else {
			// No asset, so the image is cleared instead of keeping an old sprite.
			sprite_ = null;
		}

		// Openが完了するまで待つ
		while (state_ != State.View) yield return 0;

		// 表示
		if (imageSprite_) imageSprite_.sprite2D = sprite_;
		// Buttons are enabled only now, once the open animation has reached View and the image is
		// set.
		SetButtonEnable(true);
	}

	#endregion	// Function

	#region Event
	/// <summary>
	/// クローズボタン押下
	/// </summary>
	//--------------------------------------------------------------------------------------
	public void OnCloseButton() {
		Close();
	}
	#endregion	// Event
}
