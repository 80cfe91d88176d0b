/*
 * Runs the reward page of the war info screen, which has four tabbed scroll lists: ranking, phase,
 * win points and expedition. The first time the page is shown, the state machine goes from
 * ConnectSetup to Init, which requests the material icon atlas. When the atlas arrives,
 * ScrollSetUp gives it and an index to each list and switches each list's toggle on.
 * ChangeToggleTop then writes the header labels, and ChangeScrollViewList leaves only the selected
 * list to build. While in Setting, _Update polls the selected list until it reaches View, then
 * moves to Main, where a tab press plays a sound, logs the tab and refills the list.
 */
using System.Collections;
using UnityEngine;

/**
 * 大戦情報 報酬シーン 表示
 */
public class CmpTerritoryInfoRewardView : CmpTerritoryViewBase
{
	/**
	 * パラメータ
	 */
	private static readonly string REWARD_INFO_TEXT 	= "「{0}」の{1}による報酬です。\n({2}まで)\n[ffff00]※報酬は{3}アイテムボックスに届けられます。{4}[-]";

	/**
	 * 状態
	 */
	public enum State
	{
		/// <summary>
		/// _None means setup has not started. The first call to DoSetVisible with the view visible
		/// moves the state to ConnectSetup.
		/// </summary>
		_None = 0,
		ConnectSetup,
		Connect,
		LoadSetup,
		Load,
		Init,
		Setting,
		Visible,
		Main,
		ReConnect,
		End,
	}

	
	/**
	 * トグルトップの種類
	 */
	public enum TOGGLE_TOP_TYPE
	{
		/// <summary>
		/// These values are cast to int to index RewardScrollList_, and ScrollSetUp gives each list
		/// its array position through SetIndex, so the array order must follow this enum.
		/// </summary>
		RANKING 	= 0, 	// ランキング
		PHASE 				, 	// フェーズ
		WIN 				, 	// 勝ち点
		EXPEDITION 			, 	// 討伐
	};
	private State state_ = State._None;
	/// <summary>
	/// Indexed by TOGGLE_TOP_TYPE. For example, element 1 is the PHASE list.
	/// </summary>
	public CmpTerritoryInfoRewardScroll[] RewardScrollList_; 			// トグルトップのリスト

	public UILabel				infoTitleLabel_;
	public UILabel				infoTextLabel_;

	/**
	 * プライベート
	 */
	private UIAtlas 			materialAtlas_ 		= null;
	/// <summary>
	/// The tab currently shown. The Setting state polls the list at this index.
	/// </summary>
	private TOGGLE_TOP_TYPE 	select_toggle_top_ 	= TOGGLE_TOP_TYPE.RANKING; 	// 選択しているトグルトップ

	/********** CmpBaseScene **********/
	/**
	 * 初期化
	 */
	public override void _Awake()
	{

	}

	/**
	 * 開始
	 */
	public override void _Start()
	{
		select_toggle_top_ = TOGGLE_TOP_TYPE.RANKING;
		state_ = State._None;
	}

	/**
	 * 表示
	 */
	protected override void DoSetVisible()
	{
		if (isVisible_)
		{
			// On the first show, setup starts. On later shows, the RANKING list's toggle is
			// switched back on instead.
			if (state_ == State._None)
			{
				state_ = State.ConnectSetup;
			}
			else
			{
				CmpTerritoryInfoRewardScroll cmp = RewardScrollList_[0];
				if(cmp != null)
				{
					cmp.getToggleTop().value = true;
				}
			}
		}
		else
		{
			// Hiding calls Reset on every list, which repositions its grid and scroll view.
			ResetScrollViewList();
		}
	}

	/**
	 * 更新
	 */
	public override void _Update()
	{
		switch(state_)
		{
		// No request is sent here; the state moves straight to Init on the next frame.
		case State.ConnectSetup:
			state_ = State.Init;
			break;
		case State.Connect:
			break;
		case State.ReConnect:
			state_ = State.Setting;
			break;
		case State.LoadSetup:
			break;
		case State.Load:
			break;
		// The state becomes Setting before the atlas request, so polling starts at once.
		// CheckScrollViewList returns false until the selected list reaches View.
		case State.Init:
			state_ = State.Setting;
			Initialize();
			break;
		case State.Setting:
			// Once the selected list reaches View, it is shown and the page enters Main, where tab
			// presses switch lists directly.
			if(CheckScrollViewList(select_toggle_top_))
			{
				state_ = State.Main;
			}
			break;
		case State.Visible:
			break;
		case State.Main:
			break;
		}
	}

	public override void _OnDestroy()
	{
		materialAtlas_ = null;
	}

	/********** 初期化  **********/

	/**
	 * 初期化
	 */
	private void Initialize()
	{
		MaterialIconManager.Callback	callback;
		// ScrollSetUp starts only inside this callback, so each list receives the loaded atlas.
		callback = (UIAtlas _atlas) =>
		{
			materialAtlas_ = _atlas;
			StartCoroutine(ScrollSetUp());
		};

		Singleton<MaterialIconManager>.instance.GetIconAtlas(callback);
	}

	private IEnumerator ScrollSetUp()
	{
		yield return 0;

		select_toggle_top_ = TOGGLE_TOP_TYPE.RANKING;

		// Captured before the loop so the RANKING toggle can be switched on again after all lists
		// are prepared.
		var		firstWindow  = RewardScrollList_[(int)select_toggle_top_];
		
		for (int i = 0; i < RewardScrollList_.Length; ++i)
		{
			var		cmp = RewardScrollList_[i];
			cmp.SetAtlas(materialAtlas_);
			
			cmp.SetIndex(i);
			
			// Each list's toggle is switched on in turn. The loop waits until that list's
			// GameObject is active before moving on; if it never becomes active, the coroutine
			// keeps waiting.
			cmp.getToggleTop().value 		= true;

			while (!cmp.gameObject.activeSelf)
			{
				yield return 0;
			}
		}

		// Not awaited. ChangeToggleTop first yields a frame, so the RANKING toggle below is set
		// before it runs.
		StartCoroutine(ChangeToggleTop(select_toggle_top_));
		
		firstWindow.getToggleTop().value 		= true;
		
		state_ = State.Setting;
	}
	
	/**
	 * 表示データ変更
	 */
	private IEnumerator ChangeScrollViewList(TOGGLE_TOP_TYPE top, bool reset_list = false)
	{
		yield return 0;

		for (int i = 0; i < RewardScrollList_.Length; ++i)
		{
			CmpTerritoryInfoRewardScroll 		cmp 	= RewardScrollList_[i];

			// Only the list at index top is built or shown. Every other list is moved off screen.
			if (i == (int)top)
			{
				// reset_list is true only for a tab switch made from Main. DeleteList destroys the
				// items and sets the list back to Idle, so the check below rebuilds it.
				if (reset_list)
				{
					yield return StartCoroutine(cmp.DeleteList());
				}

				// Relies on the State order Idle < Setting < ViewSetup < View < AreaView. A list
				// below View is hidden and, unless it is already Setting, told to fill. For
				// example, after DeleteList the list is Idle (0 < 3), so it is refilled. A list at
				// View or above is shown.
				if ((int)cmp.GetState() < (int)ToggleScrollViewBase.State.View)
				{
					cmp.SetVisible(false);

					if (cmp.GetState() != ToggleScrollViewBase.State.Setting)
					{
						cmp.SetData(select_toggle_top_);
					}
				}else
				{
					cmp.SetVisible(true);
				}
			}else
			{
				cmp.SetVisible(false);
			}
			
			// Waits until this list's GameObject is active before handling the next list.
			while (!cmp.gameObject.activeSelf)
			{
				yield return 0;
			}
		}
	}
	
	/**
	 * セットが終わったかチェック
	 */
	private bool CheckScrollViewList(TOGGLE_TOP_TYPE index)
	{
		CmpTerritoryInfoRewardScroll 		cmp 	= RewardScrollList_[(int)index];

		// The list is shown here once it has reached View, which completes the hide, build and
		// show sequence.
		if (cmp.GetState () == ToggleScrollViewBase.State.View)
		{
			cmp.SetVisible(true);

			return true;
		}

		return false;
	}
	
	/**
	 * 位置リセット
	 */
	private void ResetScrollViewList()
	{
		for (int i = 0; i < RewardScrollList_.Length; ++i)
		{
			CmpTerritoryInfoRewardScroll cmp = RewardScrollList_[i];
			
			cmp.Reset();
		}
	}

	/**
	 * トグルトップ セット
	 */
	private IEnumerator ChangeToggleTop(TOGGLE_TOP_TYPE index)
	{
		yield return 0;

		ResetScrollViewList();

		select_toggle_top_ = index;

		string				title 		= string.Empty;
		string				type  		= string.Empty;
		string				box	  		= string.Empty;
		string				footer 		= string.Empty;
		// The period text is the start date and end date joined by a wave dash.
		string				time		= WarData.GetInstance().GetStartDate() + "～" + WarData.GetInstance().GetEndDate();

		// The four strings are filled by reference. A value outside the four cases leaves them
		// empty.
		GetToggleTopText(select_toggle_top_, ref title, ref type, ref box, ref footer);
		
		infoTitleLabel_.text		= title;
		infoTextLabel_.text 		= string.Format(REWARD_INFO_TEXT, WarData.GetInstance().warName_, type, time, box, footer);

		bool 	reset_list 			= false;

		// During the first setup the state is not Main, so the new lists are not cleared.
		if (state_ == State.Main)
		{
			reset_list = true;
		}

		// Not awaited. After one more frame the state returns to Setting, and _Update polls the
		// new list until it reaches View.
		StartCoroutine(ChangeScrollViewList(select_toggle_top_, reset_list));

		yield return 0;
		
		state_ = State.Setting;
	}
	
	/********** トグルイベント  **********/
	
	/**
	 * トグルトップ切り替え
	 */
	public void OnToggleChangeTop (CmpTerritoryInfoRewardScroll _object, bool _toggle)
	{
		// Only switch-on events with a list are handled; switch-off events are ignored.
		if (_toggle && (_object != null))
		{
			if(state_ == State.Main)
			{
				// SE
				Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BUTTON), 1.0f);
				
				switch ((TOGGLE_TOP_TYPE)_object.GetIndex())
				{
					case TOGGLE_TOP_TYPE.RANKING:
						GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>報酬", "総合タブ押下", 1);
						break;
					case TOGGLE_TOP_TYPE.PHASE:
						GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>報酬", "フェーズタブ押下", 1);
						break;
					case TOGGLE_TOP_TYPE.WIN:
						GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>報酬", "勝ち点タブ押下", 1);
						break;
					case TOGGLE_TOP_TYPE.EXPEDITION:
						GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>報酬", "討伐タブ押下", 1);
						break;
				};

				// GetIndex returns the position set in ScrollSetUp, which equals the tab's enum
				// value.
				StartCoroutine(ChangeToggleTop((TOGGLE_TOP_TYPE)_object.GetIndex()));
				_object.ResetItemName();

				
			}else if(state_ == State.Setting)
			{
				// 生成中
				int index = (int)select_toggle_top_;

				// While a list is still building, its creation is stopped, the state is forced to
				// Main, and the method calls itself once so the Main branch handles the tap. For
				// example, tapping PHASE while RANKING is filling stops RANKING and then switches
				// to PHASE.
				if (index >= 0 && index < RewardScrollList_.Length)
				{
					RewardScrollList_[index].SetCreateStop(true);
					
					state_ = State.Main;
					
					OnToggleChangeTop (_object, _toggle);
				};
			}
		}
	}

	/**
	 * トップトグルの情報を取得
	 */
	public void GetToggleTopText(TOGGLE_TOP_TYPE _toggle_type, ref string _title, ref string _type, ref string _box, ref string _footer)
	{
		// Any other value leaves the ref strings unchanged.
		switch (_toggle_type)
		{
			case TOGGLE_TOP_TYPE.RANKING:
			{
				_title 		= "ランキング報酬";
 				// The [ff0000] and [-] pair is colour markup read by UILabel.
 				_type 		= "[ff0000]累計獲得勝ち点[-]順位";
				_box 		= "大戦終了後に順次";
				_footer 	= string.Empty;
				break;
			}
			case TOGGLE_TOP_TYPE.PHASE:
			{
				_title 		= "グループ報酬"; 
				_type 		= "各フェーズ、グループ順位";
				_box 		= "フェーズ終了後、次フェーズ開始時までに";
				_footer 	= string.Empty;
				break;
			}
			case TOGGLE_TOP_TYPE.WIN:
			{
				_title 		= "勝ち点報酬";
				_type 		= "[ff0000]累計獲得勝ち点[-]";
				_box 		= "該当のポイント到達時に";
				_footer 	= string.Empty;
				break;
			}
			case TOGGLE_TOP_TYPE.EXPEDITION:
			{
				_title 		= "討伐報酬";
				_type 		= "強敵討伐";
				_box 		= "該当の強敵を初めて討伐した時に";
				_footer 	= "同じ敵を複数倒しても獲得できません。";
				break;
			}
		}
	}
}
