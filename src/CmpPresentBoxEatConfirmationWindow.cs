/*
 * Shows a confirmation dialog for feeding (power mode) or dismantling selected present-box units.
 * It previews which units go, what the batch yields and what it costs in gold. SetData fills the
 * unit grid, merges each unit's dismantle materials into eatItem_, draws either power-type labels
 * or material icons, computes cost_ and shows warnings. TapYesButton later reads which item grid
 * is still active to choose between DismantlePresents and EatPresents; each runs a scene coroutine
 * and opens a result window from its callback. SetData must run before any tap, since it fills
 * cmpSceneMain_, cmpItem_ and cost_.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class CmpPresentBoxEatConfirmationWindow : CmpUIDialog
{
	public GameObject objErrorText1_;
	public GameObject objErrorText2_;
	public GameObject objErrorText3_;
	public GameObject objYesButton_;

	public UIScrollView unitScrollView_;
	public UIScrollView itemScrollView_;
	public GameObject prePresentIcon_;
	public GameObject prePresentPower_;

	public CmpPresentBoxSceneMain cmpSceneMain_;

	private int cost_;

	private CmpPresentItem[] cmpItem_;
	private List<EatGetItem> eatItem_;

	/// <summary>
	/// Set on the first Yes tap so repeated taps cannot start a second request; only SetData clears
	/// it.
	/// </summary>
	private bool isTapButton_;


	void Start()
	{

	}

	/// <summary>
	/// Wraps a single selected item in a one-element array and defers to the array overload.
	/// </summary>
	public void SetData(CmpPresentItem _item, bool _power, UnitOptionAsset _unitOptionAsset, UIAtlas _atlas)
    {
		CmpPresentItem[] items = new CmpPresentItem[1] { _item };
		SetData(items, _power, _unitOptionAsset, _atlas);
	}

	public void SetData(CmpPresentItem[] _items, bool _power, UnitOptionAsset _unitOptionAsset, UIAtlas _atlas)
    {
		isTapButton_ = false;
		cmpSceneMain_ = GameObject.Find("RootObject/Script").GetComponent<CmpPresentBoxSceneMain>();

		bool rarityFlag = false;
		for (int i = 0; i < _items.Length; i++)
        {
			MasterUnitData data = _items[i].masterUnitData();
			GameObject obj = NGUITools.AddChild(unitScrollView_.transform.FindChild("Grid").gameObject, prePresentIcon_);
			CmpPresentItemIcon icon = obj.GetComponent<CmpPresentItemIcon>();
			icon.SetUnitData(data, _items[i].typeSprite, _items[i].frontSprite, _items[i].pieceSprite);
			obj.GetComponent<CmpPresentItemIcon>().SetData(_items[i].icoSprite, data.name_, 113f, _items[i].presentData.color_);
			// Any unit of three stars or more turns on the rarity warning shown further down.
			if (data.rarity_ >= MasterUnitData.Rarity.THREE_STAR)
            {
				rarityFlag = true;
            }
		}
		unitScrollView_.ResetPosition();

		UIGrid parentGrid = null;
		// Power mode keeps PowerGrid and hides MaterialGrid; dismantle mode does the reverse and
		// rewrites the prompt and list title. TapYesButton tells the modes apart only by whether
		// MaterialGrid is active, so this hiding must stay.
		if (_power)
        {
			parentGrid = itemScrollView_.transform.FindChild("PowerGrid").GetComponent<UIGrid>();
			itemScrollView_.transform.FindChild("MaterialGrid").gameObject.SetActive(false);
        }
        else
        {
			parentGrid = itemScrollView_.transform.FindChild("MaterialGrid").GetComponent<UIGrid>();
			itemScrollView_.transform.FindChild("PowerGrid").gameObject.SetActive(false);
			windowUISprite_.transform.FindChild("Text").GetComponent<UILabel>().text = "これらのユニットを解体しますか?";
			windowUISprite_.transform.FindChild("ItemScrollView/GetItemWindow/TitleBG/Text").GetComponent<UILabel>().text = "獲得の可能性がある素材";
        }

		cost_ = 0;
		eatItem_ = new List<EatGetItem>();
		// The ratio comes from a game parameter chosen per mode and is cast to int before
		// multiplying, so a ratio of 1.5 on a price of 100 adds 100, not 150.
		float costRatio = 1f;
		if (_power)
        {
			costRatio = MasterGameParameter.GetParameter(GameParameter.CA_eating_cost);
        }
        else
        {
			costRatio = MasterGameParameter.GetParameter(GameParameter.CA_unit_dismantling_cost);
		}
		for (int i = 0; i < _items.Length; i++)
        {
			MasterUnitData data = _items[i].masterUnitData();

			// 合計コスト
			cost_ += data.price_ * (int)costRatio;

			// パワー
			if (data.dismantleData_ != null)
            {
				// A material compared with == against the list is added once as a new EatGetItem;
				// later repeats only raise that entry's eatNum_. Example: units yielding [A,B] and
				// [A] give A×2 and B×1.
				for (int j = 0; j < data.dismantleData_.Length; j++)
                {
					bool flag = false;
					for (int k = 0; k < eatItem_.Count; k++)
                    {
						// 食べる力がかぶっている
						if (data.dismantleData_[j].material_ == eatItem_[k].material_)
                        {
							flag = true;
							eatItem_[k].eatNum_ += 1;
                        }
                    }
					if (!flag)
                    {
						eatItem_.Add(new EatGetItem(data.dismantleData_[j].material_, 1));
					}
				}
			}
		}

		// itemDic starts with every power type false, and a type's label is added only by the
		// first aggregated material with a positive value for it, so no type is listed twice.
		if (_power)
        {
			MasterMaterialData.LoadTable();
			Dictionary<int, bool> itemDic = new Dictionary<int, bool>();
			foreach (int type in MasterMaterialData.TABLE_POWER.Keys)
            {
				itemDic[type] = false;
			}
			for (int i = 0; i < eatItem_.Count; i++)
            {
				foreach (int type in MasterMaterialData.TABLE_POWER.Keys)
                {
					if (!eatItem_[i].material_.power_.ContainsKey(type))
					{
						continue;
					}
					if ((eatItem_[i].material_.power_[type] > 0) && (!itemDic[type]))
					{
						GameObject obj = NGUITools.AddChild(parentGrid.gameObject, prePresentPower_);
						UILabel label = obj.GetComponent<UILabel>();
						label.text = MasterMaterialData.TABLE_POWER[type];
						obj.transform.localPosition = new Vector3(0, -eatItem_.Count);
						itemDic[type] = true;
					}
				}
            }
        }
        else
        {
			// Dismantle mode shows one icon per distinct material, with its atlas sprite and name.
			for (int i = 0; i < eatItem_.Count; i++)
			{
				GameObject obj = NGUITools.AddChild(parentGrid.gameObject, prePresentIcon_);
				CmpPresentItemIcon icon = obj.GetComponent<CmpPresentItemIcon>();
				icon.SetItemData(_atlas, eatItem_[i].material_.iconPartsName_);
				icon.SetData(null, eatItem_[i].material_.name_, 113f);
			}
		}
		// Lays out the chosen grid now, and again in the open-finish callback below once the
		// window is at full scale.
		parentGrid.Reposition();
		itemScrollView_.ResetPosition();

		windowUISprite_.transform.FindChild("Cost/Value").GetComponent<UILabel>().text = cost_.ToString();

		if (rarityFlag)
        {
			objErrorText1_.SetActive(true);
        }

		TraceLogUtility.Log(cost_ + string.Empty);
		// Not enough gold shows a warning with the mode's verb; TapYesButton repeats this
		// comparison before sending anything.
		if (cost_ > cmpSceneMain_.userData.money_)
        {
			objErrorText3_.SetActive(true);
			objErrorText3_.transform.FindChild("Label").GetComponent<UILabel>().text = "※" + (_power ? "食べる" : "解体する") + "のに必要なゴルドが不足しています";
        }

		openFinishDelegate_ = delegate
		{
			windowUISprite_.transform.localScale = new Vector3(1, 1, 1);
			parentGrid.Reposition();
			unitScrollView_.ResetPosition();
			itemScrollView_.ResetPosition();
		};

		// Kept for TapYesButton, which sends these items' present ids, and for the result
		// callbacks, which match failed ids back to these items.
		cmpItem_ = _items;
	}

	public void TapCloseButton()
	{
		closeFinishDelegate_ = delegate
		{
			Destroy(gameObject);
		};
		Close();
	}

	/// <summary>
	/// Only the first tap acts. If cost_ exceeds the current gold, the scene's gold-shortage window
	/// opens and this dialog closes without a request.
	/// </summary>
	public void TapYesButton()
	{
		if (!isTapButton_)
        {
			isTapButton_ = true;
			if (cost_ > cmpSceneMain_.userData.money_)
			{
				// お金が足りない
				cmpSceneMain_.OpenGoldLackWindow(cost_);
				TapCloseButton();
			}
			else
			{
				int[] ids = new int[cmpItem_.Length];
				for (int i = 0; i < ids.Length; i++)
				{
					ids[i] = cmpItem_[i].presentData.id_;
				}
				// MaterialGrid is left active only by dismantle-mode SetData.
				if (itemScrollView_.transform.FindChild("MaterialGrid").gameObject.activeSelf)
				{
					// 解体
					DismantlePresents(ids);
				}
				else
				{
					// 食べる
					EatPresents(ids);
				}
			}
		}
	}

	/// <summary>
	/// Starts the scene's dismantle coroutine; its callback picks a result window and then closes
	/// this dialog in both branches.
	/// </summary>
	void DismantlePresents(int[] _ids)
    {
		StartCoroutine(cmpSceneMain_._DismantlePresents(delegate (int[] _successIds, int[] _failureIds, Dictionary<int, int> _power, int _cost, AllInOneUnitData _playerUnit, UnitAsset _asset, int[] _abilityIds, UIAtlas _atlas)
		{
			// An empty, non-null success list opens a plain "nothing dismantled" result; a null
			// list falls to the other branch.
			if ((_successIds != null) && (_successIds.Length == 0))
			{
				GameObject noCardWindow = NGUITools.AddChild(GameObject.Find("UI Root"), Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/PresentBox/PresentBoxResultWindow"));
				CmpPresentBoxResultWindow resultWindow = noCardWindow.GetComponent<CmpPresentBoxResultWindow>();
				resultWindow.SetText("リザルト", "解体できるユニットは\nいませんでした", string.Empty, string.Empty);
				resultWindow.Open();
			}
			else
			{
				Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.UNIT_EAT), 1.0f);

				// 期限切れフラグ
				bool getOverFlag = false;
				bool timeOverFlag = false;
				// Each failed id matching a selected item sets timeOverFlag if that item's
				// timeLimit has passed, else getOverFlag; the material result window shows a
				// warning for each flag set.
				for (int i = 0; i < _failureIds.Length; i++)
				{
					for (int j = 0; j < cmpItem_.Length; j++)
					{
						if (_failureIds[i] != cmpItem_[j].presentData.id_)
                        {
							continue;
                        }
						if (cmpItem_[j].timeLimit < DateTime.Now)
                        {
							// 期限切れ
							timeOverFlag = true;
						}
                        else
                        {
							// 獲得したらアカン
							getOverFlag = true;
						}
					}
				}

				GameObject colorResultWindow = NGUITools.AddChild(GameObject.Find("UI Root"), Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/PresentBox/GetMaterialResultWindow"));
				CmpPresentBoxMaterialResultWindow cmpWindow = colorResultWindow.GetComponent<CmpPresentBoxMaterialResultWindow>();
				cmpWindow.SetData(_power, getOverFlag, timeOverFlag, _atlas);
				cmpWindow.Open();
			}
			TapCloseButton();
		}, _ids));
	}

	void EatPresents(int[] _ids)
	{
		StartCoroutine(cmpSceneMain_._EatPresents(delegate(int[] _successIds, int[] _failureIds, Dictionary<int, int> _power, int _cost, AllInOneUnitData _playerUnit, UnitAsset _asset, int[] _abilityIds, UIAtlas _atlas)
          {
			  // Ability ids not in the master table leave a null slot in the array.
			  MasterPartyAbilityData[] abilities = new MasterPartyAbilityData[_abilityIds.Length];
			  Dictionary<int, MasterPartyAbilityData> abilityData = MasterPartyAbilityData.Load();
			  for(int i = 0;i < abilities.Length;i++)
              {
				  if(abilityData.ContainsKey(_abilityIds[i]))
                  {
					  abilities[i] = abilityData[_abilityIds[i]];
                  }
              }

			 // With no successes this dialog is destroyed at once, without a close animation.
			 if (_successIds.Length == 0)
			  {
				  GameObject noCardWindow = NGUITools.AddChild(GameObject.Find("UI Root"), Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/PresentBox/PresentBoxResultWindow"));
				  CmpPresentBoxResultWindow resultWindow = noCardWindow.GetComponent<CmpPresentBoxResultWindow>();
				  resultWindow.SetText("リザルト", "食べられるユニットは\nいませんでした", string.Empty, string.Empty);
				  resultWindow.Open();
				  Destroy(gameObject);
			  }
			  else
			  {
				  Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.UNIT_EAT), 1.0f);

				  // 期限切れフラグ
				  bool timeFlag = false;
				  for (int i = 0; i < _failureIds.Length; i++)
				  {
					  for (int j = 0; j < cmpItem_.Length; j++)
					  {
						  if (_failureIds[i] != cmpItem_[j].presentData.id_)
						  {
							  continue;
						  }
						  // Expiry here is tested on presentData.dateTime_limit_, while the
						  // dismantle path uses timeLimit.
						  if (cmpItem_[j].presentData.dateTime_limit_ < DateTime.Now)
						  {
							  // 期限切れ
							  timeFlag = true;
						  }
					  }
				  }

				  // The eat result window is built only after this dialog's close finishes, using
				  // the scene's abilityIconAsset and myPower with the returned power map.
				  closeFinishDelegate_ = delegate
				  {
					  GameObject powerResultWindow = NGUITools.AddChild(GameObject.Find("UI Root"), Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/PresentBox/EatResultWindow"));
					  CmpPresentBoxEatResultWindow cmpWindow = powerResultWindow.GetComponent<CmpPresentBoxEatResultWindow>();
					  cmpWindow.SetData(abilities, cmpSceneMain_.abilityIconAsset, cmpSceneMain_.myPower, _power);
					  cmpWindow.Open();

					  if (timeFlag)
					  {
						  // 期限切れ
						  cmpWindow.objErrorText_.SetActive(true);
					  }
					  Destroy(gameObject);
				  };
				  Close();
			  }
		  }, _ids));
    }

	/// <summary>
	/// Pairs a material with how many selected units' dismantle data list it.
	/// </summary>
	class EatGetItem
    {
		public EatGetItem(MasterMaterialData _material, int _num)
        {
			material_ = _material;
			eatNum_ = _num;
		}

		public MasterMaterialData material_ { get; set; }
		public int eatNum_ { get; set; }
    }
}
