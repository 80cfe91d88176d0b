/*
 * Runs the unit list scene. _Start enables touch and starts the load chain. It marks the scene as
 * opened from the player scene when the INTENT_KEY intent exists, then removes that intent. The
 * chain shows the loading dialog and fetches all units, then the hunting party decks, and only
 * then builds the scroll list. Each failed step dismisses the dialog and offers a retry of that
 * same step.
 */
using API;
using Dialog;
using System.Collections.Generic;
using UnityEngine;

public class CmpUnitListScene : CmpBaseScene {
	/// ユニットのスクロールビュー
	public CmpUnitScrollView unitScrollView_;

	/// <summary>
	/// Presence of this intent marks a launch from the player scene; it is removed on every start.
	/// </summary>
	public static readonly string INTENT_KEY = "INTENT_REQUEST_KEY";

	// プレイヤーシーンから起動したかどうか
	bool isFromPlayerScene_;

	public override void _Start ()
	{
		CmpTouchManager.SetTouchable(true);

		// ユニット情報
		LoadUnitList();

		IntentManager.Intent intent = Singleton<IntentManager>.instance.getIntent(INTENT_KEY);
		// プレイヤーシーンから起動していた場合 intent != null
		if (intent != null) {
			isFromPlayerScene_ = true;
		}
		else {
			isFromPlayerScene_ = false;
		}

		// Intentクリア
		Singleton<IntentManager>.instance.removeIntent(INTENT_KEY);
	}

	private void LoadHuntingParty(AllInOneUnitData[] _allUnits) {
		Singleton<Connector>.instance.GetHuntingParty_server(delegate(Response _res) {
			if (_res.isSuccess()) {
				// 編成されているユニットとデッキ情報を割り出す
				DeckData[] decks = _res.ReadDeck(_allUnits);
				// Builds one row per deck, each row holding that deck's units, for the draw state.
				AllInOneUnitData[][] ownedTeam = new AllInOneUnitData[decks.Length][];

				for (int i=0; i<ownedTeam.Length; ++i) {
					ownedTeam[i] = decks[i].allInOneUnits_;
				}

				// ユニット一覧をセット
				unitScrollView_.SetSortSaveName(SaveData.SD_STR.filter_unitlist_list);
				unitScrollView_.MakeList(_allUnits);
				unitScrollView_.IsFromPlayerScene = isFromPlayerScene_;

				unitScrollView_.SetDrawState(true, ownedTeam, true);
				// シーン遷移後に予めセットしたユニットをタップさせる
				unitScrollView_.ScrollSeted = delegate() {
					PlaySceneBGM();

					DismissLoadingDialgog();

					// ユニットを引き継いでいたら
					IntentManager manager = Singleton<IntentManager>.instance;
					IntentManager.Intent intent = manager.getIntent("UnitList");
					if (intent != null) {
						// InfoIndex is matched against partyId_, defaulting to 0; only the first
						// match opens.
						int partyIndex = intent.getInt("InfoIndex", 0);
						List<CmpUnitItem> items = unitScrollView_.GetItemList();
						if (items != null) {
							foreach (CmpUnitItem item in items) {
								if (item == null) {
									continue;
								}
								if (item.data_.partyId_ == partyIndex) {

									// ユニット情報表示
									item.OpenUnitInfo();
									break;
								}
							}
						}
						// The intent is removed whether or not a match was found.
						manager.removeIntent("UnitList");
					}
				};
			}
			else {
				DismissLoadingDialgog();
				Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(DialogButtonType _type) {
					if (_type == DialogButtonType.Positive) {
						ShowLoadingDialog();
						LoadHuntingParty(_allUnits);
					}
				});
			}
		});
	}

	private void LoadUnitList() {
		ShowLoadingDialog();
		
		Singleton<Connector>.instance.GetUnitList_server(delegate(Response _res) {
			if (_res.isSuccess()) {
				// ユニット全取得
				AllInOneUnitData[] _allUnits = AllInOneUnitData.Parse(_res.ReadUnits());
				// Decks are read against the full unit array, so the party request waits for this
				// result.
				LoadHuntingParty(_allUnits);
			}
			else {
				DismissLoadingDialgog();
				Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(DialogButtonType _type) {
					if (_type == DialogButtonType.Positive) {
						ShowLoadingDialog();
						LoadUnitList();
					}
				});
			}
		});
	}

	public void Renewal() {
		// Redraws every item's state, as called after the leader window's request ends.
		unitScrollView_.AllUnitDrawState();
	}

	public override void _Update(){}

	public override void _Awake () {}

	public override void _OnDestroy () {}

	public void TapSellButton() {
		Singleton<FadeManager>.instance.LoadLevel ("UnitSellScene");
	}
}
