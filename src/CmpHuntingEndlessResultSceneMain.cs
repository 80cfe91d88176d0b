/*
 * Runs the endless-hunt result scene as a state machine in _Update. _Start reads the result data
 * from the request intent, resolves the area name, fills the hidden window and starts a one-frame
 * loading coroutine. Once loading clears, the scene fade starts; FadeManager's callback moves to
 * ResultSetup, which plays the BGM and opens the window. Closing the window leads after one extra
 * frame to storing a Dungeon stage-type intent and loading HuntingStageSelectScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpHuntingEndlessResultSceneMain : CmpBaseScene
{
	#region フィールド

	/// <summary>
	/// 状態
	/// </summary>
	public enum State
	{
		Loading = 0,
		SceneFadeOut,
		ResultSetup,
		Result,
		GotoSceneSetup,
		GotoScene,
		End,
	}

	/// <summary>
	/// Key under which the calling scene stores the EndlessResultNeedData in the request intent.
	/// </summary>
	public	const   string          INTENT_TAG_NEED_DATA =  "Endless_Result_Need_Data";	// 遷移データ

	public	CmpHuntEndlessResultWindow	cmpResultWindow_ = null;	// リザルトウィンドウ

	private FadeManager				fadeManager_ = null;    //フェードマネージャ

	private State					state_ = State.Loading;				// 状態
	private EndlessResultNeedData	endlessResultNeedData_	= null;		// リザルト用データ

	/// <summary>
	/// True while the loading coroutine is waiting; the Loading state holds until it clears.
	/// </summary>
	private bool					isLoading_ = false;

	#endregion



	/// /////////////////////////////////
	/// OVERRIDE FUNC
	/// /////////////////////////////////
	#region override function

	public override void _OnDestroy()
	{
		fadeManager_ = null;
		endlessResultNeedData_ = null;

		IntentManager	intentManager = Singleton<IntentManager>.instance;
	}

	public override void _Awake()
	{
		fadeManager_ = Singleton<FadeManager>.instance;
		// Registered in _Awake so the callback is in place before _Update starts the fade.
		fadeManager_.SetDelegateSceneFadeOut( OnSceneFadeOutFinish );

		state_ = State.Loading;
	}

	public override void _Start()
	{
		if ( cmpResultWindow_ )
		{
			cmpResultWindow_.closeFinishDelegate_ = new CmpUIWindow.OnCloseFinish( OnCloseWindow );
			// Hidden until the ResultSetup state opens it.
			cmpResultWindow_.gameObject.SetActive(false);
		}

		IntentManager.Intent		reqIntent = Singleton<IntentManager>.instance.getIntent(IntentManager.INTENT_REQUEST_SCENE);
		if (reqIntent != null)
		{
			// With no request intent the data stays null, so the title is "-" and the window shows
			// empty values.
			endlessResultNeedData_ = (EndlessResultNeedData)(reqIntent.getObject(INTENT_TAG_NEED_DATA));
		}

		string areaName = "-";
		if ( endlessResultNeedData_ != null )
		{
			Dictionary<int,MasterHuntingAreaData>	datas = MasterHuntingAreaData.Load();
			// An area id missing from the master data takes its name from a newly constructed
			// SubHuntStage.
			if ( datas.ContainsKey(endlessResultNeedData_.areaId_) == true )
			{
				areaName = datas[endlessResultNeedData_.areaId_].name_;
			}
			else
			{
				HuntingStage.SubHuntStage	subHuntStage = new HuntingStage.SubHuntStage();
				areaName = subHuntStage.name_;
			}
		}

		if ( cmpResultWindow_ )
		{
			cmpResultWindow_.SetTitle ( areaName );
			cmpResultWindow_.SetResultData ( endlessResultNeedData_ );
		}

		Loading();
	}

	public override void _Update()
	{
		switch (state_)
		{
			// The fade is started once, because the state changes in the same step; SceneFadeOut
			// has no case and waits for OnSceneFadeOutFinish.
			case State.Loading:
				if ( isLoading_ == false )
				{
					fadeManager_.SceneFadeOutStart();
					state_ = State.SceneFadeOut;
				}
				break;
		case State.ResultSetup:
			{
				PlaySceneBGM(1.0f);

				if ( cmpResultWindow_ )
				{
					cmpResultWindow_.Open ( );
				}

				state_ = State.Result;
			}
			break;
		case State.Result:
			break;
		// Spends one frame here before the scene change.
		case State.GotoSceneSetup:
			state_ = State.GotoScene;
			break;
		case State.GotoScene:
				GotoStageSelectScene ( );
			state_ = State.End;
			break;
		case State.End:
			break;
		}
	}

	#endregion

	private void Loading()
	{
		//以下Loading処理
		isLoading_ = true;
		StartCoroutine( _Loading() );
	}

	private IEnumerator _Loading()
	{
		// Waits one frame before clearing the flag.
		yield return 0;

		isLoading_ = false;
	}

	public void OnSceneFadeOutFinish()
	{
		state_ = State.ResultSetup;
	}

	/// <summary>
	/// ウィンドウが閉じられたら
	/// </summary>
	public void OnCloseWindow()
	{
		// Only a close during Result advances, so repeated or early close callbacks change
		// nothing.
		if (state_ == State.Result)
		{
			state_ = State.GotoSceneSetup;
		}
	}

	/// <summary>
	/// ステージ選択の画面に遷移する
	/// </summary>
	public void GotoStageSelectScene()
	{
		// Without a fade manager no intent is stored and no scene is loaded.
		if (fadeManager_)
		{
			IntentManager.Intent reqIntent = new IntentManager.Intent();
			reqIntent.putObject(CmpHuntingStageSelectScene.INTENT_TAG_STAGE_TYPE, HuntingStage.STAGE_TYPE.Dungeon);

			Singleton<IntentManager>.instance.putIntent(IntentManager.INTENT_REQUEST_SCENE, reqIntent);
			fadeManager_.sceneFadeOutOptional_ = true;
			fadeManager_.LoadLevel("HuntingStageSelectScene");
		}
	}
}
