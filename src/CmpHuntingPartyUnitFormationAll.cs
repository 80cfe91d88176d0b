/*
 * Builds and drives the party formation grid. CreateUnit instantiates one UnitFormation prefab per
 * slot, lays the slots out in columns of three and fills each with a portrait, frame and rarity
 * flags; SetUnit later refreshes the same objects in place. Selection state lives on the parent
 * cmpMain_ as nowSelect and units_Copy. The touch handlers set nowSelect on press and move a held
 * portrait during the drag. On release they hit-test the drop point and ask the parent to exchange
 * or release units. Each slot object is named UnitFormation plus its index, and FindChild lookups
 * and OnTouchDown use that name to find the slot again.
 */
using UnityEngine;
using System.Collections.Generic;

// 編成画面全体の描画関連
public class CmpHuntingPartyUnitFormationAll : CmpHuntingPartyFormationUnitDelegate {

	public float startX_ = -390.0f;			// 配置開始位置
	public float startY_ = 165.0f;			// 配置開始縦幅	
	public float cellX_ = 125.0f;			// 一つ毎の横幅
	public float cellY_ = 125.0f;			// 一つ毎の縦幅

	public bool tapFlag_;						// タップ演出するか
	public CmpHuntingPartyFormationSceneMain cmpMain_;						// 親クラス
	public GameObject[] unitFormation_;						// 各パーティのユニット編成用オブジェクト

	private Dictionary<string, UnitAsset> unitAssetList_;				// 使用ユニットのアセットリスト
	private UnitOptionAsset unitOptionAsset_;					// ユニットの装飾用アセット
	private AllInOneUnitData friendData_;						// フレンドのデータ
	private bool setFriendDataFlag_;					// フレンドデータをセットしたかフラグ
	/// <summary>
	/// Read only in CreateUnit and SetUnitReleaseButton, where it decides whether release buttons
	/// are wired and shown.
	/// </summary>
	private bool releaseButton;					// リリースボタンを押せるか
	/// <summary>
	/// Filled on the first CreateUnit call; later calls reuse it.
	/// </summary>
	private Sprite[] spr_Ground_;					// パーティ用の地面スプライト

	void Start () {
	}
	
	void Update () {
		
	}


	void OnDestroy()
	{
		// Calls Clear on the dictionary object passed into CreateUnit, so every other holder of
		// that dictionary also sees it emptied.
		if (unitAssetList_ != null) {
			unitAssetList_.Clear ();
			unitAssetList_ = null;
		}
		if (unitOptionAsset_ != null) {
			unitOptionAsset_.Clear ();
			unitOptionAsset_ = null;
		}

	}


	//メンバーを全員リセット
	public void TapAllResetYes()
	{
		// Calls Exchange(-1, i) on each occupied slot that holds neither the player nor the
		// friend. units_Copy must be at least as long as unitFormation_.
		AllInOneUnitData[] memberdata = cmpMain_.units_Copy;
		for(int i = 0; i < unitFormation_.Length; ++i)
		{
			if(memberdata[i] != null && !memberdata[i].IsPlayer() && i != cmpMain_.friendPartyIndex_Copy)
			{
				cmpMain_.Exchange (-1, i);
			}
		}

		//選択状態解除
		if (cmpMain_.nowSelect < 9 && cmpMain_.nowSelect != -1) {
			//パーティの選択解除
			transform.FindChild("UnitFormation" + cmpMain_.nowSelect.ToString() + "/Ground/Select").gameObject.SetActive(false);
		}
		//選んでいるユニットが無いのでリセット
		cmpMain_.nowSelect = -1;
		// After the reset, touch is re-enabled and cmpMain_.window_ is hidden.
		CmpTouchManager.SetTouchable (true);
		cmpMain_.window_.gameObject.SetActive (false);
	}


	//フレンドのデータをセット
	public void SetFriendData(AllInOneUnitData _friendData)
	{
		// The flag is set even when _friendData is null. CreateUnit and SetUnit treat that as an
		// empty friend slot rather than the placeholder portrait.
		friendData_ = _friendData;
		setFriendDataFlag_ = true;
	}


	//１度のみ使用するユニット編成初期化処理
	public void CreateUnit(AllInOneUnitData[] _units, int _friendIndex,
		Dictionary<string, UnitAsset> _unitAssetList, UnitOptionAsset _unitOptionAsset)
	{

		// アセットの代入
		unitAssetList_ = _unitAssetList;
		unitOptionAsset_ = _unitOptionAsset;

		// Each index i takes the sprite named square_option_i from the sheet, or null when
		// Array.Find finds no sprite with that name.
		if(spr_Ground_ == null)
		{
			spr_Ground_ = new Sprite[11];

			Sprite[] sprList = Singleton<ResourceLoader>.instance
				.LoadSpriteAll("Image/Sprite/BattleParts/Map/square_option");
			for(int i = 0; i < spr_Ground_.Length; ++i)
			{
				spr_Ground_[i] =
					System.Array.Find<Sprite>(sprList, delegate(Sprite sprite) {
						return sprite.name.Equals("square_option_" + i);
					});
			}
		}


		// One slot object per entry of _units, so unitFormation_ and _units share indices.
		unitFormation_ = new GameObject[_units.Length];
		for(int e = 0; e < _units.Length; ++e)
		{
			// カスタム用のオブジェクト作成
			GameObject instanceObj = GameObject.Instantiate(
				Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Adventure,
					"Prefabs/UnitCustom/UnitFormation"),
				transform.localPosition,
				Quaternion.identity) as GameObject;
			// The name is UnitFormation plus the index. The FindChild paths and the name parse in
			// OnTouchDown depend on this exact form.
			instanceObj.transform.parent = transform;			
			instanceObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			instanceObj.transform.name = "UnitFormation" + e.ToString();

			// 座標
			Vector3 pos = Vector3.zero;
			// Slots fill columns of three: x = startX_ + (e / 3) * cellX_ and y = startY_ - (e %
			// 3) * cellY_. With the defaults, slot 4 lands at (-265, 40). The e < 3 branch yields
			// the same value as e % 3.
			pos.y = (e < 3) ? (startY_ - e * cellY_) : (startY_ - (e % 3) * cellY_);
            pos.x = startX_ + (e / 3) * cellX_;
			instanceObj.transform.localPosition = pos;


			// 各Prefab内のスクリプトを取得
			CmpHuntingPartyUnitFormation cmpFormation = instanceObj.GetComponent<CmpHuntingPartyUnitFormation>();

			// データセット
			string imgPath = "Image/Sprite/Unit/UILeft/";

			// 新しくスクリプトを加える
			if (tapFlag_) 
			{
				// The release-button delegate wired further down targets this component, so it
				// must be added before that step.
				instanceObj.transform
					.FindChild ("Ground").gameObject.AddComponent <CmpHuntingPartyFormationUnit>();
			}

			// フレンド枠
			if (e == _friendIndex)
			{

				// フレンドデータをセット済みの場合
				if(setFriendDataFlag_)
				{
					// フレンドデータ有りの場合
					if(friendData_ != null)
					{
						// Friend slot with loaded data: yellow frame plus the friend's portrait
						// and rarity. unitAssetList_ must contain the friend's imgName_, or the
						// dictionary lookup throws.
						cmpFormation.SetData(GetFormationGround(3),
							unitAssetList_[friendData_.master_.imgName_].GetLeftSprite(),
							unitOptionAsset_.GetUnitKoma(friendData_.master_.rarity_),
							GetRarityBigSprite(friendData_.master_.rarity_),
							friendData.color_);
					}
					else
					{
						// Friend data was set but is null, so the slot shows as empty with its
						// column's frame colour.
						cmpFormation.SetData(GetFormationGround(e / 3),
							null,
							null,
							false,
							null);
					}
				}
				else
				{
					// Friend data not set yet, so a generic friend portrait at rarity N stands in
					// the slot.
					cmpFormation.SetData(GetFormationGround(3),
						Singleton<ResourceLoader>.instance.LoadSprite(imgPath + "friend"),
						unitOptionAsset_.GetUnitKoma(UnitParam.UNIT_RARITY.N),
						GetRarityBigSprite(UnitParam.UNIT_RARITY.N),
						null);
				}
			}
			// 通常ユニットのみ
			else if(_units[e] != null)
			{
				cmpFormation.SetData(GetFormationGround(3),
					unitAssetList_[_units[e].master_.imgName_].GetLeftSprite(),
					unitOptionAsset_.GetUnitKoma(_units[e].master_.rarity_),
					GetRarityBigSprite(_units[e].master_.rarity_),
					_units[e].color_);
			}
			else
			{			
				// Empty slot whose frame colour comes from its column, e / 3: columns 0, 1 and 2
				// are red, green and blue, and later columns are yellow.
				cmpFormation.SetData(GetFormationGround(e / 3),
					null,
					null,
					false,
					null);
			}

			
			// 有る無しに限らず同じ設定
			int depth = 3 + ((e < 3) ? e : (e % 3));

			// Depth is 3 plus the row (e % 3), so lower rows draw above upper ones. Slot 4 gives
			// depth 4 for the piece, 5 for the colour sprites and 6 for the unit flag.
			cmpFormation.sprite_piece_.depth = depth;
			cmpFormation.sprite_piece_big_.depth = depth;

			cmpFormation.sprite_color_[0].depth = depth + 1;
			cmpFormation.sprite_color_[1].depth = depth + 1;
			
			// 各種ユニットのフラグ
			cmpFormation.sprite_unit_.depth = depth + 2;


			// リリースボタンは通常時全て非表示
			if (_units [e] == null || !tapFlag_ || _units [e].IsPlayer () || e == _friendIndex) 
			{
				// Hidden for empty, player and friend slots and whenever tap handling is off. The
				// block below may hide the button too, but it never shows it.
				instanceObj.transform.FindChild ("Ground/Unit/ReleaseButton").gameObject
					.SetActive(false);
			}

			// 各種パーティの追加
			if (tapFlag_) 
			{
				// With releaseButton set, a click calls TapUpReleaseButton on the Ground
				// component; otherwise the button is hidden.
				if (releaseButton) 
				{
					// スクリプトを加える
					EventDelegate EvTapup = new EventDelegate (instanceObj.transform
						.FindChild ("Ground").gameObject.GetComponent<CmpHuntingPartyFormationUnit> (), "TapUpReleaseButton");
					instanceObj.transform.FindChild ("Ground/Unit/ReleaseButton").GetComponent<UIButton> ().onClick.Add(EvTapup);
				} 
				else 
				{ 
					instanceObj.transform.FindChild ("Ground/Unit/ReleaseButton").gameObject.SetActive (false);
				}
			}

			unitFormation_[e] = instanceObj;
		}
	}

	//データのみ変更
	public void SetUnit(AllInOneUnitData[] _units, int _friendIndex)
	{
		// Applies the same per-slot choices as CreateUnit to the existing objects. CreateUnit must
		// already have run with an array at least as long as _units. Layout, depth and release
		// buttons are left alone; SetUnitReleaseButton refreshes the buttons.
		string imgPath = "Image/Sprite/Unit/UILeft/";
		for(int i = 0; i < _units.Length; ++i)
		{
			if (i == _friendIndex)
			{
				// フレンドデータをセット済みの場合
				if(setFriendDataFlag_)
				{
					// フレンドデータ有りの場合
					if(friendData_ != null)
					{
						unitFormation_[i].GetComponent<CmpHuntingPartyUnitFormation>()
							.SetData(GetFormationGround(3),
								unitAssetList_[ friendData_.master_.imgName_ ].GetLeftSprite(),
								unitOptionAsset_.GetUnitKoma(friendData_.master_.rarity_),
								GetRarityBigSprite(friendData_.master_.rarity_),
								friendData.color_);
					}
					else
					{
						unitFormation_[i].GetComponent<CmpHuntingPartyUnitFormation>()
							.SetData(GetFormationGround(i / 3),
								null,
								null,
								false,
								null);
					}
				}
				else
				{
					unitFormation_[i].GetComponent<CmpHuntingPartyUnitFormation>()
						.SetData(GetFormationGround(3),
							Singleton<ResourceLoader>.instance.LoadSprite(imgPath + "friend"),
							unitOptionAsset_.GetUnitKoma(UnitParam.UNIT_RARITY.N),
							GetRarityBigSprite(UnitParam.UNIT_RARITY.N),
							null);
				}
			}
			else if (_units [i] != null)
			{
				unitFormation_[i].GetComponent<CmpHuntingPartyUnitFormation>()
					.SetData(GetFormationGround(3),
						unitAssetList_[ _units[i].master_.imgName_ ].GetLeftSprite(),
						unitOptionAsset_.GetUnitKoma(_units[i].master_.rarity_),
						GetRarityBigSprite(_units [i].master_.rarity_),
						_units[i].color_);
			}
			else
			{
				unitFormation_[i].GetComponent<CmpHuntingPartyUnitFormation>()
					.SetData(GetFormationGround(i / 3),
						null,
						null,
						false,
						null);
			}

		}
	}

	//編成している人数を取得
	public void SetNumUnit()
	{
		// 編成状況に合わせて情報を更新する
		int num = 0;
		// Counts the non-null entries and adds one for the friend index whether or not that entry
		// is null. With two units and an empty friend slot, the count is 3.
		for (int i = 0; i < cmpMain_.units_Copy.Length; ++i) 
		{
			if (cmpMain_.units_Copy[i] != null) 
			{
				++num;
			}
			if(cmpMain_.friendPartyIndex_Copy == i)
			{
				++num;
			}
		}
		CmpHuntingPartyFormationNumUnit cmpNum =
			transform.FindChild ("UnitMax").GetComponent<CmpHuntingPartyFormationNumUnit> ();
		cmpNum.SetNumUnit (num);
	}


	// リリースボタンの表示を再設定
	public void SetUnitReleaseButton()
	{
		
        // A button is shown only when the slot has a portrait, tap handling is on, the entry is
        // non-null, the unit is neither the player nor the friend, and releaseButton is set. Every
        // other case hides it.
        for (int i = 0; i < unitFormation_.Length; ++i)
        	{
				// 左側の立ち絵が設定されていなければ表示しない(空いていない時)
				if (unitFormation_ [i].transform.FindChild ("Ground/Unit").GetComponent<UI2DSprite> ().sprite2D == null
					|| !tapFlag_
					|| cmpMain_.units_Copy [i] == null) 
				{
					unitFormation_ [i].transform.FindChild ("Ground/Unit/ReleaseButton").gameObject
						.SetActive(false);
					continue;
				}
				// プレイヤーとフレンドは立ち絵はあるが、リリースしない
				else if (cmpMain_.units_Copy [i].IsPlayer () 
						|| i == cmpMain_.friendPartyIndex_Copy ) 
				{
					unitFormation_ [i].transform.FindChild ("Ground/Unit/ReleaseButton").gameObject
						.SetActive(false);
					continue;
				}
				else if (releaseButton) 
				{
					unitFormation_ [i].transform.FindChild ("Ground/Unit/ReleaseButton").gameObject
						.SetActive(true);
				} 
				else 
				{ 
					unitFormation_ [i].transform.FindChild ("Ground/Unit/ReleaseButton").gameObject
						.SetActive(false);
				}
			}
	}


	// 仲間一覧を更新
	public void Renewal()
	{
		// 選択状態を初期化し、新しく選択状態にしておく
		List<CmpUnitItem> list =
			cmpMain_.unitScrollView_.GetItemList();
		// Every marker is hidden first and shown again only if the item's partyId_ is in the
		// formation, so removed units lose their marker. Null items are skipped.
		foreach(CmpUnitItem item in list)
		{
			if(item == null)
			{
				continue;
			}

			item.sprite_formationSelect_.gameObject.SetActive(false);
			if(CheckFormation(item.data_.partyId_))
			{
				item.sprite_formationSelect_.gameObject.SetActive(true);
			}
		}
	}


	// 既に編成されているかチェック
	public bool CheckFormation(int _partyId)
	{
		// Linear scan that skips null slots and returns at the first partyId_ match.
		for(int i = 0; i < cmpMain_.units_Copy.Length; ++i)
		{
			if(cmpMain_.units_Copy[i] != null && cmpMain_.units_Copy[i].partyId_ == _partyId)
			{
				return true;
			}
		}
		return false;
	}

	// タップ判定
	public void OnTap(int _tapNumber)
    {
		// タップしたパーティのGround部分になら、選択状態(立ち絵の枠色変更と選択対象変更)
		if (_tapNumber != -1) 
		{
			// 最初の選択
			if (cmpMain_.nowSelect == -1) 
			{
				// First tap: remember the slot and light its Select child.
				cmpMain_.nowSelect = _tapNumber;
				transform
					.FindChild ("UnitFormation" + _tapNumber.ToString () + "/Ground/Select")
					.gameObject.SetActive (true);
			} 
			else 
			{
				// 立ち絵で選択したかの判定(_tapNumberが9とは、その番号の立ち絵が押されていることになるので、判定となる)
				if (cmpMain_.nowSelect >= 9){
					// A nowSelect of 9 or more is handed to NewParyUnit with the tapped slot;
					// lower values exchange the two slots and unlight the old one. Both paths end
					// with the selection cleared.
					cmpMain_.NewParyUnit (_tapNumber, cmpMain_.nowSelect);
				} else {
					// 立ち姿入れ替え
					cmpMain_.Exchange (_tapNumber, cmpMain_.nowSelect);

					// パーティの選択解除
					transform
						.FindChild ("UnitFormation" + cmpMain_.nowSelect.ToString () + "/Ground/Select")
						.gameObject.SetActive (false);
				}

				// 選択中のパーティをリセット
				cmpMain_.nowSelect = -1;
			}
		}
	}

	// タッチ座標のみで判定
	public int HitCheck(Vector3 pos)
    {
		// この画面の座標固定
		float cellSize = 120.0f;

		// Each slot owns a 120-unit square centred on its local position, with open edges. The
		// first slot containing pos wins. While NotTouchTutorial() is true, only
		// tutorial_setItemIndex can match. The result is -1 when nothing is hit.
		for(int i = 0; i < unitFormation_.Length; ++i)
		{
			// 範囲内ならば
			if(unitFormation_[i].transform.localPosition.x + cellSize / 2 > pos.x)
			{
				if(unitFormation_[i].transform.localPosition.x - cellSize / 2 < pos.x)
				{
					if(unitFormation_[i].transform.localPosition.y + cellSize / 2 > pos.y)
					{
						if(unitFormation_[i].transform.localPosition.y - cellSize / 2 < pos.y)
						{
							if (cmpMain_.NotTouchTutorial () == false
								|| i == CmpHuntingPartyFormationSceneMain.tutorial_setItemIndex)
							{
								return i;
							}
						}
					}
				}
			}
		}

		// 何処にも無いとき
		return -1;
	}



	public override bool OnTouchDown(GameObject _obj, Vector3 _worldPos)
	{
		// Touches are ignored while NotTouchTutorial() returns true.
		if (cmpMain_.NotTouchTutorial () == false) 
		{
			// 立ち絵がそこにあるならば
			if (_obj.transform.FindChild ("Unit").GetComponent<UI2DSprite> ().sprite2D != null) 
			{
				// 編成停止し立ち絵預ける
				cmpMain_.SetGetUnitSprite (_obj.transform.FindChild ("Unit").GetComponent<UI2DSprite> ().sprite2D);
				// The held portrait follows the touch, with world units scaled by 100 and offset
				// by -20 in x and +20 in y. A touch at (1.0, 0.5) puts it at (80, 70).
				cmpMain_.getUnitSprite.transform.localPosition = new Vector3 (_worldPos.x * 100 - 20, _worldPos.y * 100 + 20, _worldPos.z);

				// タップした位置に登録
				int num = -1;
				// Removing the 13-character UnitFormation prefix from the parent's name leaves the
				// slot index, so UnitFormation7 yields 7.
				int.TryParse (_obj.transform.parent.name.Remove (0, 13), out num);
				// OnTap clears nowSelect when a slot was already chosen. nowSelect is set to this
				// slot again afterwards so the pressed slot stays selected while its portrait is
				// dragged.
				OnTap (num);

				// 現在地登録
				cmpMain_.nowSelect = num;
			}
		}
		
		return false;
	}
	
	public override bool OnTouchDrag(GameObject _obj, Vector3 _worldPos)
	{
		// 立ち絵が有るならば
		if(cmpMain_.getUnitSprite.sprite2D != null)
		{
			// Moves only while a portrait is held, with the same scale and offset as OnTouchDown.
			cmpMain_.getUnitSprite.transform.localPosition = new Vector3(_worldPos.x * 100 - 20, _worldPos.y * 100 + 20, _worldPos.z);
		}
		return false;
	}
	
	public override bool OnTouchUp(GameObject _obj, Vector3 _worldPos)
	{
		// 立ち絵編成中
		if(cmpMain_.nowSelect != -1)
		{
			// The drop point is hit-tested by cmpMain_.HitCheck, not by this class's HitCheck.
			cmpMain_.ResetPartyGroundColor(cmpMain_.nowSelect);
			
			// タッチ位置に適応
			int tapIndex = cmpMain_.HitCheck(_worldPos);
			
			// Whatever the drop hits, the held portrait and nowSelect are cleared once this check
			// ends.
			if(tapIndex != -1)
			{
				// 通常時
				if(tapIndex < (int)Def.HUNTING_LIST.FORMATION_POINT)
				{
					// Indices below FORMATION_POINT are formation slots and trigger an exchange
					// with the selected slot. FORMATION_POINT itself is the release target.
					cmpMain_.Exchange(tapIndex, cmpMain_.nowSelect);
				}
				// リリースボタンタップで消去 && 選択し元がフレンドか?
				else if(tapIndex == (int)Def.HUNTING_LIST.FORMATION_POINT && 
					cmpMain_.nowSelect != cmpMain_.friendPartyIndex_Copy && 
					cmpMain_.units_Copy[cmpMain_.nowSelect].IsPlayer() == false)
				{
					// Release is refused when the selected slot is the friend slot or holds the
					// player.
					cmpMain_.TapUpReleaseButton(cmpMain_.nowSelect);
				}
			}
			

			// 立ち絵選択解除
			cmpMain_.getUnitSprite.sprite2D = null;
			
			// 立ち絵選択中情報削除
			cmpMain_.nowSelect = -1;
		}
        return true;
	}


	// 枠の画像名を取得(3以上は黄色)
	public string GetFormationGround(int _index)
	{
		// Maps 0, 1 and 2 to the red, green and blue frames and any other value, negatives
		// included, to yellow. Occupied slots pass 3 to get yellow.
		string path = string.Empty;
		switch(_index)
		{
			case 0:
				path = "waku_red";
				break;
			case 1:
				path = "waku_green";
				break;
			case 2:
				path = "waku_blue";
				break;
			default:
				path = "waku_yellow";
				break;
		}
		
		return path;
	}
	
	// 指定のレアリティか
	private bool GetRarityBigSprite(UnitParam.UNIT_RARITY _rarity)
	{
		// Compares the enums' integer values, so every rarity numbered at or above SR counts.
		// CreateUnit and SetUnit pass this as the big-sprite flag.
		return (int)_rarity >= (int)UnitParam.UNIT_RARITY.SR;
	}
	

	// Cancel処理
	public override void OnTouchCancel(GameObject _obj)
	{
		TraceLogUtility.Log("Cancel");
	}

	// フレンド取得用
	public bool setFriendDataFlag
	{
		get
		{
			return setFriendDataFlag_;
		}
		set
		{
			// Setting this back to false makes the next CreateUnit or SetUnit show the placeholder
			// friend portrait again.
			setFriendDataFlag_ = value;
		}
	}

	// フレンド取得用
	public AllInOneUnitData friendData
	{
		get { return friendData_; }
		set
		{
			friendData_ = value;
		}
	}
}
