/*
 * Other-menu scene. Three buttons fade to the unit mix, unit dictionary and scenario reread
 * scenes, and two buttons open the help and notification windows, which are prepared in _Start.
 */
using UnityEngine;

/// <summary>
/// その他メニューシーン (OtherMenuScene)
/// ユニット配合・ユニット図鑑・シナリオ再読へのシーン遷移と、ヘルプ・通知設定のウィンドウ
/// </summary>
public class CmpOtherMenuScene : CmpBaseScene
{
	public CmpUIHelpWindow helpWindow_;								//!< ヘルプウィンドウ
	public CmpNotificationSettingWindow notificationSettingWindow_;	//!< 通知設定ウィンドウ

	private FadeManager fadeManager_;

	public override void _Awake()
	{
		// The fade manager is cached here. ChangeScene reads it, so scene changes rely on _Awake
		// having run.
		fadeManager_ = Singleton<FadeManager>.instance;
	}

	public override void _Start()
	{
		helpWindow_.Load();
		notificationSettingWindow_.SetBaseScene(this);
		PlaySceneBGM();
	}

	public override void _Update()
	{
	}

	public override void _OnDestroy()
	{
		fadeManager_ = null;
		helpWindow_ = null;
		notificationSettingWindow_ = null;
	}

	//! ユニット配合
	public void OnClick_UnitMix()
	{
		ChangeScene("UnitMixScene");
	}

	//! ユニット図鑑
	public void OnClick_UnitDictionary()
	{
		ChangeScene("UnitDictionaryScene");
	}

	//! シナリオ再読
	public void OnClick_ScenarioReread()
	{
		ChangeScene("ScenarioRereadScene");
	}

	//! ヘルプ
	public void OnClick_Help()
	{
		helpWindow_.OpenWindow();
	}

	//! 通知設定
	public void OnClick_NotificationSetting()
	{
		notificationSettingWindow_.OpenWindow();
	}

	//! シーン遷移
	private void ChangeScene(string _sceneName)
	{
		// Clears the optional fade-out flag on the fade manager before each load.
		fadeManager_.sceneFadeOutOptional_ = false;
		fadeManager_.LoadLevel(_sceneName);
	}
}
