/*
 * Sorts a player's equipped passive abilities and turns them into stat multipliers and triggered
 * effects for battle. SetPassiveAbility rebuilds everything from an ability slot. Always-on
 * passives go to usuallyList_ and are folded into the player, party and enemy PassiveParameter
 * sets, while the rest go to triggerList_. Battle code reads the multipliers through GetParam. It
 * reports HP changes and incoming attacks through OnChangeUnitHitPoint and
 * CheckPassiveCounterattack, which roll against trigger rates and fire abilities through
 * UsePassiveAbility. playerManager_ and cmpSquares_ must be assigned from outside before triggered
 * effects can be shown or ranged counters can find the attacker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Battle;

/// <summary>
/// パッシブ管理
/// </summary>
public class CmpPassiveManager : Singleton<CmpPassiveManager>
{
	/// <summary>
	/// UsePassiveAbility needs both of these to show an effect, and CheckPassiveCounterattack also
	/// needs cmpSquares_ for range checks; Delete clears them.
	/// </summary>
	[HideInInspector] public CmpPlayerManager playerManager_;
	[HideInInspector] public CmpSquares cmpSquares_;

	/// <summary>
	/// passiveList_ is the union of the other two lists. An always-on ability rejected by its
	/// equipment condition appears in none of them.
	/// </summary>
	List<PlayerAbility> passiveList_;						// パッシブリスト(全て)
	List<PlayerAbility> usuallyList_;						// パッシブリスト(常時)
	List<PlayerAbility> triggerList_;						// パッシブリスト(発動系)

	// 変動値
	PassiveParameter	playerParam_;	// 自分
	/// <summary>
	/// Like playerParam_ above, this starts neutral, with multipliers at 1 and bad-status values at
	/// 0, and only SetPassiveAbility changes it.
	/// </summary>
	PassiveParameter	partyParam_;	// 仲間
	PassiveParameter	enemyParam_;	// 敵

	/// <summary>
	/// No ability effect is ever written into defaultParam_, so it stays neutral.
	/// </summary>
	PassiveParameter	defaultParam_;	// デフォルト


	/// <summary>
	/// コンストラクタ相当
	/// </summary>
	public CmpPassiveManager()
	{
		passiveList_ = new List<PlayerAbility>();
		usuallyList_ = new List<PlayerAbility>();
		triggerList_ = new List<PlayerAbility>();

		playerParam_ = new PassiveParameter();
		partyParam_ = new PassiveParameter();
		enemyParam_ = new PassiveParameter();
		defaultParam_ = new PassiveParameter();
	}

	/// <summary>
	/// 変動値取得
	/// </summary>
	public PassiveParameter GetParam(CmpBattleUnitBase _unit = null)
	{
		// A null unit yields the neutral defaultParam_. The player's own unit gets playerParam_,
		// other party members get partyParam_, and every non-party unit gets enemyParam_.
		if(_unit != null)
		{
			if(_unit.unitType_ == CmpBattleUnitBase.UnitType.PARTY)
			{
				// 味方
				if(((CmpBattlePartyUnit) _unit).memberType == CmpBattlePartyUnit.MemberType.PLAYER)
				{
					// 自分
					return playerParam_;
				}
				else
				{
					return partyParam_;
				}
			}
			else
			{
				// 敵
				return enemyParam_;
			}
		}

		return defaultParam_;
	}

	/// <summary>
	/// 自分の変動値取得
	/// </summary>
	public PassiveParameter GetPlayerParam()
	{
		return playerParam_;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		Delete();
	}

	public void Delete()
	{
		playerManager_ = null;
		cmpSquares_ = null;
		Clear();
	}
	/// <summary>
	/// Empties and nulls the lists and destroys all four parameter sets. Until SetPassiveAbility
	/// recreates them, GetParam returns null, and CheckPassiveAreaScroll and
	/// CheckPassiveCounterattack see null lists and return early.
	/// </summary>
	private void Clear()
	{
		if (usuallyList_ != null)
		{
			usuallyList_.Clear();
			usuallyList_ = null;
		}

		if (triggerList_ != null)
		{
			triggerList_.Clear();
			triggerList_ = null;
		}

		if (passiveList_ != null)
		{
			passiveList_.Clear();
			passiveList_ = null;
		}

		if (playerParam_ != null)
		{
			playerParam_.Destroy();
			playerParam_ = null;
		}
		if (partyParam_ != null)
		{
			partyParam_.Destroy();
			partyParam_ = null;
		}
		if (enemyParam_ != null)
		{
			enemyParam_.Destroy();
			enemyParam_ = null;
		}
		if (defaultParam_ != null)
		{
			defaultParam_.Destroy();
			defaultParam_ = null;
		}
	}

	/// <summary>
	/// パッシブを設定
	/// </summary>
	public void SetPassiveAbility(AllInOneUnitData _playerUnitData, UnitPlayerAbilitySlot _slot)
	{
		// A null slot leaves the current lists and parameters untouched.
		if (_slot == null)		return;

		// クリア
		Clear();

		// Fresh lists and neutral parameters are built after Clear, so calling this again replaces
		// the previous slot's effects rather than stacking on them.
		passiveList_ = new List<PlayerAbility>();
		usuallyList_ = new List<PlayerAbility>();
		triggerList_ = new List<PlayerAbility>();

		playerParam_ = new PassiveParameter();
		partyParam_ = new PassiveParameter();
		enemyParam_ = new PassiveParameter();
		defaultParam_ = new PassiveParameter();

		// 実装されている武器制限をチェックする
		for (int num = 0; num < _slot.abilityCount_; ++num)
		{
			PlayerAbility ability = _slot.GetAbility(num);
			// Null entries, entries without data, and entries for which GetIsActive returns true
			// are left out of every list.
			if (ability == null)		continue;

			// 空白ポカしてた
			if (ability.data_ == null)	continue;

			// 装着
			if (ability.GetIsActive())	continue;

			if (ability.GetPassiveTrigger() != null)
			{
				// パッシブ確認用
				TraceLogUtility.Log("//////////// " + ability.GetPassiveTrigger().type_ + " " + ability.GetEffectType());
			}

			// Passives with no trigger, or with one of the two equipment triggers, count as
			// always-on. Any other trigger sends the ability to triggerList_, where it is checked
			// during battle.
			if (CheckUsually(ability))
			{
				// デメリットのみを持つパッシブは効果がでないようにする
				if (ability.data_.trigger_ != null)
				{
					PassiveTriggerData.TYPE trigger_type = ability.data_.trigger_.type_;

					// For FITMENT_NO_WEAPON the passive is dropped when there is no unit data or
					// equipment, or when the equipment's type category is 1. Equipment with no
					// type keeps the passive.
					if (trigger_type == PassiveTriggerData.TYPE.FITMENT_NO_WEAPON)
					{
						// 「武器装備時は発動しない」
						if (_playerUnitData != null && _playerUnitData.fitmentData_ != null)
						{
							MasterFitmentData fitmentData = _playerUnitData.fitmentData_;
							if (fitmentData.type_ != null)
							{
								if (fitmentData.type_.category_ == 1)
								{
									// 【構内装）武器の場合は、効果を受けないように
									continue;
								}
							}
						}
						else
						{
							// 装備が無い
							continue;
						}
					}
					else if (trigger_type == PassiveTriggerData.TYPE.FITMENT)
					{
						// 「指定の構内装（隊員カードに限る）装備時は発動する」
						if (_playerUnitData != null && _playerUnitData.fitmentData_ != null)
						{
							MasterFitmentData fitmentData = _playerUnitData.fitmentData_;
							if (fitmentData.type_ != null)
							{
								// For FITMENT only category 2 keeps the passive. Missing equipment
								// drops it, and equipment with no type keeps it.
								if (fitmentData.type_.category_ != 2)
								{
									// 自分用装備ではないので効果なし】
									continue;
								}
							}
						}
						else
						{
							// 装備が無い
							continue;
						}
					}
				}

				usuallyList_.Add(ability);
			}
			else
			{
				triggerList_.Add(ability);
			}

			passiveList_.Add(ability);
		}

		TraceLogUtility.Log("all=" + passiveList_.Count + " usually=" + usuallyList_.Count + " trigger=" + triggerList_.Count);

		// 常時のみ設定
		if (usuallyList_ != null)
		{
			for (int num = 0; num < usuallyList_.Count; ++num)
			{
				if (usuallyList_[num] == null)		continue;

				// Routing by ability type: SUPPORT_PARTY_NOT_USER changes only partyParam_,
				// SUPPORT changes both partyParam_ and playerParam_, OBSTRUCT changes only
				// enemyParam_, and every other type changes playerParam_.
				if (usuallyList_[num].data_.type_ == AbilityParam.ABILITY_TYPE.SUPPORT_PARTY_NOT_USER)
				{
					// 味方にのみ
					SetUsuallyParam(ref partyParam_, usuallyList_[num]);
				}
				else if (usuallyList_[num].data_.type_ == AbilityParam.ABILITY_TYPE.SUPPORT)
				{
					SetUsuallyParam(ref partyParam_, usuallyList_[num]);
					SetUsuallyParam(ref playerParam_, usuallyList_[num]);
				}
				else if(usuallyList_[num].data_.type_ == AbilityParam.ABILITY_TYPE.OBSTRUCT)
				{
					SetUsuallyParam(ref enemyParam_, usuallyList_[num]);
				}
				else
				{
					// 自分のみ
					SetUsuallyParam(ref playerParam_, usuallyList_[num]);
				}
			}
		}
	}

	/// <summary>
	/// 常時発動かを調べる
	/// </summary>
	private bool CheckUsually(PlayerAbility _ability)
	{
		if (_ability.data_.trigger_ == null)		return true;

		PassiveTriggerData.TYPE type = _ability.data_.trigger_.type_;
		if (type == PassiveTriggerData.TYPE.FITMENT_NO_WEAPON
		 || type == PassiveTriggerData.TYPE.FITMENT)
		{
			// 構内装共通条件
			return true;
		}

		return false;
	}

	/// <summary>
	/// 常時発動のステータス変化をパラメータへ反映する
	/// </summary>
	private void SetUsuallyParam(ref PassiveParameter _param, PlayerAbility _ability)
	{
		// Each stat entry adds param1_ - 1 to the running multiplier, so bonuses stack additively.
		// For example, two CHANGE_ATK entries of 1.2 and 1.1 take attack_ from 1.0 to 1.3, not
		// 1.32. A null addEffect_ changes nothing.
		AddEffectData[] datas = _ability.data_.addEffect_;
		if (datas == null)	return;

		for (int num = 0; num < datas.Length; ++num)
		{
			AddEffectData data = datas[num];

			switch (data.type_)
			{
			case AddEffectData.TYPE.CHANGE_HP:
				{
					float add = data.param1_ - 1.0f;

					_param.hitPoint_ += add;
					// The value is clamped at 0. For example, param1_ 0.2 applied twice to
					// hitPoint_ gives 1.0 - 0.8 - 0.8, which ends at 0 rather than -0.6.
					if (_param.hitPoint_ < 0)
					{
						_param.hitPoint_ = 0;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_ATK:
				{
					float add = data.param1_ - 1.0f;
					
					_param.attack_ += add;
					if (_param.attack_ < 0)
					{
						_param.attack_ = 0;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_DEF:
				{
					float add = data.param1_ - 1.0f;
					
					_param.deffence_ += add;
					if (_param.deffence_ < 0)
					{
						_param.deffence_ = 0;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_INT:
				{
					float add = data.param1_ - 1.0f;
					
					_param.intelligence_ += add;
					if (_param.intelligence_ < 0)
					{
						_param.intelligence_ = 0;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_HIT:
				{
					float add = data.param1_ - 1.0f;
					
					_param.hitrate_ += add;
					if (_param.hitrate_ < 0)
					{
						_param.hitrate_ = 0;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_EVA:
				{
					float add = data.param1_ - 1.0f;
					
					_param.evasion_ += add;
					if (_param.evasion_ < 0)
					{
						_param.evasion_ = 0;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_SPD_MOVE:
				{
					float add = data.param1_ - 1.0f;
					
					_param.moveSpeed_ += add;
					if (_param.moveSpeed_ < 0)
					{
						_param.moveSpeed_ = 0;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_SPD_ACTION:
				{
					float add = data.param1_ - 1.0f;
					
					_param.actionSpeed_ += add;
					if (_param.actionSpeed_ < 0)
					{
						_param.actionSpeed_ = 0;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_RATE_CRITICAL:
				// 未実装
				break;
			case AddEffectData.TYPE.CHANGE_SPD_COOLDOWN:
				{
					float add = data.param1_ - 1.0f;
					
					_param.coolTime_ += add;
					if (_param.coolTime_ < 0)
					{
						_param.coolTime_ = 0;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_MP_MAX:
				// 未実装
				break;
			case AddEffectData.TYPE.CHANGE_MP_USE:
				// 未実装
				break;
			case AddEffectData.TYPE.CHANGE_ATTDEF_1:
			case AddEffectData.TYPE.CHANGE_ATTDEF_2:
			case AddEffectData.TYPE.CHANGE_ATTDEF_3:
			case AddEffectData.TYPE.CHANGE_ATTDEF_4:
			case AddEffectData.TYPE.CHANGE_ATTDEF_5:
			case AddEffectData.TYPE.CHANGE_ATTDEF_6:
			case AddEffectData.TYPE.CHANGE_ATTDEF_7:
				{
					// ATTDEF entries use the same param1_ - 1 step on the attDef_ slot chosen by
					// GetATTStatusIndex, but with no lower clamp.
					int index = GetATTStatusIndex(data.type_);
					float add = data.param1_ - 1.0f;

					_param.attDef_[index] += add;
				}
				break;
			case AddEffectData.TYPE.CHANGE_BADDEF_1:
			case AddEffectData.TYPE.CHANGE_BADDEF_2:
			case AddEffectData.TYPE.CHANGE_BADDEF_3:
			case AddEffectData.TYPE.CHANGE_BADDEF_4:
			case AddEffectData.TYPE.CHANGE_BADDEF_5:
			case AddEffectData.TYPE.CHANGE_BADDEF_6:
			case AddEffectData.TYPE.CHANGE_BADDEF_7:
			case AddEffectData.TYPE.CHANGE_BADDEF_8:
			case AddEffectData.TYPE.CHANGE_BADDEF_9:
				{
					int index = GetBADStatusIndex(data.type_);
					// BADDEF entries add param1_ unchanged, because baddef_ slots start at 0
					// rather than 1; two entries of 0.3 give 0.6.
					float add = data.param1_;
					
					_param.baddef_[index] += add;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Maps the seven attribute-defence effect types to attDef_ slots 0 to 6, and any other type to
	/// -1.
	/// </summary>
	public static int GetATTStatusIndex(AddEffectData.TYPE _ddType)
	{
		int index = -1;
		
		switch(_ddType)
		{
		case AddEffectData.TYPE.CHANGE_ATTDEF_1:	index = 0;		break;
		case AddEffectData.TYPE.CHANGE_ATTDEF_2:	index = 1;		break;
		case AddEffectData.TYPE.CHANGE_ATTDEF_3:	index = 2;		break;
		case AddEffectData.TYPE.CHANGE_ATTDEF_4:	index = 3;		break;
		case AddEffectData.TYPE.CHANGE_ATTDEF_5:	index = 4;		break;
		case AddEffectData.TYPE.CHANGE_ATTDEF_6:	index = 5;		break;
		case AddEffectData.TYPE.CHANGE_ATTDEF_7:	index = 6;		break;
		}
		
		return index;
	}

	/// <summary>
	/// Maps the nine bad-status-defence effect types to baddef_ slots 0 to 8, and any other type to
	/// -1.
	/// </summary>
	public static int GetBADStatusIndex(AddEffectData.TYPE _ddType)
	{
		int index = -1;
		
		switch(_ddType)
		{
		case AddEffectData.TYPE.CHANGE_BADDEF_1:	index = 0;		break;
		case AddEffectData.TYPE.CHANGE_BADDEF_2:	index = 1;		break;
		case AddEffectData.TYPE.CHANGE_BADDEF_3:	index = 2;		break;
		case AddEffectData.TYPE.CHANGE_BADDEF_4:	index = 3;		break;
		case AddEffectData.TYPE.CHANGE_BADDEF_5:	index = 4;		break;
		case AddEffectData.TYPE.CHANGE_BADDEF_6:	index = 5;		break;
		case AddEffectData.TYPE.CHANGE_BADDEF_7:	index = 6;		break;
		case AddEffectData.TYPE.CHANGE_BADDEF_8:	index = 7;		break;
		case AddEffectData.TYPE.CHANGE_BADDEF_9:	index = 8;		break;
		}
		
		return index;
	}

	/// <summary>
	/// Maps status-effect types onto the same slots 0 to 8. For example, BAD_POISON in BadDef2
	/// reads the slot that CHANGE_BADDEF_1 filled. Other types give -1.
	/// </summary>
	public static int GetBADStatusIndex2(AddEffectData.TYPE _type)
	{
		int index = -1;
		
		switch(_type)
		{
		case AddEffectData.TYPE.BAD_POISON:			index = 0;		break;
		case AddEffectData.TYPE.BAD_SLEEP:			index = 1;		break;
		case AddEffectData.TYPE.BAD_PARALYSIS:		index = 2;		break;
		case AddEffectData.TYPE.BAD_SWOON:			index = 3;		break;
		case AddEffectData.TYPE.BAD_CONFUSION:		index = 4;		break;
		case AddEffectData.TYPE.BAD_SILENCE:		index = 5;		break;
		case AddEffectData.TYPE.BAD_SEALED:			index = 6;		break;
		case AddEffectData.TYPE.BAD_RESTRAINT:		index = 7;		break;
		case AddEffectData.TYPE.BAD2_RESILIENCE:	index = 8;		break;
			
		}
		
		return index;
	}

	/// <summary>
	/// ユニットが体力を増減した際のパッシブチェック
	/// </summary>
	public bool OnChangeUnitHitPoint(CmpBattleUnitBase _unit, float _hitpointRate)
	{
		TraceLogUtility.Log("" + _unit.status_.name + " : " + _hitpointRate + " " + triggerList_.Count);

		// Only the player's own unit is checked; party members and enemies always return false.
		bool checkRecovery = false;

		if (_unit.unitType_ == CmpBattleUnitBase.UnitType.PARTY)
		{
			if (((CmpBattlePartyUnit)_unit).memberType == CmpBattlePartyUnit.MemberType.PLAYER)
			{
				// プレイヤー
				if (triggerList_ != null)
				{
					foreach (PlayerAbility ability in triggerList_)
					{
						if (ability == null)		continue;

						PassiveTriggerData trigger = ability.GetPassiveTrigger();
						if (trigger == null)		continue;

						if (trigger.type_ == PassiveTriggerData.TYPE.HP_DOWN1)
						{
							// param1_ is a percentage threshold: 30 gives 0.3, so an HP rate of
							// 0.25 qualifies. The ability must also pass CheckPassiveLimit, and
							// rate_ is then the percent chance, rolled as a float from 0 to 100.
							float per1 = trigger.param1_ / 100.0f;

							if (ability.CheckPassiveLimit() && _hitpointRate <= per1 && UnityEngine.Random.Range(0.0f, 100.0f) <= trigger.rate_)
							{
								UsePassiveAbility(_unit, ability);

								// The return value tells the caller that at least one fired
								// ability was HEAL_HP_USER.
								if (ability.data_.type_ == AbilityParam.ABILITY_TYPE.HEAL_HP_USER)
								{
									checkRecovery = true;
								}
							}
						}
					}
				}
			}
		}

		return checkRecovery;
	}

	private void UsePassiveAbility(CmpBattleUnitBase _targetUnit, PlayerAbility _ability)
	{
		// UsePassive is called before the display checks, so the use is recorded even when
		// playerManager_ or cmpSquares_ is unset or the target's square is not found.
		if (_ability == null || _targetUnit == null)		return;

		_ability.UsePassive();

		// ここまでの情報でパッシブを再生

		if (playerManager_ != null && cmpSquares_ != null)
		{
			// The effect call receives lists holding just one square and one unit, both the
			// target's.
			ArrayList squareStayInfoList = new ArrayList();
			ArrayList unitList = new ArrayList();

			SquareStayInfo info = cmpSquares_.GetSquareInfo(_targetUnit.currentPos_);
			if (info != null)
			{
				squareStayInfoList.Add(info);
				unitList.Add(_targetUnit);
				
				playerManager_.CreatePlayerAbilityEffect(_ability, squareStayInfoList, unitList);
			}
		}
	}

	/// <summary>
	/// エリア移動を持つかチェック
	/// </summary>
	public bool CheckPassiveAreaScroll()
	{
		if (usuallyList_ != null)
		{
			foreach (PlayerAbility ability in usuallyList_)
			{
				if (ability == null)		continue;

				if (ability.data_ != null && ability.data_.type_ == AbilityParam.ABILITY_TYPE.AREA_SCROLL)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// 反撃チェック
	/// </summary>
	public void CheckPassiveCounterattack(CmpBattleUnitBase _target, CmpBattleUnitBase _useUnit, AbilityBase _ability)
	{
		if (triggerList_ == null)		return;
		if (_target == null || _useUnit == null || _ability == null)		return;

		// Only ATTACK abilities can provoke a counter, and only when the player's own unit is hit
		// by a unit of a different type.
		if (_ability.effectType_ != AbilityParam.ABILITY_TYPE.ATTACK)
		{
			// 攻撃能力以外は確認しない
			return;
		}

		if (_target.unitType_ == CmpBattleUnitBase.UnitType.PARTY)
		{
			// 仲間の対応
			if (_useUnit.unitType_ != _target.unitType_ && ((CmpBattlePartyUnit) _target).memberType == CmpBattlePartyUnit.MemberType.PLAYER)
			{
				// プレイヤー
				if (triggerList_ != null)
				{
					foreach (PlayerAbility ability in triggerList_)
					{
						if (ability == null)		continue;

						PassiveTriggerData passiveTrigger = ability.GetPassiveTrigger();
						if (passiveTrigger == null)		continue;

						if (passiveTrigger.type_ == PassiveTriggerData.TYPE.DAMAGE)
						{
							// ダメージを受ける
							int per = passiveTrigger.rate_;

							// param1_ holds a CounterAttackType number: 1 for physical, 2 for
							// magic, 3 for all.
							CounterAttackType counterType = (CounterAttackType) ((int) passiveTrigger.param1_);

							int[][] rangeArray = ability.abilityRange_;
							if (rangeArray == null)		continue;

							// Random.Range(1, 101) gives an integer from 1 to 100, so rate_ 30
							// fires about 30% of the time. The roll happens before the
							// physical/magic filter.
							if (UnityEngine.Random.Range(1, 101) <= per)
							{
								bool checkIsMagic = false;

								// A value outside 1 to 3 matches no branch, so the counter never
								// fires.
								if (counterType == CounterAttackType.All)
								{
									checkIsMagic = true;
								}
								else if (counterType == CounterAttackType.Physical)
								{
									if (_ability.GetIsMagic() == false)
									{
										checkIsMagic = true;
									}
								}
								else if (counterType == CounterAttackType.Magic)
								{
									if (_ability.GetIsMagic())
									{
										checkIsMagic = true;
									}
								}

								if (checkIsMagic)
								{
									// ここから発動判定
									bool isHit = false;

									// SELF-range counters always fire. Other counters need the
									// attacker to stand on one of the range offsets from the
									// target; for example, a target at (3,4) with offset (1,0)
									// checks square (4,4).
									if (ability.data_.range_ == AbilityParam.ABILITY_RANGE.SELF)
									{
										isHit = true;
									}
									else
									{
										if (cmpSquares_ != null)
										{
											SquaresPosition pos = new SquaresPosition();

											foreach (int[] rangePos in rangeArray)
											{
												if (rangePos == null)		continue;

												int x = _target.currentPos_.x + rangePos[0];
												int y = _target.currentPos_.y + rangePos[1];

												// pos is a single reused object, reset for each
												// offset before the lookup.
												pos.SetXY(x, y);

												SquareStayInfo info = cmpSquares_.GetSquareInfo(pos);
												if (info == null)		continue;

												if (info.currentUnit_ != null && info.currentUnit_.Equals(_useUnit))
												{
													isHit = true;
													break;
												}
											}
										}
									}

									if (isHit)
									{
										// The counter's effect is aimed at the attacker, not the
										// defender.
										UsePassiveAbility(_useUnit, ability);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The values match the numbers stored in a DAMAGE trigger's param1_.
	/// </summary>
	public enum CounterAttackType
	{
		Physical = 1,		// 物理
		Magic = 2,			// 魔法
		All = 3,			// 全て
	}
}
