using UnityEngine;

/// <summary>
/// 保護者同意ウィンドウ.
/// </summary>
public class CmpUIParentalConsentWindow : CmpUIWindow
{
	#region リソースパス

    /// <summary>
    /// プレハブファイルパス.
    /// </summary>
    public static readonly string PrefabPath = "Prefabs/CommonUI/ParentalConsentWindow";

    #endregion

	#region 公開変数

	public delegate void OnClickYesButtonDelegate();		// はいボタン用デリゲート

	/// <summary>
	/// Set by the caller; runs only from the Yes button, after the window finishes closing.
	/// </summary>
	public OnClickYesButtonDelegate clickYesDelegate_;		// ウィンドウを閉じる際のデリゲート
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
	#endregion

	//========================================================================
	// 標準関数
	//========================================================================
	#region 初期化

    /// <summary>
    /// 消滅.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        clickYesDelegate_ = null;
    }

    /// <summary>
    /// 起動.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// オープン前セットアップ.
    /// </summary>
    protected override void OpenSetup()
    {
        // isOverlap_ stays set from a button press until this runs on the next open.
        base.OpenSetup();
		// 接続中はOFF
		isOverlap_ = false;
    }

    /// <summary>
    /// 開始.
    /// </summary>
	private void Start()
	{
		// Starts 1000 units up, out of view, until OpenWindow moves it to zero.
		transform.localPosition = InvisibleAnchor;			// 開始は不可視位置へ
		if(tweenControl_)
		{
			tweenControl_.Skip(true);
		}

	}
	#endregion

	#region 更新処理

    /// <summary>
    /// 毎フレーム処理.
    /// </summary>
	private void Update()
	{
	}

	#endregion

	#region 公開処理

    /// <summary>
    /// 読み込み.
    /// </summary>
    public void Load()
	{
	}

    /// <summary>
    /// ウィンドウを開く.
    /// </summary>
    public void OpenWindow()
    {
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
	/// OnClickNoButton
	/// </summary>
    public void OnClickNoButton()
	{
        if (isOverlap_)
        {
            return;
        }
		// No and close install empty handlers, so a handler left from an earlier Yes does not run.
		isOverlap_ = true;

		// 閉じ終わった時の処理を登録
		closeFinishDelegate_ = delegate
        {
        };

        Close();
	}

	/// <summary>
	/// OnClickYesButton
	/// </summary>
	public void OnClickYesButton()
	{
        if (isOverlap_)
        {
            return;
        }
		// clickYesDelegate_ is read when the close finishes, not when the button is pressed; a
		// null delegate does nothing.
		isOverlap_ = true;

		// 閉じ終わった時の処理を登録
		closeFinishDelegate_ = delegate
        {
            // ユーザー情報優先確認
            if (clickYesDelegate_ != null)
                clickYesDelegate_();
        };

        Close();
	}


    /// <summary>
    /// OnClickCloseButton
    /// </summary>
    public void OnClickCloseButton()
    {
        if (isOverlap_)
        {
            return;
        }
        isOverlap_ = true;

		// 閉じ終わった時の処理を登録
		closeFinishDelegate_ = delegate
        {
        };

        Close();
    }

	#endregion

}
