/*
 * Shows one guild member in a member list, with an optional selection toggle. SetData stores the
 * member and sets Init. The next Update starts CreateItem once; it fills the labels, waits for the
 * unit icon, then enters View, or Gone when no data is set. In select mode a click toggles
 * isSelect_, and Update mirrors that flag onto the selection frame every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpGuildMemberItem : MonoBehaviour
{
	public static readonly string PrefabPath = "Prefabs/Guild/ListItem/GuildMemberItem";

	public delegate void OnItemClickDelegate(API.GuildMember _memberData);
	public OnItemClickDelegate clickDeleaget_;

	public delegate void OnItemDetailClickDelegate(API.GuildMember _memberData);
	public OnItemDetailClickDelegate clickDetailDelegate_;

	private enum State
	{
		Idle,
		Init,
		Setting,
		View,
		Gone,
	}
	private State state_;
	
	public API.GuildMember memberData_;
	public bool isSelect_;
	public bool isSelectMode_;
	public int notificationId_;
	public UILabel labelMemberName_;
	public UILabel labelLastPlayTime_;
	public UILabel labelUnitLevel_;
	public UILabel labelMercenaryLevel_;
	public UI2DSprite imageUnit_;
	public GameObject frameSelect_;


	void OnDestory()
	{
		clickDeleaget_ = null;
		clickDetailDelegate_ = null;
		memberData_ = null;
		labelMemberName_ = null;
		labelLastPlayTime_ = null;
		labelUnitLevel_ = null;
		labelMercenaryLevel_ = null;
		imageUnit_ = null;
		frameSelect_ = null;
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

		// Runs in every state, so setting isSelect_ from outside is shown on the next frame.
		if(frameSelect_.activeSelf != isSelect_)
		{
			frameSelect_.SetActive(isSelect_);
		}
	}

	private void Init()
	{
		state_ = State.Idle;
		// Awake starts every row unselected.
		isSelect_ = false;
	}
	
	private IEnumerator CreateItem()
	{
		if(memberData_ != null)
		{
			labelMemberName_.text = memberData_.userName_;
			labelLastPlayTime_.text = CommonUtility.GetLastLoginTime(System.DateTime.Now, memberData_.lastAccess_);
			labelUnitLevel_.text = "Lv" + memberData_.unitLevel_;
			labelMercenaryLevel_.text = "傭兵団Lv" + memberData_.mercenaryLevel_;
			Dictionary<int, MasterUnitData> unitMasterList = MasterUnitData.Load();
			MasterUnitData unit = unitMasterList[memberData_.unitId_];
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
		if(memberData_ != null)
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
	
	public void SetData(API.GuildMember _memberData)
	{
		memberData_ = _memberData;
		gameObject.SetActive(true);
		state_ = State.Init;
	}
	
	public void OnItemClick()
	{
		if(isSelectMode_)
		{
			// The toggle happens before the click delegate runs, so a handler reading isSelect_
			// sees the new value.
			isSelect_ = !isSelect_;
		}
		if(clickDeleaget_ != null && memberData_ != null)
		{
			clickDeleaget_(memberData_);
		}
	}

	public void OnItemDetailClick()
	{
		if(clickDetailDelegate_ != null && memberData_ != null)
		{
			clickDetailDelegate_(memberData_);
		}
	}
}
