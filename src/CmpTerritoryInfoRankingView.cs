/*
 * Runs the ranking tab: it fetches a page of rankings from the server, passes it to the scroll
 * component, and shows error windows for empty lists or ungrouped players. Top toggles pick a
 * category and the scroll's right toggles pick a type. Each change resets the page, refreshes the
 * title and text, and starts ChangeScrollViewList, which shows a loading dialog, clears the list,
 * awaits GetRankingConnection and calls VisiableRaking. The *_Connect_ fields hold the last tapped
 * category and type and are copied into the selected ones when an error window opens. Toggle
 * handlers ignore taps unless state_ is Wait, which is set once a list or error window is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using API;
using Dialog;
using UnityEngine;

public class CmpTerritoryInfoRankingView : CmpTerritoryViewBase, Dialog.DialogCallbackListener
{
	public enum State
	{
		_None,
		Setting,
		Wait
	}

	/// <summary>
	/// Adapts a single delegate to the dialog listener interface; a dismissal is reported as the
	/// Close button.
	/// </summary>
	private class DialogListener_Common : DialogCallbackListener
	{
		public delegate void Action(DialogButtonType _type);

		private Action com_;

		public DialogListener_Common(Action _com)
		{
			com_ = _com;
		}

		public bool OnClickDialog(int _id, DialogButtonType _type)
		{
			com_(_type);
			return true;
		}

		public void OnDismissDialog(int _id)
		{
			com_(DialogButtonType.Close);
		}
	}

	private State state_;

	private WarRankingData.RANK_CATEGORY selectCategory_;

	/// <summary>
	/// Category of the last tapped top toggle; setVisibleErrorWindow copies it into selectCategory_
	/// when an error window opens.
	/// </summary>
	private WarRankingData.RANK_CATEGORY selectCategory_Connect_;

	private WarRankingData.RANK_TYPE selectType_;

	private WarRankingData.RANK_TYPE selectType_Connect_;

	private bool isScrollChangeReset_;

	/// <summary>
	/// Zero-based page shown by pageSelectView_; OnPageSelect never lets it go below 0.
	/// </summary>
	private int nowPage_;

	public CmpTerritoryInfoRankingScroll cmpTerritoryInfoRankingScroll_;

	public UILabel infoTitleLabel_;

	public UILabel infoTextLabel_;

	public GameObject infoButtonPanel_;

	public GameObject listPageSelectPanel_;

	public CmpPageSelectView pageSelectView_;

	public UILabel pageAggregateTimeLabel_;

	public UIToggle[] toggleTop_;

	public UIButton infoButtonTop_;

	public UIButton infoButtonUserRank_;

	public UISprite totalDuringAggregateWindow_;

	public UISprite phaseDuringAggregateWindow_;

	public UISprite phaseNotMathingWindow_;

	/// <summary>
	/// True when the local player's total points are above zero; the user-rank button uses it to
	/// choose between fetching the player's page and showing the not-ranked dialog.
	/// </summary>
	private bool isNorRankIn_;

	/// <summary>
	/// Panel wrapped by delegationDialog_; it is moved to the origin to show and to y = 1000 when
	/// dismissed.
	/// </summary>
	public CmpUIDialog cmpNotRankInDialog__;
	private Dialog.DialogItem delegationDialog_;

	private static string TAG = "[CmpTerritoryInfoRankingView]";

	/// <summary>
	/// Error windows are hidden by moving them 2000 units to the right rather than deactivating
	/// them.
	/// </summary>
	private static readonly Vector3 InvisibleAnchor = new Vector3(2000f, 0f, 0f);

	private static readonly Vector3 VisibleAnchor = Vector3.zero;

	private static readonly string RANKING_INFO_TEXT = "「{0}」の{1}ランキングです。\n({2}まで)";

	public override void _Awake()
	{
		pageSelectView_.delegateOnArrowTap_ = OnPageSelect;
		// The custom dialog reports clicks and dismissals to this view's OnClickDialog and
		// OnDismissDialog.
		delegationDialog_ = DialogManager.CustomDialog(cmpNotRankInDialog__, this);
	}

	public override void _Start()
	{
		nowPage_ = 0;
		selectCategory_Connect_ = (selectCategory_ = WarRankingData.RANK_CATEGORY.TOTAL);
		selectType_Connect_ = (selectType_ = WarRankingData.RANK_TYPE.POINT);
		state_ = State._None;
		cmpTerritoryInfoRankingScroll_.getToggleTop().value = true;
		cmpTerritoryInfoRankingScroll_.SetValueAllToggleRight(true);
	}

	public override void _Update()
	{
	}

	/// <summary>
	/// Becoming visible reloads the TOTAL list from page 0; becoming hidden calls the scroll's
	/// Reset.
	/// </summary>
	protected override void DoSetVisible()
	{
		if (isVisible_)
		{
			InitView();
		}
		else
		{
			ResetScrollViewList();
		}
	}

	/// <summary>
	/// Drops the panel reference and destroys the wrapped dialog; the null checks make a second
	/// call do nothing.
	/// </summary>
	public override void _OnDestroy()
	{
		cmpNotRankInDialog__ = null;
		if (delegationDialog_ != null)
		{
			delegationDialog_.Destroy();
			delegationDialog_ = null;
		}
	}

	private void SetState(State _state)
	{
		CmpTouchManager.SetTouchable(false);
		state_ = _state;
	}

	private void InitView()
	{
		isNorRankIn_ = WarData.GetInstance().myData_.totalPoint_ > 0;
		setVisibleErrorWindow(false);
		ChangeToggleTop(WarRankingData.RANK_CATEGORY.TOTAL);
		// The first top toggle is turned on after the load starts so the toggles match the TOTAL
		// category.
		toggleTop_[0].value = true;
	}

	private IEnumerator ChangeScrollViewList(WarRankingData.RANK_CATEGORY _category, WarRankingData.RANK_TYPE _type, int _page, bool reset_list = true)
	{
		ShowLoadingDialog();
		cmpTerritoryInfoRankingScroll_.SetVisible(false);
		// Waits one frame after hiding the scroll before destroying its rows.
		yield return 0;
		cmpTerritoryInfoRankingScroll_.DeleteRankingList();
		WarRankingData rankingData = null;
		bool isVisible = false;
		// The callback runs only on a successful fetch; a _page of -1, sent by the user-rank
		// button, turns on auto-scroll to the player's row.
		yield return StartCoroutine(GetRankingConnection(delegate(WarRankingData _rankingData)
		{
			rankingData = _rankingData;
			VisiableRaking(_category, _type, rankingData, _page == -1);
			CheckVisibleToggleRight();
			isVisible = true;
		}, _type, _category, _page));
		while (!isVisible)
		{
			yield return 0;
		}
	}

	public void VisiableRaking(WarRankingData.RANK_CATEGORY _category, WarRankingData.RANK_TYPE _type, WarRankingData _rankingData, bool _autoScroll = false)
	{
		// All post-load UI work runs in the scroll's completion callback, so it happens only after
		// every row is built.
		cmpTerritoryInfoRankingScroll_.SetRankingItemList(_category, _type, _rankingData.rankingUserList_, delegate
		{
			setVisibleErrorWindow(false);
			if (pageAggregateTimeLabel_ != null)
			{
				pageAggregateTimeLabel_.text = "※" + WarData.DateToStringMints(_rankingData.updateTime_) + "更新";
			}
			// An empty list on page 0 opens the aggregation window; empty later pages open none.
			if (_rankingData.rankingUserList_.Count == 0 && nowPage_ == 0)
			{
				errorRankingDuringAggregat();
			}
			// This check runs after the one above, so both error calls can fire; each call hides
			// all windows first, so the last call decides which window shows.
			if (_category == WarRankingData.RANK_CATEGORY.PHASE && WarData.GetInstance().myData_.rankingGroup_ == 0)
			{
				errorNotRankIn();
			}
			// Next is enabled only for an exactly full page; with PER_PAGE at 50, 50 rows enable
			// it and 49 disable it.
			if (WarRankingData.PER_PAGE == _rankingData.rankingUserList_.Count)
			{
				pageSelectView_.SetNextEnabled(true);
			}
			else
			{
				pageSelectView_.SetNextEnabled(false);
			}
			cmpTerritoryInfoRankingScroll_.SetVisible(true);
			SetState(State.Wait);
			DismissLoadingDialgog();
			// Adds the row's local position to clipOffset and moves the scroll view by the
			// opposite amount, which brings the row to the panel origin while content stays put; a
			// row at (0, -600) adds -600 to the clip y and +600 to the view's y.
			if (_autoScroll && cmpTerritoryInfoRankingScroll_.cmpMyRankItem != null)
			{
				Vector2 vector = cmpTerritoryInfoRankingScroll_.cmpMyRankItem.transform.localPosition;
				Vector2 clipOffset = cmpTerritoryInfoRankingScroll_.scrollView_.panel.clipOffset;
				Vector2 vector2 = cmpTerritoryInfoRankingScroll_.scrollView_.transform.localPosition;
				cmpTerritoryInfoRankingScroll_.scrollView_.panel.clipOffset = new Vector2(clipOffset.x + vector.x, clipOffset.y + vector.y);
				cmpTerritoryInfoRankingScroll_.scrollView_.transform.localPosition = new Vector2(vector2.x + vector.x * -1f, vector2.y + vector.y * -1f);
				cmpTerritoryInfoRankingScroll_.scrollView_.UpdateScrollbars(true);
				cmpTerritoryInfoRankingScroll_.scrollView_.UpdatePosition();
			}
		});
	}

	private void ResetScrollViewList()
	{
		cmpTerritoryInfoRankingScroll_.Reset();
	}

	/// <summary>
	/// Changing category always resets the type to POINT and the page to 0 before fetching.
	/// </summary>
	private void ChangeToggleTop(WarRankingData.RANK_CATEGORY _category)
	{
		SetState(State.Setting);
		ResetScrollViewList();
		selectCategory_ = _category;
		selectType_ = WarRankingData.RANK_TYPE.POINT;
		UpdatePageView(0);
		// Paging and the info buttons are shown only for TOTAL.
		switch (selectCategory_)
		{
		case WarRankingData.RANK_CATEGORY.TOTAL:
			infoButtonPanel_.SetActive(true);
			listPageSelectPanel_.SetActive(true);
			break;
		case WarRankingData.RANK_CATEGORY.PHASE:
			infoButtonPanel_.SetActive(false);
			listPageSelectPanel_.SetActive(false);
			break;
		}
		string _title = string.Empty;
		string _main = string.Empty;
		GetViewInfoText(ref _title, ref _main);
		infoTitleLabel_.text = _title;
		infoTextLabel_.text = _main;
		StartCoroutine(ChangeScrollViewList(selectCategory_, selectType_, nowPage_, isScrollChangeReset_));
	}

	/// <summary>
	/// Leaves state_ unchanged, unlike ChangeToggleTop, which sets it to Setting.
	/// </summary>
	private void ChangeToggleRight(WarRankingData.RANK_TYPE index)
	{
		ResetScrollViewList();
		UpdatePageView(0);
		selectType_ = index;
		StartCoroutine(ChangeScrollViewList(selectCategory_, selectType_, nowPage_, isScrollChangeReset_));
		string _title = string.Empty;
		string _main = string.Empty;
		GetViewInfoText(ref _title, ref _main);
		infoTitleLabel_.text = _title;
		infoTextLabel_.text = _main;
	}

	private void CheckVisibleToggleRight()
	{
		// Does nothing while state_ is _None; TOTAL shows the right toggles and re-selects the
		// current type's toggle by its integer value, and other categories hide them.
		if (state_ != State._None)
		{
			switch (selectCategory_)
			{
			case WarRankingData.RANK_CATEGORY.TOTAL:
				cmpTerritoryInfoRankingScroll_.SetVisibleToggleRight(true);
				cmpTerritoryInfoRankingScroll_.SetValueToggleRight((int)selectType_, true);
				break;
			default:
				cmpTerritoryInfoRankingScroll_.SetVisibleToggleRight(false);
				break;
			}
		}
	}

	public void OnToggleChangeTop(CmpTerritoryInfoRankingScroll _object, GameObject _toggleButton, bool _toggle)
	{
		// Reacts only to a toggle turning on while the view is in Wait; any button name other than
		// Button_Total selects PHASE.
		if (_toggle && _object != null && state_ == State.Wait)
		{
			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BUTTON));
			if (_toggleButton.name == "Button_Total")
			{
				selectCategory_Connect_ = WarRankingData.RANK_CATEGORY.TOTAL;
				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>ランキング", "総合タブ押下", 1L);
			}
			else
			{
				selectCategory_Connect_ = WarRankingData.RANK_CATEGORY.PHASE;
				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>ランキング", "フェーズタブ押下", 1L);
			}
			ChangeToggleTop(selectCategory_Connect_);
		}
	}

	public void OnToggleChangeRight(UIToggle _object, bool _toggle)
	{
		if (!_toggle || _object == null || state_ != State.Wait)
		{
			return;
		}
		// The toggle's array index is cast directly to RANK_TYPE, so toggleRight_ must follow the
		// enum's order.
		int num = cmpTerritoryInfoRankingScroll_.matchToggleRight(_object);
		if (num != -1)
		{
			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BUTTON));
			selectType_Connect_ = (WarRankingData.RANK_TYPE)num;
			switch (selectType_Connect_)
			{
			case WarRankingData.RANK_TYPE.POINT:
				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>ランキング", "勝ち点タブ押下", 1L);
				break;
			case WarRankingData.RANK_TYPE.THROW:
				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>ランキング", "投入数タブ押下", 1L);
				break;
			case WarRankingData.RANK_TYPE.COMOBO:
				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>ランキング", "コンボタブ押下", 1L);
				break;
			}
			ChangeToggleRight(selectType_Connect_);
		}
	}

	private void UpdatePageView(int page)
	{
		nowPage_ = page;
		pageSelectView_.SetNumber(nowPage_);
	}

	/// <summary>
	/// Fetches without changing nowPage_; callers update the page view first when needed.
	/// </summary>
	private void ChangePage(int page)
	{
		StartCoroutine(ChangeScrollViewList(selectCategory_, selectType_, page, isScrollChangeReset_));
	}

	/// <summary>
	/// The page is updated before the fetch; BACK on page 0 stays at 0 and fetches page 0 again.
	/// </summary>
	public void OnPageSelect(CmpPageSelectView.ARROW_TAP_STATE state)
	{
		switch (state)
		{
		case CmpPageSelectView.ARROW_TAP_STATE.ARROW_NEXT:
			nowPage_++;
			break;
		case CmpPageSelectView.ARROW_TAP_STATE.ARROW_BACK:
			nowPage_--;
			if (nowPage_ < 0)
			{
				nowPage_ = 0;
			}
			break;
		}
		UpdatePageView(nowPage_);
		ChangePage(nowPage_);
	}

	private void ShowNotRankInDialog_()
	{
		// Shows the dialog by moving its panel back to the origin; OnDismissDialog moves it away
		// again.
		if ((bool)cmpNotRankInDialog__)
		{
			cmpNotRankInDialog__.transform.localPosition = Vector3.zero;
			if (delegationDialog_ != null)
			{
				delegationDialog_.Show();
			}
		}
	}

	/// <summary>
	/// Only the positive button of this view's own dialog dismisses it; every click returns true.
	/// </summary>
	public bool OnClickDialog(int _dialogId, DialogButtonType _btnType)
	{
		if (delegationDialog_ != null && delegationDialog_.id_ == _dialogId && _btnType == DialogButtonType.Positive)
		{
			delegationDialog_.Dismiss();
		}
		return true;
	}

	public void OnDismissDialog(int _dialogId)
	{
		if (delegationDialog_ != null && delegationDialog_.id_ == _dialogId && (bool)cmpNotRankInDialog__)
		{
			cmpNotRankInDialog__.transform.localPosition = new Vector3(0f, 1000f, 0f);
		}
	}

	private void setVisibleErrorWindow(bool visible, bool is_not_mathing = false)
	{
		// Info buttons are disabled while an error window is up and re-enabled when errors are
		// cleared.
		infoButtonTop_.isEnabled = !visible;
		infoButtonUserRank_.isEnabled = !visible;
		// All three windows are hidden first, so at most one is visible after the call.
		totalDuringAggregateWindow_.transform.localPosition = InvisibleAnchor;
		phaseDuringAggregateWindow_.transform.localPosition = InvisibleAnchor;
		phaseNotMathingWindow_.transform.localPosition = InvisibleAnchor;
		if (visible)
		{
			// Opening an error window commits the last tapped category and type, so the right
			// toggles match the user's choice.
			selectCategory_ = selectCategory_Connect_;
			selectType_ = selectType_Connect_;
			CheckVisibleToggleRight();
			// TOTAL shows the aggregation window; PHASE shows the not-matching window or the
			// aggregation window, depending on is_not_mathing.
			switch (selectCategory_Connect_)
			{
			case WarRankingData.RANK_CATEGORY.TOTAL:
				totalDuringAggregateWindow_.transform.localPosition = VisibleAnchor;
				break;
			case WarRankingData.RANK_CATEGORY.PHASE:
				if (is_not_mathing)
				{
					phaseNotMathingWindow_.transform.localPosition = VisibleAnchor;
				}
				else
				{
					phaseDuringAggregateWindow_.transform.localPosition = VisibleAnchor;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Both error paths close the loading dialog and enter Wait so taps are accepted again; they
	/// differ only in is_not_mathing.
	/// </summary>
	private void errorRankingDuringAggregat()
	{
		setVisibleErrorWindow(true);
		DismissLoadingDialgog();
		SetState(State.Wait);
	}

	private void errorNotRankIn()
	{
		setVisibleErrorWindow(true, true);
		DismissLoadingDialgog();
		SetState(State.Wait);
	}

	/// <summary>
	/// Sends the ranking request and polls isDownloaded each frame. On success it parses the JSON
	/// into WarRankingData and passes it to _callback. On failure, code 22005 ends the wait and
	/// shows the not-ranked window, and 22010 shows an error dialog whose positive button loads
	/// HomeScene. Any other code shows the connector's error dialog, whose positive button starts
	/// this coroutine again.
	/// </summary>
	private IEnumerator GetRankingConnection(Action<WarRankingData> _callback, WarRankingData.RANK_TYPE _rankType, WarRankingData.RANK_CATEGORY _rankCategory, int _page)
	{
		int rankType = (int)_rankType;
		int rankCategory = (int)_rankCategory;
		int page = _page;
		TraceLogUtility.Log("# GetRankingConnection _type : " + rankType);
		TraceLogUtility.Log("# GetRankingConnection _category : " + rankCategory);
		TraceLogUtility.Log("# GetRankingConnection _page : " + page);
		bool isDownloaded = false;
		Singleton<Connector>.instance.GetWarRanking(delegate(Response res)
		{
			if (res.isSuccess())
			{
				TraceLogUtility.Log("# GetWarRanking : " + res.json_.CreateJson());
				WarRankingData warRankingData = new WarRankingData(res.json_, _rankType, _rankCategory);
				_callback(warRankingData);
				isDownloaded = true;
			}
			else
			{
				DismissLoadingDialgog();
				// A missing resultInfo_ leaves the code at 0, which takes the default branch.
				int num = 0;
				if (res.resultInfo_ != null)
				{
					num = res.resultInfo_.err_code_;
				}
				switch (num)
				{
				case 22005:
					isDownloaded = true;
					cmpTerritoryInfoRankingScroll_.SetVisible(true);
					SetState(State.Wait);
					DismissLoadingDialgog();
					CheckVisibleToggleRight();
					errorNotRankIn();
					break;
				case 22010:
				{
					GameObject uIRoot = GameObject.Find("UI Root");
					DialogManager.CreateDialog("エラー", string.Empty, WarData.ERROR_MSG_WAR_END_PHASE, null, "完了", false, new DialogListener_Common(delegate(DialogButtonType _type)
					{
						if (_type == DialogButtonType.Positive)
						{
							Singleton<FadeManager>.instance.LoadLevel("HomeScene");
						}
					}), false, uIRoot.transform).Show();
					break;
				}
				default:
				{
					GameObject uIRoot = GameObject.Find("UI Root");
					Singleton<Connector>.instance.LaunchError(res, uIRoot, delegate(DialogButtonType _type)
					{
						if (_type == DialogButtonType.Positive)
						{
							StartCoroutine(GetRankingConnection(_callback, _rankType, _rankCategory, _page));
						}
					});
					break;
				}
				}
			}
		}, page, rankType, rankCategory);
		while (!isDownloaded)
		{
			yield return 0;
		}
	}

	public void OnClickButtonRankingTop()
	{
		TraceLogUtility.Log(TAG + "OnClickButtonRankingTop");
		GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>ランキング", "上位へボタン押下", 1L);
		// Returns to page 0 of the current category and type.
		UpdatePageView(0);
		ChangePage(0);
	}

	public void OnClickButtonRankingUserRank()
	{
		TraceLogUtility.Log(TAG + "OnClickButtonRankingUserRank");
		GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>詳細>ランキング", "あなたの順位へボタン押下", 1L);
		// Players with no total points see the not-ranked dialog; otherwise page -1 is fetched,
		// which also auto-scrolls to the player's row.
		if (!isNorRankIn_)
		{
			ShowNotRankInDialog_();
		}
		else
		{
			ChangePage(-1);
		}
	}

	/// <summary>
	/// Builds the title and info text from the war name, a description for the category or type,
	/// and the start-to-end date range; for a TOTAL type outside the three handled, _title is left
	/// as passed in.
	/// </summary>
	public void GetViewInfoText(ref string _title, ref string _main)
	{
		string text = WarData.GetInstance().warName_;
		string text2 = string.Empty;
		string text3 = WarData.GetInstance().GetStartDate() + "～" + WarData.GetInstance().GetEndDate();
		switch (selectCategory_)
		{
		case WarRankingData.RANK_CATEGORY.TOTAL:
			switch (selectType_)
			{
			case WarRankingData.RANK_TYPE.POINT:
				_title = "勝ち点ランキング";
				text2 = "累計獲得勝ち点";
				break;
			case WarRankingData.RANK_TYPE.THROW:
				_title = "投入数ランキング";
				text2 = "累計ユニット投入";
				break;
			case WarRankingData.RANK_TYPE.COMOBO:
				_title = "コンボランキング";
				text2 = "累計コンボ";
				break;
			}
			break;
		case WarRankingData.RANK_CATEGORY.PHASE:
			_title = "グループランキング";
			// PHASE ignores the type and shows the current phase number instead.
			text2 = WarData.GetInstance().GetStartDate() + " " + WarData.GetInstance().nowPhase_ + "フェーズ目のグループ";
			break;
		}
		_main = string.Format(RANKING_INFO_TEXT, text, text2, text3);
	}
}
