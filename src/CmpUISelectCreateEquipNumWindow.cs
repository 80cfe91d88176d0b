/*
 * Lets the player pick how many of one fitment to craft, from 1 to 999, and shows the gold cost
 * and each required material's stock against the amount needed. OpenWindow takes the fitment and
 * the player's stock of it, resets the count to 1, and caches per-material stock and need in
 * arrays aligned with makeMaterial_. It also spawns one material row for each material. Tap and
 * long-tap handlers change the count and call UpdateCreateCost, which recomputes the cost, the row
 * texts and the colours, and disables the create button when any material is short. The create
 * button closes into the scene's confirmation window with the chosen count.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpUISelectCreateEquipNumWindow : CmpUIWindow {
	
	static public readonly string PrefabPath = "Prefabs/Smithy/SelectCreateEquipNumWindow";

	public CmpSmithyScene scene_;
	
	private bool isOverlap_ = false;
	
	private static readonly Vector3 InvisibleAnchor = new Vector3(0, 1000, 0);
	private static readonly Vector3 VisibleAnchor = new Vector3(0, 0, 0);

	public UILabel labelHeaderTitle_;
	public UISprite iconEquip_;
	public UILabel labelEquipName_;
	public UILabel labelHaveValueName_;
	public UILabel labelSelectValueName_;
	public GameObject objNecessaryMaterialListParent_;
	public UIGrid gridNecessaryMaterialList_;
	public UIScrollView scrollNecessaryMaterialList_;
	public UILabel labelCostGold_;
	public UIButton buttonDone_;
	public GameObject objPlusButton_;
	public GameObject objMinusButton_;
	public CmpLongTapManager tapMgrPlusButton_;
	public CmpLongTapManager tapMgrMinusButton_;

	/// <summary>
	/// 防具データ
	/// </summary>
	public MasterFitmentData fitmentData_;
	
	/// <summary>
	/// selectNum_ is the chosen count, kept within 1..999; stockNum_ is how many the player already
	/// owns and is only displayed.
	/// </summary>
	private int selectNum_;
	private int stockNum_;
	
	/// <summary>
	/// Per-material stock and per-unit need, at the same index as fitmentData_.makeMaterial_ and
	/// necessaryMaterialItems_.
	/// </summary>
	private int[] materialStockNum_;
	private int[] materialNeedNum_;
	/// <summary>
	/// Equipment names longer than this many characters get a line break; see SetEquipName.
	/// </summary>
	private static readonly int EquipNameLineMaxLength = 12;

	private List<CmpCreateEquipMaterialItem> necessaryMaterialItems_ = new List<CmpCreateEquipMaterialItem>();
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		scene_ = null;
		labelHeaderTitle_ = null;
		iconEquip_ = null;
		labelEquipName_ = null;
		labelHaveValueName_ = null;
		labelSelectValueName_ = null;
		ClearNecessaryMaterialItems();
		necessaryMaterialItems_ = null;
		objNecessaryMaterialListParent_ = null;
		gridNecessaryMaterialList_ = null;
		scrollNecessaryMaterialList_ = null;
		labelCostGold_ = null;
		buttonDone_ = null;
		objPlusButton_ = null;
		objMinusButton_ = null;
		tapMgrPlusButton_ = null;
		tapMgrMinusButton_ = null;
		fitmentData_ = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Relies on OpenWindow having set fitmentData_ and built the rows; the cost update fills in
	/// the rows' value text.
	/// </summary>
	protected override void OpenSetup()
	{
		base.OpenSetup();
		isOverlap_ = false;
		labelHeaderTitle_.text = fitmentData_.name_ + "をいくつ作りますか？";
		iconEquip_.atlas = scene_.materialAtlas_;
		iconEquip_.spriteName = fitmentData_.imgName_;
		SetEquipName(fitmentData_.name_);
		labelHaveValueName_.text = "" + stockNum_;
		UpdateCreateCost();
	}

	void Start()
	{
		this.transform.localPosition = InvisibleAnchor;
		if (tweenControl_)
		{
			tweenControl_.Skip(false);
		}
		scrollNecessaryMaterialList_.onDragStarted = onDragStarted;

		if (tapMgrPlusButton_ != null)
		{
			// Plain taps go to the handlers that play a sound, long taps to the silent ones.
			tapMgrPlusButton_.longTappingDelegate_ = OnLongTappingPlusButton;
			tapMgrPlusButton_.tapDelegate_ = OnClickPlusButton;
		}
		if (tapMgrMinusButton_ != null)
		{
			tapMgrMinusButton_.longTappingDelegate_ = OnLongTappingMinusButton;
			tapMgrMinusButton_.tapDelegate_ = OnClickMinusButton;
		}
	}

	void Update()
	{
		// Refreshes the chosen count every frame, so the handlers only need to change selectNum_.
		labelSelectValueName_.text = "" + selectNum_;
	}

	public void Load()
	{
	}

	public void OpenWindow(MasterFitmentData _fitmentData, int _stockNum)
	{
		// A null fitment leaves the window closed and its state unchanged.
		if (_fitmentData != null)
		{
			fitmentData_ = _fitmentData;
			stockNum_ = _stockNum;
			selectNum_ = 1;
			this.transform.localPosition = VisibleAnchor;

			ClearNecessaryMaterialItems();
			if (fitmentData_.makeMaterial_ != null)
			{
				materialStockNum_ = new int[fitmentData_.makeMaterial_.Length];
				materialNeedNum_ = new int[fitmentData_.makeMaterial_.Length];
				
				// Rows are created with an empty value text and the normal colour;
				// UpdateCreateCost fills them in when the window opens.
				string tmpName = string.Empty;
				string tmpVolume = string.Empty;
				string tmpIcon = string.Empty;
				Color tmpColor = CmpCreateEquipMaterialItem.NormalColor;
				for (int i = 0; i < fitmentData_.makeMaterial_.Length; i++)
				{
					// Stock and per-unit need are read once here, and later count changes reuse
					// these cached values.
					MasterMaterialData material = scene_.GetMasterMaterialData(fitmentData_.makeMaterial_[i].id_);
					tmpName = "" + material.name_;
					tmpIcon = "" + material.iconName_;
					materialStockNum_[i] = scene_.GetMaterialStockVolume(fitmentData_.makeMaterial_[i].id_);
					materialNeedNum_[i] = fitmentData_.makeMaterial_[i].num_;

					GameObject newItem = MonoBehaviour.Instantiate(
						Singleton<ResourceLoader>.instance.LoadPrefab(
							RCATEGORY.Default, CmpCreateEquipMaterialItem.PrefabPath), 
						UnityEngine.Vector3.zero, 
						UnityEngine.Quaternion.identity) as GameObject;
					newItem.transform.parent = objNecessaryMaterialListParent_.transform;
					newItem.transform.localPosition = UnityEngine.Vector3.zero;
					newItem.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
					newItem.transform.name = "NecessaryMaterialItem_" + string.Format("{0:0000}", necessaryMaterialItems_.Count);
					CmpCreateEquipMaterialItem item = newItem.GetComponent<CmpCreateEquipMaterialItem>();
					if (item)
					{
						item.SetData(tmpName, tmpVolume, tmpColor, tmpIcon, scene_);
						necessaryMaterialItems_.Add(item);
					}
				}
				gridNecessaryMaterialList_.enabled = true;
				gridNecessaryMaterialList_.Reposition();
			}

			Open();
		}
	}

	public void SetHide()
	{
		this.transform.localPosition = InvisibleAnchor;
	}

	/// <summary>
	/// Recomputes the cost and the material rows for the current count. For example, a price of 150
	/// and a count of 3 give 450 gold. A material needing 4 per unit then needs 12, and with 10 in
	/// stock its row turns gray and the create button is disabled. The button is re-enabled first,
	/// so it stays on only if every material suffices.
	/// </summary>
	private void UpdateCreateCost()
	{
		UpdateButtons();
		buttonDone_.isEnabled = true;

		int costGold = 0;

		if (fitmentData_ != null)
		{
			costGold += fitmentData_.price_ * selectNum_;
		}

		labelCostGold_.text = "" + costGold;

		string tmpValue = string.Empty;
		Color tmpColor = CmpCreateEquipMaterialItem.NormalColor;
		for (int i = 0; fitmentData_.makeMaterial_ != null && i < fitmentData_.makeMaterial_.Length; i++)
		{
			int tmpNum = materialNeedNum_[i] * selectNum_;
			if (materialStockNum_[i] < tmpNum)
			{
				buttonDone_.isEnabled = false;
				tmpColor = Color.gray;
			}
			else
			{
				tmpColor = CmpCreateEquipMaterialItem.NormalColor;
			}
			
			tmpValue = string.Format(SmithyData.Statics.NECESSARY_MATERIAL_VALUE_ORANGE, materialStockNum_[i], tmpNum);
			necessaryMaterialItems_[i].UpdateValueData(tmpValue, tmpColor);
		}
	}

	/// <summary>
	/// Hides the plus button at 999 and the minus button at 1, matching the limits the handlers
	/// enforce.
	/// </summary>
	private void UpdateButtons()
	{
		if (selectNum_ < 999)
		{
			objPlusButton_.SetActive(true);
		}
		else
		{
			objPlusButton_.SetActive(false);
		}
		if (selectNum_ > 1)
		{
			objMinusButton_.SetActive(true);
		}
		else
		{
			objMinusButton_.SetActive(false);
		}
	}

	public void ClearNecessaryMaterialItems()
	{
		if (necessaryMaterialItems_ != null)
		{
			foreach (CmpCreateEquipMaterialItem item in necessaryMaterialItems_)
			{
				if (item != null)
				{
					GameObject cmpObj = item.gameObject;
					Object.Destroy(cmpObj);
				}
			}
			necessaryMaterialItems_.Clear();
		}
	}

	private void SetEquipName(string _name)
	{
		string tmpName = _name;
		// Inserts a single break before the 13th character; for example, a 15-character name
		// becomes 12 characters, a newline, then 3. Names of 12 characters or fewer are left
		// unchanged.
		if (EquipNameLineMaxLength < _name.Length)
		{
			tmpName = string.Empty;
			for (int i = 0; i < _name.Length; i++)
			{
				if (i == EquipNameLineMaxLength)
				{
					tmpName += "\n";
				}
				tmpName += _name[i];
			}
		}
		labelEquipName_.text = tmpName;
	}

	void onDragStarted()
	{
	}
	
	public void OnClickCloseButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		// The empty follow-up replaces any earlier one, so closing opens nothing else.
		closeFinishDelegate_ = delegate()
		{
		};
		Close();
	}

	public void OnClickStopButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		closeFinishDelegate_ = delegate()
		{
		};
		Close();
	}

	public void OnClickCreateButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		// Passes the fitment and the chosen count to the scene's confirmation window once closing
		// finishes.
		closeFinishDelegate_ = delegate()
		{
			scene_.checkCreateEquipNumWindow_.OpenWindow(fitmentData_, selectNum_);
		};
		Close();
	}
	
	/// <summary>
	/// The guard is set and cleared within the same call; in effect it blocks count changes after a
	/// close button has left isOverlap_ set.
	/// </summary>
	public void OnClickPlusButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		if (selectNum_ < 999)
		{
			selectNum_++;
		}
		UpdateCreateCost();
		Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1.0f);
		isOverlap_ = false;
	}
	
	/// <summary>
	/// Does the same step as a tap but without the sound, for repeated calls during a long press.
	/// </summary>
	public void OnLongTappingPlusButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		if (selectNum_ < 999)
		{
			selectNum_++;
		}
		UpdateCreateCost();
		isOverlap_ = false;
	}
	
	public void OnClickMinusButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		if (selectNum_ > 1)
		{
			selectNum_--;
		}
		UpdateCreateCost();
		Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1.0f);
		isOverlap_ = false;
	}
	
	public void OnLongTappingMinusButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		if (selectNum_ > 1)
		{
			selectNum_--;
		}
		UpdateCreateCost();
		isOverlap_ = false;
	}
}
