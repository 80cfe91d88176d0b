/*
 * Builds a ranked list of player rows inside a scroll view and manages the right-hand toggles that
 * choose a ranking type. SetRankingItemList stores the category and type and starts CreateList.
 * CreateList sorts rows by rank, spawns and fills one prefab per user, and places each one by its
 * index. It then repositions the grid and scroll view and invokes the callback. The local player's
 * row is kept for callers that scroll to it, and DeleteRankingList destroys the rows so a new list
 * can be built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CmpTerritoryInfoRankingScroll : ToggleScrollViewBase
{
	public UIToggle[] toggleRight_;

	public GameObject toggleRightPanel_;

	private WarRankingData.RANK_CATEGORY rankCategory_;

	private WarRankingData.RANK_TYPE rankType_;

	private CmpTerritoryInfoRankingScrollItem cmpMyRankItem_;

	private static readonly string ITEM_PREFAB_PATH = "Prefabs/Territory/TerritoryInfo/ScrollItemRanking";

	private static readonly string ITEM_NAME = "ScrollItemRanking_{0}";

	/// <summary>
	/// Preloads the row prefab under the HuntingStage category so Start can fetch it, then yields
	/// once so it can run inside a loading coroutine.
	/// </summary>
	public static IEnumerator Load()
	{
		Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.HuntingStage, ITEM_PREFAB_PATH);
		yield return 0;
	}

	private void Start()
	{
		prefab_ = Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.HuntingStage, ITEM_PREFAB_PATH);
		state_ = State.Idle;
		// Grid sorting is off because CreateList orders the rows by rank and places each one
		// itself.
		uiGrid_.sorting = UIGrid.Sorting.None;
	}

	public void SetRankingItemList(WarRankingData.RANK_CATEGORY _category, WarRankingData.RANK_TYPE _type, List<WarRankingUserData> _userList, Action _callback = null)
	{
		rankCategory_ = _category;
		rankType_ = _type;
		state_ = State.Setting;
		StartCoroutine(CreateList(_userList, _callback));
	}

	/// <summary>
	/// Sorts ascending by rank: ranks 3 and 1 give 2, so the rank-1 user comes first.
	/// </summary>
	private static int SortByRank(WarRankingUserData data1, WarRankingUserData data2)
	{
		return data1.rank_ - data2.rank_;
	}

	private IEnumerator CreateList(List<WarRankingUserData> _userList, Action _callback)
	{
		_userList.Sort(SortByRank);
		// Pairs each user with its position after sorting; that index names the object and fixes
		// its grid cell.
		foreach (var item in _userList.Select((WarRankingUserData value, int index) => new { value, index }))
		{
			WarRankingUserData user = item.value;
			int index = item.index;
			GameObject go = NGUITools.AddChild(uiGrid_.gameObject, prefab_);
			go.name = GetClickableObjectName(index);
			CmpTerritoryInfoRankingScrollItem cmp = go.GetComponent<CmpTerritoryInfoRankingScrollItem>();
			cmp.setRankValue(user.rank_);
			cmp.setUserData(user.userName_, user.value_, user.unitId_, user.unitLevel_);
			cmp.setTabData(rankCategory_, rankType_);
			scrollItemList_.Add(go);
			// Remembers the local player's row so the view can scroll to it; if no user matches,
			// the field keeps whatever it held before.
			if (WarData.GetInstance().myData_.userId_ == user.userId_)
			{
				cmpMyRankItem_ = cmp;
			}
			// Column is index mod the column count and row is index div the column count, with y
			// negated so rows go downward; with 2 columns, index 5 lands at column 1, row 2.
			go.transform.localPosition = new Vector3((float)(index % UI_ITEM_GRID_NUM()) * UI_ITEM_WIDTH(), (float)(index / UI_ITEM_GRID_NUM()) * UI_ITEM_HEIGHT() * -1f);
			// Yields once per row to spread the work over frames, so scale and visibility are set
			// on the following frame.
			yield return 0;
			go.transform.localScale = Vector3.one;
			cmp.SetVisible(true);
		}
		yield return 0;
		// Reposition, reset and update run on separate frames so the scroll view measures the
		// finished grid before the callback runs.
		uiGrid_.Reposition();
		scrollView_.ResetPosition();
		yield return 0;
		scrollView_.UpdatePosition();
		yield return 0;
		state_ = State.Idle;
		if (_callback != null)
		{
			_callback.Invoke();
		}
	}

	public UIToggle getToggleRight(int index)
	{
		return toggleRight_[index];
	}

	/// <summary>
	/// Matches by GameObject name, not by reference, and returns -1 when no toggle has that name;
	/// the view casts the index to a ranking type.
	/// </summary>
	public int matchToggleRight(UIToggle toggle)
	{
		for (int i = 0; i < toggleRight_.Length; i++)
		{
			if (toggle.name.Equals(toggleRight_[i].name))
			{
				return i;
			}
		}
		return -1;
	}

	public void SetValueAllToggleRight(bool value)
	{
		for (int i = 0; i < toggleRight_.Length; i++)
		{
			SetValueToggleRight(i, value);
		}
	}

	public void SetValueToggleRight(int index, bool value)
	{
		toggleRight_[index].value = value;
	}

	public void SetVisibleToggleRight(bool visible)
	{
		toggleRightPanel_.SetActive(visible);
	}

	/// <summary>
	/// Object.Destroy is deferred to the end of the frame, so Reposition in the same call still
	/// sees the old children.
	/// </summary>
	public void DeleteRankingList()
	{
		if ((bool)uiGrid_)
		{
			foreach (Transform item in uiGrid_.transform)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
		if ((bool)uiGrid_)
		{
			uiGrid_.Reposition();
		}
		if ((bool)scrollView_)
		{
			scrollView_.ResetPosition();
		}
	}

	public CmpTerritoryInfoRankingScrollItem cmpMyRankItem
	{
		get
		{
			return cmpMyRankItem_;
		}
	}
}
