/*
 * Lists owned materials that can be sold, lets the player pick quantities, and shows the gold the
 * sale would return. Every row's selection change calls UpdateSellUI, which recomputes the total
 * and enables the sell button only while some row is selected. The sell button passes the selected
 * rows and the total to the scene's confirmation window. A confirmed response applies the sale to
 * the scene's materials through OnSuccessSell, then clears and rebuilds the list. Lock changes are
 * forwarded to the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpSmithySceneMaterialSell : MonoBehaviour {

	///////////////////////////////////////////////////////////////
	/// Public member.
	///////////////////////////////////////////////////////////////

	public CmpSmithyScene scene_;

	public GameObject objMaterialListParent_;
	public UIGrid gridMaterialList_;
	public UIScrollView scrollMaterialList_;
	public UIScrollBar scrollBarMaterialList_;
	public UIButton buttonSell_;
	public UILabel labelGetGold_;

	///////////////////////////////////////////////////////////////
	/// Private member.
	///////////////////////////////////////////////////////////////

	public UILabel labelNone_;

	/// <summary>
	/// The gold total from the last UpdateSellUI run, which is what OnClickButtonSell passes to the
	/// confirmation window.
	/// </summary>
	private int getGoldNum_ = 0;

	private List<CmpSelectMaterialItem> materialItems_ = new List<CmpSelectMaterialItem>();

	///////////////////////////////////////////////////////////////
	/// Override.
	///////////////////////////////////////////////////////////////

	void Awake() {
	}

	void Start() {
		//ドラッグ開始時
		scrollMaterialList_.onDragStarted = onDragStarted;
	}

	void Update() {
	}

	void OnDestroy() {
		this.scene_ = null;
		this.objMaterialListParent_ = null;
		this.gridMaterialList_ = null;
		this.scrollMaterialList_ = null;
		this.scrollBarMaterialList_ = null;
		this.buttonSell_ = null;
		this.labelGetGold_ = null;
		this.labelNone_ = null;
		//素材アイテムクラスを削除
		ClearMaterialItems();
		this.materialItems_ = null;
	}

	///////////////////////////////////////////////////////////////
	/// Callback.
	///////////////////////////////////////////////////////////////

	/// <summary>
	/// UIの初期化
	/// </summary>
	public void InitScene() {
		// The total is shown as zero before building, and the build recalculates it once the rows
		// exist.
		UpdateSellUI();
		//選択アイテムリストを作成する
		CreateMaterialList();
	}

	/// <summary>
	/// 素材アイテムクラスを削除
	/// </summary>
	public void ClearMaterialItems() {
		if(this.materialItems_ != null) {
			foreach(CmpSelectMaterialItem itemData in this.materialItems_) {
				if(itemData != null) {
					GameObject obj = itemData.gameObject;
					GameObject.Destroy(obj);
				}
			}
			this.materialItems_.Clear();
		}
	}

	/// <summary>
	/// 戻るボタンの処理
	/// </summary>
	public void ExeBackButton() {

		//素材アイテムクラスを削除
		ClearMaterialItems();

		//ひとつ前のUIを表示する
		this.scrollBarMaterialList_.value = 0;
		//一旦 Grid を再始動してから、再整列させます。
		this.gridMaterialList_.enabled = true;
		this.gridMaterialList_.Reposition();
	}

	/// <summary>
	/// 素材リストを作成
	/// </summary>
	public void CreateMaterialList() {
		StartCoroutine( _CreateMaterialList() );
	}
	
	/// <summary>
	/// 素材リストを作成
	/// </summary>
	private IEnumerator _CreateMaterialList() {
		// The same filter as the scrap screen applies: a master, positive volume and a type not
		// flagged notForSale_.
		bool res = false;

		if(this.scene_.myMaterial_ != null) {
			foreach(AllInOneMaterialData materialData in this.scene_.myMaterial_) {
				//有効な素材のみを扱います
				if(materialData != null && materialData.master_ != null) {
					//所持ゼロをスルー
					if(materialData.volume_ > 0) {
						//変換対象外をスルー
						if(materialData.master_.type_.notForSale_ == false) {
							//１行
							GameObject materialItem = (GameObject)Instantiate(
								Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpSelectMaterialItem.PrefabPath),
								Vector3.zero,
								Quaternion.identity);
							materialItem.transform.parent = this.objMaterialListParent_.transform;
							materialItem.transform.localPosition = Vector3.zero;
							materialItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
							materialItem.transform.name = "SelectMaterialItem_" + string.Format("{0:0000}",this.materialItems_.Count);
							
							CmpSelectMaterialItem itemData = materialItem.GetComponent<CmpSelectMaterialItem>();
							// Rows keep their default mode, receive the sale quantity window, and
							// call UpdateSellUI whenever their selection changes.
							if(itemData) {
								//通常にする
								itemData.SetData(materialData, this.scene_);
								//変換数量確認ウィンドウ
								itemData.sellMaterialNumWindow_ = this.scene_.sellMaterialNumWindow_;
								//選択切り替え時の命令
								itemData.changeSelectDelegate_ = UpdateSellUI;
								//ロック状態切り替え時の命令
								itemData.changeLockDelegate_ = OnChangeLockState;
							}
							this.materialItems_.Add(itemData);
						}
					}
				}
			}
			res = true;
		} else {
			//なんでだ
			res = true;
		}
		//スクロールを上に
		this.scrollBarMaterialList_.value = 0;
		//一旦 Grid を再始動してから、再整列させます。
		this.gridMaterialList_.enabled = true;
		this.gridMaterialList_.Reposition();

		//アイテムがない場合
		if(this.materialItems_.Count > 0) {
			this.labelNone_.gameObject.SetActive(false);
			this.scrollBarMaterialList_.gameObject.SetActive(true);
		} else {
			this.labelNone_.gameObject.SetActive(true);
			this.scrollBarMaterialList_.gameObject.SetActive(false);
		}

		//選択中の情報に変更
		UpdateSellUI();
		
		while(!res) {
			yield return 0;
		}
	}
	
	/// <summary>
	/// ロック状態変更時
	/// </summary>
	private void OnChangeLockState(int _id, bool _lock) {
		//ロック状態を一致させるために、自分リストをいじる
		this.scene_.ChangeLockStateMyMaterial(_id, _lock);
	}

	/// <summary>
	/// 売却ボタンを押した時の情報を更新
	/// </summary>
	private void UpdateSellUI() {
		//売却ボタンを一旦無効にする
		this.buttonSell_.isEnabled = false;
		//現在の値をリセット
		this.getGoldNum_ = 0;
		//所持数値が足りなかった場合は、ステータスを変更するなどの処理
		if(this.materialItems_ != null || this.materialItems_.Count > 0) {
			// The button is disabled and the total zeroed first. The button is re-enabled only
			// when a selected row with a positive quantity is found. The normal multiplier comes
			// from parameter entry 801 and falls back to 0.5 when it is zero or negative.
			float baias = this.scene_.masterGameParameter_[801].paramter_;
			if(baias <= 0) {
				baias = 0.5f;
			}
			float sellOnlyBaias = MasterGameParameter.GetParameter(GameParameter.CA_material_sale_only);
			// The multiplier for sell-only types falls back to 5 when it is zero or negative.
			if(sellOnlyBaias <= 0) {
				sellOnlyBaias = 5;
			}
			foreach(CmpSelectMaterialItem itemData in this.materialItems_) {
				if(itemData.isSelect_ == true && itemData.selectNum_ > 0) {
					this.buttonSell_.isEnabled = true;
					//売値から算出
					float bs = baias;
					// For example, price 10 with 4 selected gives (int)5 × 4 = 20 at multiplier
					// 0.5, or 50 × 4 = 200 for a sell-only type. The unit value is truncated
					// first, so price 5 at 0.5 gives 2 per unit.
					if(itemData.materialData_.master_.type_.sellOnly_) {
						bs = sellOnlyBaias;
					}
					this.getGoldNum_ += (int)(itemData.materialData_.master_.price_ * bs) * itemData.selectNum_;
				}
			}
		}

		this.labelGetGold_.text = (string.Empty + this.getGoldNum_);
	}

	/// <summary>
	/// すべて選択解除
	/// </summary>
	private void AllCancelSelect() {
		//所持数値が足りなかった場合は、ステータスを変更するなどの処理
		if(this.materialItems_ != null || this.materialItems_.Count > 0) {
			foreach(CmpSelectMaterialItem itemData in this.materialItems_) {
				itemData.SetSelect(false,false);
			}
			UpdateSellUI();
		}
	}

	/// <summary>
	/// 売却成功時の挙動
	/// </summary>
	private void OnSuccessSell(int[] _ids, int[] _nums) {
		//売却したアイテムを破棄する
		UpdateSellMaterials(_ids, _nums);
	}
	/// <summary>
	/// 素材を削除する
	/// </summary>
	private void UpdateSellMaterials(int[] _ids, int[] _nums) {
		// _ids and _nums are parallel. Each pair goes to SellMyMaterial before the list is cleared
		// and rebuilt, so the new rows show the reduced volumes.
		StartCoroutine( _UpdateSellMaterials(_ids, _nums) );
	}
	/// <summary>
	/// 素材を削除する
	/// </summary>
	private IEnumerator _UpdateSellMaterials(int[] _ids, int[] _nums) {
		if(this.scene_ != null) {
			//ロード中UIを表示し、タッチイベントなどを無効化する
			this.scene_.ShowLoadingDialog();
		}
		//表面上の素材情報から削除
		for(int i = 0; i < _ids.Length; ++ i) {
			this.scene_.SellMyMaterial(_ids[i], _nums[i]);
		}
		//素材アイテムクラスを削除
		ClearMaterialItems();

		//選択アイテムリストを作成する
		CreateMaterialList();

		if(this.scene_) {
			//ロード中UIを消して、タッチイベントなどの処理を復活させる
			this.scene_.DismissLoadingDialgog(null);
		}
		yield return 0;
	}

	/// <summary>
	/// ドラッグ開始時の挙動
	/// </summary>
	private void onDragStarted() {
	}

	/// <summary>
	/// 全て解除ボタン
	/// </summary>
	public void OnClickButtonAllCancel() {
		// The button is disabled at once. The recompute inside AllCancelSelect then finds no
		// selection and leaves it disabled.
		this.buttonSell_.isEnabled = false;
		//全部解除する
		AllCancelSelect();
	}
	/// <summary>
	/// 売却ボタン
	/// </summary>
	public void OnClickButtonSell() {
		//売却処理
		if(this.materialItems_ != null || this.materialItems_.Count > 0) {
			//選択中のものだけを格納
			List<CmpSelectMaterialItem> materialItems = new List<CmpSelectMaterialItem>();
			// Only rows selected with a positive quantity are passed on. The window opens only if
			// it exists and at least one row qualifies, and respondDelegate_ is set first so a
			// confirmation calls OnSuccessSell.
			foreach(CmpSelectMaterialItem itemData in this.materialItems_) {
				if(itemData.isSelect_ == true && itemData.selectNum_ > 0) {
					materialItems.Add(itemData);
				}
			}
			//売却総数が0以上でなければならない
			if(this.scene_.checkMaterialNumWindow_ != null && materialItems.Count > 0) {
				this.scene_.checkMaterialNumWindow_.respondDelegate_ = OnSuccessSell;
				this.scene_.checkMaterialNumWindow_.OpenWindow(materialItems, this.getGoldNum_);
			}
		}
	}
}
