/*
 * Runs the smithy's equipment-creation panel: a right-hand list of equipment that can be made, and
 * a left-hand window with the selected item's stats and material rows. InitScene and
 * RestartSceneNext build the right list from scene_.masterFitments_ and then select a row through
 * OnItemClick. OnItemClick sets the row frames, calls SetSelectFitmentData and records
 * lastClickPos_. SetSelectFitmentData refreshes the left window, which destroys and rebuilds the
 * material rows; all stock, recipe and master lookups go through scene_. The delegate registered
 * on scene_'s count-check window reloads owned materials, then owned fitments, then rebuilds the
 * list and reselects the same position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmithyData;

/// <summary>
/// Implements the dialog listener with no dialog behaviour: OnClickDialog only returns true and
/// OnDismissDialog is empty.
/// </summary>
public class CmpSmithySceneEquipCreate : MonoBehaviour, Dialog.DialogCallbackListener
{
	public CmpSmithyScene scene_;
	public GameObject leftWindowParent_;

	public UISprite spriteEquipIcon_;
	public GameObject spriteEquipUnkownIcon_;

	public UILabel labelEquipName_;
	public UILabel labelEquipParamHp_;
	public UILabel labelEquipParamAtk_;
	public UILabel labelEquipParamDef_;
	public UILabel labelEquipParamInt_;
	public UILabel labelEquipParamEva_;
	public UILabel labelEquipParamHit_;
	public UILabel labelEquipCategory_;
	public UILabel labelEquipType_;
	public UILabel labelEquipNum_;
	public UILabel labelEquipPrice_;

	public GameObject objNecessaryMaterialListParent_;
	public UIGrid gridNecessaryMaterialList_;
	public UIScrollView scrollNecessaryMaterialList_;
	public UIScrollBar scrollBarNecessaryMaterialList_;

	public UILabel labelEquipText_;

	public GameObject objEquipListParent_;
	public UIGrid gridEquipList_;
	public UIScrollView scrollEquipList_;
	public UIScrollBar scrollBarEquipList_;

	public UIButton buttonCreate_;

	public UILabel labelDistributionText_;

	/// <summary>
	/// Null means nothing is selected, and UpdateLeftWindow then hides the whole left window.
	/// </summary>
	private MasterFitmentData selectFitmentData_;

	/// <summary>
	/// Set by UpdateLeftWindow and read by _UpdateLeftList, so it must be assigned before that
	/// coroutine starts.
	/// </summary>
	private bool isOpenRecipe_;

	/// <summary>
	/// Row index of the last click, reused by RestartSceneNext to reselect the same position after
	/// the list is rebuilt.
	/// </summary>
	private int lastClickPos_;

	//必要素材リスト.
	List<CmpNecessaryMaterialItem> necessaryMaterialItems_ = new List<CmpNecessaryMaterialItem>();
	//作成できる装備リスト.
	List<CmpSelectCreateEquipItem> equipItems_ = new List<CmpSelectCreateEquipItem>();

	/// <summary>
	/// 始まり
	/// </summary>
	void Awake()
	{
	}
	void Start()
	{
		//ドラッグが始まったら呼ばれるように設定.
		scrollNecessaryMaterialList_.onDragStarted = this.onDragStarted;
		// Both scroll views share onDragStarted, whose body is empty, so dragging currently
		// triggers nothing here.
		scrollEquipList_.onDragStarted = this.onDragStarted;
	}
	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update()
	{
	}

	/// <summary>
	/// 終わり
	/// </summary>
	void OnDestroy()
	{
		scene_ = null;

		leftWindowParent_ = null;
		
		spriteEquipIcon_ = null;
		spriteEquipUnkownIcon_ = null;

		labelEquipName_ = null;
		labelEquipParamHp_ = null;
		labelEquipParamAtk_ = null;
		labelEquipParamDef_ = null;
		labelEquipParamInt_ = null;
		labelEquipParamEva_ = null;
		labelEquipParamHit_ = null;
		labelEquipCategory_ = null;
		labelEquipType_ = null;
		labelEquipNum_ = null;
		labelEquipPrice_ = null;

		// The clear must run before the list is set to null, because ClearNecessaryMaterialItems
		// skips everything when the list is null and the row objects would survive.
		ClearNecessaryMaterialItems();
		necessaryMaterialItems_ = null;
		objNecessaryMaterialListParent_ = null;
		gridNecessaryMaterialList_ = null;
		scrollNecessaryMaterialList_ = null;
		scrollBarNecessaryMaterialList_ = null;

		labelEquipText_ = null;

		buttonCreate_ = null;

		ClearEquipItems();
		equipItems_ = null;
		objEquipListParent_ = null;
		gridEquipList_ = null;
		scrollEquipList_ = null;
		scrollBarEquipList_ = null;

		labelDistributionText_ = null;
	}

	/// <summary>
	/// 左ウィンドウの描画更新
	/// </summary>
	void UpdateLeftWindow()
	{
		// Reset first so that a null selection leaves the flag false.
		isOpenRecipe_ = false;
		if (selectFitmentData_ != null)
		{
			leftWindowParent_.SetActive( true );
			labelDistributionText_.gameObject.SetActive( false );

			// An unopened recipe hides the icon, name and description behind the unknown
			// placeholder, but the numeric stats below are still shown.
			isOpenRecipe_ = scene_.IsOpenRecipe(selectFitmentData_);
			if (isOpenRecipe_)
			{
				spriteEquipIcon_.gameObject.SetActive( true );
				spriteEquipIcon_.atlas = scene_.materialAtlas_;
				spriteEquipIcon_.spriteName = selectFitmentData_.imgName_;
				spriteEquipUnkownIcon_.SetActive( false );
			}
			else
			{
				spriteEquipIcon_.gameObject.SetActive( false );
				spriteEquipUnkownIcon_.SetActive( true );
			}

			if (isOpenRecipe_)
			{
				labelEquipName_.text = selectFitmentData_.name_;
			}
			else
			{
				labelEquipName_.text = Statics.EQUIP_NAME_UNKNOWN;
			}
			labelEquipParamHp_.text   = "" + selectFitmentData_.hp_;
			labelEquipParamAtk_.text  = "" + selectFitmentData_.atk_;
			labelEquipParamDef_.text  = "" + selectFitmentData_.def_;
			labelEquipParamInt_.text  = "" + selectFitmentData_.int_;
			labelEquipParamEva_.text  = "" + selectFitmentData_.eva_;
			labelEquipParamHit_.text  = "" + selectFitmentData_.hit_;
			// A category of 1 gets the weapon label; any other value gets the armour label.
			labelEquipCategory_.text  = selectFitmentData_.type_.category_ == 1 ? "武器" : "防具";
			labelEquipType_.text      = Statics.GetEquipTypeName(selectFitmentData_.type_.id_);
			labelEquipNum_.text       = "" + scene_.GetFitmentNum(selectFitmentData_.id_);
			labelEquipPrice_.text     = "" + selectFitmentData_.price_;

			if(isOpenRecipe_)
			{
				labelEquipText_.text = selectFitmentData_.description_;
			}
			else
			{
				labelEquipText_.text = Statics.EQUIP_NAME_UNKNOWN;
			}

			// Old rows are destroyed before UpdateLeftList appends new ones; without this the rows
			// of every earlier selection would pile up.
			ClearNecessaryMaterialItems();

			// Kept off here; _UpdateLeftList turns it back on only for an opened recipe whose
			// stock covers every material.
			buttonCreate_.isEnabled = false;

			UpdateLeftList();
		}
		else
		{
			leftWindowParent_.SetActive( false );
			buttonCreate_.isEnabled = false;
			labelDistributionText_.gameObject.SetActive( false );
		}
	}
	/// <summary>
	/// 左リスト描画更新.(必要素材)
	/// </summary>
	public void UpdateLeftList()
	{
		StartCoroutine(_UpdateLeftList());
	}
	/// <summary>
	/// 左リスト描画更新.(コルーチン)
	/// </summary>
	/// <returns>The left list.</returns>
	IEnumerator _UpdateLeftList()
	{
		// Both branches set res to true before the loop, so the loop never yields and
		// StartCoroutine runs the whole body at once, inside the caller.
		bool res = false;

		string setMaterialNameText   = string.Empty;
		string setMaterialValueText  = string.Empty;
		Color setTextColor           = Color.white;
		
		//図面を開封済みの場合、製造に必要な情報を表示する.
		if(isOpenRecipe_)
		{
			// Enabled first, then any single material shortfall below turns it off again.
			buttonCreate_.isEnabled = true;

			if (selectFitmentData_.makeMaterial_ != null)
			{
				for (int i = 0; i < selectFitmentData_.makeMaterial_.Length; i++)
				{
					MasterMaterialData materialData = scene_.GetMasterMaterialData( selectFitmentData_.makeMaterial_[i].id_ );
					setMaterialNameText = "" + materialData.name_;

					int stockNum = scene_.GetMaterialStockVolume(selectFitmentData_.makeMaterial_[i].id_);
					int needNum  = selectFitmentData_.makeMaterial_[i].num_;
					// For example, a stock of 2 against a need of 3 greys the row, disables the
					// create button and shows the distribution label; a stock of 3 keeps the row
					// white.
					if (stockNum < needNum)
					{
						buttonCreate_.isEnabled = false;
						setTextColor = Color.gray;
						labelDistributionText_.gameObject.SetActive( true );
					}
					else
					{
						setTextColor = Color.white;
					}
					setMaterialValueText = string.Format(Statics.NECESSARY_MATERIAL_VALUE, stockNum, needNum);

					// Each row is built from the prefab, parented under the list object and named
					// with a four-digit index taken before the add, so the fourth row becomes
					// NecessaryMaterialItem_0003.
					GameObject materialItem = MonoBehaviour.Instantiate(Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpNecessaryMaterialItem.PrefabPath), Vector3.zero, Quaternion.identity) as GameObject;
					materialItem.transform.parent        = objNecessaryMaterialListParent_.transform;
					materialItem.transform.localPosition = Vector3.zero;
					materialItem.transform.localScale    = new Vector3(1.0f,1.0f,1.0f);
					materialItem.transform.name          = "NecessaryMaterialItem_" + string.Format("{0:0000}", necessaryMaterialItems_.Count);
					CmpNecessaryMaterialItem itemData = materialItem.GetComponent<CmpNecessaryMaterialItem>();
					// Only rows that carry the component are tracked in necessaryMaterialItems_
					// and later destroyed by ClearNecessaryMaterialItems.
					if (itemData)
					{
						itemData.SetData(setMaterialNameText, setMaterialValueText, setTextColor);
						necessaryMaterialItems_.Add(itemData);
					}
				}
			}
			else
			{
				//マテリアル情報取得エラー.
				buttonCreate_.isEnabled = false;
			}

			//処理終了.
			res = true;
		}
		//図面を開封していない場合、図面の情報を表示する.
		else
		{
			// For an unopened recipe the rows compare the sell volume against openMaterial_
			// counts, not the stock against makeMaterial_.
			if (selectFitmentData_.openMaterial_ != null)
			{
				for (int i = 0; i < selectFitmentData_.openMaterial_.Length; i++)
				{
					MasterMaterialData materialData = scene_.GetMasterMaterialData( selectFitmentData_.openMaterial_[i].id_ );
					setMaterialNameText = "" + materialData.name_;

					int sellNum = scene_.GetMaterialSellVolume(selectFitmentData_.openMaterial_[i].id_);
					int needNum  = selectFitmentData_.openMaterial_[i].num_;
					if (sellNum < needNum)
					{
						setTextColor = Color.gray;
						labelDistributionText_.gameObject.SetActive( true );
					}
					else
					{
						setTextColor = Color.white;
					}
					setMaterialValueText = string.Format(Statics.NECESSARY_MATERIAL_VALUE, sellNum, needNum);

					GameObject materialItem = MonoBehaviour.Instantiate(Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpNecessaryMaterialItem.PrefabPath), Vector3.zero, Quaternion.identity) as GameObject;
					materialItem.transform.parent        = objNecessaryMaterialListParent_.transform;
					materialItem.transform.localPosition = Vector3.zero;
					materialItem.transform.localScale    = new Vector3(1.0f,1.0f,1.0f);
					materialItem.transform.name          = "NecessaryMaterialItem_" + string.Format("{0:0000}", necessaryMaterialItems_.Count);
					CmpNecessaryMaterialItem itemData = materialItem.GetComponent<CmpNecessaryMaterialItem>();
					if (itemData)
					{
						itemData.SetData(setMaterialNameText, setMaterialValueText, setTextColor);
						necessaryMaterialItems_.Add(itemData);
					}
				}
			}

			// Creation is never possible with an unopened recipe, whatever the material counts.
			buttonCreate_.isEnabled = false;

			//処理終了.
			res = true;
		}
		
		//処理が終了するまで待つ.
		while(!res)
		{
			yield return 0;
		}

		//初期値を0に.
		scrollBarNecessaryMaterialList_.value = 0.0f;

		//上下左右から中央に配置.
		gridNecessaryMaterialList_.enabled = true;
		gridNecessaryMaterialList_.Reposition();
	}

	/// <summary>
	/// 選択中のFitmentDataをセットする.
	/// </summary>
	/// <param name="_selectFitmentData">Select fitment data.</param>
	public void SetSelectFitmentData(MasterFitmentData _selectFitmentData)
	{
		// Passing null hides the left window and disables the create button.
		selectFitmentData_ = _selectFitmentData;
		UpdateLeftWindow();
	}
	
	/// <summary>
	/// 開始処理.
	/// </summary>
	public void InitScene()
	{
		// Registers the reload chain that starts once the count-check window calls its create
		// delegate.
		scene_.checkCreateEquipNumWindow_.createDelegate_ = RestartSceneForCreateEquip;

		// Unlike RestartSceneNext, this does not clear equipItems_ first; ExeBackButton is the
		// call that empties it.
		UpdateRightList();

		//作成できる装備が存在する場合.
		if ((equipItems_ != null) && (equipItems_.Count > 0))
		{
			//先頭のアイテムを選択状態にする.
			OnItemClick(equipItems_[0].fitmentData_, 0);
		}
		else
		{
			SetSelectFitmentData(null);
		}
	}

	/// <summary>
	/// 作成成功時の再読み込み
	/// </summary>
	void RestartSceneForCreateEquip()
	{
		//所持している素材を取得(作成後はこの情報が変わっているので).
		StartCoroutine(scene_._LoadMyMaterial(RestartSceneForCreateEquip_));
	}
	/// <summary>
	/// 作成成功時の再読み込み_2
	/// </summary>
	void RestartSceneForCreateEquip_()
	{
		//所持している装備(武器)を取得(作成後はこの情報が変わっているので).
		StartCoroutine(scene_._LoadMyFitment(RestartSceneNext));
	}
	/// <summary>
	/// 作成成功時の再読み込み_3(↑の2つの処理がおわったら呼ばれる).
	/// </summary>
	void RestartSceneNext()
	{
		// Clearing first keeps the rebuilt list from duplicating rows, and keeps each row's index
		// equal to its position in equipItems_.
		ClearEquipItems();
		UpdateRightList();

		//作成できる装備が存在する場合.
		if ((equipItems_ != null) && (equipItems_.Count > 0))
		{
			//前回選択していた位置のアイテムを選択状態にする.
			OnItemClick(equipItems_[lastClickPos_].fitmentData_, lastClickPos_);
		}
		else
		{
			SetSelectFitmentData(null);
		}
	}

	/// <summary>
	/// 右リスト描画更新
	/// </summary>
	public void UpdateRightList()
	{
		StartCoroutine(_UpdateRightList());
	}
	/// <summary>
	/// 右リスト描画更新(コルーチン)
	/// </summary>
	/// <returns>The right list.</returns>
	IEnumerator _UpdateRightList()
	{
		bool res = false;

		//作成可能な装備をリストに追加する.
		if (scene_.masterFitments_ != null)
		{
			// Rows appear in the order that masterFitments_.Values yields them.
			foreach(MasterFitmentData fitment in scene_.masterFitments_.Values)
			{
				//武器か防具しか作成できない.
				bool isAddList = scene_.CanCreateEquip(fitment);
				// Fitments rejected by CanCreateEquip are never listed, whether or not their
				// recipe is open.
				if(isAddList == false)
				{
					continue;
				}
			
				//必要素材が揃っているかどうか、確認する.
				bool enoughMaterial = true;

				//図面開封が済んでいるかどうか、確認する.
				bool isOpend = scene_.IsOpenRecipe(fitment);

				//図面未開封の場合、立ったひとつでも素材があれば、リストに追加リストに追加する.
				if (isOpend == false)
				{
					// An unopened recipe is listed only when IsDistributionOne accepts it; an
					// opened one is always listed once CanCreateEquip passes.
					isAddList = scene_.IsDistributionOne(fitment);
				}

				//リストに追加するかどうかチェック.
				if(isAddList == false)
				{
					continue;
				}
				
				GameObject equipItem = MonoBehaviour.Instantiate(Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpSelectCreateEquipItem.PrefabPath), Vector3.zero, Quaternion.identity) as GameObject;
				equipItem.transform.parent        = objEquipListParent_.transform;
				equipItem.transform.localPosition = Vector3.zero;
				equipItem.transform.localScale    = new Vector3(1.0f,1.0f,1.0f);
				equipItem.transform.name          = "CreateEquipItem_" + string.Format("{0:0000}", equipItems_.Count);
				CmpSelectCreateEquipItem itemData = equipItem.GetComponent<CmpSelectCreateEquipItem>();
				if(itemData)
				{
					//製造に必要な素材がそろっているかどうかチェック.
					if(fitment.makeMaterial_ != null)
					{
						for (int i = 0; i < fitment.makeMaterial_.Length; i++)
						{
							//在庫情報を取得.
							int stockNum = scene_.GetMaterialStockVolume(fitment.makeMaterial_[i].id_);

							//必要個数と比較.
							int needNum = fitment.makeMaterial_[i].num_;
							// Stops at the first shortfall; enoughMaterial then tells the row to
							// show itself as not currently makeable.
							if(stockNum < needNum)
							{
								enoughMaterial = false;
								break;
							}
						}
					}

					//データを構成.
					itemData.SetData(fitment, equipItems_.Count, enoughMaterial, isOpend);
					//クリック通知を設定.
					itemData.clickDelegate_ = this.OnItemClick;
					//リストに追加.
					equipItems_.Add(itemData);
				}
			}

			//初期値を0に.
			scrollBarEquipList_.value = 0.0f;

			//上下左右から中央に配置.
			gridEquipList_.enabled = true;
			// Layout runs once, after every row has been added.
			gridEquipList_.Reposition();

			//処理終了.
			res = true;
		}
		//Weapon情報取得エラー.
		else
		{
			//処理終了.
			res = true;
		}

		//処理が終了するまで待つ.
		while(!res)
		{
			yield return 0;
		}
	}
	/// <summary>
	/// 必要素材リストクリア
	/// </summary>
	public void ClearNecessaryMaterialItems()
	{
		// Entries already destroyed elsewhere are skipped; Unity's Destroy removes each object at
		// the end of the frame, while the list is emptied at once.
		if (necessaryMaterialItems_ != null)
		{
			foreach (CmpNecessaryMaterialItem obj in necessaryMaterialItems_)
			{
				if (obj != null)
				{
					GameObject go = obj.gameObject;
					GameObject.Destroy(go);
				}
			}
			necessaryMaterialItems_.Clear();
		}
	}
	/// <summary>
	/// 作成できる装備リストクリア
	/// </summary>
	public void ClearEquipItems()
	{
		if (equipItems_ != null)
		{
			foreach (CmpSelectCreateEquipItem obj in equipItems_)
			{
				if (obj != null)
				{
					GameObject go = obj.gameObject;
					GameObject.Destroy(go);
				}
			}
			equipItems_.Clear();
		}
	}

	/// <summary>
	/// 戻るボタンを押した際に、アイテムのオブジェクトをリセットする
	/// </summary>
	public void ExeBackButton()
	{
		// Destroys the right-list rows so that the next InitScene builds the list from empty.
		ClearEquipItems();
	}

	/// <summary>
	/// アイテムをクリックしたときに呼ばれる関数
	/// </summary>
	/// <param name="_fitmentData">MasterFitmentData</param>
	/// <param name="_position">Position.</param>
	void OnItemClick(MasterFitmentData _fitmentData, int _position)
	{
		//選択アイテム以外フレームを解除する.
		for (int a = 0; a < equipItems_.Count; a++)
		{
			// Positions match row indexes because _UpdateRightList passes equipItems_.Count as
			// each row's index, so exactly one row gets the frame.
			if ( _position != a)
			{
				equipItems_[a].SetSelect(false);
			}
			else
			{
				equipItems_[a].SetSelect(true);
			}
		}

		SetSelectFitmentData(_fitmentData);

		// Stored after the left window refresh, so RestartSceneNext can reselect the same index
		// later.
		lastClickPos_ = _position;
	}

	/// <summary>
	/// ダイアログボタン押下時のコールバック.
	/// </summary>
	/// <param name="_id">Identifier.</param>
	/// <param name="_type">Type.</param>
	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		// Always reports the click as handled, whatever the dialog id or button type.
		return true;
	}
	
	/// <summary>
	/// ダイアログを閉じるアニメーションが再生終了時のコールバック.
	/// </summary>
	/// <param name="_id">Identifier.</param>
	public void OnDismissDialog(int _id)
	{
	}
	
	/// <summary>
	/// スクロールが開始したら呼ばれる..
	/// </summary>
	void onDragStarted()
	{
	}
	
	//作成ボタン
	public void OnClickButtonCreate()
	{
		// With nothing selected the button press does nothing.
		if (selectFitmentData_ != null)
		{
			//作成可能な個数.
			int maxCreateNum = scene_.GetFitmentVolume(selectFitmentData_.id_);
			// The quantity window receives the selected fitment and the GetFitmentVolume result as
			// the upper limit for how many can be created.
			scene_.selectCreateEquipNumWindow_.OpenWindow(selectFitmentData_, maxCreateNum);
		}
	}
}
