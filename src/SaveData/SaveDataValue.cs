namespace SaveData
{
// Int
	public enum SD_INT
	{
		/// <summary>
		/// Numbers come from declaration order: master_db is 8 and last_use_ability_party_num is
		/// 24. Inserting or reordering entries renumbers everything after, so append new keys at
		/// the end.
		/// </summary>
		version_app_server,			///< version_app_server.json
		version_master,			///< version_master.json
		version_master_server,	///< version_master_server.json
		version_notice,			///< version_notice.json
		version_notice_server,	///< version_notice_server.json
		version_resource,		///< version_resource.json
		version_resource_server,	///< version_resource_server.json
		assetbundle_last_update,	///< アセットバンドル_更新時刻
		master_db,				///< マスターDB
		master_value_sstone_count_stamina,
		master_value_sstone_hut_continue,			///<			　吉兆石　現在寝食継続　の消費石
		master_value_sstone_equip_detach,				///<   　吉兆石　武将継続(装備付)　の消費石
		master_value_buy_gold_per_sstone,				///<   　吉兆石1個あたりの購入量 ゴールド
		master_value_buy_food_per_sstone,				///<   　吉兆石1個あたりの購入量 食料
		iap_is_not_consume_purchase,		///< IAP:非消費型いるかどうか
		iap_last_purcahse_grant_num,			///< IAP:前回交換済み数
		iap_last_purchase_price,			///< IAP:前回購入したアイテムの日本円での価格
		iap_last_purchase_id,			///< IAP:前回購入したアイテムのProductId
		iap_last_purcahse_need_exec,			///< IAP:前回購入したアイテム交換が必要かどうか
        notification_setting_stamina,      //< プッシュ通知設定_スタミナ
		debug_ingame_tutorial_ingame,			///<インゲームチュートリアル
		filter_init,				///< フィルター初期化
		master_db_absolutely_ver,			///< マスターDB絶対更新の際のバージョン
		last_use_unit_party_num,    //< 戦闘画面で最後に使用したパーティ数
		last_use_ability_party_num,    //< 戦闘画面で最後に使用したパーティ数
	};

	// Float
	public enum SD_FLOAT
	{
		/// <summary>
		/// Numbered implicitly from 0: volume_bgm is 0 and volume_se is 1. Append new keys at the
		/// end.
		/// </summary>
		volume_bgm,			///< BGM音量
		volume_se,			///< 効果音音量
	};

	// String
	public enum SD_STR
	{
    /// <summary>
    /// Numbers are explicit and sparse: 6 to 14, 100 to 109, 999, 9999 and 10000 to 10007. A new
    /// key needs an unused number, because a repeated value would make two names equal.
    /// </summary>
    filter_unitlist_list = 6,
    filter_unitlist_hparty = 7,
    filter_unitlist_gallery = 8,
    filter_unitlist_strengthen = 9,
    filter_unitlist_mix = 10,
    filter_abilitylist_fomation = 11,
    filter_unitlist_sell = 12,
    filter_fitment_unitInfo_ = 13, 
    filter_fitment_sell_ = 14, 
		debug_war_party = 100, 						///< 戦闘画面で最後に使用したパーティ
		debug_war_party_enemy = 101,						///< 戦闘画面で最後に使用した敵パーティ
		debug_hunt_party_placement_ids = 102,			///< ザコ狩りでパーティを選択をした際に、メンバーの配置になったUnitIDを記録したもの
		debug_hunting_party = 103,						///< 戦闘画面で最後に使用した狩猟用パーティ
		debug_party_ability = 104,						///< 戦闘画面で最後に使用した能力パーティ
		debug_api_abilities = 105,						///< 戦闘リザルト
		debug_api_hunting_party = 106,						///< 狩猟リザルト
		debug_api_hunting_ability = 107,						///< 狩猟リザルト
		debug_api_materials = 108,						///< 戦闘リザルト
		facility_production = 109,		///< 生産中の施設
		test_db_last_update = 999,		///< DBテスト最終更新日
		db_version = 9999,					///< dbバージョン
		user_id = 10000,					///< ユーザーID
		user_password = 10001,				///< ユーザーパスワード
		iap_last_purcahse_item_id = 10002,					///< IAP:最後に購入した際のproduct ID
		iap_last_purcahse_item_name = 10003,					///< IAP:最後に購入した際のアイテム名
		iap_last_purcahse_receipt_data = 10004,		///< IAP:最後に購入した際のreceipt data
		iap_last_purcahse_signature_data = 10005,		///< IAP:最後に購入した際のsignature data
		iap_last_purcahse_transaction_id = 10006,		///< IAP:最後に購入した際のtransaction_id
		takeover_user_code = 10007,			///< 引き継ぎID
	};
}
