/*
 * Tutorial nickname scene. It hands itself to the nickname window, and when a name is registered
 * it updates the tutorial status and then moves on to the next tutorial scene.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 名前登録シーン(チュートリアル)
/// ニックネーム設定ウィンドウで名前を登録し、チュートリアルを進める
/// </summary>
public class CmpNameRegistrationScene : CmpBaseScene
{
	#region フィールド
	// ニックネーム設定ウィンドウ(チュートリアル用)
	public CmpNickNameSettingWindow cmpNickNameSettingWindow_;
	#endregion

	#region CmpBaseScene
	public override void _OnDestroy()
	{
		cmpNickNameSettingWindow_ = null;
	}

	public override void _Awake()
	{
	}

	public override void _Start()
	{
		cmpNickNameSettingWindow_.SetBaseScene(this);
		cmpNickNameSettingWindow_.nameRegistDelegate_ = OnNameRegist;
	}

	public override void _Update()
	{
	}
	#endregion

	/// <summary>
	/// 名前登録完了:チュートリアルの状態を進めて次のシーンへ
	/// </summary>
	private void OnNameRegist()
	{
		// The scene change runs only inside the status-update callback, after the update has
		// completed.
		TutorialStatusUpdate((TutorialState _state) => {
			TutorialNextScene();
		}, true);
	}
}
