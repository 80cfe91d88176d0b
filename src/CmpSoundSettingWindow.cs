using UnityEngine;

/// <summary>
/// サウンド設定ウィンドウ (BGM・効果音の音量)
/// </summary>
public class CmpSoundSettingWindow : CmpUIWindow
{
	#region リソースパス

	/// <summary>
	/// プレハブファイルパス.
	/// </summary>
	public static readonly string PrefabPath = "Prefabs/CommonUI/SoundSettingWindow";

	#endregion

	#region 公開変数

	/// <summary>
	/// BGM音量スライダー.
	/// </summary>
	public UISlider bgmSlider_;

	/// <summary>
	/// 効果音音量スライダー.
	/// </summary>
	public UISlider seSlider_;

	/// <summary>
	/// 開いたシーン.
	/// </summary>
	public CmpBaseScene baseScene_;

	#endregion

	#region 非公開変数

	/// <summary>
	/// アンカー指定用：非表示.
	/// </summary>
	private static readonly Vector3 InvisibleAnchor = new Vector3(0f, 1000f, 0f);
	/// <summary>
	/// アンカー指定用：表示中心.
	/// </summary>
	private static readonly Vector3 VisibleAnchor = Vector3.zero;

	/// <summary>
	/// 重複操作防止.
	/// </summary>
	private bool isOverlap_;

	/// <summary>
	/// スライダーへ値を入れている最中か (音量変更を反映しない).
	/// </summary>
	private bool isSetting_;

	#endregion

	#region 初期化

	/// <summary>
	/// 消滅.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		bgmSlider_ = null;
		seSlider_ = null;
		baseScene_ = null;
	}

	/// <summary>
	/// 起動.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (bgmSlider_) {
			// EventDelegate.Set replaces the slider's existing onChange handlers instead of adding
			// to them.
			EventDelegate.Set(bgmSlider_.onChange, OnChangeBgmVolume);
		}
		if (seSlider_) {
			EventDelegate.Set(seSlider_.onChange, OnChangeSeVolume);
		}
	}

	/// <summary>
	/// オープン前セットアップ.
	/// </summary>
	protected override void OpenSetup()
	{
		base.OpenSetup();
		// Cleared on every open so the close button works again after an earlier close.
		isOverlap_ = false;
		SetSliderValue();
	}

	/// <summary>
	/// 開始.
	/// </summary>
	private void Start()
	{
		// The window waits off-screen until OpenWindow moves it to VisibleAnchor.
		transform.localPosition = InvisibleAnchor;			// 開始は不可視位置へ
		if (tweenControl_) {
			tweenControl_.Skip(true);
		}
	}

	#endregion

	#region 公開処理

	/// <summary>
	/// 読み込み (今の音量をスライダーに入れる).
	/// </summary>
	public void Load()
	{
		SetSliderValue();
	}

	/// <summary>
	/// ウィンドウを開く.
	/// </summary>
	/// <param name="_baseScene">開いたシーン</param>
	public void OpenWindow(CmpBaseScene _baseScene)
	{
		baseScene_ = _baseScene;

		closeFinishDelegate_ = () => {
		};

		// 表示
		transform.localPosition = VisibleAnchor;

		// ウィンドウを開く
		Open();
	}

	/// <summary>
	/// ウィンドウを隠す.
	/// </summary>
	public void SetHide()
	{
		transform.localPosition = InvisibleAnchor;
	}

	/// <summary>
	/// BGM音量スライダー変更.
	/// </summary>
	public void OnChangeBgmVolume()
	{
		// Ignores the change while SetSliderValue is filling the slider.
		if (isSetting_ || bgmSlider_ == null) {
			return;
		}
		Singleton<SoundManager>.instance.SetVolume(SoundType.BGM, bgmSlider_.value);
	}

	/// <summary>
	/// 効果音音量スライダー変更.
	/// </summary>
	public void OnChangeSeVolume()
	{
		if (isSetting_ || seSlider_ == null) {
			return;
		}
		Singleton<SoundManager>.instance.SetVolume(SoundType.SE, seSlider_.value);
	}

	/// <summary>
	/// 閉じるボタン (設定を保存して閉じる).
	/// </summary>
	public void OnClickCloseButton()
	{
		// Blocks a second close until the next OpenSetup.
		if (isOverlap_) {
			return;
		}
		isOverlap_ = true;

		// Saving happens before Close, so the stored values are those current at the click.
		SaveSetting();

		// 閉じ終わった時の処理を登録
		closeFinishDelegate_ = delegate {
		};

		Close();
	}

	#endregion

	#region 内部処理

	/// <summary>
	/// 今の音量をスライダーに入れる.
	/// </summary>
	private void SetSliderValue()
	{
		// Assigning a slider value fires onChange, so this flag makes the handlers skip writing
		// the same volume straight back. It must be reset below.
		isSetting_ = true;
		if (bgmSlider_) {
			bgmSlider_.value = Singleton<SoundManager>.instance.GetVolume(SoundType.BGM);
		}
		if (seSlider_) {
			seSlider_.value = Singleton<SoundManager>.instance.GetVolume(SoundType.SE);
		}
		isSetting_ = false;
	}

	/// <summary>
	/// 音量を端末とクライアント設定に保存.
	/// </summary>
	private void SaveSetting()
	{
		// Volumes are read from SoundManager, which the sliders have already updated. They are
		// saved locally and also sent as JSON in ClientSetting. InvariantCulture keeps "." as the
		// decimal mark, so the JSON stays valid under any locale. The "0.0##" format gives one to
		// three decimals: 0.5 and 1 give {"bgm_volume":0.5,"se_volume":1.0}, and 0.12345 becomes
		// 0.123.
		float bgmVolume = Singleton<SoundManager>.instance.GetVolume(SoundType.BGM);
		float seVolume = Singleton<SoundManager>.instance.GetVolume(SoundType.SE);

		SaveDataManager.GetInstance().Set(SaveData.SD_FLOAT.volume_bgm, bgmVolume);
		SaveDataManager.GetInstance().Set(SaveData.SD_FLOAT.volume_se, seVolume);

		// クライアント設定 {"bgm_volume":1.0,"se_volume":1.0}
		Singleton<UserDataManager>.instance.ClientSetting = string.Format(System.Globalization.CultureInfo.InvariantCulture,
			"{{\"bgm_volume\":{0:0.0##},\"se_volume\":{1:0.0##}}}", bgmVolume, seVolume);
	}

	#endregion
}
