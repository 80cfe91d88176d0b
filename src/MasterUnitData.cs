/*
 * Holds one unit's master record and the static lookup tables used for unit data. Load reads every
 * row of the unit master table through MasterAccess once, wraps each row in JsonData and builds
 * one MasterUnitData per row, caching the result in a static dictionary keyed by id until ReLoad
 * throws it away. Each constructor call fills its subspecies, defense tables, three action slots
 * and dismantle entries from other master loaders. Static helpers turn ints into enums, enums into
 * display labels, species or attribute pairs into advantage grades, and grades into damage
 * multipliers, each building its table on first call. ToJsonText writes a unit back out as JSON
 * members, and ReadColor turns a color bitmask into attributes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class MasterUnitData	{
	/// <summary>
	/// Members take their int values from their position, as the trailing range comments record, so
	/// id is 0 and open is 56; inserting or reordering a member shifts every later value.
	/// </summary>
	public enum MasterParam	{ id, chara_id, collection_no, name, kana,
		description1, description2, type, subspecies, gender,rank, exp, sale_flag, scrap_flag, price, image_id,//0-15
		action_interval, luck, ai_target, move_speed, mp,//16-20
		attdef1, attdef2, attdef3, attdef4, attdef5, attdef6, attdef7,//21-27
		baddef1, baddef2, baddef3, baddef4, baddef5, baddef6, baddef7, baddef8, baddef9,//28-36
		hp, max_hp,//37-38
		attack, max_attack,//39-40
		defense, max_defense,//41-42
		intelligence, max_intelligence,//43-44
		evasion, max_evasion,//45-46
		hitrate, max_hitrate,//47-48
		forward_action_id, middle_action_id, rear_action_id,//49-51
		exp_group_id,//52
		evolution, evolution_now, evolution_max, // 53-55
		open//56
	};

	/// <summary>
	/// Species advantage grid indexed as [attacker][defender]; it stays null until the first
	/// CheckAdvantage call fills it.
	/// </summary>
	private static Dictionary<UnitParam.SPECIES, Dictionary<UnitParam.SPECIES, UnitParam.ADVANTAGE>> ADVANTAGE_TABLE_SPECIES = null;

	/// <summary>
	/// Attribute advantage grid for war, filled on the first CheckAdvantageWar call; it has an ALL
	/// column but no ALL row.
	/// </summary>
	private static Dictionary<UnitParam.ATTRIBUTE, Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>> ADVANTAGE_TABLE_ATTRIBUTE_WAR = null;
	/// <summary>
	/// Attribute advantage grid for hunting, filled on the first CheckAdvantageHunting call; it has
	/// neither an ALL row nor an ALL column.
	/// </summary>
	private static Dictionary<UnitParam.ATTRIBUTE, Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>> ADVANTAGE_TABLE_ATTRIBUTE_HUNTING = null;

	/// <summary>
	/// Label caches for the GetLabel overloads, each filled the first time its overload runs and
	/// then shared by all callers.
	/// </summary>
	private static Dictionary<UnitParam.UNIT_TYPE, string> LABEL_UNIT_TYPE = null;
	private static Dictionary<UnitParam.SPECIES, string> LABEL_SPECIES = null;
	private static Dictionary<UnitParam.ATTRIBUTE, string> LABEL_ATTRIBUTE = null;
	private static Dictionary<AbilityParam.ABILITY_CATEGORY, string> LABEL_ABILITY_CATEGORY = null;


	public int id_;
	public string name_;
	public string name_kana_;
	public string description_;
	public string speech_;
	/// <summary>
	/// Not read from the row directly: the constructor copies it from the resolved subspecies.
	/// </summary>
	public UnitParam.SPECIES species_;//種族
	/// <summary>
	/// Kept as the raw id so that ToJsonText can write back the same "subspecies" value the row
	/// held.
	/// </summary>
	private int subSpeciesId_;//亜種ID
	public SpeciesData.SubSpecies subSpecies_;//亜種2バージョン対応
	/// <summary>
	/// Seven entries, one per attdef1..attdef7 column, keyed by whatever IntToAttribute returns for
	/// 1 to 7.
	/// </summary>
	public Dictionary<UnitParam.ATTRIBUTE, int> attribute_def_;//属性防御力
	/// <summary>
	/// Nine entries, one per baddef1..baddef9 column, keyed by AddEffectData.IntToType of 1 to 9.
	/// </summary>
	public Dictionary<AddEffectData.TYPE, int> badStatus_def_;//状態異常防御力
	public string imgName_;
	public int action_interval_;
	public int move_speed_;
	public string ai_target_;	//新規
	/// <summary>
	/// Each base_* array has two elements: [0] is the starting value column (such as "hp") and [1]
	/// is its max_ column (such as "max_hp").
	/// </summary>
	public int[] base_hp_;
	public int[] base_atk_;
	public int[] base_def_;
	public int[] base_int_;
	public int[] base_eva_;
	public int[] base_hit_;
	public int luck_;
	/// <summary>
	/// Filled by the constructor with all three slots, or rebuilt by SetActionMaster, which may
	/// leave slots out.
	/// </summary>
	public Dictionary<UnitActionDataType, MasterUnitActionData> action_;
	public UnitParam.UNIT_TYPE unitType_;
	public int expType_;
	public UnitParam.UNIT_RARITY rarity_;
	public UnitParam.GENDER gender_;
	/// <summary>
	/// True only when the source column held exactly 1; any other number gives false, and the same
	/// rule applies to sale_flag_ and scrap_flag_.
	/// </summary>
	public bool openFlag_;
	public int exp_;
	public bool sale_flag_;
	public bool scrap_flag_;
	public int price_;
	public int mp_;
	public int charaId_;
	public int collectionId_;
	public int evolutionId_;
	public int evolutionNow_;
	public int evolutionMax_;
	/// <summary>
	/// Null when the dismantle master has no entry for this unit's id.
	/// </summary>
	public UnitParam.DismantleData [] dismantleData_;
	/// <summary>
	/// Raw action ids from the row, kept so that ToJsonText can still write a slot's id after
	/// SetActionMaster has dropped that slot.
	/// </summary>
	public int action_forward_;
	public int action_middle_;
	public int action_rear_;

	/// <summary>
	/// Static map from color priority id to its type string, shared by every instance and loaded
	/// once by the first constructor call.
	/// </summary>
	private static Dictionary<int, string> table_colorPriority_;
	
	public MasterUnitData()
	{
	}
	/// <summary>
	/// Builds a unit from one master row. _flag picks the key set: Load passes true, which reads
	/// "chara_id" and the three evolution columns, while false reads "charaId" and uses fixed
	/// evolution values. The row's three action ids must all exist in
	/// MasterUnitActionData.LoadFriend(), because the dictionary indexer throws
	/// KeyNotFoundException for a missing key.
	/// </summary>
	public MasterUnitData(JsonData _json, bool _flag = false)
	{
		// The null check keeps the resource parse to the first construction only; later units
		// reuse the table.
		if(table_colorPriority_ == null){//色変化のデータテーブルを読み込む

			table_colorPriority_ = new Dictionary<int, string>();

			JsonData myJson = new JsonData();
			myJson.ParseResource("DataBase/color_priority");


			// Each element of "data" adds one id-to-type pair; if an id appears twice, the later
			// element overwrites the earlier one.
			JsonData[] myJsonData = myJson.GetJsonArray("data");
			foreach(JsonData myData in myJsonData){

				table_colorPriority_[myData.GetInt("id")] = myData.GetString("type");
            }
		}


		this.id_ = _json.GetInt("id");
		this.name_ = _json.GetString("name");
		this.name_kana_ = _json.GetString("kana");
		this.description_ = _json.GetString("description");
		this.speech_ = _json.GetString("speech");
		this.subSpeciesId_ = _json.GetInt("subspecies");
		// The subspecies is resolved before species_ is set, because species_ is taken from the
		// resolved subspecies rather than from a column of its own.
		subSpecies_ = SpeciesData.GetInstance().GetSubSpecies(subSpeciesId_);
		this.species_ = subSpecies_.type_;
		this.attribute_def_ = new Dictionary<UnitParam.ATTRIBUTE, int>();
		// Reads columns attdef1 to attdef7 in order; the loop bounds must match the attdef members
		// of MasterParam and the loop in ToJsonText.
		for (int attdefIndex = 1; attdefIndex <= 7; attdefIndex++)
		{
			this.attribute_def_[IntToAttribute(attdefIndex)] = _json.GetInt("attdef" + attdefIndex);
		}
		this.badStatus_def_ = new Dictionary<AddEffectData.TYPE, int>();
		// Reads columns baddef1 to baddef9; the loop bounds match the baddef members of
		// MasterParam and the loop in ToJsonText.
		for (int baddefIndex = 1; baddefIndex <= 9; baddefIndex++)
		{
			this.badStatus_def_[AddEffectData.IntToType(baddefIndex)] = _json.GetInt("baddef" + baddefIndex);
		}
		this.imgName_ = _json.GetString("image_id");
		this.action_interval_ = _json.GetInt("action_interval");
		this.move_speed_ = _json.GetInt("move_speed");
		this.ai_target_ = _json.GetString("ai_target");

		// The base value goes in slot 0 and the max_ value in slot 1, for example hp 100 and
		// max_hp 500 give {100, 500}.
		this.base_hp_ = new int[]{
			_json.GetInt("hp"),
			_json.GetInt("max_hp")
		};
		this.base_atk_ = new int[]{
			_json.GetInt("attack"),
			_json.GetInt("max_attack")
		};
		this.base_def_ = new int[]{
			_json.GetInt("defense"),
			_json.GetInt("max_defense")
		};
		this.base_int_ = new int[]{
			_json.GetInt("intelligence"),
			_json.GetInt("max_intelligence")
		};
		this.base_eva_ = new int[]{
			_json.GetInt("evasion"),
			_json.GetInt("max_evasion")
		};
		this.base_hit_ = new int[]{
			_json.GetInt("hitrate"),
			_json.GetInt("max_hitrate")
		};

		this.luck_ = _json.GetInt("luck");

		this.collectionId_ = _json.GetInt("collection_no");

		// The friend action master is fetched on every construction; the three slot ids below are
		// looked up in it.
		Dictionary<int, MasterUnitActionData> actionList = MasterUnitActionData.LoadFriend();

		this.action_forward_ = _json.GetInt("forward_action_id");
		this.action_middle_ = _json.GetInt("middle_action_id");
		this.action_rear_ = _json.GetInt("rear_action_id");

		this.action_ = new Dictionary<UnitActionDataType, MasterUnitActionData>();

		// Plain indexing, so an action id with no entry in actionList throws KeyNotFoundException
		// here; SetActionMaster is the variant that skips missing ids.
		this.action_[UnitActionDataType.FORWARD] = actionList[this.action_forward_];
		this.action_[UnitActionDataType.MIDDLE] = actionList[this.action_middle_];
		this.action_[UnitActionDataType.REAR] = actionList[this.action_rear_];

		// Any type, rank or gender number that matches no enum member falls back to the default of
		// its converter: HEAVY, N or UNKNOWN.
		this.unitType_ = IntToType(_json.GetInt("type"));
		this.rarity_ = IntToRarity(_json.GetInt("rank"));
		this.gender_ = IntToGender(_json.GetInt("gender"));
		this.openFlag_ = (_json.GetInt("open") == 1);
		this.exp_ = _json.GetInt("exp");
		this.sale_flag_ = (_json.GetInt("sale_flag") == 1);
		this.scrap_flag_ = (_json.GetInt("scrap_flag") == 1);
		this.price_ = _json.GetInt("price");
		this.mp_ = _json.GetInt("mp");

		// The false branch reads the "charaId" spelling, the key ToJsonText writes, and fixes
		// evolutionId_ to 2 with both evolution counters at 0. The true branch reads every
		// evolution field from the row.
		if(!_flag){
			this.charaId_ = _json.GetInt("charaId");
			this.expType_ = _json.GetInt("exp_group_id");
			this.evolutionId_ = 2;
			this.evolutionNow_ = 0;
			this.evolutionMax_ = 0;

		}else{
			this.charaId_ = _json.GetInt("chara_id");
			this.expType_ = _json.GetInt("exp_group_id");
			this.evolutionId_ = _json.GetInt("evolution");
			this.evolutionNow_ = _json.GetInt("evolution_now");
			this.evolutionMax_ = _json.GetInt("evolution_max");
		}
		// A null loader result and an id with no entry are handled alike: both leave
		// dismantleData_ null.
		Dictionary<int, UnitParam.DismantleData []> dismantleList = UnitParam.DismantleData.Load();
		if(dismantleList != null && dismantleList.ContainsKey(this.id_))
			this.dismantleData_ = dismantleList[this.id_];
		else
			this.dismantleData_ = null;
	}

	/// <summary>
	/// Shared cache of every unit keyed by id_; null means not loaded yet.
	/// </summary>
	private static Dictionary<int, MasterUnitData> master_ = null;
	/// <summary>
	/// マスターデータを返却
	/// </summary>
	public static Dictionary<int, MasterUnitData> Load(){
		if(master_ == null){

			master_ = new Dictionary<int, MasterUnitData>();

			// flgCheck is set to true before the rows are built, so every cached unit is
			// constructed with the chara_id and evolution key set.
			bool flgCheck = false;

			List<ContentValues> table =  MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_unit);

			// Each row's Values are wrapped in JsonData so the constructor can read columns by
			// name through GetInt and GetString.
			JsonData[] json = new JsonData[table.Count];
			for(int i = 0; i < table.Count; i ++){
				json[i] = new JsonData(table[i].Values);
			}
			flgCheck = true;

			for (int i = 0; i < json.Length; i++) {
				MasterUnitData resultData = new MasterUnitData(json[i],flgCheck);
				// Rows that share an id overwrite one another, so the last such row in table order
				// is the one kept.
				master_[resultData.id_] = resultData;
			}
		}
		return master_;
	}

	/// <summary>
	/// マスターデータを再取得
	/// </summary>
	public static Dictionary<int, MasterUnitData> ReLoad(){

		// Clearing before dropping the reference empties the dictionary that earlier Load callers
		// received, so any references they still hold become empty rather than keeping old units.
		if(master_ != null){
			master_.Clear();
		}
		master_ = null;

		return Load();
	}

	/// <summary>
	/// Rebuilds action_ from a caller-supplied action master. Each slot is set only when its stored
	/// id has an entry, so action_ can end up with zero to three slots; code reading action_ should
	/// check ContainsKey, as ToJsonText does.
	/// </summary>
	public void SetActionMaster(Dictionary<int, MasterUnitActionData> _actionList)
	{
		this.action_ = new Dictionary<UnitActionDataType, MasterUnitActionData>();
		if(_actionList.ContainsKey(this.action_forward_) == true)
		{
			this.action_[UnitActionDataType.FORWARD] = _actionList[this.action_forward_];
		}
		if(_actionList.ContainsKey(this.action_middle_) == true)
		{
			this.action_[UnitActionDataType.MIDDLE] = _actionList[this.action_middle_];
		}
		if(_actionList.ContainsKey(this.action_rear_) == true)
		{
			this.action_[UnitActionDataType.REAR] = _actionList[this.action_rear_];
		}
	}


	/// <summary>
	/// Scans the enum values for one whose int equals _att. For example, IntToAttribute(x) returns
	/// the member whose value is x when one exists, and RED for any number that matches none.
	/// </summary>
	public static UnitParam.ATTRIBUTE IntToAttribute(int _att)
	{
		foreach (UnitParam.ATTRIBUTE tmpValue in System.Enum.GetValues(typeof(UnitParam.ATTRIBUTE))) {
					if (_att == (int)tmpValue) {
							return tmpValue;
					}
			}	

			return UnitParam.ATTRIBUTE.RED;	
	}
	/// <summary>
	/// Same scan as IntToAttribute; an unmatched number gives HEAVY.
	/// </summary>
	public static UnitParam.UNIT_TYPE IntToType(int _type)
	{

		foreach (UnitParam.UNIT_TYPE tmpValue in System.Enum.GetValues(typeof(UnitParam.UNIT_TYPE))) {
					if (_type == (int)tmpValue) {
							return tmpValue;
					}
			}	

			return UnitParam.UNIT_TYPE.HEAVY;	
	}
	/// <summary>
	/// Same scan; an unmatched rank number gives N.
	/// </summary>
	public static UnitParam.UNIT_RARITY IntToRarity(int _rare)
	{

		foreach (UnitParam.UNIT_RARITY tmpValue in System.Enum.GetValues(typeof(UnitParam.UNIT_RARITY))) {
					if (_rare == (int)tmpValue) {
							return tmpValue;
					}
			}	

			return UnitParam.UNIT_RARITY.N;	
	}

	/// <summary>
	/// Same scan; an unmatched role number gives DEFAULT.
	/// </summary>
	public static UnitParam.ENEMY_ROLE IntToEnemyRole(int _role)
	{

		foreach (UnitParam.ENEMY_ROLE tmpValue in System.Enum.GetValues(typeof(UnitParam.ENEMY_ROLE))) {
					if (_role == (int)tmpValue) {
							return tmpValue;
					}
			}	

			return UnitParam.ENEMY_ROLE.DEFAULT;	
	}

	/// <summary>
	/// Same scan; an unmatched gender number gives UNKNOWN.
	/// </summary>
	public static UnitParam.GENDER IntToGender(int _gender)
	{

		foreach (UnitParam.GENDER tmpValue in System.Enum.GetValues(typeof(UnitParam.GENDER))) {
					if (_gender == (int)tmpValue) {
							return tmpValue;
					}
			}	

			return UnitParam.GENDER.UNKNOWN;	
	}


	/// <summary>
	/// Six unit types have labels; passing any other UNIT_TYPE value makes the indexer below throw
	/// KeyNotFoundException.
	/// </summary>
	public static string GetLabel( UnitParam.UNIT_TYPE _type )
	{
		if( LABEL_UNIT_TYPE == null )
		{
			LABEL_UNIT_TYPE = new Dictionary<UnitParam.UNIT_TYPE, string>();
			LABEL_UNIT_TYPE[UnitParam.UNIT_TYPE.HEAVY] = "重武装";
			LABEL_UNIT_TYPE[UnitParam.UNIT_TYPE.LIGHT] = "軽武装";
			LABEL_UNIT_TYPE[UnitParam.UNIT_TYPE.LONGRANGE] = "遠距離攻撃";
			LABEL_UNIT_TYPE[UnitParam.UNIT_TYPE.MAGIC] = "魔法行使";
			LABEL_UNIT_TYPE[UnitParam.UNIT_TYPE.SUPPORT] = "後方支援";
			LABEL_UNIT_TYPE[UnitParam.UNIT_TYPE.MEDICAL] = "医療";
		}
		return LABEL_UNIT_TYPE[_type];
	}

	/// <summary>
	/// Only HUMAN, DEMIHUMAN and BEAST have labels, so another species value such as WILDCARD
	/// throws KeyNotFoundException at the lookup below.
	/// </summary>
	public static string GetLabel( UnitParam.SPECIES _species )
	{
		if( LABEL_SPECIES == null )
		{
			LABEL_SPECIES = new Dictionary<UnitParam.SPECIES, string>();
			LABEL_SPECIES[UnitParam.SPECIES.HUMAN] = "人間";
			LABEL_SPECIES[UnitParam.SPECIES.DEMIHUMAN] = "亜人";
			LABEL_SPECIES[UnitParam.SPECIES.BEAST] = "獣";
		}
		return LABEL_SPECIES[_species];
	}

	/// <summary>
	/// Labels cover NONE and the seven colors; ALL has no entry and throws KeyNotFoundException if
	/// passed.
	/// </summary>
	public static string GetLabel( UnitParam.ATTRIBUTE _att )
	{
		if( LABEL_ATTRIBUTE == null )
		{
			LABEL_ATTRIBUTE = new Dictionary<UnitParam.ATTRIBUTE, string>();
			LABEL_ATTRIBUTE[UnitParam.ATTRIBUTE.NONE] = "なし";
			LABEL_ATTRIBUTE[UnitParam.ATTRIBUTE.RED] = "炎熱";
			LABEL_ATTRIBUTE[UnitParam.ATTRIBUTE.BLUE] = "水氷";
			LABEL_ATTRIBUTE[UnitParam.ATTRIBUTE.GREEN] = "風塵";
			LABEL_ATTRIBUTE[UnitParam.ATTRIBUTE.ORANGE] = "岩土";
			LABEL_ATTRIBUTE[UnitParam.ATTRIBUTE.PURPLE] = "雷光";
			LABEL_ATTRIBUTE[UnitParam.ATTRIBUTE.BLACK] = "暗黒";
			LABEL_ATTRIBUTE[UnitParam.ATTRIBUTE.YELLOW] = "極光";
		}
		return LABEL_ATTRIBUTE[_att];
	}

	/// <summary>
	/// Six ability categories are labelled; any other category throws KeyNotFoundException at the
	/// lookup.
	/// </summary>
	public static string GetLabel( AbilityParam.ABILITY_CATEGORY _category )
	{
		if( LABEL_ABILITY_CATEGORY == null )
		{
			LABEL_ABILITY_CATEGORY = new Dictionary<AbilityParam.ABILITY_CATEGORY, string>();
			LABEL_ABILITY_CATEGORY[AbilityParam.ABILITY_CATEGORY.ATTACK] = "攻撃";
			LABEL_ABILITY_CATEGORY[AbilityParam.ABILITY_CATEGORY.HEAL] = "回復";
			LABEL_ABILITY_CATEGORY[AbilityParam.ABILITY_CATEGORY.OBSTRUCT] = "妨害";
			LABEL_ABILITY_CATEGORY[AbilityParam.ABILITY_CATEGORY.PASSIVE] = "パッシブ";
			LABEL_ABILITY_CATEGORY[AbilityParam.ABILITY_CATEGORY.SPECIAL] = "特殊";
			LABEL_ABILITY_CATEGORY[AbilityParam.ABILITY_CATEGORY.SUPPORT] = "支援";
		}
		return LABEL_ABILITY_CATEGORY[_category];
	}

	/// <summary>
	/// Returns the grade for attacker _you against defender _enemy. Each ordinary species is GOOD
	/// against its own species and against WILDCARD, and NORMAL against the other two; the WILDCARD
	/// row is GOOD against everything. No entry gives BAD, and a species outside these four throws
	/// KeyNotFoundException.
	/// </summary>
	public static UnitParam.ADVANTAGE CheckAdvantage( UnitParam.SPECIES _you, UnitParam.SPECIES _enemy )
	{
		if( ADVANTAGE_TABLE_SPECIES == null )
		{
			ADVANTAGE_TABLE_SPECIES = new Dictionary<UnitParam.SPECIES, Dictionary<UnitParam.SPECIES, UnitParam.ADVANTAGE>>();

			Dictionary<UnitParam.SPECIES, UnitParam.ADVANTAGE> human = new Dictionary<UnitParam.SPECIES, UnitParam.ADVANTAGE>();
			human[UnitParam.SPECIES.HUMAN] = UnitParam.ADVANTAGE.GOOD;
			human[UnitParam.SPECIES.DEMIHUMAN] = UnitParam.ADVANTAGE.NORMAL;
			human[UnitParam.SPECIES.BEAST] = UnitParam.ADVANTAGE.NORMAL;
			human[UnitParam.SPECIES.WILDCARD] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_SPECIES[UnitParam.SPECIES.HUMAN] = human;

			Dictionary<UnitParam.SPECIES, UnitParam.ADVANTAGE> demihuman = new Dictionary<UnitParam.SPECIES, UnitParam.ADVANTAGE>();
			demihuman[UnitParam.SPECIES.HUMAN] = UnitParam.ADVANTAGE.NORMAL;
			demihuman[UnitParam.SPECIES.DEMIHUMAN] = UnitParam.ADVANTAGE.GOOD;
			demihuman[UnitParam.SPECIES.BEAST] = UnitParam.ADVANTAGE.NORMAL;
			demihuman[UnitParam.SPECIES.WILDCARD] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_SPECIES[UnitParam.SPECIES.DEMIHUMAN] = demihuman;

			Dictionary<UnitParam.SPECIES, UnitParam.ADVANTAGE> beast = new Dictionary<UnitParam.SPECIES, UnitParam.ADVANTAGE>();
			beast[UnitParam.SPECIES.HUMAN] = UnitParam.ADVANTAGE.NORMAL;
			beast[UnitParam.SPECIES.DEMIHUMAN] = UnitParam.ADVANTAGE.NORMAL;
			beast[UnitParam.SPECIES.BEAST] = UnitParam.ADVANTAGE.GOOD;
			beast[UnitParam.SPECIES.WILDCARD] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_SPECIES[UnitParam.SPECIES.BEAST] = beast;


			//ワイルドカードは、だれに対しても相性がいいようにしています
			Dictionary<UnitParam.SPECIES, UnitParam.ADVANTAGE> mystery = new Dictionary<UnitParam.SPECIES, UnitParam.ADVANTAGE>();
			mystery[UnitParam.SPECIES.HUMAN] = UnitParam.ADVANTAGE.GOOD;
			mystery[UnitParam.SPECIES.DEMIHUMAN] = UnitParam.ADVANTAGE.GOOD;
			mystery[UnitParam.SPECIES.BEAST] = UnitParam.ADVANTAGE.GOOD;
			mystery[UnitParam.SPECIES.WILDCARD] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_SPECIES[UnitParam.SPECIES.WILDCARD] = mystery;
		}
		// Row is the attacker, column is the defender; for example CheckAdvantage(HUMAN, BEAST)
		// gives NORMAL.
		return ADVANTAGE_TABLE_SPECIES[_you][_enemy];
	}

	/// <summary>
	/// Combines the grade lookup with the species multiplier, so HUMAN against HUMAN gives GOOD and
	/// therefore 1.5.
	/// </summary>
	public static float GetSpeciesAdvantageMultiply( UnitParam.SPECIES _you, UnitParam.SPECIES _enemy )
	{
		return GetSpeciesAdvantageMultiply(CheckAdvantage(_you, _enemy));
	}
	/// <summary>
	/// Species multipliers are GOOD 1.5, BAD 1.1 and any other grade 1.2, so even a BAD matchup
	/// scales by more than 1.
	/// </summary>
	public static float GetSpeciesAdvantageMultiply(UnitParam.ADVANTAGE _advantage)
	{
		switch( _advantage )
		{
			case UnitParam.ADVANTAGE.GOOD : return 1.5f;
			case UnitParam.ADVANTAGE.BAD : return 1.1f;
			default : return 1.2f;
		}
	}

	/// <summary>
	/// Grades each of the attacker's attributes against the one defender attribute and returns one
	/// grade per input, in input order; an empty input gives an empty array.
	/// </summary>
	public static UnitParam.ADVANTAGE[] CheckAdvantageWar(UnitParam.ATTRIBUTE[] _you, UnitParam.ATTRIBUTE _enemy)
	{
		UnitParam.ADVANTAGE[] advantageList_ = new UnitParam.ADVANTAGE[_you.Length];
		for(int i=0; i < advantageList_.Length; i++){
			advantageList_[i] = CheckAdvantageWar(_you[i], _enemy);
		}
		return advantageList_;
	}

	/// <summary>
	/// War grid: each color is GOOD against itself and ALL, BAD against one other color (RED
	/// against GREEN, GREEN against ORANGE, ORANGE against PURPLE, PURPLE against BLUE, BLUE
	/// against RED, YELLOW against BLACK, BLACK against YELLOW) and NORMAL otherwise. NONE is
	/// NORMAL against every color and GOOD against ALL. Passing ALL as _you, or NONE as _enemy,
	/// throws KeyNotFoundException.
	/// </summary>
	public static UnitParam.ADVANTAGE CheckAdvantageWar( UnitParam.ATTRIBUTE _you, UnitParam.ATTRIBUTE _enemy )
	{
		if( ADVANTAGE_TABLE_ATTRIBUTE_WAR == null )
		{
			ADVANTAGE_TABLE_ATTRIBUTE_WAR = new Dictionary<UnitParam.ATTRIBUTE, Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>>();

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> none = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			none[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.NORMAL;
			none[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.NORMAL;
			none[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.NORMAL;
			none[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.NORMAL;
			none[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.NORMAL;
			none[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.NORMAL;
			none[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.NORMAL;
			//Mystery属性に対して、有利に
			none[UnitParam.ATTRIBUTE.ALL] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_ATTRIBUTE_WAR[UnitParam.ATTRIBUTE.NONE] = none;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> red = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			red[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.GOOD;
			red[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.BAD;
			red[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.NORMAL;
			red[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.NORMAL;
			red[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.NORMAL;
			red[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.NORMAL;
			red[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.NORMAL;
			//Mystery属性に対しては、差がつかないように
			red[UnitParam.ATTRIBUTE.ALL] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_ATTRIBUTE_WAR[UnitParam.ATTRIBUTE.RED] = red;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> green = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			green[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.NORMAL;
			green[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.GOOD;
			green[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.BAD;
			green[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.NORMAL;
			green[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.NORMAL;
			green[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.NORMAL;
			green[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.NORMAL;
			//Mystery属性に対しては、差がつかないように
			green[UnitParam.ATTRIBUTE.ALL] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_ATTRIBUTE_WAR[UnitParam.ATTRIBUTE.GREEN] = green;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> orange = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			orange[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.NORMAL;
			orange[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.NORMAL;
			orange[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.GOOD;
			orange[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.BAD;
			orange[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.NORMAL;
			orange[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.NORMAL;
			orange[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.NORMAL;
			//Mystery属性に対しては、差がつかないように
			orange[UnitParam.ATTRIBUTE.ALL] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_ATTRIBUTE_WAR[UnitParam.ATTRIBUTE.ORANGE] = orange;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> purple = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			purple[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.NORMAL;
			purple[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.NORMAL;
			purple[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.NORMAL;
			purple[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.GOOD;
			purple[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.BAD;
			purple[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.NORMAL;
			purple[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.NORMAL;
			//Mystery属性に対しては、差がつかないように
			purple[UnitParam.ATTRIBUTE.ALL] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_ATTRIBUTE_WAR[UnitParam.ATTRIBUTE.PURPLE] = purple;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> blue = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			blue[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.BAD;
			blue[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.NORMAL;
			blue[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.NORMAL;
			blue[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.NORMAL;
			blue[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.GOOD;
			blue[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.NORMAL;
			blue[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.NORMAL;
			//Mystery属性に対しては、差がつかないように
			blue[UnitParam.ATTRIBUTE.ALL] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_ATTRIBUTE_WAR[UnitParam.ATTRIBUTE.BLUE] = blue;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> yellow = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			yellow[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.NORMAL;
			yellow[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.NORMAL;
			yellow[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.NORMAL;
			yellow[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.NORMAL;
			yellow[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.NORMAL;
			yellow[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.GOOD;
			yellow[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.BAD;
			//Mystery属性に対しては、差がつかないように
			yellow[UnitParam.ATTRIBUTE.ALL] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_ATTRIBUTE_WAR[UnitParam.ATTRIBUTE.YELLOW] = yellow;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> black = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			black[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.NORMAL;
			black[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.NORMAL;
			black[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.NORMAL;
			black[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.NORMAL;
			black[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.NORMAL;
			black[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.BAD;
			black[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.GOOD;
			//Mystery属性に対しては、差がつかないように
			black[UnitParam.ATTRIBUTE.ALL] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_ATTRIBUTE_WAR[UnitParam.ATTRIBUTE.BLACK] = black;
		}
		// Every call writes the pair and its result to the trace log, so this lookup runs once for
		// the log and once for the return value.
		TraceLogUtility.Log("you:" + _you + ",enemy:" + _enemy);
		TraceLogUtility.Log("result : " + ADVANTAGE_TABLE_ATTRIBUTE_WAR[_you][_enemy]);
		return ADVANTAGE_TABLE_ATTRIBUTE_WAR[_you][_enemy];
	}

	/// <summary>
	/// A null or empty attribute list is treated as one BAD grade, giving 0.9. Otherwise the
	/// per-attribute multipliers are multiplied together, so two attributes graded GOOD and NORMAL
	/// give 1.5 × 1.2 = 1.8.
	/// </summary>
	public static float GetAttributeAdvantageMultiplyWar(UnitParam.ATTRIBUTE[] _you, UnitParam.ATTRIBUTE _enemy)
	{
		if(_you == null || _you.Length == 0)
			return GetAttributeAdvantageMultiplyWar(UnitParam.ADVANTAGE.BAD);
		return GetAttributeAdvantageMultiplyWar(CheckAdvantageWar(_you, _enemy));
	}
	public static float GetAttributeAdvantageMultiplyWar(UnitParam.ATTRIBUTE _you, UnitParam.ATTRIBUTE _enemy)
	{
		return GetAttributeAdvantageMultiplyWar(CheckAdvantageWar(_you, _enemy));
	}
	/// <summary>
	/// Multiplies the war multiplier of every grade, starting from 1.0: [GOOD, BAD] gives 1.5 × 0.9
	/// = 1.35, and an empty array gives 1.0.
	/// </summary>
	public static float GetAttributeAdvantageMultiplyWar(UnitParam.ADVANTAGE[] _advantage)
	{
		float multiplyValue = 1.0f;
		foreach(UnitParam.ADVANTAGE advatage in _advantage){
			multiplyValue *= GetAttributeAdvantageMultiplyWar(advatage);
		}
		return multiplyValue;
	}
	/// <summary>
	/// War multipliers are GOOD 1.5, BAD 0.9 and any other grade 1.2; only BAD drops below 1.
	/// </summary>
	public static float GetAttributeAdvantageMultiplyWar(UnitParam.ADVANTAGE _advantage)
	{
		switch( _advantage )
		{
			case UnitParam.ADVANTAGE.GOOD : return 1.5f;
			case UnitParam.ADVANTAGE.BAD : return 0.9f;
			default : return 1.2f;
		}
	}

	/// <summary>
	/// Hunting grid, indexed [attacker][defender]. NONE is BAD against every color. RED is GOOD
	/// against GREEN and BAD against BLUE, GREEN is GOOD against ORANGE and BAD against RED, and so
	/// on; YELLOW and BLACK are each GOOD against the other, and BLUE is GOOD against itself.
	/// Neither NONE as _enemy nor ALL on either side has an entry, so both throw
	/// KeyNotFoundException.
	/// </summary>
	public static UnitParam.ADVANTAGE CheckAdvantageHunting( UnitParam.ATTRIBUTE _you, UnitParam.ATTRIBUTE _enemy )
	{
		if( ADVANTAGE_TABLE_ATTRIBUTE_HUNTING == null )
		{
			ADVANTAGE_TABLE_ATTRIBUTE_HUNTING = new Dictionary<UnitParam.ATTRIBUTE, Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>>();

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> none = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			none[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.BAD;
			none[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.BAD;
			none[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.BAD;
			none[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.BAD;
			none[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.BAD;
			none[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.BAD;
			none[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.BAD;
			ADVANTAGE_TABLE_ATTRIBUTE_HUNTING[UnitParam.ATTRIBUTE.NONE] = none;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> red = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			red[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.NORMAL;
			red[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.GOOD;
			red[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.NORMAL;
			red[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.NORMAL;
			red[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.BAD;
			red[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.NORMAL;
			red[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.NORMAL;
			ADVANTAGE_TABLE_ATTRIBUTE_HUNTING[UnitParam.ATTRIBUTE.RED] = red;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> green = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			green[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.BAD;
			green[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.NORMAL;
			green[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.GOOD;
			green[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.NORMAL;
			green[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.NORMAL;
			green[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.NORMAL;
			green[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.NORMAL;
			ADVANTAGE_TABLE_ATTRIBUTE_HUNTING[UnitParam.ATTRIBUTE.GREEN] = green;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> orange = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			orange[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.NORMAL;
			orange[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.BAD;
			orange[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.NORMAL;
			orange[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.GOOD;
			orange[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.NORMAL;
			orange[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.NORMAL;
			orange[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.NORMAL;
			ADVANTAGE_TABLE_ATTRIBUTE_HUNTING[UnitParam.ATTRIBUTE.ORANGE] = orange;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> purple = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			purple[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.NORMAL;
			purple[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.NORMAL;
			purple[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.BAD;
			purple[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.NORMAL;
			purple[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.GOOD;
			purple[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.NORMAL;
			purple[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.NORMAL;
			ADVANTAGE_TABLE_ATTRIBUTE_HUNTING[UnitParam.ATTRIBUTE.PURPLE] = purple;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> blue = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			blue[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.BAD;
			blue[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.NORMAL;
			blue[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.NORMAL;
			blue[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.NORMAL;
			blue[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.GOOD;
			blue[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.NORMAL;
			blue[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.NORMAL;
			ADVANTAGE_TABLE_ATTRIBUTE_HUNTING[UnitParam.ATTRIBUTE.BLUE] = blue;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> yellow = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			yellow[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.NORMAL;
			yellow[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.NORMAL;
			yellow[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.NORMAL;
			yellow[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.NORMAL;
			yellow[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.NORMAL;
			yellow[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.NORMAL;
			yellow[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.GOOD;
			ADVANTAGE_TABLE_ATTRIBUTE_HUNTING[UnitParam.ATTRIBUTE.YELLOW] = yellow;

			Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE> black = new Dictionary<UnitParam.ATTRIBUTE, UnitParam.ADVANTAGE>();
			black[UnitParam.ATTRIBUTE.RED] = UnitParam.ADVANTAGE.NORMAL;
			black[UnitParam.ATTRIBUTE.GREEN] = UnitParam.ADVANTAGE.NORMAL;
			black[UnitParam.ATTRIBUTE.ORANGE] = UnitParam.ADVANTAGE.NORMAL;
			black[UnitParam.ATTRIBUTE.PURPLE] = UnitParam.ADVANTAGE.NORMAL;
			black[UnitParam.ATTRIBUTE.BLUE] = UnitParam.ADVANTAGE.NORMAL;
			black[UnitParam.ATTRIBUTE.YELLOW] = UnitParam.ADVANTAGE.GOOD;
			black[UnitParam.ATTRIBUTE.BLACK] = UnitParam.ADVANTAGE.NORMAL;
			ADVANTAGE_TABLE_ATTRIBUTE_HUNTING[UnitParam.ATTRIBUTE.BLACK] = black;
		}
		return ADVANTAGE_TABLE_ATTRIBUTE_HUNTING[_you][_enemy];
	}
	/// <summary>
	/// A charaId_ of 0 counts as the player; for cached units charaId_ comes from the "chara_id"
	/// column.
	/// </summary>
	public bool IsPlayer()
	{
		return (this.charaId_==0);
	}

	/// <summary>
	/// Returns comma-separated JSON members with no enclosing braces and no trailing comma, so the
	/// caller must wrap the text in { } before parsing. String fields are inserted as they are,
	/// between quotes. The key spellings include "charaId", and evolution, exp, price and flag
	/// fields are not written.
	/// </summary>
	public string ToJsonText()
	{
		string json = string.Empty;

		json += "\"id\":" + this.id_ + ",";
		json += "\"name\":\"" + this.name_ + "\",";
		json += "\"kana\":\"" + this.name_kana_ + "\",";
		json += "\"description\":\"" + this.description_ + "\",";
		json += "\"speech\":\"" + this.speech_ + "\",";
		json += "\"gender\":" + (int)(this.gender_) + ",";
		json += "\"exp_group_id\":" + this.expType_ + ",";
		json += "\"subspecies\":" + this.subSpeciesId_ + ",";
		json += "\"type\":" + (int)this.unitType_ + ",";
		json += "\"rank\":" + (int)this.rarity_ + ",";

		// The attdef and baddef loops use the same 1..7 and 1..9 index conversions as the
		// constructor, so each value is written under the key it was read from.
		int attdefIndex = 0;
		for (attdefIndex = 1; attdefIndex <= 7; attdefIndex++)
		{
			json += "\"attdef" + attdefIndex + "\":" + this.attribute_def_[IntToAttribute(attdefIndex)] + ",";
		}

		int baddefIndex = 0;
		for (baddefIndex = 1; baddefIndex <= 9; baddefIndex++)
		{
			json += "\"baddef" + baddefIndex + "\":" + this.badStatus_def_[AddEffectData.IntToType(baddefIndex)] + ",";
		}

		json += "\"charaId\":" + this.charaId_ + ",";
		json += "\"image_id\":\"" + this.imgName_ + "\",";
		json += "\"action_interval\":" + this.action_interval_ + ",";
		json += "\"move_speed\":" + this.move_speed_ + ",";
		json += "\"ai_target\":\"" + this.ai_target_ + "\",";

		json += "\"hp\":" + this.base_hp_[0] + ",";
		json += "\"max_hp\":" + this.base_hp_[1] + ",";
		json += "\"attack\":" + this.base_atk_[0] + ",";
		json += "\"max_attack\":" + this.base_atk_[1] + ",";
		json += "\"defense\":" + this.base_def_[0] + ",";
		json += "\"max_defense\":" + this.base_def_[1] + ",";
		json += "\"intelligence\":" + this.base_int_[0] + ",";
		json += "\"max_intelligence\":" + this.base_int_[1] + ",";
		json += "\"evasion\":" + this.base_eva_[0] + ",";
		json += "\"max_evasion\":" + this.base_eva_[1] + ",";
		json += "\"hitrate\":" + this.base_hit_[0] + ",";
		json += "\"max_hitrate\":" + this.base_hit_[1] + ",";
		json += "\"luck\":" + this.luck_ + ",";

		// Writes the id of the linked action when the slot is filled and falls back to the stored
		// raw id when SetActionMaster left the slot empty; the last member has no trailing comma.
		json += "\"forward_action_id\":" + (this.action_.ContainsKey(UnitActionDataType.FORWARD) ? this.action_[UnitActionDataType.FORWARD].id_ : this.action_forward_) + ",";
		json += "\"middle_action_id\":" + (this.action_.ContainsKey(UnitActionDataType.MIDDLE) ? this.action_[UnitActionDataType.MIDDLE].id_ : this.action_middle_) + ",";
		json += "\"rear_action_id\":" + (this.action_.ContainsKey(UnitActionDataType.REAR) ? this.action_[UnitActionDataType.REAR].id_ : this.action_rear_);

		return json;
	}
	/// <summary>
	/// Decodes a color bitmask in which an attribute whose enum value is v uses bit v - 1, and
	/// returns the matching attributes in enum value order. For example, _color 5 (binary 101) sets
	/// bits 0 and 2, selecting the attributes whose values are 1 and 3; a _color of 0 gives an
	/// empty array.
	/// </summary>
	public static UnitParam.ATTRIBUTE[] ReadColor(int _color){

		System.Collections.ArrayList myAttlist = new System.Collections.ArrayList();

		foreach (UnitParam.ATTRIBUTE tmpAtt in System.Enum.GetValues(typeof(UnitParam.ATTRIBUTE)))
		{
			// NONE is skipped, so it is never part of the result, whatever bits are set.
			if(tmpAtt == UnitParam.ATTRIBUTE.NONE)
				continue;
			// Shifting by value - 1 puts the attribute with value 1 at bit 0, value 2 at bit 1,
			// and so on.
			int attIndex = (int)tmpAtt - 1;

			//色に属性効果があるか
			int attBit = (1<<attIndex);
			if( (_color&attBit) != 0 ){
				myAttlist.Add (tmpAtt);
			}
		}

		// The untyped ArrayList is converted into a typed ATTRIBUTE array for the caller.
		return CommonUtility.ListToArray<UnitParam.ATTRIBUTE>(myAttlist);
	}
}
