/*
 * Shows the user's paid and free spirit stone counts. When the window opens, the labels are filled
 * at once from the cached UserDataManager values. When a base scene is available, a GetUserStatus
 * request then runs, passes any parsed status to the scene, and refreshes the labels from
 * UserDataManager again after the response, whether it succeeded or failed. isConnect_ stops a
 * second request from starting while one is pending, and isOverlap_ stops the close button from
 * acting twice.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 所持精霊石ウィンドウ.
/// </summary>
public class CmpUIHaveStoneWindow : CmpUIWindow
{
	#region リソースパス

    /// <summary>
    /// プレハブファイルパス.
    /// </summary>
    public static readonly string PrefabPath = "Prefabs/CommonUI/HaveStoneWindow";

	#endregion

	#region 公開変数
    /// <summary>
    /// 有料所持精霊石ラベル.
    /// </summary>
    public UILabel labelPaidStoneNum_;
    /// <summary>
    /// 無料所持精霊石ラベル.
    /// </summary>
    public UILabel labelFreeStoneNum_;

    /// <summary>
    /// ベーススクリプト.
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
    /// 接続中かどうか.
    /// </summary>
    private bool isConnect_ = false;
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
        labelPaidStoneNum_ = null;
        labelFreeStoneNum_ = null;
        baseScene_ = null;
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
        base.OpenSetup();
		// 接続中はOFF
		isOverlap_ = false;
        // Both guards are reset on every open, so a reopened window can close again and fetch
        // again.
        isConnect_ = false;
		// 使用精霊石数
		UpdateStoneNumLabel();

		// 所持精霊石を取得
		if (baseScene_)
        {
            // The status is fetched only when a scene exists, since the scene receives it.
            // OpenWindow resolves baseScene_ before Open so that this check can succeed.
            ConnectGetUserStatus();
        }
    }

    /// <summary>
    /// 開始.
    /// </summary>
	private void Start()
	{
		transform.localPosition = InvisibleAnchor;			// 開始は不可視位置へ
		if(tweenControl_)
		{
			tweenControl_.Skip(false);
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
        // 閉じ終わった時の処理を登録
        closeFinishDelegate_ = delegate
        {
		};

        // 表示
        transform.localPosition = VisibleAnchor;

        // If the caller left baseScene_ unset, the scene is looked up at RootObject/Script. If
        // that also fails, OpenSetup skips the status request.
        if (baseScene_ == null)
        {
            GameObject target = GameObject.Find("RootObject/Script");
            if (target != null)
            {
                CmpBaseScene baseScene = target.GetComponent<CmpBaseScene>();
                baseScene_ = baseScene;
            }
        }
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
    /// 精霊石数ラベルを更新.
    /// </summary>
    private void UpdateStoneNumLabel()
    {
        // Concatenating with string.Empty turns the integer into decimal text, so a count of 35
        // shows as "35".
        labelPaidStoneNum_.text = string.Empty + Singleton<UserDataManager>.instance.PaidSpiritStone;
        labelFreeStoneNum_.text = string.Empty + Singleton<UserDataManager>.instance.FreeSpiritStone;
    }


    /// <summary>
    /// ユーザステータスを取得.
    /// </summary>
    public void ConnectGetUserStatus()
    {
        // The flag is cleared in the response callback. Until then, further calls return at once.
        if (isConnect_)
        {
            return;
        }

        StartCoroutine(_ConnectGetUserStatus());
    }

    /// <summary>
    /// ユーザステータスを取得.
    /// </summary>
    /// <returns>The Get User Status</returns>
	private IEnumerator _ConnectGetUserStatus()
    {
		TraceLogUtility.Log("ConnectGetUserStatus : start");

		// ローディング表示
		if (baseScene_)
		{
			baseScene_.ShowLoadingDialog();
		}

		// The callback below captures this flag, and the loop at the end polls it.
		bool res = false;
        isConnect_ = true;

		// 接続コマンド実行
		Singleton<API.Connector>.instance.GetUserStatus(delegate (API.Response _res)
		{
		// ローディング閉じる
		if (baseScene_)
		{
			// The loading dialog is closed before the outcome is checked, so it is dismissed on
			// failure as well.
			baseScene_.DismissLoadingDialgog(null);
		}

		// 成功
		if (_res.isSuccess())
            {
                TraceLogUtility.Log("ConnectGetUserStatus : success");
                res = true;
                isConnect_ = false;

                // The status is passed on only if there is a scene and ReadUserStatus returns
                // data. A null result is silently skipped.
                if (baseScene_)
                {
                    API.UserStatusData data = _res.ReadUserStatus();
                    if (data != null)
                    {
                        baseScene_.SetUserStatus(data);
                    }
                }
            }
			else
			{
				TraceLogUtility.Log("ConnectBuyGold : error");
				// A failed request still ends the wait, so the labels are refreshed in both cases.
				res = true;
				isConnect_ = false;
			}
		}, 0);

		// 終了まで待機
		while (!res)
		{
			// The coroutine yields frame by frame until the response arrives, then rewrites the
			// labels from UserDataManager.
			yield return 0;
		}

		// 精霊石数を更新
		UpdateStoneNumLabel();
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
        // This stays true until the next OpenSetup resets it.
        isOverlap_ = true;

        Close();
    }

    #endregion

}
