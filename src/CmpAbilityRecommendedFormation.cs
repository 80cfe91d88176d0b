/*
 * Fills a 10-slot ability formation automatically and saves it. TapRecommendedFormation fetches
 * the owned abilities, drops those with USED status, clears the slots and runs a state machine. If
 * a CmpAbilityFormationSceneMain parent exists, it then sends the chosen ids for that scene's
 * current group to the server and refreshes the scene. The state machine walks the State values in
 * order, and each state places the best remaining ability of one category, judged by highest power
 * or lowest MP. Abilities already placed are skipped, and the walk stops when all 10 slots are
 * full or End is reached.
 */
using UnityEngine;
using System.Collections;

public class CmpAbilityRecommendedFormation : MonoBehaviour
{
	//0=攻撃・パワー
	//1=攻撃・MP
	//2=サポート・パワー
	//3=回復・パワー
	//4=障害・パワー
	//5=パッシブ・パワー
	//6=Allスペシャル・パワー
	//7=All攻撃・パワー
	//8=All回復・パワー
	//9=Allサポート・パワー
	//10=All障害・パワー
	//11=Allパッシブ・パワー

	private enum State
	{
		/// <summary>
		/// The declaration order is the fill order: ExeRecommendedFormation advances state_ with ++
		/// and stops at End.
		/// </summary>
		Attack_power,
		Attack_lowMp,
		Support_power,
		Heal_power,
		Obstruct_power,
		Passive_power,
		All_Special_Power,
		All_Attack_Power,
		All_Heal_Power,
		All_Support_power,
		All_Obstruct_power,
		All_Passice_power,
		End,
	}
	/// <summary>
	/// Power picks the highest power_; LowMp picks the lowest mp_.
	/// </summary>
	private enum SortTag
	{
		Power,
		LowMp,
	}
	/// <summary>
	/// Ten slots filled front to back by SetFormation; null marks an empty slot.
	/// </summary>
	private AllInOnePartyAbilityData[] abilities_;
	/// <summary>
	/// The candidate pool: every owned ability whose status is not USED.
	/// </summary>
	private AllInOnePartyAbilityData[] abilityList_;
	/// <summary>
	/// The scene found at "RootObject/Script"; its loading dialog is shown here and dismissed in
	/// the server callbacks.
	/// </summary>
	private CmpBaseScene cmpBase_;

	private State state_;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void TapRecommendedFormation()
	{
		// 戻り先がコイツ
		GameObject go = GameObject.Find("RootObject/Script");
		cmpBase_ = go.GetComponent<CmpBaseScene>();

		cmpBase_.ShowLoadingDialog();

		Singleton<API.Connector>.instance.GetAbilities_server(delegate(API.Response _res)
		{
			if (_res.isSuccess())
			{
				AllInOnePartyAbilityData[] allAbility = AllInOnePartyAbilityData.Parse(_res.ReadAbilities(true));
				System.Collections.ArrayList temp = new System.Collections.ArrayList();
				for (int i = 0; i < allAbility.Length; i++)
				{
					if (allAbility[i].status_ != AbilityParam.ABILITY_STATUS.USED)
					{
						temp.Add(allAbility[i]);
					}
				}
				abilityList_ = CommonUtility.ListToArray<AllInOnePartyAbilityData>(temp);
				temp.Clear();
				temp = null;

				// Allocated once and cleared on every tap, so a repeated tap starts from empty
				// slots.
				if(abilities_ == null)
				{
					abilities_ = new AllInOnePartyAbilityData[10];
				}
				for (int i = 0; i < abilities_.Length;i++)
				{
					abilities_[i] = null;
				}

				StartRecommendedFormation();
				CmpAbilityFormationSceneMain cmpMain = GetComponentInParent<CmpAbilityFormationSceneMain> ();
				int nowGroup = 0;
				if (cmpMain != null)
				{
					System.Collections.ArrayList setAbilityId = new System.Collections.ArrayList();
					// Only filled slots are sent, so fewer than 10 ids go out when the pool was
					// small.
					for (int i = 0; i < abilities_.Length; i++)
					{
						if(abilities_[i] != null)
						{
							setAbilityId.Add(abilities_[i].master_.id_);
						}
					}
					nowGroup = cmpMain.nowDrawAbility;
					Singleton<API.Connector>.instance.SetHuntingAbility_server(delegate(API.Response _res2)
					{
								// The loading dialog is dismissed before the result is checked, so
								// it closes on success and on failure.
								cmpBase_.DismissLoadingDialgog(null);

								if (_res2.isSuccess())
								{
									cmpMain.SetAbilityPartyNumber();
									StartCoroutine(cmpMain.DeleteItem());
								}
								else
								{
									TraceLogUtility.Log("SetHunitngAbility: error");

									Singleton<API.Connector>.instance.LaunchError(_res2, UnityEngine.GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
											{
												if (_type == Dialog.DialogButtonType.Positive)
												{
													// A retry reruns the whole tap, including the
													// ability fetch and the formation build.
													TapRecommendedFormation();
												}
											}
									);
								}
							}
					,nowGroup, CommonUtility.ListToArray<int>(setAbilityId));
				}
			}
			else
			{
				cmpBase_.DismissLoadingDialgog(null);
				TraceLogUtility.Log("GetHunitngAbility: error");

				Singleton<API.Connector>.instance.LaunchError(_res, UnityEngine.GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
						{
				if (_type == Dialog.DialogButtonType.Positive)
				{
					// A retry after a fetch failure also restarts from the fetch.
					TapRecommendedFormation();
				}
			}
				);
			}
		}
		);
	}

	private void StartRecommendedFormation()
	{
		state_ = State.Attack_power;
		ExeRecommendedFormation();
	}

	private void ExeRecommendedFormation()
	{
		bool _exit = false;

		// Each pass runs one state and then advances. States up to Obstruct_power place at most
		// one ability each. Passive_power places up to five, and the All states place until no
		// candidate is left or the slots are full.
		do
		{
			AllInOnePartyAbilityData nowData = null;
			TraceLogUtility.Log("loop");

			switch (state_)
			{
			case State.Attack_power:
				nowData = SearchTagList(SearchTypeList(AbilityParam.ABILITY_CATEGORY.ATTACK, true), SortTag.Power);
				if(nowData != null)
				{
					SetFormation(nowData);
				}
				break;
			case State.Attack_lowMp:
				nowData = SearchTagList(SearchTypeList(AbilityParam.ABILITY_CATEGORY.ATTACK, true), SortTag.LowMp);
				if (nowData != null)
				{
					SetFormation(nowData);
				}
				break;
			case State.Support_power:
				nowData = SearchTagList(SearchTypeList(AbilityParam.ABILITY_CATEGORY.SUPPORT, true), SortTag.Power);
				if (nowData != null)
				{
					SetFormation(nowData);
				}
				break;
			case State.Heal_power:
				nowData = SearchTagList(SearchTypeList(AbilityParam.ABILITY_CATEGORY.HEAL, true), SortTag.Power);
				if (nowData != null)
				{
					SetFormation(nowData);
				}
				break;
			case State.Obstruct_power:
				nowData = SearchTagList(SearchTypeList(AbilityParam.ABILITY_CATEGORY.OBSTRUCT, true), SortTag.Power);
				if (nowData != null)
				{
					SetFormation(nowData);
				}
				break;
			case State.Passive_power:
				// Passing false makes SearchTypeList ignore the category and return every inactive
				// ability, so up to five of them go in by power.
				for (int i = 0; i < 5; i++)
				{
					nowData = SearchTagList(SearchTypeList(AbilityParam.ABILITY_CATEGORY.PASSIVE, false), SortTag.Power);
					if (nowData == null)
					{
						break;
					}
					if(SetFormation(nowData) == false)
					{
						break;
					}
				}
				break;
			case State.All_Special_Power:
				// Ends when ExclusionList leaves no unplaced candidate or when SetFormation
				// reports that all slots are full.
				while (true)
				{
					nowData = SearchTagList(SearchTypeList(AbilityParam.ABILITY_CATEGORY.SPECIAL, true), SortTag.Power);
					if (nowData == null)
					{
						break;
					}
					if (SetFormation(nowData) == false)
					{
						break;
					}
				}
				break;
			case State.All_Attack_Power:
				while (true)
				{
					nowData = SearchTagList(SearchTypeList(AbilityParam.ABILITY_CATEGORY.ATTACK, true), SortTag.Power);
					if (nowData == null)
					{
						break;
					}
					if(SetFormation(nowData) == false)
					{
						break;
					}
				}
				break;
			case State.All_Heal_Power:
				while (true)
				{
					nowData = SearchTagList(SearchTypeList(AbilityParam.ABILITY_CATEGORY.HEAL, true), SortTag.Power);
					if (nowData == null)
					{
						break;
					}
					if (SetFormation(nowData) == false)
					{
						break;
					}
				}
				break;
			case State.All_Support_power:
				while (true)
				{
					nowData = SearchTagList(SearchTypeList(AbilityParam.ABILITY_CATEGORY.SUPPORT, true), SortTag.Power);
					if (nowData == null)
					{
						break;
					}
					if (SetFormation(nowData) == false)
					{
						break;
					}
				}
				break;
			case State.All_Obstruct_power:
				while (true)
				{
					nowData = SearchTagList(SearchTypeList(AbilityParam.ABILITY_CATEGORY.OBSTRUCT, true), SortTag.Power);
					if (nowData == null)
					{
						break;
					}
					if (SetFormation(nowData) == false)
					{
						break;
					}
				}
				break;
			case State.All_Passice_power:
				while (true)
				{
					nowData = SearchTagList(SearchTypeList(AbilityParam.ABILITY_CATEGORY.PASSIVE, true), SortTag.Power);
					if (nowData == null)
					{
						break;
					}
					if (SetFormation(nowData) == false)
					{
						break;
					}
				}
				break;
			}

			// The state advances before the exit check. For example, with only 3 abilities owned
			// the count never reaches 10, so the loop runs through all 12 states and exits at End.
			if (state_ != State.End)
			{
				state_++;
			}

			if (NumFormation() == 10 || state_ == State.End)
			{
				_exit = true;
			}
		}while (_exit == false);
	}

	/// <summary>
	/// Places the ability in the first empty slot; returns false only when all 10 slots are taken.
	/// </summary>
	private bool SetFormation(AllInOnePartyAbilityData _ability)
	{
		for (int i = 0; i < abilities_.Length; i++)
		{
			if(abilities_[i] == null)
			{
				TraceLogUtility.Log("set");
				abilities_[i] = _ability;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With _active true, both the category and isActive_ must match. With false, every inactive
	/// ability matches and _category appears only in the log line.
	/// </summary>
	private AllInOnePartyAbilityData[] SearchTypeList(AbilityParam.ABILITY_CATEGORY _category, bool _active)
	{
		System.Collections.ArrayList list = new System.Collections.ArrayList();

		for (int i = 0; i < abilityList_.Length; i++)
		{
			if (_active == false)
			{
				if (_active == abilityList_[i].master_.isActive_)
				{
					list.Add(abilityList_[i]);
				}
			}
			else
			{
				if (_category == abilityList_[i].master_.typeInfo_.category_ && _active == abilityList_[i].master_.isActive_)
				{
					list.Add(abilityList_[i]);
				}
			}
		}

		TraceLogUtility.Log(_category.ToString() + list.Count);

		return CommonUtility.ListToArray<AllInOnePartyAbilityData>(list);
	}

	/// <summary>
	/// Drops entries whose master id already sits in a slot. Matching is by master id, so two owned
	/// copies of the same master ability can never both be placed.
	/// </summary>
	private AllInOnePartyAbilityData[] ExclusionList(AllInOnePartyAbilityData[] _abilityList)
	{
		System.Collections.ArrayList list = new System.Collections.ArrayList();

		for (int i = 0; i < _abilityList.Length; i++)
		{
			bool find = false;

			for (int j = 0; j < abilities_.Length; j++)
			{
				if (abilities_[j] != null 
					&& _abilityList[i].master_.id_ == abilities_[j].master_.id_)
				{
					find = true;
				}
			}

			if (find == false)
			{
				list.Add(_abilityList[i]);
			}
		}

		return CommonUtility.ListToArray<AllInOnePartyAbilityData>(list);
	}

	/// <summary>
	/// Returns null when no unplaced candidate remains. The comparisons are strict, so ties keep
	/// the earliest entry; for example, powers [5, 8, 8] pick index 1.
	/// </summary>
	private AllInOnePartyAbilityData SearchTagList(AllInOnePartyAbilityData[] _searchList, SortTag _tag)
	{
		AllInOnePartyAbilityData[] tempAbilityList = ExclusionList(_searchList);

		AllInOnePartyAbilityData best = null;

		if (tempAbilityList.Length > 0)
		{
			best = tempAbilityList[0];

			for (int i = 0; i < tempAbilityList.Length; i++)
			{
				switch (_tag)
				{
				case SortTag.Power:
					best = (tempAbilityList[i].master_.power_ > best.master_.power_) ? tempAbilityList[i] : best;
					break;
				case SortTag.LowMp:
					best = (tempAbilityList[i].master_.mp_ < best.master_.mp_) ? tempAbilityList[i] : best;
					break;
				}
			}
		}
		return best;
	}

	/// <summary>
	/// Counts the filled slots; ExeRecommendedFormation stops once this reaches 10.
	/// </summary>
	private int NumFormation()
	{
		int num = 0;

		for (int i = 0; i < abilities_.Length;i++)
		{
			if (abilities_[i] != null)
			{
				num++;
			}
		}
		return num;
	}

}
