/*
 * Runs the result screen shown after a hunt as a state machine that `_Update` advances once per
 * frame. `_Start` reads the `ResultNeedData` that the calling scene passed through the
 * `IntentManager`. From it, `_Start` builds one experience card per unit and a drop list capped at
 * `DROP_ITEM_MAX`, then starts two loading coroutines. After loading and a fade, the states step
 * through the experience window, the item window, the end-of-hunt server call, an optional gamble
 * dice effect, the first-clear reward, the clear effect with the complete reward, an optional
 * friend request, and finally the next scene. Each Setup state acts once and moves on to a wait
 * state, which only a window, dialog or coroutine callback leaves by writing `state_`. The server
 * response fills the reward, story and friend fields that the later steps read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Dialog;
using static IntentManager;

/// <summary>
/// Registers itself as the `DialogCallbackListener` of the custom reward and friend dialogs and of
/// the message dialogs it creates. Clicks and dismissals from those dialogs therefore come back
/// through `OnClickDialog` and `OnDismissDialog`.
/// </summary>
public class HuntingResultScene : CmpBaseScene, DialogCallbackListener {

	//===============================
	// description
	//===============================
	public static readonly string INTENT_TAG_NEED_DATA = "Result_Need_Data";
	/// <summary>
	/// These are the intent keys under which `_Start` finds the result data object and the
	/// auto-hunt flag. When the flag is missing, it is read as false.
	/// </summary>
	public static readonly string INTENT_TAG_AUTO_HUNT = "Result_Auto_Hunt";

	/// <summary>
	/// A Setup state does its work in one `_Update` call and then moves on. The state that follows
	/// it, such as `GetExp`, `Reward` or `Friend`, is a wait state that `_Update` ignores until a
	/// callback assigns `state_`.
	/// </summary>
	public enum State {
		Loading,

		SceneFadeOut,

		ResultSetup,
		GetExp,
		GetItemSetup,
		GetItem,

		EndConnectorSetup,	//!< 狩猟終了
		EndConnector,

		GambleDiceSetup,	//!< ガチャサイコロ演出
		GambleDiceOpen,
		GambleDice,

		RewardSetup,		//!< はじめてクリア報酬
		Reward,

		ClearEffectSetup,	//!< クリア演出
		Clear,

		ClearRewordSetup,	//!< コンプリート報酬
		ClearReword,

		FriendSetup,
		Friend,

		GotoSceneSetup,		//!< 次のシーンへ
		GotoScene,			//!< 次のシーンへ

		End,				//!< リザルト画面終了
	};

	//===============================
	// UI
	//===============================
	public CmpHuntResultExpWindow resultWindow_;
	public CmpHuntResultItemWindow itemWindow_;
	public CmpRewardDialog cmpRewarDialog_;
	/// <summary>
	/// Dialog wrapper around `cmpRewarDialog_`. It is shown for both the first-clear reward and the
	/// complete reward, so `OnDismissDialog` tells the two apart by the current state.
	/// </summary>
	private DialogItem rewardDialog_ = null;

	public CmpFriendDialog cmpFriendDialog_;
	/// <summary>
	/// Set to 5 whenever the end-hunt call succeeds. It is replaced by the response's
	/// `friend_point` value when that key exists and the friend dialog component is assigned.
	/// </summary>
	private int friend_point_ = 0;

	private DialogItem friendDialog_ = null;
	/// <summary>
	/// Holds whichever friend request result dialog was created last. `OnDismissDialog` compares
	/// its id to decide when to leave the `Friend` state.
	/// </summary>
	private DialogItem friendReqeustDialog_ = null;
	private DialogItem errorDialog_ = null;

	public GameObject gambleDiceRoot_;
	private GameObject gambleDiceView_;
	private CmpGambleDice gambleDiceEffect_;

	public Transform dialogParent_ = null;

	public CmpNewUnitControl cmpNewUnitControl_;
	public CmpCmpleteWindow completeWindow_;

	private FadeManager fadeManager_;
	private State state_;
	/// <summary>
	/// Seconds spent in `GotoScene`. It is reset to zero in `GotoSceneSetup`.
	/// </summary>
	private float counter_;

	private int getExp_;
	private int gold_;
	private int mercenaryExp_;
	private bool isGamble_;
	private DropItem[] dropDataList_;
	private ExpCard[] cardDataList_;
	private AllInOneUnitData[] partyPlacementDat_;
	private ResultNeedData resultNeedData_;
	private bool isAreaClear_;
	/// <summary>
	/// Set to true by `GambleDiceSetup` and passed to `EndHunting`. It is cleared again in
	/// `ResultBegin` and when the item window closes.
	/// </summary>
	private bool useGambleDice_;
	/// <summary>
	/// True from `Loading()` until `_Loading` finishes. `ResultSeLoading` never touches it, so the
	/// `Loading` state does not wait for the sound effects.
	/// </summary>
	private bool isLoading_;

	private RewardData firstReward_;
	private RewardData completeReward_;
	private API.FriendlyTroops friendData_;
	private bool isAutoHunting_;
	/// <summary>
	/// Items from the `drop` array of the end-hunt response. It is null when the response has no
	/// such array, and `OnGambleDiceFinish` then treats the roll as a failure.
	/// </summary>
	private DropItem[] gambleDropList_;

	/// <summary>
	/// `newUnitAssetList_` is keyed by unit image name and `newUnitDataList_` by unit id. Both are
	/// filled in `_Loading` only when there are drops, and `OnRequestNewUnitDelegate` uses them to
	/// play the new-unit effect.
	/// </summary>
	private Dictionary<string, UnitAsset> newUnitAssetList_;
	private Dictionary<int, AllInOneUnitData> newUnitDataList_;

	/// <summary>
	/// Becomes true once the end-hunt call has succeeded. A later pass through `EndConnectorSetup`
	/// then goes straight to `RewardSetup` instead of calling the server again.
	/// </summary>
	private bool isFinishAPI_;
	private StoryData storyData_;

	public static readonly string UI_ATLAS_PATH = "Image/Atlas/UI_1_Atlas";
	public static readonly string PREFAB_GAMBLEDICE_PATH = "Prefabs/HuntingResult/NoticeEffect_GambleDice";
	/// <summary>
	/// Only the first 14 server drops are kept. For example, 20 drops give a `dropDataList_` of
	/// length 14.
	/// </summary>
	public static readonly int DROP_ITEM_MAX = 14;

	/// <summary>
	/// Releases the dialog items, unit assets and cached lists. It also removes the request-scene
	/// and `Gatsha` intents from the `IntentManager` and unloads this scene's sound effect
	/// category.
	/// </summary>
	public override void _OnDestroy() {
		fadeManager_ = null;
		resultWindow_ = null;
		itemWindow_ = null;
		dropDataList_ = null;
		cardDataList_ = null;

		cmpRewarDialog_ = null;
		if(rewardDialog_ != null) {
			rewardDialog_.Destroy();
			rewardDialog_ = null;
		}
		cmpFriendDialog_ = null;
		if(friendDialog_ != null) {
			friendDialog_.Destroy();
			friendDialog_ = null;
		}
		if(friendReqeustDialog_ != null) {
			friendReqeustDialog_.Destroy();
			friendReqeustDialog_ = null;
		}
		if(errorDialog_ != null) {
			errorDialog_.Destroy();
			errorDialog_ = null;
		}

		gambleDiceRoot_ = null;
		gambleDiceView_ = null;
		gambleDiceEffect_ = null;
		dialogParent_ = null;

		firstReward_ = null;
		completeReward_ = null;
		friendData_ = null;
		if(partyPlacementDat_ != null) {
			for(var i = 0;i < partyPlacementDat_.Length;i++) {
				partyPlacementDat_[i] = null;
			}
			partyPlacementDat_ = null;
		}
		if(resultNeedData_ != null) {
			resultNeedData_.Clear();
			resultNeedData_ = null;
		}
		if(gambleDropList_ != null) {
			for(var i = 0;i < gambleDropList_.Length;i++) {
				gambleDropList_[i] = null;
			}
			gambleDropList_ = null;
		}
		cmpNewUnitControl_ = null;
		completeWindow_ = null;

		// Each cached unit asset is cleared before the dictionary itself. Null entries are skipped
		// because the new-unit load callback can store a null asset.
		if(newUnitAssetList_ != null) {
			foreach(var item in newUnitAssetList_) {
				if(item.Value == null) {
					continue;
				}
				item.Value.Clear();
			}
			newUnitAssetList_.Clear();
			newUnitAssetList_ = null;
		}

		if(newUnitDataList_ != null) {
			newUnitDataList_.Clear();
			newUnitDataList_ = null;
		}

		storyData_ = null;

		var intentMgr = Singleton<IntentManager>.instance;
		if(intentMgr != null) {
			intentMgr.removeIntent(IntentManager.INTENT_REQUEST_SCENE);

			intentMgr.removeIntent("Gatsha");
		}

		if(Singleton<SoundManager>.instance != null) {
			Singleton<SoundManager>.instance.UnLoad(SoundType.SE, RCATEGORY.HuntingResult);
		}
	}

	/// <summary>
	/// Both the scene fade-out callback and the simple fade-out callback end in `ResultBegin`, so
	/// either fade path starts the result display. The window callbacks registered here are what
	/// later move the state machine out of its wait states.
	/// </summary>
	public override void _Awake() {
		//===============================
		//! フェード処理を初期化
		//===============================
		fadeManager_ = Singleton<FadeManager>.instance;
		fadeManager_.SetDelegateSceneFadeOut(OnSceneFadeOutFinish);
		fadeManager_.SetDelegateSimpleFadeIn(OnFadeInFinish);
		fadeManager_.SetDelegateSimpleFadeOut(OnFadeOutFinish);

		if(resultWindow_) {
			resultWindow_.closeFinishDelegate_ = OnCloseWindow;
		}
		if(itemWindow_) {
			itemWindow_.closeFinishDelegate_ = OnCloseWindow;
			itemWindow_.gambleDiceShowDelegate_ = GambleDiceShowDelegate;
			itemWindow_.requestNewUnitDelegate_ = OnRequestNewUnitDelegate;
		}
		state_ = State.Loading;

		//===============================
		//! UIをロード
		//===============================
		var resLoader = Singleton<ResourceLoader>.instance;
		// Preloads the UI atlas while the scene starts.
		resLoader.LoadPrefab(UI_ATLAS_PATH);
	}

	public override void _Start() {

		//===============================
		// 狩猟結果
		//===============================
		if(resultWindow_) {
			// Both windows stay hidden until `ResultSetup` and `GetItemSetup` fill and open them.
			resultWindow_.gameObject.SetActive(false);
		}

		//===============================
		// 取得アイテム
		//===============================
		if(itemWindow_) {
			itemWindow_.gameObject.SetActive(false);
		}

		//===============================
		// 報酬
		//===============================
		if(cmpRewarDialog_) {
			// Wraps the custom reward and friend components as dialog items with this scene as
			// listener. The items are created once and shown later by the reward and friend
			// coroutines.
			rewardDialog_ = DialogManager.CustomDialog(cmpRewarDialog_, this);
		}
		//===============================
		// フレンド
		//===============================
		if(cmpFriendDialog_) {
			friendDialog_ = DialogManager.CustomDialog(cmpFriendDialog_, this);
		}
		//===============================
		// new判定
		//===============================
		if(cmpNewUnitControl_) {
			cmpNewUnitControl_.newUnitFinishDelegate_ = OnNewUnitFinish;
		}
		if(completeWindow_) {
			completeWindow_.nextTapScreenDelegate_ = OnCompleteWindowNext;
		}

		// 獲得経験値
		gold_ = 0;
		mercenaryExp_ = 0;
		dropDataList_ = null;
		cardDataList_ = null;

		// 呼び出し元探索
		var intentMgr = Singleton<IntentManager>.instance;
		// The intent is read without being removed here. `_OnDestroy` removes it when the scene
		// ends.
		var currentIntent = intentMgr.getIntent(IntentManager.INTENT_REQUEST_SCENE);

		// 情報設定
		if(currentIntent != null) {
			// 経験値
			resultNeedData_ = (ResultNeedData)currentIntent.getObject(INTENT_TAG_NEED_DATA);
			isAutoHunting_ = currentIntent.getBool(INTENT_TAG_AUTO_HUNT, false);
		}

		// 経験値データ
		if(resultNeedData_ != null) {
			//　経験値
			getExp_ = resultNeedData_.exp_;
			gold_ = resultNeedData_.gold_;
			mercenaryExp_ = resultNeedData_.mercenaryExp_;
			isGamble_ = resultNeedData_.isGamble_;
			isAreaClear_ = resultNeedData_.isAreaClear_;

			var unitList = resultNeedData_.unitDataList_;
			if(unitList != null) {
				var unitCnt = unitList.Length;
				cardDataList_ = new ExpCard[unitCnt];

				// Builds one card per party slot. A null slot stays null in `cardDataList_`, and
				// every later loop over the cards skips it.
				for(int i = 0;i < cardDataList_.Length;i++) {
					if(unitList[i] == null) {
						continue;
					}

					var allInOne = AllInOneUnitData.Parse(unitList[i]);
					var exp = getExp_;
					var eff = false;
					// A unit with zero current HP gets no experience and is marked as not
					// surviving. For example, with `getExp_` 120, surviving units get 120 and a
					// unit at 0 HP gets 0.
					if(unitList[i].currentHp_ == 0) {
						exp = 0;
						eff = true;
					}
					cardDataList_[i] = new ExpCard(allInOne, exp);

					cardDataList_[i].level = allInOne.lv_;
					cardDataList_[i].levelCap_ = allInOne.lvCap_;
					cardDataList_[i].expTable_ = allInOne.GetExpTable();
					cardDataList_[i].currentExp_ = allInOne.exp_;
					cardDataList_[i].isSurvival_ = !eff;
				}
			}

			//	獲得アイテム
			var dropList = resultNeedData_.dropList_;
			if(dropList != null) {
				var count = dropList.Length;
				// Caps the copy at `DROP_ITEM_MAX`, so only the first entries of a longer server
				// list are turned into `DropItem`s.
				if(DROP_ITEM_MAX < count) {
					count = DROP_ITEM_MAX;
				}
				dropDataList_ = new DropItem[count];

				// アイコン情報
				for(var i = 0;i < dropDataList_.Length;i++) {
					DropItem drop = new DropItem(dropList[i]);
					dropDataList_[i] = drop;
				}
			}

			//	フレンド申請
			friendData_ = resultNeedData_.friendData_;
			// Attaches the unit master record to the friend data for the friend dialog. When the
			// unit id is not in the master table, `master_` is left unchanged.
			if(friendData_ != null) {
				var unitMasterList = MasterUnitData.Load();

				var unitId = friendData_.unitId_;
				if(unitMasterList.ContainsKey(unitId)) {
					friendData_.master_ = unitMasterList[unitId];
				}
			}

		}

		// The title falls back to "-" when there is no result data or the area id is not in the
		// area master.
		var areaName = "-";
		if(resultNeedData_ != null) {
			var areaList = MasterHuntingAreaData.Load();
			if(areaList.ContainsKey(resultNeedData_.areaId_)) {
				areaName = areaList[resultNeedData_.areaId_].name_;
			}
		}

		if(resultWindow_) {
			resultWindow_.SetTitle(areaName);
		}
		if(itemWindow_) {
			itemWindow_.SetTitle(areaName);
		}

		Loading();
	}

	/// <summary>
	/// Runs the asset loading and the sound effect loading as two concurrent coroutines. Only
	/// `_Loading` clears `isLoading_`.
	/// </summary>
	private void Loading() {
		isLoading_ = true;
		StartCoroutine(_Loading());

		StartCoroutine(ResultSeLoading());
	}

	/// <summary>
	/// Loads, in order, the gamble dice effect, the new-unit control, the party unit icons and the
	/// drop item icons. It also sets the new flags on drop items and finally clears `isLoading_`,
	/// which lets `_Update` start the fade. The `yield return 0` steps spread the work over several
	/// frames.
	/// </summary>
	private IEnumerator _Loading() {
		// ローディング処理
		yield return 0;

		//===============================
		// ガチャサイコロのエフェクト入力
		//===============================
		var req = Resources.LoadAsync<GameObject>(PREFAB_GAMBLEDICE_PATH);
		// Polls the asynchronous resource request once per frame until it completes.
		while(req.isDone == false) {
			yield return 0;
		}

		var prefab = req.asset as GameObject;
		gambleDiceView_ = GameObject.Instantiate(prefab) as GameObject;
		// The instantiated dice effect is parented under `gambleDiceRoot_` and centred on it.
		gambleDiceView_.transform.parent = gambleDiceRoot_.transform;
		gambleDiceView_.transform.localPosition = Vector3.zero;
		gambleDiceEffect_ = gambleDiceView_.GetComponent<CmpGambleDice>();

		yield return 0;

		yield return StartCoroutine(gambleDiceEffect_.LoadAsset());
		// These callbacks are set only after the effect's assets have loaded. Opening then
		// triggers the shake, and closing shows the roll result.
		gambleDiceEffect_.openDelegate_ = OnGambleDiceOpen;
		gambleDiceEffect_.closeDelegate_ = OnGambleDiceFinish;

		//===============================
		// new判定プレハブロード
		//===============================
		yield return 0;

		yield return StartCoroutine(cmpNewUnitControl_.Load());

		//===============================
		// コンプリート判定ポップアップ
		//===============================
		if(completeWindow_) {
			// Parks the complete window above the screen at y = 1300. `_ShowClearEffect` moves it
			// to the centre and `OnCompleteWindowNext` moves it back.
			completeWindow_.transform.localPosition = new Vector3(0f, 1300f, 0f);

			if(resultNeedData_ != null) {
				completeWindow_.SetAreaId(resultNeedData_.areaId_);
			}
		}

		//===============================
		// リソース想定数のチェック状態
		//===============================
		yield return 0;

		// `resList` maps each bundle name to a flag that stays false until its load callback runs.
		// Cards that share a bundle start only one load.
		var resList = new Dictionary<string, bool>();
		var unitAssetList = new Dictionary<string, UnitAsset>();
		if(cardDataList_ != null) {
			foreach(var card in cardDataList_) {
				if(card == null) {
					continue;
				}
				var unitData = (AllInOneUnitData)card.unit_;
				var imgName = unitData.master_.imgName_;
				var bundleName = UnitAsset.GetBundleName( unitData.master_.imgName_ );

				if(resList.ContainsKey(bundleName)) {
					continue;
				}
				resList.Add(bundleName, false);
				// The callback reads the icon sprite and closes the bundle at once. The sprite
				// stays available through the `UnitAsset` stored in `unitAssetList`.
				UnitAsset.Load(
					imgName,
					delegate(UnitAsset _data) {
					_data.ReadIconSprite();
					_data.CloseBundle();

					var name = _data.BundleName;
					if(resList.ContainsKey(name)) {
						resList[name] = true;
					}
					unitAssetList.Add(name, _data);
					return;
				});
				yield return 0;
			}

			//===============================
			// リソースロード待ち
			//===============================
			var res = false;
			// Re-checks every bundle flag once per frame. The loop ends only after every started
			// load has reported back.
			while(res == false) {
				yield return 0;

				res = true;
				foreach(var item in resList) {
					if(item.Value == false) {
						res = false;
						break;
					}
				}
			}

			// Second pass over the cards that assigns each icon from the loaded asset of its
			// bundle. A card whose bundle produced no asset keeps its current icon.
			foreach(var card in cardDataList_) {
				if(card == null) {
					continue;
				}
				var unitData = (AllInOneUnitData)card.unit_;
				var bundleName = UnitAsset.GetBundleName( unitData.master_.imgName_ );

				if(unitAssetList.ContainsKey(bundleName)) {
					// 待ったなしで取得する
					card.iconSprite_ = unitAssetList[bundleName].GetIconSprite();
				}
			}
		}

		var unitMasterList = MasterUnitData.Load();
		//===============================
		// ユニット取得情報
		//===============================
		if((dropDataList_ != null) && (0 < dropDataList_.Length)) {
			// ユニット情報
			newUnitDataList_ = new Dictionary<int, AllInOneUnitData>();
			Dictionary<string, UnitAsset> unitCheckList = new Dictionary<string, UnitAsset>();
			List<string> unitImgNameList = new List<string>();
			Dictionary<string, bool> newCheckList = new Dictionary<string, bool>();
			foreach(var item in dropDataList_) {
				// NULL
				if(item == null) {
					continue;
				}

				if(item.type_ == RewardData.TYPE.Unit) {
					TraceLogUtility.Log("item.id_ : " + item.id_);
					//===============================
					// マスター情報
					//===============================
					var unit = unitMasterList[item.id_];

					//===============================
					// ユニットデータ
					//===============================
					if(!newUnitDataList_.ContainsKey(item.id_)) {
						var allInOne = AllInOneUnitData.Parse(unit);
						newUnitDataList_.Add(item.id_, allInOne);
					}

					item.iconName_ = unit.name_;

					//===============================
					// 読み込みチェック
					//===============================
					var name = unit.imgName_;
					// Each new image name starts as "new" in `newCheckList`. The saved data read
					// below can clear that flag.
					if(!unitImgNameList.Contains(name)) {
						unitImgNameList.Add(name);
						newCheckList[name] = true;
					}
					if( !unitCheckList.ContainsKey( name ) ) {

						//===============================
						// ユニットのアイコンを見に行く
						//===============================
						var loadComplete = false;

						if( !unitCheckList.ContainsKey( name ) ) {
							// Loads the icon, big and front sprites for the image, waiting frame
							// by frame for the callback before the next drop. The result is stored
							// even when it is null, so a failed load is not retried for a later
							// drop with the same image.
							UnitAsset.Load(name,
								delegate(UnitAsset _data) {
								if(_data != null) {
									_data.ReadIconSprite();
									_data.ReadBigSprite();
									_data.ReadFrontSprite();
								}

								unitCheckList.Add(name, _data);
								loadComplete = true;
							}
							);
							while(loadComplete == false) {
								yield return 0;
							}
						}
						
					}
					if( unitCheckList.ContainsKey( name ) ) {
						item.iconSprite_ = unitCheckList[name].GetIconSprite();
					}
				} else {
					var spriteName = string.Empty;
					var itemName = string.Empty;

					//===============================
					//! RewardData型から必要な情報を得る
					//===============================
					RewardData.GetIconName(item.data_, ref spriteName, ref itemName);
					item.iconName_ = itemName;
					item.spriteName_ = spriteName;

				}
			}

			// Closes the bundles once the sprites have been read. The assets are kept in
			// `newUnitAssetList_` for the new-unit effect.
			foreach( var pair in unitCheckList ) {
				var asset = pair.Value;
				if(asset != null) {
					asset.CloseBundle();
				}
			}
			newUnitAssetList_ = unitCheckList;

			//===============================
			// NEWを見に行く
			//===============================
			yield return 0;
			var newSaveList = LocalSaveAccess.GetHuntUnitNewData(unitImgNameList);

			//===============================
			// 判定処理
			//===============================
			yield return 0;

			var nameKey = LocalSaveAccess.HuntUnitNewParam.image_name.ToString();
			var flagKey = LocalSaveAccess.HuntUnitNewParam.flag.ToString();
			// An image name whose saved record has flag 1 is marked as not new. For example, with
			// images A and B requested and only A saved with flag 1, only B can still get
			// `isNew_`.
			foreach(var values in newSaveList) {
				if(
					newCheckList.ContainsKey((string)values.Values[nameKey]) &&
						(((int)values.Values[flagKey]) == 1)
				) {
					var imgName = (string)values.Values[nameKey];
					newCheckList[imgName] = false;
				}
			}

			// Only the first drop of a still-new image gets `isNew_`, because its entry is removed
			// from `newCheckList` right away. If a new unit drops twice, only the first copy is
			// marked.
			foreach(var item in dropDataList_) {
				// NULL
				if(item == null) {
					continue;
				}

				if(item.type_ != RewardData.TYPE.Unit) {
					continue;
				}

				if(newUnitDataList_.ContainsKey(item.id_)) {
					var unit = newUnitDataList_[item.id_].master_;
					var imgName = unit.imgName_;

					if(newCheckList.ContainsKey(imgName) && newCheckList[imgName]) {
						item.isNew_ = true;
						newCheckList.Remove(imgName);

					}
				}
			}
		}

		isLoading_ = false;

		// Resets `isFinishAPI_` so the end-hunt call is made once the item window closes.
		isFinishAPI_ = false;
	}

	//================================
	// 結果画面SE
	//================================
	private IEnumerator ResultSeLoading() {
		var seCheckList = new Dictionary<string, bool>();

		foreach(SoundResource.SE_HUNT_RESULT_TYPE type in Enum.GetValues(typeof(SoundResource.SE_HUNT_RESULT_TYPE))) {
			var seName = SoundResource.HuntResultSE(type);
			if(seCheckList.ContainsKey(seName)) {
				continue;
			}

			SoundAsset sound = null;
			SoundAsset.Load(SoundType.SE, seName,
				delegate(SoundAsset _data) {
				if(_data.isSuccess()) {

				}
				sound = _data;
				return;
			});

			// Waits for the asset load callback, which sets `sound` whether or not the load
			// succeeded.
			while(sound == null) {
				yield return 0;
			}

			yield return 0;

			// The name is recorded before the clip is read, so later types that map to the same
			// name are skipped by the check above.
			seCheckList.Add(seName, false);
			if(sound != null) {
				var res = false;
				StartCoroutine(sound.ReadSound(RCATEGORY.HuntingResult, seName,
						(_clip, _name) => {
					if(_clip != null) {
						Singleton<SoundManager>.instance.SetData(SoundType.SE, RCATEGORY.Hunting, _name, _clip);
					}
					if(seCheckList.ContainsKey(_name)) {
						seCheckList[_name] = true;
					}
					res = true;
					return;
				}));

				// Waits for the clip read to finish before the asset is cleared and the next sound
				// effect starts.
				while(res == false) {
					yield return 0;
				}
				if(sound != null) {
					sound.Clear();
				}
			}
		}

		// Final poll that ends once every recorded sound effect has reported back.
		var fin = false;
		while(fin == false) {
			fin = true;
			foreach(var item in seCheckList) {
				if(item.Value == false) {
					fin = false;
					break;
				}
			}
			yield return 0;
		}
	}

	public override void _Update() {
		switch(state_) {
			// 読み込み待ち
			case State.Loading:
				// A scene-type fade finishes through `OnSceneFadeOutFinish` and any other fade
				// finishes through `OnFadeOutFinish`. Either one calls `ResultBegin` to leave
				// `SceneFadeOut`.
				if(isLoading_ == false) {
					//=============================
					//!	画面のフェード
					//=============================
					if(fadeManager_.type_ == FadeManager.Type.Scene) {
						fadeManager_.SceneFadeOutStart();
					} else {
						fadeManager_.FadeStart(FadeManager.Type.FadeOut);
					}
					state_ = State.SceneFadeOut;
				}
				break;

			case State.ResultSetup:
				PlaySceneBGM(1f);

				// Without party cards the experience window is skipped and the item window opens
				// directly.
				if(cardDataList_ != null) {
					if(resultWindow_) {
						resultWindow_.SetAcquisition(cardDataList_, false);
						resultWindow_.Open();
					}

					state_ = State.GetExp;
				} else {
					// キャラいない時
					state_ = State.GetItemSetup;
				}
				break;

			case State.GetExp:
				break;

			case State.GetItemSetup:
				if(itemWindow_) {
					itemWindow_.SetAcquisition(gold_, mercenaryExp_, dropDataList_, isGamble_);
					itemWindow_.Open();
				}

				state_ = State.GetItem;
				break;

			case State.GetItem:
				break;

			case State.EndConnectorSetup:
				// A second visit after the call has already succeeded skips the server. This
				// happens after the dice roll: the item window closes, `OnCloseWindow` sends the
				// state here, and `isFinishAPI_` is already true.
				if(isFinishAPI_) {
					state_ = State.RewardSetup;
				} else {
					StartCoroutine(_UpdateEndConnector());
					state_ = State.EndConnector;
				}
				break;

			case State.EndConnector:
				break;

			case State.GambleDiceSetup:
				// The dice roll goes through the same end-hunt call with `useGambleDice_` set, so
				// the server response carries the dice drops.
				useGambleDice_ = true;
				state_ = State.EndConnectorSetup;
				break;

			case State.GambleDiceOpen:
				break;

			case State.GambleDice:
				break;

			case State.RewardSetup:
				ShowFirstRewoardDialog();

				state_ = State.Reward;
				break;

			case State.Reward:
				break;

			case State.ClearEffectSetup:
				ShowClearEffect();

				state_ = State.Clear;
				break;

			case State.Clear:
				break;

			case State.ClearRewordSetup:
				ShowPerfectRewardDialog();

				state_ = State.ClearReword;
				break;

			case State.ClearReword:
				break;

			case State.FriendSetup:
				// The friend dialog is shown only when friend data exists and its `friendFlag_` is
				// false. Otherwise the scene moves straight on to the transition.
				if(friendData_ != null && friendData_.friendFlag_ == false) {
					ShowFriendDialog();

					state_ = State.Friend;
				} else {
					state_ = State.GotoSceneSetup;
				}
				break;

			case State.Friend:
				break;

			case State.GotoSceneSetup:
				counter_ = 0f;
				state_ = State.GotoScene;
				break;

			case State.GotoScene:
				counter_ += Time.deltaTime;
				// Waits just over 0.2 seconds before leaving the scene, for example about 13
				// frames at 60 fps.
				if(0.2f < counter_) {
					// This first branch is tested before the story data. When it does not apply
					// and story data is present, a new request intent carries that data to the
					// story scene. Otherwise the stage select scene is loaded.
					if(ahz != null && ahz.IsTutorial()) {
						TutorialScene();
					} else if(storyData_ != null) {
						var intentMgr = Singleton<IntentManager>.instance;
						var currentIntent = new Intent();

						currentIntent.putInt(CmpHuntingStoryScene.INTENT_NEXT_SCENE, 0);
						currentIntent.putObject(CmpHuntingStoryScene.INTENT_DATA, storyData_);

						intentMgr.putIntent(CmpHuntingStoryScene.INTENT_REQUEST_KEY, currentIntent);
						
						GoHuntingStoryScene();
					} else {
						GotoStageSelectScene();
					}
					state_ = State.End;
				}
				break;

			case State.End:
				break;
		}
	}

	//================================
	// 経験値反映処理
	//================================
	private IEnumerator _UpdateEndConnector() {
		yield return 0;

		ShowLoadingDialog();

		yield return 0;

		var connector = Singleton<API.Connector>.instance;
		connector.EndHunting(delegate(API.Response _res) {
			//================================
			// 成功時
			//================================
			if(_res.isSuccess()) {
				// ガチャダイス更新
				var gambleList = _res.json_.GetJsonArray("drop");

				if(gambleList != null) {
					var gambleArray = new RewardData[gambleList.Length];
					var gambleDropList = new DropItem[gambleArray.Length];

					for(var i = 0;i < gambleList.Length;i++) {
						gambleArray[i] = new RewardData(gambleList[i]);

						gambleDropList[i] = new DropItem(gambleArray[i]);
					}
					gambleDropList_ = gambleDropList;
				} else {
					gambleDropList_ = null;
				}

				// 追加報酬
				var firstJson = _res.json_.GetJson("first_reward");
				if(firstJson != null) {
					firstReward_ = new RewardData(firstJson);
				}
				var completeJson = _res.json_.GetJson("complete_reward");
				if(completeJson != null) {
					completeReward_ = new RewardData(completeJson);
				}

				// シナリオ
				storyData_ = null;
				// `storyData_` was cleared just above, so a response without a usable `scenario`
				// leads to the stage select scene instead of the story scene.
				if(_res.json_.IsKey("scenario")) {
					var scenarioJson = _res.json_.GetJson("scenario");
					if(scenarioJson != null) {
						storyData_ = new StoryData(scenarioJson);
					}
				}

				// フレンドポイント
				friend_point_ = 5;
				if(_res.json_.IsKey("friend_point") && cmpFriendDialog_) {
					friend_point_ = _res.json_.GetInt("friend_point");
				}

				if(ahz != null && ahz.IsTutorial()) {
					StartCoroutine(TutorialWaveClearConnect());
				} else {
					StartCoroutine(_UpdateEndConnectorFinish()); 
				}
			} else {
				DismissLoadingDialgog(null);
				//コネクタ側にエラー処理を投げる
				connector.LaunchError(_res, GameObject.Find("UI Root"),
					delegate(DialogButtonType _type) {
						StartCoroutine(_UpdateEndConnector());
						return;
					}
				, true);
			}
			return;
		}, useGambleDice_);
	}

	/// <summary>
	/// Sends a tutorial status update and continues with the normal finish only from its callback.
	/// </summary>
	IEnumerator TutorialWaveClearConnect() {
		yield return 0;
		TutorialStatusUpdate(delegate(TutorialState _state) {
			StartCoroutine(_UpdateEndConnectorFinish());
			return; } ,true);
	}

	/// <summary>
	/// Keeps the loading dialog up for half a second before removing it, then marks the call as
	/// done and picks the next state.
	/// </summary>
	private IEnumerator _UpdateEndConnectorFinish() {
		yield return new WaitForSeconds(0.5f);

		DismissLoadingDialgog(null);

		isFinishAPI_ = true;
		// On an area clear without dice the flow goes to the rewards. With dice, the effect plays
		// and the state waits in `GambleDice` until `OnGambleDiceFinish` returns to `GetItem`.
		// After a retreat the flow goes straight to the scene change.
		if(isAreaClear_) {
			if(useGambleDice_ == false) {
				state_ = State.RewardSetup;
			} else {
				if(gambleDiceEffect_ != null) {
					gambleDiceEffect_.Play();
				}
				state_ = State.GambleDice;
			}
		} else {
			// 撤退時
			state_ = State.GotoSceneSetup;
		}
	}

	//================================
	// 初回報酬
	//================================
	private void ShowFirstRewoardDialog() {
		StartCoroutine(_ShowFirstRewardDialog());
	}

	/// <summary>
	/// With no first-clear reward the coroutine skips to the clear effect. Otherwise it fills the
	/// reward dialog and shows it, and its dismissal moves `Reward` on to `ClearEffectSetup` in
	/// `OnDismissDialog`.
	/// </summary>
	private IEnumerator _ShowFirstRewardDialog() {
		yield return 0;

		if(firstReward_ == null) {
			state_ = State.ClearEffectSetup;
			yield break;
		}

		// 後から表示するために一旦シーンから消しておく
		cmpRewarDialog_.gameObject.SetActive(true);
		cmpRewarDialog_.transform.localPosition = new Vector3(0f, 1200f, 0f);
		yield return 0;

		var fin = false;
		var ret = false;
		cmpRewarDialog_.SetRewardItem(firstReward_, delegate(
			bool _ret
		) {
			ret = _ret;
			fin = true;
		});
		while(fin == false) {
			yield return 0;
		}
		yield return 0;
		// 報酬表示位置調整
		cmpRewarDialog_.transform.localPosition = Vector3.zero;
		cmpRewarDialog_.gameObject.SetActive(false);

		yield return 0;

		// When setup reports false, no dialog is shown and the flow continues by itself.
		if(ret) {
			if(rewardDialog_ != null) {
				rewardDialog_.Show();
			}
		} else {
			state_ = State.ClearEffectSetup;
		}
	}

	//================================
	// クリア演出
	//================================
	private void ShowClearEffect() {
		StartCoroutine(_ShowClearEffect());
	}

	/// <summary>
	/// With no complete reward the coroutine skips to the friend step. Otherwise it opens the
	/// complete window, whose next-tap callback `OnCompleteWindowNext` moves the flow to the
	/// complete reward dialog.
	/// </summary>
	private IEnumerator _ShowClearEffect() {
		yield return 0;

		if(completeReward_ == null) {
			state_ = State.FriendSetup;
			yield break;
		}

		if(completeWindow_) {
			completeWindow_.transform.localPosition = Vector3.zero;

			completeWindow_.Open();
		}
	}

	//================================
	// コンプリート報酬
	//================================
	private void ShowPerfectRewardDialog() {
		StartCoroutine(_ShowPerfectRewardDialog());
	}

	/// <summary>
	/// Reuses the reward dialog for the complete reward. The title and text are set after the item
	/// setup, just before the dialog is shown. `completeReward_` is known to be non-null here
	/// because `_ShowClearEffect` only leads here when it is set.
	/// </summary>
	private IEnumerator _ShowPerfectRewardDialog() {
		yield return 0;

		// 後から表示するために一旦シーンから消しておく
		cmpRewarDialog_.gameObject.SetActive(true);
		cmpRewarDialog_.transform.localPosition = new Vector3(0f, 1200f, 0f);
		yield return 0;

		var fin = false;
		var ret = false;
		cmpRewarDialog_.SetRewardItem(completeReward_, delegate(
			bool _isSucsess
		) {
			ret = _isSucsess;
			fin = true;
		});
		while(fin == false) {
			yield return 0;
		}
		yield return 0;
		// 報酬表示位置調整
		cmpRewarDialog_.transform.localPosition = Vector3.zero;
		cmpRewarDialog_.gameObject.SetActive(false);

		yield return 0;

		// タイトルを書き換える
		if(cmpRewarDialog_) {
			cmpRewarDialog_.SetTitle("完全制覇報酬");
			cmpRewarDialog_.SetRewardText("完全制覇報酬を獲得しました！");
		}

		// When setup reports false, the flow continues straight to the friend step. Otherwise
		// dismissing the dialog in the `ClearReword` state does the same through
		// `OnDismissDialog`.
		if(ret) {
			if(rewardDialog_ != null) {
				rewardDialog_.Show();
			}
		} else {
			state_ = State.FriendSetup;
		}
	}
	// ================================
	// フレンド申請
	// ================================
	private void ShowFriendDialog() {
		StartCoroutine(_ShowFriendDialog());
	}

	/// <summary>
	/// Prepares the friend dialog out of view the same way as the reward dialog. The friend point
	/// value is applied after the unit setup callback has returned.
	/// </summary>
	private IEnumerator _ShowFriendDialog() {
		yield return 0;

		// フレンド表示
		cmpFriendDialog_.gameObject.SetActive(true);
		cmpFriendDialog_.transform.localPosition = new Vector3(0f, 1200f, 0f);
		yield return 0;

		var fin = false;
		var ret = false;
		cmpFriendDialog_.SetFriendUnit(friendData_, delegate(
			bool _isSucsess
		) {
			ret = _isSucsess;
			fin = true;
		});
		while(fin == false) {
			yield return 0;
		}

		// フレンドポイント設定
		cmpFriendDialog_.SetFriendPoint(friend_point_);
		yield return 0;

		cmpFriendDialog_.transform.localPosition = Vector3.zero;
		cmpFriendDialog_.gameObject.SetActive(false);
		yield return 0;

		// When the dialog is shown, dismissing it is handled in `OnDismissDialog`: the negative
		// button goes to the scene change and any other button sends the friend request.
		if(ret) {
			if(friendDialog_ != null) {
				friendDialog_.Show();
			}
		} else {
			state_ = State.GotoSceneSetup;
		}
	}

	/**
	 * フレンド申請通信処理
	 */
	private IEnumerator ShowFriendRequest() {
		yield return 0;

		ShowLoadingDialog();

		var connector = Singleton<API.Connector>.instance;

		var friendUserId = friendData_.userId_;
		connector.RequestFriend(delegate(API.Response _res) {
			DismissLoadingDialgog(null);

			//================================
			// 成功時
			//================================
			if(_res.isSuccess()) {
				StartCoroutine(ShowFriendRequestResultDialog());
			} else if(_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)API.ErrorCode.ERR_FRIEND_REQUEST_ALREDY_EXIST) {
				StartCoroutine(ShowFriendAlreadyExistDialog());
			} else if(_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)API.ErrorCode.ERR_FRIEND_ALREDY_FRIEND) {
				StartCoroutine(ShowFriendAlreadyFriendDialog());
			} else if(_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)API.ErrorCode.ERR_FRIEND_MY_MAX_FRIEND) {
				StartCoroutine(ShowFriendMyMaxDialog());
			} else if(_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)API.ErrorCode.ERR_FRIEND_TARGET_MAX_FRIEND) {
				StartCoroutine(ShowFriendTargetMaxDialog());
			} else {
				// コネクタ側にエラー処理を投げる
				connector.LaunchError(_res, GameObject.Find("UI Root"),
					delegate(DialogButtonType _type) {
						StartCoroutine(ShowFriendRequest());
						return;
					}
				, false);
			}

			return;
		}, friendUserId);
	}

	/**
	 * フレンド申請結果
	 */
	private IEnumerator ShowFriendRequestResultDialog() {
		yield return 0;

		// フレンド申請した
		friendReqeustDialog_ = DialogManager.CreateDialog(
			"フレンド申請"
			, null
			, "フレンド申請しました！"
			, null
			, "完了"
			, false
			, this, false
			, dialogParent_ );
		yield return 0;

		if(friendReqeustDialog_ != null) {
			friendReqeustDialog_.Show();
		}
	}

	/**
	 * フレンド申請再送
	 */
	private IEnumerator ShowFriendAlreadyExistDialog() {
		yield return 0;

		// フレンド申請した
		friendReqeustDialog_ = DialogManager.CreateDialog(
			"フレンド申請"
			, string.Empty
			, "このプレイヤーはすでに\nフレンド申請を送信しています。"
			, null
			, "OK"
			, true
			, this, false
			, dialogParent_ );
		yield return 0;


		if(friendReqeustDialog_ != null) {
			friendReqeustDialog_.Show();
		}
	}

	private IEnumerator ShowFriendAlreadyFriendDialog() {
		yield return 0;

		friendReqeustDialog_ = DialogManager.CreateDialog(
			"フレンド申請"
			, string.Empty
			, "このプレイヤーはすでにフレンドに\nなっています。"
			, null
			, "OK"
			, true
			, this, false
			, dialogParent_ );
		yield return 0;


		if(friendReqeustDialog_ != null) {
			friendReqeustDialog_.Show();
		}
	}

	private IEnumerator ShowFriendMyMaxDialog() {
		yield return 0;

		friendReqeustDialog_ = DialogManager.CreateDialog(
			"フレンド申請"
			, string.Empty
			, "フレンド枠が\n上限に達していたため\n申請できませんでした。"
			, null
			, "OK"
			, true
			, this, false
			, dialogParent_ );
		yield return 0;


		if(friendReqeustDialog_ != null) {
			friendReqeustDialog_.Show();
		}
	}

	private IEnumerator ShowFriendTargetMaxDialog() {
		yield return 0;

		friendReqeustDialog_ = DialogManager.CreateDialog(
			"フレンド申請"
			, string.Empty
			, "相手のフレンド枠が\n上限に達していたため\n申請できませんでした。"
			, null
			, "OK"
			, true
			, this, false
			, dialogParent_ );

		yield return 0;


		if(friendReqeustDialog_ != null) {
			friendReqeustDialog_.Show();
		}
	}

	/// <summary>
	/// Called by the item window for a unit drop. When the scene holds both the unit data and its
	/// loaded asset, the new-unit effect plays and `OnNewUnitFinish` later reports back to the
	/// window. Otherwise the window is told at once that the unit information is closed. Despite
	/// its name, `noNew` is true when the effect was started.
	/// </summary>
	public void OnRequestNewUnitDelegate(int _unitId) {
		var noNew = false;
		if((cmpNewUnitControl_ != null) && newUnitDataList_.ContainsKey(_unitId)) {
			var unitData = newUnitDataList_[_unitId];
			var imageName = unitData.master_.imgName_;

			if(newUnitAssetList_.ContainsKey(imageName)) {
				var unitAsset = newUnitAssetList_[imageName];

				cmpNewUnitControl_.SetupNewEffect(unitData, unitAsset);
				noNew = true;
			}
		}

		if(noNew == false && itemWindow_ != null) {
			itemWindow_.OnCloseUnitInformation(_unitId);
		}
	}

	public void OnNewUnitFinish(int _unitId) {
		if(itemWindow_ != null) {
			itemWindow_.OnCloseUnitInformation(_unitId);
		}
	}

	/// <summary>
	/// Moves the complete window back above the screen before the complete reward dialog is
	/// prepared.
	/// </summary>
	public void OnCompleteWindowNext() {
		if(completeWindow_) {
			completeWindow_.transform.localPosition = new Vector3(0f, 1300f, 0f);
		}

		state_ = State.ClearRewordSetup;
	}

	public void OnGambleDiceOpen(CmpNoticeEffectBase _notice) {
		if(gambleDiceEffect_ != null) {
			gambleDiceEffect_.RequestShakeThePlay();
		}
	}

	/// <summary>
	/// The roll counts as a success when the server returned at least one dice drop. The success or
	/// failure sound plays, the result is shown in the item window, and the state returns to
	/// `GetItem` so closing the window continues the flow.
	/// </summary>
	public void OnGambleDiceFinish(CmpNoticeEffectBase _notice) {

		var isSuc = ( gambleDropList_ != null ) && ( 0 < gambleDropList_.Length );
		var seName = SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.FAILURE);
		if(isSuc)
		{
			seName = SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.SUCCESS);
		}
		Singleton<SoundManager>.instance.Play(SoundType.SE, seName, 1f);

		if(itemWindow_) {
			itemWindow_.ShowGambleDiceResultDialog(isSuc, gambleDropList_);
		}

		state_ = State.GetItem;
	}

	//=============================
	//!	シーン用フェード
	//=============================
	public void OnSceneFadeOutFinish() {
		ResultBegin();
	}

	//=============================
	// フェードイン
	//=============================
	public void OnFadeInFinish() {
	}

	//=============================
	// フェードアウト
	//=============================
	public void OnFadeOutFinish() {
		ResultBegin();
	}

	/**
	 * 戦闘リザルト表示開始
	 */
	private void ResultBegin() {
		useGambleDice_ = false;
		if(isAreaClear_) {
			state_ = State.ResultSetup;
		} else {
			// 撤退時
			state_ = State.GotoSceneSetup;
		}
	}

	//================================
	// 入力イベント
	//================================
	public void OnCloseWindow() {
		if(state_ == State.GetExp) {
			state_ = State.GetItemSetup;
		} else if(state_ == State.GetItem) {
			useGambleDice_ = false;
			if(isAutoHunting_ == false) {
				state_ = State.EndConnectorSetup;
			} else {
				state_ = State.GotoSceneSetup;
			}
		}
	}

	/// <summary>
	/// Called by the item window to request the dice. The next `_Update` then routes through
	/// `EndConnectorSetup` with the dice flag set.
	/// </summary>
	public void GambleDiceShowDelegate() {
		state_ = State.GambleDiceSetup;
	}

	// OnClickDialog
	public bool OnClickDialog(int _id, DialogButtonType _type) {
		if(_id == rewardDialog_.id_) {
			if(_type == DialogButtonType.Positive) {
			}
		}

		return true;
	}

	// OnDismissDialog
	public void OnDismissDialog(int _id) {
		if(state_ == State.Reward) {
			state_ = State.ClearEffectSetup;
		} else if(state_ == State.ClearReword) {
			state_ = State.FriendSetup;
		} else if(state_ == State.Friend) {
			if(friendDialog_ != null && friendDialog_.id_ == _id) {
				if(friendDialog_.lastButtonType_ == DialogButtonType.Negative) {
					// 申請しない
					state_ = State.GotoSceneSetup;
				} else {
					StartCoroutine(ShowFriendRequest());
				}
			} else if(friendReqeustDialog_ != null && friendReqeustDialog_.id_ == _id) {
				state_ = State.GotoSceneSetup;
			} else if(errorDialog_ != null && errorDialog_.id_ == _id) {
				state_ = State.GotoSceneSetup;
			}
		}

	}

	//==============================
	// 次のscene
	//==============================
	public void GoHuntingStoryScene() {
		if(fadeManager_) {
			fadeManager_.sceneFadeOutOptional_ = true;
			fadeManager_.LoadLevel("HuntingStoryScene");
		}
	}

	public void GotoStageSelectScene() {
		if(fadeManager_) {
			fadeManager_.sceneFadeOutOptional_ = true;
			fadeManager_.LoadLevel("HuntingStageSelectScene");
		}
	}

	public void TutorialScene() {
		TutorialNextScene();
	}
}
