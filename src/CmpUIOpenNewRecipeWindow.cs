/*
 * Lists the fitment recipes newly unlocked by a material sale, together with the gold earned.
 * OpenWindow stores the fitment list and the gold total, shows the window and opens it. The setup
 * hook then formats the gold line and builds one list item per fitment. Both OK and close clear
 * the items and the stored list once closing finishes, and isOverlap_ stays set after either tap
 * until the next setup.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpUIOpenNewRecipeWindow : CmpUIWindow {

	static public readonly string PrefabPath = "Prefabs/Smithy/OpenNewRecipeWindow";

	public CmpSmithyScene scene_;

	private bool isOverlap_ = false;
	
	private static readonly Vector3 InvisibleAnchor = new Vector3(0, 1000, 0);
	private static readonly Vector3 VisibleAnchor = new Vector3(0, 0, 0);

	public UILabel labelGetGold_;

	public GameObject objRecipeListParent_;
	public UIGrid gridRecipeList_;
	public UIScrollView scrollRecipeList_;
	public UIScrollBar barRecipeList_;

	/// <summary>
	/// Spawned list items, built in the same order as openNewRecipeDatas_ by the setup hook.
	/// </summary>
	private List<CmpOpenNewRecipeItem> openNewRecipeItems_ = new List<CmpOpenNewRecipeItem>();
	private List<MasterFitmentData> openNewRecipeDatas_;
	private int getGoldNum_;
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		labelGetGold_ = null;
		objRecipeListParent_ = null;
		gridRecipeList_ = null;
		scrollRecipeList_ = null;
		barRecipeList_ = null;
		ClearOpenNewRecipeItems();
		openNewRecipeItems_ = null;
		if (openNewRecipeDatas_ != null)
		{
			openNewRecipeDatas_.Clear();
		}
		openNewRecipeDatas_ = null;
		scene_ = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OpenSetup()
	{
		base.OpenSetup();
		isOverlap_ = false;
		// Uses the same gold text format as the sale completion dialog, and shows the earned
		// amount in this window's label.
		labelGetGold_.text = string.Format(SmithyData.Statics.GET_GOLD_SELL_MATERIAL_BASE_TEXT, getGoldNum_);
		ClearOpenNewRecipeItems();
		if (openNewRecipeDatas_ != null)
		{
			foreach (MasterFitmentData data in openNewRecipeDatas_)
			{
				GameObject newItem = MonoBehaviour.Instantiate(
					Singleton<ResourceLoader>.instance.LoadPrefab(
						RCATEGORY.Default, CmpOpenNewRecipeItem.PrefabPath), 
						UnityEngine.Vector3.zero, 
						UnityEngine.Quaternion.identity) as GameObject;
				newItem.transform.parent = objRecipeListParent_.transform;
				newItem.transform.localPosition = UnityEngine.Vector3.zero;
				newItem.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
				// The zero-padded index makes names sort in creation order; for example, the first
				// item is OpenNewRecipeItem_0000.
				newItem.transform.name = "OpenNewRecipeItem_" + string.Format("{0:0000}", openNewRecipeItems_.Count);
				CmpOpenNewRecipeItem item = newItem.GetComponent<CmpOpenNewRecipeItem>();
				if (item)
				{
					item.SetData(data, scene_);
				}
				this.openNewRecipeItems_.Add(item);
			}
			// Resets the scroll state and re-runs the grid so that a reopened window starts at the
			// top.
			barRecipeList_.value = 0.0f;
			gridRecipeList_.enabled = true;
			gridRecipeList_.Reposition();
			scrollRecipeList_.ResetPosition();
		}
	}

	void Start()
	{
		// Hidden off-screen at start with the tween skipped, until OpenWindow moves it to
		// VisibleAnchor.
		this.transform.localPosition = InvisibleAnchor;
		if (tweenControl_)
		{
			tweenControl_.Skip(false);
		}
		scrollRecipeList_.onDragStarted = onDragStarted;
	}

	void Update()
	{
	}

	public void Load()
	{
	}

	/// <summary>
	/// The list is stored by reference and cleared on close, so the caller's list is emptied when
	/// the window closes.
	/// </summary>
	public void OpenWindow(List<MasterFitmentData> _openNewRecipeDatas, int _getGoldNum)
	{
		openNewRecipeDatas_ = _openNewRecipeDatas;
		getGoldNum_ = _getGoldNum;
		this.transform.localPosition = VisibleAnchor;
		Open();
	}

	public void SetHide()
	{
		this.transform.localPosition = InvisibleAnchor;
	}

	public void ClearOpenNewRecipeItems()
	{
		if (openNewRecipeItems_ != null)
		{
			foreach (CmpOpenNewRecipeItem item in openNewRecipeItems_)
			{
				GameObject cmpObj = item.gameObject;
				Object.Destroy(cmpObj);
			}
			openNewRecipeItems_.Clear();
		}
	}

	void onDragStarted()
	{
	}

	public void OnClickOKButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		// Cleanup is deferred to the close-finish delegate rather than done at the moment of the
		// tap.
		closeFinishDelegate_ = delegate()
		{
			ClearOpenNewRecipeItems();
			openNewRecipeDatas_.Clear();
		};
		Close();
	}

	public void OnClickCloseButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		closeFinishDelegate_ = delegate()
		{
			ClearOpenNewRecipeItems();
			openNewRecipeDatas_.Clear();
		};
		Close();
	}
}
