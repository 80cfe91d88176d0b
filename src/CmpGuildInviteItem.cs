/*
 * Shows one user in a guild invite list. SetData stores the user, activates the object and sets
 * Init, and the next Update starts CreateItem once, moving to Setting. CreateItem fills the
 * labels, waits for the unit icon to load asynchronously, then enters View; null data leads to
 * Gone, which deactivates the object on the following frame. OnClickDetail loads the unit option
 * asset and then the unit asset, and opens an info window under the given parent or "UI Root".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpGuildInviteItem : MonoBehaviour
{
	/// <summary>
	/// Resource path used to load this row's prefab.
	/// </summary>
	public static readonly string PrefabPath = "Prefabs/Guild/ListItem/GuildInviteItem";

	public delegate void OnItemClickDelegate(API.FriendData _inviteUserData);
	public OnItemClickDelegate clickDeleaget_;

	private enum State
	{
		Idle,
		Init,
		Setting,
		View,
		Gone,
	}
	private State state_;
	
	public API.FriendData inviteUserData_;
	public UILabel labelInviteUserName_;
	public UILabel labelLastPlayTime_;
	public UILabel labelUnitLevel_;
	public UILabel labelMercenaryLevel_;
	public UI2DSprite imageUnit_;
	public GameObject prefabUnitInfoWindow_ = null;
	private GameObject parentUnitInfoWindow_ = null;

	void OnDestory()
	{
		clickDeleaget_ = null;
		inviteUserData_ = null;
		labelInviteUserName_ = null;
		labelLastPlayTime_ = null;
		labelUnitLevel_ = null;
		labelMercenaryLevel_ = null;
		imageUnit_ = null;
		prefabUnitInfoWindow_ = null;
		parentUnitInfoWindow_ = null;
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
			StartCoroutine(CreateItem());
			// Moving to Setting keeps the coroutine from starting again on the next frame.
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
		if(inviteUserData_ != null)
		{
			// 参加申請者名
			labelInviteUserName_.text = inviteUserData_.userName_;
			// 最終ログイン
			labelLastPlayTime_.text = CommonUtility.GetLastLoginTime(System.DateTime.Now, inviteUserData_.loginTime_);
			// プレイヤーレベル : lv〇〇
			labelUnitLevel_.text = "Lv" + inviteUserData_.lv_;
			// 傭兵団レベル : 傭兵団Lv〇〇
			labelMercenaryLevel_.text = "傭兵団Lv" + inviteUserData_.userLv_;
			Dictionary<int, MasterUnitData> unitMasterList = MasterUnitData.Load();
			// バディのマスターデータ(ちなみに参照対象は自分のunitId_では無く、相手のunitIdもOK)
			// バディのパートナー画像名
			MasterUnitData unit = unitMasterList[inviteUserData_.unitId_];
			string name = unit.imgName_;
			bool res = false;
			// The callback sets res, and the coroutine polls it once per frame until the icon is
			// assigned.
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
		// Waits one more frame before choosing View or Gone.
		yield return 0;
		if(inviteUserData_ != null)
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
	
	public void SetData(API.FriendData _userData, GameObject _parentUnitInfoWindow)
	{
		inviteUserData_ = _userData;
		parentUnitInfoWindow_ = _parentUnitInfoWindow;
		// Activated before Init is set so that Update runs and picks up the state.
		gameObject.SetActive(true);
		state_ = State.Init;
	}

	public void OnItemClick()
	{
		if(clickDeleaget_ != null && inviteUserData_ != null)
		{
			clickDeleaget_(inviteUserData_);
		}
	}

	public void OnClickDetail()
	{
		StartCoroutine(CreateUserDetail());
	}

	/// <summary>
	/// Runs two asynchronous loads in sequence, each polled once per frame through its own flag.
	/// The window is built inside the unit asset callback, after both assets are available.
	/// </summary>
	private IEnumerator CreateUserDetail()
	{
		// ユニットの正面画像を表示
		if(inviteUserData_ != null)
		{
			UnitOptionAsset unitOptionAsset_ = null;
			bool loadUnitOption = false;
			UnitOptionAsset.Load((UnitOptionAsset _data) => {
				unitOptionAsset_ = _data;
				loadUnitOption = true;
			}, true);
			while(!loadUnitOption)
			{
				yield return 0;
			}
			if(unitOptionAsset_ != null)
			{
				Dictionary<int, MasterUnitData> unitMasterList = MasterUnitData.Load();
				MasterUnitData unit = unitMasterList[inviteUserData_.unitId_];
				string name = unit.imgName_;
				bool loadUnitAsset = false;
				UnitAsset.Load(name, (UnitAsset _data) => {
					if(_data != null)
					{
						_data.ReadFrontSprite();
					}
					loadUnitAsset = true;
					// Falls back to "UI Root" when SetData was given no parent.
					GameObject parent = parentUnitInfoWindow_;
					if(parent == null)
					{
						parent = GameObject.Find("UI Root");
					}

					GameObject window = NGUITools.AddChild(parent, prefabUnitInfoWindow_) as GameObject;
					CmpUnitInfoWindow cmpWindow = window.GetComponent<CmpUnitInfoWindow>();
					cmpWindow.SetData(inviteUserData_.unit_, _data.GetFrontSprite(), unitOptionAsset_.GetUnitKoma(unit.rarity_), unitOptionAsset_.GetIcon(unit.unitType_));
					// The info window destroys itself when its delegate fires.
					cmpWindow.delegate_ = () => {
						Destroy(window);
					};
				});
				while(!loadUnitAsset)
				{
					yield return 0;
				}
			}
		}
		yield return 0;
	}
}
