/*
 * Drives the war detail scene, which switches one screen between an info view, a ranking view and
 * a reward view. Because CREATE_DEBUG is true, start fetches war data from the server into
 * WarData, then Init loads the header banner (from the cache, or loads it and caches it) and the
 * unit type icons, and then the scene enters Info. SetState reads the previous state before
 * overwriting it, so it hides the old view and shows the new one. The buttons move between views,
 * and the return button leaves the scene only from Info.
 */
using UnityEngine;
using System.Collections;
using System;

/**
 * 大戦情報 シーン
 */
public class CmpTerritoryInfoScene : CmpBaseScene
{
	/**
	 * パラメータ
	 */
	public static readonly Boolean		CREATE_DEBUG = true;

	/// <summary>
	/// The new modifier hides the base class TAG, so logs from this class use this prefix.
	/// </summary>
	private new static string 			TAG = "[CmpTerritoryInfo]";
	/// <summary>
	/// {0} and {1} are replaced with string.Replace in SetInfoView, not with string.Format.
	/// </summary>
	private static readonly string		WAR_SCEDULE_TEXT			= "期限：{0}～{1} まで";

	/**
	 * 石取り合戦情報 状態
	 */
	private enum STATE
	{
		_None 					= -1 	,
		
		Init					= 0 	,
		Info					   		,
		Ranking						   	,
		Reward							,

		Debug_Connect					,

		_MAX
	};

	/**
	 * プロパティ定義
	 */
	public GameObject				objUIRoot_;	

	/**
	 * プライベート
	 */
	private STATE 					state_ 			= STATE._None;
	/// <summary>
	/// Filled by LoadAsset and handed to infoView_ when the scene enters Info.
	/// </summary>
	private Sprite					spriteBanner_ 	= null;

	/**
	 * パブリック
	 */
	public CmpTerritoryInfoMainView		infoView_		= null;
	public CmpTerritoryInfoRankingView 	rankingView_ 	= null;
	public CmpTerritoryInfoRewardView 	rewardView_ 	= null;

	/**
	 * 初期化：CmpBaseScene.Awakeから呼ばれる
	 */
	public override void _Awake()
	{
	}
	
	/**
	 * 開始
	 */
	public override void _Start()
	{
		Singleton<FadeManager>.instance.SceneFadeOutStart();
		state_			= STATE._None;

		// CREATE_DEBUG is a readonly true value, so this path requests war info first. The else
		// branch goes straight to Init with whatever WarData already holds.
		if (CREATE_DEBUG)
		{
			SetState(STATE.Debug_Connect);
		}
		else
		{
			SetState(STATE.Init);
		}

		PlaySceneBGM(1.0f);
	}

	public override void _OnDestroy()
	{
		infoView_ 		= null;
		rankingView_ 	= null;
		rewardView_ 	= null;
	}

	/**
	 * 更新
	 */
	public override void _Update()
	{
		// There is no per-frame work; every transition comes from coroutines and button handlers.
		switch(state_)
		{
		default:
			break;
		}
	}
	
	
	/**
	 * 初期化
	 */
	IEnumerator LoadAsset()
	{
		yield return 0;

		// The cache lookup is keyed by category and the war's header image name.
		spriteBanner_ 			= Singleton<ResourceLoader>.instance.GetSprite(RCATEGORY.Territory, WarData.GetInstance().headerImageName_);

		// キャッシュが無かったらロード
		if(spriteBanner_ == null)
		{
			bool res = false;
			TerritoryBannerAsset				backgroundAsset		= null;

			// The callback sets res, and the loop below yields each frame until it does.
			// backgroundAsset is used without a null check.
			TerritoryBannerAsset.Load(WarData.GetInstance().headerImageName_,
			(TerritoryBannerAsset _data) =>
			{
				backgroundAsset = _data;
				res = true;
			});

			while (!res)
			{
				yield return 0;
			}

			Sprite backImage = backgroundAsset.GetSprite();
			spriteBanner_ = backImage;
			
			//キャッシュに登録
			Singleton<ResourceLoader>.instance.AddSprite(RCATEGORY.Territory, WarData.GetInstance().headerImageName_, backImage);
		}

		yield return 0;

		// Chained so the unit icons load only after the banner is ready.
		StartCoroutine(LoadUnitOptionAsset());
	}
	
	IEnumerator LoadUnitOptionAsset()
	{
		yield return 0;
		
		yield return StartCoroutine(WarData.GetInstance().LoadUnitTypeIcon());

		yield return 0;
		
		// Info is entered only after both the banner and the icons have finished loading.
		SetState(STATE.Info);
	}


	/**
	 * 状態セット
	 */
	void SetState(STATE _state)
	{
		// Touch is disabled on every state change, whichever state is requested.
		CmpTouchManager.SetTouchable(false);

		switch (_state )
		{
		case STATE.Init:
			StartCoroutine(LoadAsset());
			break;

		case STATE.Debug_Connect:
			StartCoroutine(_ConnectionWarInformation());
			break;
			
		case STATE.Info:
			// バナー
			infoView_.setImgBanner(spriteBanner_);
			SetInfoView();

			// state_ still holds the previous state here, because it is assigned at the end.
			// Coming from Init, the previous state hits the default case, so nothing is hidden.
			// From Info to Reward, infoView_ is hidden and then rewardView_ is shown.
			StartCoroutine(SetViewVisible(state_, false));
			StartCoroutine(SetViewVisible(_state, true));
			break;
		case STATE.Ranking:
			StartCoroutine(SetViewVisible(state_, false));
			StartCoroutine(SetViewVisible(_state, true));
			
			break;
		case STATE.Reward:
			StartCoroutine(SetViewVisible(state_, false));
			StartCoroutine(SetViewVisible(_state, true));
			break;

		default :
			break;
		}
		// Assigned last so the cases above can read the previous state.
		state_		= _state;
	}
	
	/// <summary>
	/// Runs up to its yield inside StartCoroutine, so the visibility change happens in the same
	/// frame as the call.
	/// </summary>
	private IEnumerator SetViewVisible(STATE state, bool visible)
	{
		switch(state)
		{
		case STATE.Info:
			infoView_.SetVisible(visible);
			break;
		case STATE.Ranking:
			rankingView_.SetVisible(visible);
			break;
		case STATE.Reward:
			rewardView_.SetVisible(visible);
			break;
		default:
			break;
		}
		yield return 0;
	}

	void SetInfoView()
	{
		switch(WarData.GetInstance().status_)
		{
			case (int)WarData._STATUS.RUNNING:
				infoView_.setVisibleTextInfo(false, string.Empty);
				break;
			
			case (int)WarData._STATUS.IDLE:
				{
					string msg = "次は第{0}フェーズ {1}時{2}分から開催!";
					var warData = WarData.GetInstance();

					// Phase times are HHMM integers, for example 1105 for 11:05, and are compared
					// with the current time encoded the same way.
					int phaseCount = warData.GetPhaseCount();
					int currentPhase = 1;
					int lastPhase = 0;

					// Picks the first phase, counting from 1, whose window contains now or whose
					// start falls after the previous phase's end. For example, with phases
					// 1200–1300 and 1800–1900 and the time 1530, phase 1 does not match, then
					// lastEndAt 1300 < 1530 < 1800 selects phase 2. If nothing matches,
					// currentPhase stays 1.
					for (int index = 0; index < phaseCount; ++index)
					{
						int phaseIndex = index + 1;
						int startAt = warData.GetPhaseSchedule(phaseIndex, WarData.PHASE_SCHEDULE_KEY.START_AT);
						int endAt = warData.GetPhaseSchedule(phaseIndex, WarData.PHASE_SCHEDULE_KEY.END_AT);

						int lastEndAt = 0;

						if(0 < lastPhase)
						{
							lastEndAt = warData.GetPhaseSchedule(lastPhase, WarData.PHASE_SCHEDULE_KEY.END_AT);
						}
						
						DateTime currentTime = CommonUtility.GetNowTime();
						// For example, 15:30 becomes 1530.
						int current = currentTime.Hour * 100 + currentTime.Minute;

						if(startAt <= current && current <= endAt)
						{
							// 開催中
							currentPhase = phaseIndex;
							break;
						}
						else if(lastEndAt < current && current < startAt)
						{
							// 開催間
							currentPhase = phaseIndex;
							break;
						}

						lastPhase = phaseIndex;

						continue;
					}

					// When WarData's check passes for currentPhase, the phase's start time is
					// shown. Otherwise the raw message is passed with false as the visibility
					// flag.
					if(warData.CheckNextPhaseSchedule(currentPhase))
					{
						int[] startTime = ConvertTime(warData.GetPhaseSchedule(currentPhase, WarData.PHASE_SCHEDULE_KEY.START_AT));
						// A minute of 0 is written as 00, and other minutes print unpadded. For
						// example, 1805 gives 18 and 5.
						string text = string.Format(msg, currentPhase, startTime[0], (startTime[1] == 0) ? "00" : startTime[1] + string.Empty);
						infoView_.setVisibleTextInfo(true, text);
					}else
					{
						infoView_.setVisibleTextInfo(false, msg);
					}
				}
				break;
			
			case (int)WarData._STATUS.FINISHED:
				infoView_.setVisibleTextInfo(true, "今回の大戦は終了しました");
				break;

			case (int)WarData._STATUS.PREPARING:
				infoView_.setVisibleTextInfo(false, string.Empty);
				break;

		}

		// The date range is set for RUNNING, IDLE and FINISHED; for PREPARING the label is left as
		// it was.
		switch(WarData.GetInstance().status_)
		{
			case (int)WarData._STATUS.RUNNING:
			case (int)WarData._STATUS.IDLE:
			{
				string text = WAR_SCEDULE_TEXT;
				text = text.Replace("{0}", WarData.GetInstance().GetStartDate());
				text = text.Replace("{1}", WarData.GetInstance().GetEndDate());
				infoView_.setTextEventDate(text);
			}
			break;
			
			case (int)WarData._STATUS.FINISHED:
			{
				string text = WAR_SCEDULE_TEXT;
				text = text.Replace("{0}", WarData.GetInstance().GetStartDate());
				text = text.Replace("{1}", WarData.GetInstance().GetEndDate());
				infoView_.setTextEventDate(text);
			}
			break;
		}

		infoView_.setTextDescriptionText(WarData.GetInstance().warDescription_);
		// FINISHED uses the NOT_EVENT_DATE scroll type; every other status uses ALL.
		infoView_.setScrollViewType(WarData.GetInstance().status_ == (int)WarData._STATUS.FINISHED ? CmpTerritoryInfoMainView.ScrollViewType.NOT_EVENT_DATE : CmpTerritoryInfoMainView.ScrollViewType.ALL);
	}

	/**
	 * 1105->11:05
	 */
	private static int[] ConvertTime(int value)
	{
		// For example, 1105 gives hour 11 and minute 1105 - 1100 = 5.
		int hour = value / 100;
		int min = value - hour * 100;
		return new int[] { hour, min };
	}

	private void GotoTerritoryScene()
	{
		// The fade flag is set before TerritoryScene is loaded; the home path does not set it.
		Singleton<FadeManager>.instance.sceneFadeOutOptional_ = true ;
		Singleton<FadeManager>.instance.LoadLevel("TerritoryScene");
	}
	
	private void GotoHomeScene()
	{
		Singleton<FadeManager>.instance.LoadLevel("HomeScene");
	}




	/******************************************************************/
	/********** 通信  **********/
	/******************************************************************/
	
	IEnumerator _ConnectionWarInformation()
	{
		// The loading dialog is dismissed in the response callback on both success and failure.
		ShowLoadingDialog();
		
		// res is set only on success. On failure this coroutine keeps yielding. Choosing the
		// positive button starts a separate request coroutine with its own flag, and that
		// coroutine moves to Init when it succeeds.
		bool 		res 		= false;
		
		Singleton<API.Connector>.instance.GetWarInfomaion( 
		(API.Response _res) =>
		{
			// 受信成功
			if (_res.isSuccess())
			{
				TraceLogUtility.Log("# _ConnectionWarInformation : " + _res.json_.CreateJson());

				// WarData is built from the response before Init reads headerImageName_ and the
				// phase schedule.
				WarData.GetInstance().CreateWarData(_res.json_);

				res = true;
			}else
			{
				res = false;
				
				Singleton<API.Connector>.instance.LaunchError(_res, objUIRoot_, (Dialog.DialogButtonType _type) =>
				{
					// YESを選んだ場合
					if (_type == Dialog.DialogButtonType.Positive)
					{
						StartCoroutine(_ConnectionWarInformation());
					}
				}, true );
			}
			
			DismissLoadingDialgog();
		});

		while (!res)
		{
			yield return 0;
		}
		
		SetState(STATE.Init);
	}



	/******************************************************************/
	/********** ボタン  **********/
	/******************************************************************/
	
	/**
	 * 戻るボタン
	 */
	public void OnClickButtonReturn()
	{
		// From Info the scene is left, to TerritoryScene when isMatching_ is set or to HomeScene
		// otherwise, and the return skips SetState. Ranking, Reward and any other state end in
		// SetState(Info).
		switch (state_)
		{
			case STATE.Info:
			{
				TraceLogUtility.Log (TAG + "return to WarScene");

				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細", "戻るボタン押下", 1);

				if(WarData.GetInstance().isMatching_)
				{
					GotoTerritoryScene();	
				}else
				{
					GotoHomeScene();
				}
			}
			return;

			case STATE.Ranking:
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>ランキング", "戻るボタン押下", 1);
				break;

			case STATE.Reward:
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>報酬", "戻るボタン押下", 1);
				break;
		}
		SetState(STATE.Info);		
	}


	
	/**
	 * ヘルプボタン
	 */
	public void OnClickButtonInfoHelp()
	{
		// Only logs; no scene change happens here.
		TraceLogUtility.Log (TAG + "move to HelpScene");
	}

	/**
	 * エリアランキングボタン
	 */
	public void OnClickButtonInfoRanking()
	{
		TraceLogUtility.Log (TAG + "OnClickButtonInfoRanking");

		GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細", "ランキングボタン押下", 1);

		// SetState hides the current view before showing the ranking view.
		SetState(STATE.Ranking);
	}
	
	/**
	 * 報酬一覧ボタン
	 */
	public void OnClickButtonInfoReward()
	{
		TraceLogUtility.Log (TAG + "OnClickButtonInfoReward");

		GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細", "報酬ボタン押下", 1);
		
		SetState(STATE.Reward);
	}
}
