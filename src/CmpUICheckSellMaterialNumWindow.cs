/*
 * Shows a read-only confirmation list of the materials chosen for sale and the gold they will
 * bring, then sends the sale to the server and applies the result. OpenWindow stores the caller's
 * selection and gold total, shows the window and opens it, and the setup hook builds one display
 * item per selected entry. The sell button starts a coroutine that sends parallel id and count
 * arrays and waits for the callback. On success it adds the gold, notifies respondDelegate_, and
 * closes into either the new recipe window or a completion dialog. isOverlap_ guards against
 * repeated taps and isConnect_ against overlapping requests.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpUICheckSellMaterialNumWindow : CmpUIWindow, Dialog.DialogCallbackListener {

	static public readonly string PrefabPath = "Prefabs/Smithy/CheckSellMaterialNumWindow";

	/// <summary>
	/// Set by the button handlers so that further taps are ignored; the stop and close buttons
	/// leave it set until the next setup, and the sale coroutine clears it when the request ends.
	/// </summary>
	private bool isOverlap_ = false;
	
	/// <summary>
	/// The window is hidden by moving it 1000 units up rather than by deactivating it;
	/// VisibleAnchor puts it back at the parent's origin.
	/// </summary>
	private static readonly Vector3 InvisibleAnchor = new Vector3(0, 1000, 0);
	private static readonly Vector3 VisibleAnchor = new Vector3(0, 0, 0);

	public CmpSmithyScene baseScene_;

	public UILabel labelGetGold_;

	public GameObject objMaterialListParent_;
	public UIGrid gridMaterialList_;
	public UIScrollView scrollMaterialList_;
	public UIScrollBar barMaterialList_;

	/// <summary>
	/// The selection passed to OpenWindow, stored by reference, so clearing it on stop or close
	/// also empties the caller's list.
	/// </summary>
	private List<CmpSelectMaterialItem> sellMaterialDatas_;

	/// <summary>
	/// Receives the same index-aligned id and count arrays that were sent to the server, after a
	/// successful sale.
	/// </summary>
	public delegate void OnSuccessRespondDelegate(int[] _ids, int[] _nums);

	public OnSuccessRespondDelegate respondDelegate_;

	/// <summary>
	/// Destroys the spawned list items and drops references so the scene objects can be released.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		baseScene_ = null;
		labelGetGold_ = null;
		objMaterialListParent_ = null;
		gridMaterialList_ = null;
		scrollMaterialList_ = null;
		barMaterialList_ = null;
		ClearSellMaterialItems();
		sellMaterialItems_ = null;
		if (sellMaterialDatas_ != null)
		{
			sellMaterialDatas_.Clear();
		}
		sellMaterialDatas_ = null;
		respondDelegate_ = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Rebuilds the list each time the window opens; with a null selection the old items are still
	/// removed but the gold label keeps its previous text.
	/// </summary>
	protected override void OpenSetup()
	{
		base.OpenSetup();
		isConnect_ = false;
		isOverlap_ = false;
		ClearSellMaterialItems();
		if (sellMaterialDatas_ != null)
		{
			labelGetGold_.text = "" + getGoldNum_;
			foreach (CmpSelectMaterialItem data in sellMaterialDatas_)
			{
				GameObject newItem = MonoBehaviour.Instantiate(
					Singleton<ResourceLoader>.instance.LoadPrefab(
						RCATEGORY.Default, CmpSelectMaterialItem.PrefabPath), 
						UnityEngine.Vector3.zero, 
						UnityEngine.Quaternion.identity) as GameObject;
				newItem.transform.parent = objMaterialListParent_.transform;
				newItem.transform.localPosition = UnityEngine.Vector3.zero;
				newItem.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
				// The zero-padded index keeps names in creation order when they are sorted as
				// text; for example, the third item becomes CheckSellMaterialItem_0002.
				newItem.transform.name = "CheckSellMaterialItem_" + string.Format("{0:0000}", sellMaterialItems_.Count);

				// The item prefab is shared with a selectable list, so its button and collider are
				// switched off here and the entries only display.
				UIButton uiButton = newItem.GetComponent<UIButton> ();
				if (uiButton != null) {
					uiButton.enabled = false;
				}
				BoxCollider boxCollider = newItem.GetComponent<BoxCollider> ();
				if (boxCollider != null) {
					boxCollider.enabled = false;
				}

				CmpSelectMaterialItem item = newItem.GetComponent<CmpSelectMaterialItem>();
				if (item)
				{
					// Copies the material and its chosen count into the display item; the sale
					// request later reads these items, not sellMaterialDatas_.
					item.SetData(data.materialData_, baseScene_, data.selectNum_);
				}

				sellMaterialItems_.Add(item);
			}
			// Resets the scrollbar, the grid layout and the scroll view so that a reopened list
			// starts at the top with the new items laid out.
			barMaterialList_.value = 0.0f;
			gridMaterialList_.enabled = true;
			gridMaterialList_.Reposition();
			scrollMaterialList_.ResetPosition();
		}
	}

	void Start()
	{
		// Starts off-screen with the tween skipped, so the window is not seen until OpenWindow
		// moves it.
		this.transform.localPosition = InvisibleAnchor;
		if (tweenControl_)
		{
			tweenControl_.Skip(false);
		}
		scrollMaterialList_.onDragStarted = onDragStarted;
	}

	void Update()
	{
	}

	public void Load()
	{
	}

	public void SetBaseScene(CmpSmithyScene _baseScene)
	{
		baseScene_ = _baseScene;
	}

	/// <summary>
	/// The gold total is taken as given and is exactly what gets added to the player's gold on
	/// success.
	/// </summary>
	public void OpenWindow(List<CmpSelectMaterialItem> _sellMaterialDatas, int _getGoldNum)
	{
		sellMaterialDatas_ = _sellMaterialDatas;
		getGoldNum_ = _getGoldNum;
		this.transform.localPosition = VisibleAnchor;
		Open();
	}

	public void SetHide()
	{
		this.transform.localPosition = InvisibleAnchor;
	}

	/// <summary>
	/// Destroys each item's GameObject and empties the list, but keeps the list object for reuse.
	/// </summary>
	public void ClearSellMaterialItems()
	{
		if (sellMaterialItems_ != null)
		{
			foreach (CmpSelectMaterialItem item in sellMaterialItems_)
			{
				GameObject cmpObj = item.gameObject;
				Object.Destroy(cmpObj);
			}
			sellMaterialItems_.Clear();
		}
	}

	/// <summary>
	/// isConnect_ is true while a sell request is in flight; getGoldNum_ is the total that is shown
	/// and credited.
	/// </summary>
	bool isConnect_ = false;
	int getGoldNum_ = 0;

	private List<CmpSelectMaterialItem> sellMaterialItems_ = new List<CmpSelectMaterialItem>();

	/// <summary>
	/// Does nothing while a request is running or when no items are listed, so an empty window
	/// never sends a request.
	/// </summary>
	public void ConnectSellMaterials()
	{
		if (isConnect_ == true)
		{
			return;
		}
		if (sellMaterialItems_ != null && 0 < sellMaterialItems_.Count)
		{
			StartCoroutine(_ConnectSellMaterials());
		}
	}

	/// <summary>
	/// Polls a flag every frame because the connector reports through a callback; the callback sets
	/// res on both success and failure, so the loop ends either way.
	/// </summary>
	private IEnumerator _ConnectSellMaterials()
	{
		TraceLogUtility.Log("ConnectSellMaterials : start");

		if (baseScene_)
		{
			baseScene_.ShowLoadingDialog();
		}

		bool res = false;
		isConnect_ = true;

		// ids and nums are index-aligned: entry i holds the master id and the chosen count of item
		// i.
		int[] ids = new int[sellMaterialItems_.Count];
		int[] nums = new int[sellMaterialItems_.Count];

		for (int i = 0; i < sellMaterialItems_.Count; i++)
        {
			ids[i] = sellMaterialItems_[i].materialData_.master_.id_;
			nums[i] = sellMaterialItems_[i].selectNum_;
		}

		Singleton<API.Connector>.instance.SellMaterials(
		(API.Response _res) =>
		{
			// ダイアログを閉じる
			if (baseScene_)
			{
				baseScene_.DismissLoadingDialgog(null);
			}

			// 結果を解析
			if (_res.isSuccess())
			{ // sellMaterials通信成功の場合
				TraceLogUtility.Log("ConnectSellMaterials : success");
				res = true;
				isConnect_ = false;
		
				// Gold is credited locally after success and then capped; for example, Gold 9,900
				// plus 300 with a MaxGold of 10,000 becomes 10,000.
				Singleton<UserDataManager>.instance.Gold += getGoldNum_;
				if (Singleton<UserDataManager>.instance.Gold > Singleton<UserDataManager>.instance.MaxGold)
				{
					Singleton<UserDataManager>.instance.Gold = Singleton<UserDataManager>.instance.MaxGold;
				}

				// Ids of the fitments that the sale unlocked; if the array is missing or empty,
				// the completion dialog is shown instead of the recipe window.
				int[] openFitmentIds = _res.json_.GetIntArray("open_fitment_ids");

				// 成功した時のデリゲートを通知する
				if (respondDelegate_ != null)
				{
					respondDelegate_(ids, nums);
				}

				// The follow-up is stored in the base window's closeFinishDelegate_ before
				// Close(). It first marks each unlocked recipe as open in the scene, then collects
				// the master data it finds, skipping ids that have none. It hands that list to the
				// scene's new recipe window together with the gold total.
				closeFinishDelegate_ = delegate()
				{
					if (openFitmentIds != null && 0 < openFitmentIds.Length)
					{
						for (int i = 0; i < openFitmentIds.Length; i++)
						{
							baseScene_.UpdateOpenRecipe(openFitmentIds[i]);
						}
						List<MasterFitmentData> tmpNewFitmentDatas = new List<MasterFitmentData>();
		                for (int i = 0; i < openFitmentIds.Length; i++)
		                {
							MasterFitmentData fitmentData = baseScene_.GetMasterFitmentData(openFitmentIds[i]);
							if (fitmentData != null)
							{
								tmpNewFitmentDatas.Add(fitmentData);
							}
							baseScene_.openNewRecipeWindow_.OpenWindow(tmpNewFitmentDatas, getGoldNum_);
						}
					}
					else
					{
						Dialog.DialogItem dialog = Dialog.DialogManager.CreateDialog(
							"売却完了", string.Empty, string.Format(SmithyData.Statics.GET_GOLD_SELL_MATERIAL_BASE_TEXT, getGoldNum_),
							null, "OK", true, this, false, GameObject.Find("UI Root").transform);
						dialog.Show();
					}
				};

				Close();
			}
			else // sellMaterials通信失敗の場合
			{ // 通信エラー処理
				TraceLogUtility.Log("ConnectSellMaterials : error");
				res = true;
				isConnect_ = false;
				
				// Shows the error dialog; choosing the positive button retries the whole sale,
				// which passes the isConnect_ check because it was just reset.
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
				{
					if (_type == Dialog.DialogButtonType.Positive)
					{
						ConnectSellMaterials();
					}
				}, 
				false);
			}
	    }, ids, nums);

		while (res == false)
		{
			yield return 0;
		}

		// Releases the tap guard once the request has finished, whatever its outcome.
		isOverlap_ = false;
	}

	/// <summary>
	/// Listener callbacks for the completion dialog, which passes this window as its listener; a
	/// click returns true and a dismiss does nothing.
	/// </summary>
	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		return true;
	}

	public void OnDismissDialog(int _id)
	{
	}

	void onDragStarted()
	{
	}

	/// <summary>
	/// Cancels without selling: once closing finishes, the displayed items are destroyed and the
	/// shared selection list is emptied.
	/// </summary>
	public void OnClickStopButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		closeFinishDelegate_ = delegate()
		{
			ClearSellMaterialItems();
			if (sellMaterialDatas_ != null)
			{
				sellMaterialDatas_.Clear();
			}
		};
		Close();
	}

	/// <summary>
	/// The guard is released right after the call because the request runs in a coroutine; a second
	/// sale is blocked by isConnect_ instead.
	/// </summary>
	public void OnClickSellButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		ConnectSellMaterials();
		isOverlap_ = false;
	}

	/// <summary>
	/// Has the same effect as the stop button.
	/// </summary>
	public void OnClickCloseButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		closeFinishDelegate_ = delegate()
		{
			ClearSellMaterialItems();
			if (sellMaterialDatas_ != null)
			{
				sellMaterialDatas_.Clear();
			}
		};
		Close();
	}
}
