-- master.db (MasterAccess.DB_FILE_NAME) as the build ships it in StreamingAssets: the tables only.
-- The title scene fills them from the server's system/masters (CmpTitleScene._WriteMasterDB).
-- SQLiteManager.MultiInsert writes "insert into <table> select v as col, ..." without a column list,
-- so each table's columns are those of its MasterParam enum, in the enum's order (MasterAccess.CheckMasterParam).
-- Types give back what the readers cast to: INTEGER -> int, TEXT -> string.
-- A key column the title sends as null (the _uniqueKey of MultiInsert) is INTEGER PRIMARY KEY, so SQLite numbers the rows.

-- MaterialParam.MaterialType.MasterParam
CREATE TABLE material_type_list (
	id INTEGER,
	name TEXT,
	for_player INTEGER,
	icon TEXT
);

-- MaterialParam.MaterialPowerParam
CREATE TABLE material_power_type_list (
	id INTEGER,
	name TEXT
);

-- MasterHuntingStageData.MasterParam
CREATE TABLE hunt_stage_list (
	id INTEGER,
	order_num INTEGER,
	name TEXT,
	description TEXT,
	stage_type INTEGER,
	start_date INTEGER,
	end_date INTEGER,
	open INTEGER,
	image TEXT,
	unlock_type INTEGER
);

-- MasterHuntingAreaData.MasterParam (the stage's "areas")
CREATE TABLE hunt_area_list (
	id INTEGER,
	order_num INTEGER,
	name TEXT,
	stamina INTEGER,
	complete_description TEXT,
	wave INTEGER,
	stage_id_ INTEGER,
	unlock_type INTEGER
);

-- HuntingStage.DropParam (each area's "drop_list"); drop_id_ is the unique key, sent as null
CREATE TABLE hunt_drop_list (
	drop_id_ INTEGER PRIMARY KEY,
	type INTEGER,
	id INTEGER,
	area_id_ INTEGER
);

-- MasterUnitData.MasterParam
CREATE TABLE unit_list (
	id INTEGER,
	chara_id INTEGER,
	collection_no INTEGER,
	name TEXT,
	kana TEXT,
	description1 TEXT,
	description2 TEXT,
	type INTEGER,
	subspecies INTEGER,
	gender INTEGER,
	rank INTEGER,
	exp INTEGER,
	sale_flag INTEGER,
	scrap_flag INTEGER,
	price INTEGER,
	image_id TEXT,
	action_interval INTEGER,
	luck INTEGER,
	ai_target TEXT,
	move_speed INTEGER,
	mp INTEGER,
	attdef1 INTEGER,
	attdef2 INTEGER,
	attdef3 INTEGER,
	attdef4 INTEGER,
	attdef5 INTEGER,
	attdef6 INTEGER,
	attdef7 INTEGER,
	baddef1 INTEGER,
	baddef2 INTEGER,
	baddef3 INTEGER,
	baddef4 INTEGER,
	baddef5 INTEGER,
	baddef6 INTEGER,
	baddef7 INTEGER,
	baddef8 INTEGER,
	baddef9 INTEGER,
	hp INTEGER,
	max_hp INTEGER,
	attack INTEGER,
	max_attack INTEGER,
	defense INTEGER,
	max_defense INTEGER,
	intelligence INTEGER,
	max_intelligence INTEGER,
	evasion INTEGER,
	max_evasion INTEGER,
	hitrate INTEGER,
	max_hitrate INTEGER,
	forward_action_id INTEGER,
	middle_action_id INTEGER,
	rear_action_id INTEGER,
	exp_group_id INTEGER,
	evolution INTEGER,
	evolution_now INTEGER,
	evolution_max INTEGER,
	open INTEGER
);

-- MasterMaterialData.MasterParam; power is "type:volume,..."
CREATE TABLE material_list (
	id INTEGER,
	icon_img TEXT,
	name TEXT,
	type INTEGER,
	rank INTEGER,
	price INTEGER,
	exp INTEGER,
	power TEXT
);

-- MasterFitmentData.MasterParam; power, open_material, open_area, make_material are joined lists
CREATE TABLE equip_list (
	id INTEGER,
	name TEXT,
	kana TEXT,
	description TEXT,
	rank INTEGER,
	icon_img TEXT,
	type INTEGER,
	eat_flag INTEGER,
	price INTEGER,
	hp INTEGER,
	attack INTEGER,
	defense INTEGER,
	intelligence INTEGER,
	evasion INTEGER,
	hitrate INTEGER,
	critical_rate INTEGER,
	attdef1 INTEGER,
	attdef2 INTEGER,
	attdef3 INTEGER,
	attdef4 INTEGER,
	attdef5 INTEGER,
	attdef6 INTEGER,
	attdef7 INTEGER,
	baddef1 INTEGER,
	baddef2 INTEGER,
	baddef3 INTEGER,
	baddef4 INTEGER,
	baddef5 INTEGER,
	baddef6 INTEGER,
	baddef7 INTEGER,
	baddef8 INTEGER,
	baddef9 INTEGER,
	power TEXT,
	open_material TEXT,
	open_area TEXT,
	make_material TEXT
);

-- MasterPartyAbilityData.MasterParam; mix is "id,id,..."
CREATE TABLE ability_list (
	id INTEGER,
	type INTEGER,
	name TEXT,
	kana TEXT,
	description TEXT,
	description2 TEXT,
	active_flag INTEGER,
	magic INTEGER,
	mp INTEGER,
	ct INTEGER,
	charge_time INTEGER,
	attack_range INTEGER,
	attribute INTEGER,
	power INTEGER,
	charge_power INTEGER,
	power2 INTEGER,
	charge_power2 INTEGER,
	mpower_type INTEGER,
	mpower_volume INTEGER,
	mix TEXT,
	mix_cost INTEGER,
	mix_cost_food INTEGER,
	icon_img TEXT,
	effect_img TEXT,
	effect_se TEXT
);

-- MasterUnitActionData.MasterParam
CREATE TABLE party_ability_list (
	id INTEGER,
	type INTEGER,
	name TEXT,
	description TEXT,
	magic INTEGER,
	rifle_range INTEGER,
	attack_range INTEGER,
	attribute INTEGER,
	power INTEGER,
	power2 INTEGER,
	effect_img TEXT,
	effect_se TEXT
);

-- AbilityParam.ABILITY_TYPE_Param
CREATE TABLE ability_type_list (
	id INTEGER,
	category INTEGER,
	target TEXT
);

-- FitmentParam.FitmentType.MasterParam
CREATE TABLE fitment_type_list (
	id INTEGER,
	category INTEGER
);

-- SpeciesData.MasterParam
CREATE TABLE subspecies_type_list (
	id INTEGER,
	name TEXT,
	type INTEGER
);

-- AllInOneUnitData.MasterExpParam (inserted with column names, "id" named as its key); data is "exp,exp,..."
CREATE TABLE unit_exp_list (
	id INTEGER PRIMARY KEY,
	data TEXT
);

-- UnitParam.DismantleData.MasterParam; data is the converted list
CREATE TABLE unit_dismantle_list (
	id INTEGER,
	data TEXT
);

-- MasterUnitLibrary.MasterParam
CREATE TABLE unit_library (
	id INTEGER,
	name TEXT,
	kana TEXT,
	description TEXT,
	speech TEXT,
	gender INTEGER,
	rank INTEGER,
	imageId TEXT
);

-- MasterFacilityData.MasterParam; id is the unique key, sent as null
CREATE TABLE facility_list (
	id INTEGER PRIMARY KEY,
	type INTEGER,
	level INTEGER,
	req_money INTEGER,
	req_stuff INTEGER,
	req_time INTEGER,
	req_home_level INTEGER,
	food_max_plus INTEGER,
	money_max_plus INTEGER,
	ownunit_max_plus INTEGER,
	production_volume INTEGER,
	production_limit INTEGER,
	shortcut_cost INTEGER
);

-- UnitParam.EvolutionData.MasterParam (columns in the order the title builds each row: the server's keys, then group_id)
CREATE TABLE unit_evolution_list (
	id INTEGER,
	cost_gold INTEGER,
	cost_food INTEGER,
	next TEXT,
	condition TEXT,
	group_id INTEGER
);

-- MasterChatMessageData.MasterParam; id is the unique key, sent as null
CREATE TABLE chat_message_list (
	id INTEGER PRIMARY KEY,
	num INTEGER,
	msg_text TEXT
);

-- MasterMercenaryExp.MasterParam
CREATE TABLE mercenary_exp_list (
	level INTEGER,
	exp INTEGER,
	stamina INTEGER
);

-- MasterScenario.HuntMasterParam
CREATE TABLE hunt_scenario_group_list (
	id INTEGER,
	name TEXT
);

-- MasterTitleData.MasterParam
CREATE TABLE war_title_list (
	id INTEGER,
	name TEXT,
	"desc" TEXT
);

-- MasterScenarioFace.MasterParam
CREATE TABLE scenario_face_list (
	id INTEGER,
	image_name TEXT,
	face_x INTEGER,
	face_y INTEGER
);

-- MasterGameParameter.MasterParam
CREATE TABLE game_param_list (
	id INTEGER,
	val1 INTEGER,
	val2 INTEGER
);
