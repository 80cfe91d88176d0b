/*
 * Owns a FelloPush component added to this object in Awake, and forwards device-token,
 * notification, local-notification, overlay-permission and tag calls to it. Only GetDeviceToken
 * and SetNotificationEnable check for a missing component. The other forwards assume Awake has
 * already run.
 */
using UnityEngine;
using System;

/// <summary>
/// フェローマネージャー
/// </summary>
public class FelloManager : Singleton<FelloManager>
{
	//--------------------------------------------------------//
	#region メンバ変数.

    private FelloPush felloPush_;

	#endregion
	//--------------------------------------------------------//

	/// <summary>
	/// インスタンス生成直後の初期化.
	/// </summary>
	void Awake()
	{
		//init
        felloPush_ = gameObject.AddComponent<FelloPush>();
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	void Start()
	{
        // Renames this GameObject to "FelloPush" once Start runs.
        name = "FelloPush";
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
	}

    /// <summary>
    /// フェローを取得
    /// </summary>
    /// <returns></returns>
    public FelloPush GetFello()
    {
        // Null until Awake has added the component.
        return felloPush_;
    }

    /// <summary>
    /// デバイストークン取得
    /// </summary>
    /// <returns></returns>
    public string GetDeviceToken()
    {
        if(felloPush_ != null)
        {
            return felloPush_.GetDeviceToken();
        }

        // An empty string means no component exists to ask.
        return string.Empty;
    }

    /// <summary>
    /// プッシュ通知をオンオフ
    /// </summary>
    public void SetNotificationEnable(bool _enable)
    {
        if (felloPush_ != null)
        {
            felloPush_.SetNotificationsEnabled(_enable);
        }
    }

    // ローカルプッシュ.
    public void SetLocalPush(string text, DateTime dateTime, string label)
    {
        // Passes the text, time and label straight through, without a null check.
        felloPush_.ScheduleLocalNotification(text, dateTime, label);
    }

    public bool HasOverlayPermission()
    {
        return felloPush_.HasOverlayPermission();
    }

    public void RequestOverlayPermission(bool showToast)
    {
        felloPush_.RequestOverlayPermission(showToast);
    }

    /// <summary>
    /// Tag送信
    /// </summary>
    public void SetTag(string tagName, DateTime tagValue)
    {
        felloPush_.SetTag(tagName, tagValue);
    }

    /// <summary>
    /// The three SetTag overloads differ only in value type and forward the arguments unchanged.
    /// </summary>
    public void SetTag(string tagName, int tagValue)
    {
        felloPush_.SetTag(tagName, tagValue);
    }

    public void SetTag(string tagName, string tagValue)
    {
        felloPush_.SetTag(tagName, tagValue);
    }
}
