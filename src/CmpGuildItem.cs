/*
 * Shows one guild in a guild list. SetData wraps the API guild in a new GuildInfo, activates the
 * object and sets Init. The next Update starts CreateItem once; it fills the labels, waits for the
 * leader unit icon to load, then enters View, or Gone when no data is set. A click passes the
 * guild info and the list position stored by SetListPos to the handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpGuildItem : MonoBehaviour
{
	public static readonly string PrefabPath = "Prefabs/Guild/ListItem/GuildItem";

	public delegate void OnItemClickDelegate(GuildData.GuildInfo _guildData, int _listPos);
	public OnItemClickDelegate clickDelegate_;

	private enum State
	{
		Idle,
		Init,
		Setting,
		View,
		Gone,
	}
	private State state_;
	
	public GuildData.GuildInfo guildData_;
	public UILabel labelGuildName_;
	public UILabel labelJoinCondition_;
	public UILabel labelPolicy_;
	public UILabel labelUnitLevel_;
	public UI2DSprite imageUnit_;

	// 一覧の中で何番目かを保持しておく
	private int listPos_;

	void OnDestory()
	{
		clickDelegate_ = null;
		guildData_ = null;
		labelGuildName_ = null;
		labelJoinCondition_ = null;
		labelPolicy_ = null;
		labelUnitLevel_ = null;
		imageUnit_ = null;
	}
	
	// Use this for initialization
	void Awake()
	{
		Init();
	}

	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		switch(state_)
		{
		case State.Init:
			// Moving to Setting keeps the coroutine from starting again on the next frame.
			StartCoroutine(CreateItem());
			state_ = State.Setting;
			break;
		case State.Gone:
			gameObject.SetActive(false);
			state_ = State.Idle;
			break;
		}
	}

	private void Init()
	{
		state_ = State.Idle;
	}
	
	private IEnumerator CreateItem()
	{
		if(guildData_ != null)
		{
			// 企業名
			labelGuildName_.text = guildData_.GetGuildName();
			// 条件
			labelJoinCondition_.text = GuildData.Statics.GUILD_JOIN_CONDITION_STR[guildData_.GetJoinConditionPos()];
			// 方針
			labelPolicy_.text = GuildData.Statics.GUILD_POLICY_STR[guildData_.GetPolicyPos()];
			// Left empty for guild rows.
			labelUnitLevel_.text = "";
			// バディのマスターデータを呼び出し = 傭兵団のリーダーと同じかは不明
			Dictionary<int, MasterUnitData> unitMasterList = MasterUnitData.Load();
			// バディのパートナー画像名を取得
			MasterUnitData unit = unitMasterList[guildData_.infoData_.unitId_];
			string name = unit.imgName_;
			bool res = false;
			// The callback sets res, and the coroutine polls it once per frame.
			UnitAsset.Load(name, (UnitAsset _data) => {
				if(_data != null)
				{
					_data.ReadIconSprite();
				}
				res = true;
				imageUnit_.sprite2D = _data.GetIconSprite();
			});
			while(!res) yield return 0;
		}
		yield return 0;
		if(guildData_ != null)
		{
			state_ = State.View;
		}
		else
		{
			SetGone();
		}
	}

	public void SetGone()
	{
		state_ = State.Gone;
	}
	
	public void SetData(API.Guild _guildData)
	{
		// A new GuildInfo is built on every call, so earlier data is not reused.
		guildData_ = new GuildData.GuildInfo();
		guildData_.infoData_ = _guildData;
		gameObject.SetActive(true);
		state_ = State.Init;
	}

	public void OnItemClick()
	{
		if(clickDelegate_ != null && guildData_ != null)
		{
			// listPos_ is 0 unless SetListPos was called.
			clickDelegate_(guildData_, listPos_);
		}
	}
	// 作成時にセットしておく
	public void SetListPos(int _listPos)
	{
		listPos_ = _listPos;
	}
}
