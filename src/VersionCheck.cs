using UnityEngine;

/// <summary>
/// アプリのバージョン確認
/// </summary>
public static class VersionCheck
{
	/// <summary>
	/// アプリのバージョン名 (タイトルの "Ver." 表示・解析用)
	/// サーバーへ送るアプリバージョン(Connector.appVer_)と同じ値
	/// </summary>
	public static string GetAppVersionName_Android()
	{
		// Not platform-specific: returns API.Connector.appVer_ as text.
		return API.Connector.appVer_.ToString();
	}
}
