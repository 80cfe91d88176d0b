/*
 * Holds one enemy's master stats read from a JSON record, resolves its five ability ids into
 * action data, and writes the fields back out as JSON text. The JSON constructor reads the stats.
 * When the record carries a boss column, it also turns floor, enemy id and role into a
 * floor-specific key, and CreateEndlessDataId builds the same key straight from JSON.
 * SetActionMaster must run after that constructor because it reads the stored ability ids; after
 * that, ToJsonText reports the resolved action ids.
 */
using UnityEngine;
using System.Collections.Generic;

// 敵データ
public class MasterEnemyData
{
	public enum MasterParam
	{
		id,
		name,
		type,
		subspecies,
		gender,
		size,
		role,
		image_id,
		action_interval,
		luck,
		ai_action,
		ai_target,
		move_speed,
		attdef1,
		attdef2,
		attdef3,
		attdef4,
		attdef5,
		attdef6,
		attdef7,
		baddef1,
		baddef2,
		baddef3,
		baddef4,
		baddef5,
		baddef6,
		baddef7,
		baddef8,
		baddef9,
		hp,
		attack,
		defense,
		intelligence,
		evasion,
		hitrate,
		ability_attack,
		ability_cure,
		ability_obstruct,
		ability_support,
		ability_special,
	}
	public int id_;
	public string name_;
	public SpeciesData.SubSpecies subSpecies_;
	/// <summary>
	/// The raw id is kept so ToJsonText can write the subspecies back as the number it was read
	/// from.
	/// </summary>
	private int subSpeciesId_;
	public Dictionary<UnitParam.ATTRIBUTE, int> attribute_def_;	// 属性耐性
	public Dictionary<AddEffectData.TYPE, int> badStatus_def_;	// 状態異常耐性
	public string imgName_;
	public UnitParam.ENEMY_SIZE size_;
	public int action_interval_;
	public int move_speed_;
	public string ai_action_;
	public string ai_target_;
	public int hp_;
	public int atk_;
	public int def_;
	public int int_;
	public int eva_;
	public int hit_;
	public int luck_;
	public MasterUnitActionData[] action_;		// UnitParam.ENEMY_ACTION でアクセスする
	public UnitParam.UNIT_TYPE unitType_;
	public UnitParam.ENEMY_ROLE	role_;
	public UnitParam.GENDER gender_;
	/// <summary>
	/// Ability ids from the record. SetActionMaster looks them up, and ToJsonText falls back to
	/// them while no action is resolved.
	/// </summary>
	private int ability_attack_;
	private int ability_cure_;
	private int ability_obstruct_;
	private int ability_support_;
	private int ability_special_;

	// endless dungeon
	public string endlessDataId_;
	/// <summary>
	/// Read from the floor column for every JSON-built enemy, whether or not it has a boss column.
	/// </summary>
	public int endlessFloor_;

	// 初期化用
	public MasterEnemyData()
	{

	}

	public MasterEnemyData(JsonData _json)
	{
		id_ = _json.GetInt(MasterParam.id.ToString());
		name_ = _json.GetString(MasterParam.name.ToString());
		subSpeciesId_ = _json.GetInt(MasterParam.subspecies.ToString());
		// Resolved through the SpeciesData singleton, so that table must be reachable when enemies
		// are built.
		subSpecies_ = SpeciesData.GetInstance().GetSubSpecies(subSpeciesId_);
		attribute_def_ = new Dictionary<UnitParam.ATTRIBUTE, int>();
		// Columns attdef1 to attdef7 each fill one attribute resistance, keyed through
		// MasterUnitData.IntToAttribute; for example, attdef3 fills the key IntToAttribute(3).
		for(int i=1;i<=7;i++){
			attribute_def_[MasterUnitData.IntToAttribute(i)] = _json.GetInt("attdef" + i);
		}
		badStatus_def_ = new Dictionary<AddEffectData.TYPE, int>();
		// Likewise, baddef1 to baddef9 fill one status resistance each, keyed through
		// AddEffectData.IntToType.
		for(int i=1;i<=9;i++){
			badStatus_def_[AddEffectData.IntToType(i)] = _json.GetInt("baddef" + i);
		}
		imgName_ = _json.GetString(MasterParam.image_id.ToString());
		// Only a size of 1 means S; 0, 2 or any other value gives L.
		size_ = (_json.GetInt(MasterParam.size.ToString()) == 1) ? UnitParam.ENEMY_SIZE.S : UnitParam.ENEMY_SIZE.L;
		action_interval_ = _json.GetInt(MasterParam.action_interval.ToString());
		move_speed_ = _json.GetInt(MasterParam.move_speed.ToString());
		ai_action_ = _json.GetString(MasterParam.ai_action.ToString());
		ai_target_ = _json.GetString(MasterParam.ai_target.ToString());
		hp_ = _json.GetInt(MasterParam.hp.ToString());
		atk_ = _json.GetInt(MasterParam.attack.ToString());
		def_ = _json.GetInt(MasterParam.defense.ToString());
		int_ = _json.GetInt(MasterParam.intelligence.ToString());
		eva_ = _json.GetInt(MasterParam.evasion.ToString());
		hit_ = _json.GetInt(MasterParam.hitrate.ToString());
		luck_ = _json.GetInt(MasterParam.luck.ToString());
		ability_attack_ = _json.GetInt(MasterParam.ability_attack.ToString());
		ability_cure_ = _json.GetInt(MasterParam.ability_cure.ToString());
		ability_obstruct_ = _json.GetInt(MasterParam.ability_obstruct.ToString());
		ability_support_ = _json.GetInt(MasterParam.ability_support.ToString());
		ability_special_ = _json.GetInt(MasterParam.ability_special.ToString());
		unitType_ = MasterUnitData.IntToType(_json.GetInt(MasterParam.type.ToString()));
		// This role from the role column can be overwritten just below when a boss column exists.
		role_ = MasterUnitData.IntToEnemyRole(_json.GetInt(MasterParam.role.ToString()));
		gender_ = MasterUnitData.IntToGender(_json.GetInt(MasterParam.gender.ToString()));

		endlessFloor_ = _json.GetInt("floor");

		// The boss column overrides the role column: 1 makes the enemy a boss and any other value
		// a plain enemy. Only then is the endless id built, from the final role.
		if (_json.IsKey ("boss"))
		{
			if (_json.GetInt ("boss") == 1)
			{
				role_ = UnitParam.ENEMY_ROLE.BOSS;
			}else{
			    role_ = UnitParam.ENEMY_ROLE.DEFAULT;
			}

			// DB格納用のデータ
			endlessDataId_ = CreateEndlessDungeonDataID( endlessFloor_, id_, (int)role_ );

			TraceLogUtility.Log(">>>>endlessDataId_=" + endlessDataId_ );
		}
	}

	//===================================================================================
	// endless dungeon
	public static string CreateEndlessDataId( JsonData _json )
	{
		// Repeats the constructor's boss and key rules without building an enemy, so the two must
		// change together. With no boss column the result is an empty string.
		int id = _json.GetInt( "id" );
		int endlessFloor = _json.GetInt("floor");
		UnitParam.ENEMY_ROLE role = UnitParam.ENEMY_ROLE.DEFAULT;
		string endlessDataId = string.Empty;

		if (_json.IsKey ("boss"))
		{
			if (_json.GetInt ("boss") == 1)
			{
				role = UnitParam.ENEMY_ROLE.BOSS;
			}else{
				role = UnitParam.ENEMY_ROLE.DEFAULT;
			}
			endlessDataId = CreateEndlessDungeonDataID( endlessFloor, id, (int)role );
		}
		return endlessDataId;
	}


	// == 階層・敵ID・ボス区分から、その階層専用の敵データIDを返します。 ==
	public static string CreateEndlessDungeonDataID(int _floor, int _id, int _boss)
	{
		// Joins floor, enemy id and role number with underscores, so floor 3, id 1001 and role 1
		// give "3_1001_1".
		return string.Format ( "{0}_{1}_{2}", _floor, _id, _boss );
	}

	//===================================================================================

	// 行動データのセット
	public void SetActionMaster( Dictionary<int, MasterUnitActionData> _masterActionList ){
		// One slot per ENEMY_ACTION value, indexed by its int value. A fresh array replaces any
		// earlier one, so repeated calls start clean. An ability id missing from the list leaves
		// its slot null. The list itself must not be null.
		action_ = new MasterUnitActionData[System.Enum.GetValues(typeof(UnitParam.ENEMY_ACTION)).Length];
		if(_masterActionList.ContainsKey(ability_attack_)){
			action_[(int)UnitParam.ENEMY_ACTION.ATTACK] = _masterActionList[ability_attack_];
		}
		if(_masterActionList.ContainsKey(ability_cure_)){
			action_[(int)UnitParam.ENEMY_ACTION.CURE] = _masterActionList[ability_cure_];
		}
		if(_masterActionList.ContainsKey(ability_obstruct_)){
			action_[(int)UnitParam.ENEMY_ACTION.OBSTRUCT] = _masterActionList[ability_obstruct_];
		}
		if(_masterActionList.ContainsKey(ability_support_)){
			action_[(int)UnitParam.ENEMY_ACTION.SUPPORT] = _masterActionList[ability_support_];
		}
		if(_masterActionList.ContainsKey(ability_special_)){
			action_[(int)UnitParam.ENEMY_ACTION.SPECIAL] = _masterActionList[ability_special_];
		}
	}

	/// <summary>
	/// JSON形式に変換して、文字列で返す
	/// </summary>
	/// <returns>JSON形式の文字列</returns>
	public string ToJsonText()
	{
		// Builds only the comma-separated members, with no surrounding braces, so the caller must
		// wrap the text in braces to get a JSON object.
		string jsonText = string.Empty;

		jsonText += "\"" + MasterParam.id.ToString() 		+ "\":" + id_ + ",";
		jsonText += "\"" + MasterParam.name.ToString() 		+ "\":\"" + name_ + "\",";
		jsonText += "\"" + MasterParam.gender.ToString() 		+ "\":" + (int)gender_ + ",";
		jsonText += "\"" + MasterParam.subspecies.ToString() 	+ "\":" + subSpeciesId_ + ",";
		jsonText += "\"" + MasterParam.type.ToString()		+ "\":"	+ (int)this.unitType_ + ",";

		// Needs the dictionaries filled by the JSON constructor, since each of the seven attribute
		// keys and nine status keys is read by indexer.
		for(int i = 1; i <= 7; i++) {
			jsonText += "\"attdef" + i + "\":" + attribute_def_[MasterUnitData.IntToAttribute(i)] + ",";
		}

		for(int i = 1; i <= 9; i++) {
			jsonText += "\"baddef" + i + "\":" + badStatus_def_[AddEffectData.IntToType(i)] + ",";
		}

		jsonText += "\"image_id\":\"" 		+ imgName_ + "\",";
		jsonText += "\"" + MasterParam.action_interval.ToString()		+ "\":"	+ action_interval_ + ",";
		jsonText += "\"" + MasterParam.move_speed.ToString()		+ "\":"	+ move_speed_ + ",";
		jsonText += "\"" + MasterParam.ai_action.ToString() 		+ "\":\"" + ai_action_ + "\",";
		jsonText += "\"" + MasterParam.ai_target.ToString() 		+ "\":\"" + ai_target_ + "\",";
		jsonText += "\"" + MasterParam.hp.ToString()			+ "\":" + hp_ + ",";
		jsonText += "\"" + MasterParam.attack.ToString()		+ "\":" + atk_ + ",";
		jsonText += "\"" + MasterParam.defense.ToString()		+ "\":" + def_ + ",";
		jsonText += "\"" + MasterParam.intelligence.ToString()	+ "\":" + int_ + ",";
		jsonText += "\"" + MasterParam.evasion.ToString()		+ "\":" + eva_ + ",";
		jsonText += "\"" + MasterParam.hitrate.ToString()		+ "\":" + hit_ + ",";
		jsonText += "\"" + MasterParam.luck.ToString()			+ "\":" + luck_ + ",";
		// Size and role are written as their enum numbers, not as the raw size column the
		// constructor read.
		jsonText += "\"" + MasterParam.size.ToString()			+ "\":" + (int)size_ + ",";
		jsonText += "\"" + MasterParam.role.ToString()			+ "\":" + (int)role_ + ",";
		jsonText += "\"" + MasterParam.ability_attack.ToString()	+ "\":" + ActionIdText(UnitParam.ENEMY_ACTION.ATTACK, ability_attack_) + ",";
		jsonText += "\"" + MasterParam.ability_cure.ToString()	+ "\":" + ActionIdText(UnitParam.ENEMY_ACTION.CURE, ability_cure_) + ",";
		jsonText += "\"" + MasterParam.ability_obstruct.ToString()	+ "\":" + ActionIdText(UnitParam.ENEMY_ACTION.OBSTRUCT, ability_obstruct_) + ",";
		jsonText += "\"" + MasterParam.ability_support.ToString()	+ "\":" + ActionIdText(UnitParam.ENEMY_ACTION.SUPPORT, ability_support_) + ",";
		// The last member has no trailing comma.
		jsonText += "\"" + MasterParam.ability_special.ToString()	+ "\":" + ActionIdText(UnitParam.ENEMY_ACTION.SPECIAL, ability_special_) + "";
		return jsonText;
	}

	// 行動データのID（未設定時はマスターのアビリティID）
	private string ActionIdText(UnitParam.ENEMY_ACTION _action, int _abilityId)
	{
		// A resolved action's id wins. Before SetActionMaster runs, or when its lookup found
		// nothing, the raw ability id from the record is written instead.
		if(action_ != null && action_[(int)_action] != null){
			return action_[(int)_action].id_.ToString();
		}
		return _abilityId.ToString();
	}

}
