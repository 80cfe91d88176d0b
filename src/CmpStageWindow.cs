/*
 * Builds and drives the scrolling stage list for the hunting dungeon. SetStageItemList stores the
 * stages and starts LoadImage, which loads each distinct stage icon bundle, waits until the icons
 * are read, puts the sprites into imageList_ and closes the bundles. CreateList then instantiates
 * one item per stage under the grid. Once the list is built, the state passes through ViewSetup to
 * View, where Update works out which row sits at the top of the scroll view and selects that item,
 * sending its picture and text to the stage info view. Clicking an item reports it to
 * stageSelectDelegate_, hides this window and opens the area window, whose back button shows this
 * window again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;






/// <summary>
/// 狩猟ダンジョンステージ選択画面コンポーネント.
/// </summary>
public class CmpStageWindow : MonoBehaviour
{
	/// <summary>
	/// ステージデータパス.
	/// </summary>
	static readonly private string STAGE_PREFAB_PATH = "Prefabs/HuntingStageSelect/StageItem";
	/// <summary>
	///ステージアイテム識別名
	/// </summary>
	static readonly private string STAGE_ITEM_NAME = "StageItem_{0}";


	/// <summary>
	/// 状態.
	/// </summary>
	public enum State
	{
		Idle,


		Setting,
		ViewSetup,
		View,
		AreaView,
	}


	/// <summary>
	/// ウインドウの状態.
	/// </summary>
	public State state_
	{
		get;
		private set;
	}
	/// <summary>
	/// 表示中か.
	/// </summary>
	public bool isVisible_
	{
		get;
		private set;
	}


	/// <summary>
	/// チェックボックス.
	/// </summary>
	public UIToggle myToggle_;

	/// <summary>
	/// スクロールビュー.
	/// </summary>
	public UIScrollView scrollView_;
	/// <summary>
	/// 中央となる点.
	/// </summary>
	public Transform centerAnchor_;

	/// <summary>
	/// Uiのグリッド.
	/// </summary>
	public UIGrid uiGrid_;


	/// <summary>
	/// ステージ情報ビュー.
	/// </summary>
	public CmpStageInfo stageInfoView_;
	/// <summary>
	/// エリア選択ウィンドウ.
	/// </summary>
	public CmpContentWindow areaWindow_
	{
		private get;
		set;
	}
	/// <summary>
	/// This object is shown by CreateList when there are no stages.
	/// </summary>
	public GameObject nonStateNoticeObj_;


	//--------------------------------.


	/// <summary>
	/// ステージ情報.
	/// </summary>
	private List<HuntingStage.SubHuntStage> stageItems_;
	/// <summary>
	/// プレハブ.
	/// </summary>
	private GameObject prefab_;
	/// <summary>
	/// 選択中のアイテム情報.
	/// </summary>
	private CmpStageItem selectItem_;
	/// <summary>
	/// 選択番号.
	/// </summary>
	private int selectIndex_;
	/// <summary>
	/// スクロールトップ位置.
	/// </summary>
	private float scrollTopPos_;


	/// <summary>
	/// 保存しているステージアイテムリスト.
	/// </summary>
	private List<CmpStageItem> saveStageItemList_ = null;
	/// <summary>
	/// ステージの画像リスト.
	/// </summary>
	private Dictionary<string, HuntingStageItemAsset> spriteList_;
	/// <summary>
	/// ステージの画像リスト.
	/// </summary>
	private Dictionary<string, Sprite> imageList_ = null;
	/// <summary>
	/// 選択を通知するデリゲータ.
	/// </summary>
	public OnStageSelect stageSelectDelegate_ = null;
	/// <summary>
	/// 選択通知デリゲータ.
	/// </summary>
	/// <param name="_stageData"></param>
	public delegate void OnStageSelect(HuntingStage.SubHuntStage _stageData);



	/// <summary>
	/// ロード.
	/// </summary>
	static public IEnumerator Load()
	{
		// Asks the loader for the item prefab and discards the result. Start requests the same
		// path again and keeps it in prefab_.
		Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.HuntingStage, STAGE_PREFAB_PATH);

		yield return 0;
	}


	
	/// <summary>
	/// 破棄時処理.
	/// </summary>
	void OnDestroy()
	{
		prefab_ = null;
		stageItems_ = null;
		scrollView_ = null;
		centerAnchor_ = null;
		uiGrid_ = null;
		myToggle_ = null;
		stageInfoView_ = null;
		nonStateNoticeObj_ = null;

		selectItem_ = null;
		if(saveStageItemList_ != null)
		{
			saveStageItemList_.Clear();
			saveStageItemList_ = null;
		}
		if(imageList_ != null)
		{
			imageList_.Clear();
			imageList_ = null;
		}
		stageSelectDelegate_ = null;
	}


	
	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake()
	{
		imageList_ = new Dictionary<string, Sprite>();
	}


	// Use this for initialization
	void Start()
	{
		prefab_ = Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.HuntingStage, STAGE_PREFAB_PATH);

		state_ = State.Idle;
	}
	
	// Update is called once per frame
	void Update()
	{
		switch(state_)
		{
		case State.Idle:
			// While Idle, both values are reset to -1. ViewSetup checks scrollTopPos_ for this
			// value, and no computed row equals -1, so the first View frame always makes a
			// selection.
			scrollTopPos_ = -1f;
			selectIndex_ = -1;
			break;
		case State.Setting:
			break;
		case State.ViewSetup:
			// The scroll view's starting y is captured only on the first ViewSetup after Idle. It
			// then serves as the zero point for the row calculation.
			if(scrollTopPos_ == -1f)
				scrollTopPos_ = scrollView_.transform.localPosition.y;
			state_ = State.View;
			break;
		case State.View:
			// saveStageItemList_ is created in CreateList before the state reaches ViewSetup.
			if(saveStageItemList_.Count > 0)
			{
				float value = scrollTopPos_ + scrollView_.panel.clipOffset.y;
				// Example with cellHeight 100: a value of 0 gives floor(-50 / -100) = 0, the first
				// row, and a value of -130 gives floor(-180 / -100) = 1, the second row.
				int index = Mathf.FloorToInt((value - uiGrid_.cellHeight * 0.5f) / -uiGrid_.cellHeight);
				if(index < 0)
				{
					index = 0;
				}

				// A new selection happens only when the row index changes, so the info view is not
				// given a request every frame.
				if(selectIndex_ != index)
				{
					selectIndex_ = index;
					
					CmpStageItem item = null;

					//リストの最下部に近い場合はそのまま計算すると、indexがリストを超えることがあるので
					//最下部にヒットしたとして処理する
					if(selectIndex_ < saveStageItemList_.Count)
					{
					item = saveStageItemList_[selectIndex_];
					}
					else
					{
						item = saveStageItemList_[saveStageItemList_.Count-1];
					}
					SelectStage(item);
				}
			}
			break;
		case State.AreaView:
			break;
		}
	}


	/// <summary>
	/// 狩猟モードビュー生成.
	/// </summary>
	public void SetStageItemList(List<HuntingStage.SubHuntStage> _list)
	{
		stageItems_ = _list;
		state_ = State.Setting;

		StartCoroutine(LoadImage());
	}

	/// <summary>
	/// 画像を取得する.
	/// </summary>
	private IEnumerator LoadImage()
	{
		yield return 0;

		int doneCount = 0;
		spriteList_ = new Dictionary<string, HuntingStageItemAsset>();
		foreach (HuntingStage.SubHuntStage stage in stageItems_)
		{
			string iconName = stage.image_;
			// Each icon bundle is named after the stage's image name with bg_ replaced by stage_,
			// so bg_3 becomes stage_3. CreateStageItem uses the same mapping to look the sprite
			// up.
			string imgName = iconName.Replace("bg_", "stage_");

			if(spriteList_.ContainsKey(imgName))
				continue;

			// A null entry reserves the name at once, so a repeated name is skipped before the
			// asynchronous load answers. The callback later stores the asset under its own
			// imgName_.
			spriteList_[imgName] = null;

			HuntingStageItemAsset.Load(imgName,
							(_data) => 
							{
								if (_data != null)
								{
								spriteList_[_data.imgName_] = _data;
									StartCoroutine(_data.ReadIcon((_sprite) =>
																{
																	doneCount++;
																}
																));
								}
							}
			);
			yield return 0;
		}

		bool ret = false;
		while(ret == false)
		{
			// Polls every frame until each reserved name has an asset with an icon, or until
			// ReadIcon has reported back as many times as there are names.
			int maxCount = spriteList_.Count;
			int count = 0;
			foreach(KeyValuePair<string, HuntingStageItemAsset> pair in spriteList_)
			{
				HuntingStageItemAsset asset = pair.Value;
				if(asset == null)
					continue;

				if(asset.icon_ != null)
				{
					count++;
				}
			}
			if(count == maxCount || doneCount >= maxCount)
				ret = true;

			yield return 0;
		}

		foreach (KeyValuePair<string, HuntingStageItemAsset> pair in spriteList_)
		{
			HuntingStageItemAsset asset = pair.Value;
			if (asset == null)
				continue;

			// The sprite references are stored in imageList_ before the bundles are closed, and
			// imageList_ stays alive for the lookups in CreateStageItem.
			imageList_[asset.imgName_] = asset.icon_;
		}
		if(spriteList_ != null)
		{
			foreach (KeyValuePair<string, HuntingStageItemAsset> pair in spriteList_)
			{
				if(pair.Value == null)
					continue;

				pair.Value.CloseBundle();
			}
			spriteList_.Clear();
			spriteList_ = null;

		}


		// Items are built only after the icons are settled, so each item receives its sprite when
		// it is created.
		yield return StartCoroutine(CreateList());
	}

	/// <summary>
	/// リストの生成.
	/// </summary>
	private IEnumerator CreateList()
	{
		yield return 0;

		if(stageItems_ != null)
		{
			for (int i = 0; i < stageItems_.Count; ++i)
			{
				if(stageItems_[i] == null)
					continue;

				// One item is created per frame.
				CreateStageItem(stageItems_[i]);
				yield return 0;
			}
		}

		if(uiGrid_)
		{
				// Reposition lays out the new children and ResetPosition returns the scroll to its
				// start before the row order is read.
				uiGrid_.Reposition();
		}
			if (scrollView_)
			{
				scrollView_.ResetPosition();
			}
		yield return 0;

		//生成したアイテムを順序保存して取得
		if (saveStageItemList_ != null)
		{
			saveStageItemList_.Clear();
		}
		else
		{
			saveStageItemList_ = new List<CmpStageItem>();
		}
		if (uiGrid_)
		{
			// The saved list follows the order in which the grid returns its children, and this is
			// the list that the View row index reads from.
			List<Transform> gridList = uiGrid_.GetChildList();
			for (int i = 0; i < gridList.Count; i++)
			{
				if(gridList[i] == null)
					continue;

				saveStageItemList_.Add(gridList[i].GetComponent<CmpStageItem>());
	}
		}

		if (nonStateNoticeObj_ != null)
		{
			// The notice is shown when there is no stage list or the list is empty.
			if (stageItems_ == null || (stageItems_ != null && stageItems_.Count == 0))
			{
				nonStateNoticeObj_.SetActive(true);
			}
		}
		// On the next frame, Update captures the scroll top and moves the state to View.
		state_ = State.ViewSetup;
	}


	/// <summary>
	/// ステージアイテムの生成.
	/// </summary>
	private void CreateStageItem(HuntingStage.SubHuntStage _huntStageData)
	{
		GameObject itemObj = Instantiate(prefab_) as GameObject;
		itemObj.name = string.Format(STAGE_ITEM_NAME, _huntStageData.id_);

		//親を決めないと表示されないので、親を決めておく
		if(uiGrid_)
			itemObj.transform.parent = uiGrid_.transform;

		itemObj.transform.localScale = new Vector3(1f, 1f, 1f);
		float posX = centerAnchor_.localPosition.x;
		// Only x is taken from centerAnchor_. The grid's Reposition in CreateList sets the final
		// layout once all items exist.
		itemObj.transform.localPosition = new Vector3(posX, 0f, 0f);

		string iconName = _huntStageData.image_;
		string imgName = iconName.Replace("bg_", "stage_");
		// A stage whose icon did not load gets a null sprite.
		Sprite sprite = null;
		if (imageList_.ContainsKey(imgName))
			sprite = imageList_[imgName];

		CmpStageItem itemScript = itemObj.GetComponent<CmpStageItem>();
		if(itemScript)
		{
			itemScript.SetItemData(_huntStageData, sprite);
			itemScript.SelectItem(false);
			// Clicks on the item come back to OnStageItemClick.
			itemScript.clickDeleaget_ = OnStageItemClick;
		}
	}


	/// <summary>
	/// ビューワーの表示設定.
	/// </summary>
	public void SetVisible(bool _visible)
	{
		isVisible_ = _visible;

		if(isVisible_ == true)
		{
			transform.localPosition = new Vector3(0f, 0f, 0f);


			// Coming back from the area view resets selectIndex_, so the next View frame selects
			// the top row again and refreshes the info view.
			if (state_ == State.AreaView || state_ == State.View)
			{
				selectIndex_ = -1;
				state_ = State.View;
			}
		}
		else
		{
			transform.localPosition = new Vector3(0f, -1000f, 0f);
		}
	}


	/// <summary>
	/// エリアウインドウを表示する.
	/// </summary>
	private IEnumerator ShowAreaWindow(HuntingStage.SubHuntStage _data)
	{
		yield return 0;

		string stageName = string.Empty;
		if (selectItem_)
		{
			stageName = selectItem_.itemData_.name_;
		}

		if(areaWindow_)
		{
			areaWindow_.SetTopic(stageName, _data.name_);
			areaWindow_.SetAreaItemList(_data.area_);
			areaWindow_.SetVisible(true);
			// The area window's back button calls OnAreaCloseBack, which makes this window visible
			// again.
			areaWindow_.closeBackDelegate_ = OnAreaCloseBack;
		}

		// The coroutine ends once the area window reports the View state.
		while(areaWindow_.state_ != CmpContentWindow.State.View)
			yield return 0;
	}


	/// <summary>
	/// ステージを選択する.
	/// </summary>
	private void SelectStage(CmpStageItem _cmpItem)
	{
		if(!_cmpItem)
			return;

		if(selectItem_)
			selectItem_.SelectItem(false);

		selectItem_ = _cmpItem;

		if (stageInfoView_)
		{
			HuntingStage.SubHuntStage itemData = selectItem_.itemData_;

			int id = itemData.id_;
			string imgPath = itemData.image_;
			string descriptionText = itemData.description_;

			// Uses the same image name mapping as the endless dungeon panel: bg_12 gives bg12, and
			// any other shape of name gives bg1.
			string[] arrays = imgPath.Split('_');
			if (arrays != null && arrays.Length == 2)
			{
				string arrNumber = arrays[1];
				try
				{
					int num = int.Parse(arrNumber);
					imgPath = string.Format("bg{0}", num);
				}
				catch (System.FormatException)
				{
					imgPath = string.Format("bg1");
				}
			}
			else
			{
				imgPath = string.Format("bg1");
			}

			stageInfoView_.SetInformation(id, imgPath, descriptionText);

			selectItem_.SelectItem(true);
		}
	}


	/// <summary>
	/// ステージアイテムクリック時.
	/// </summary>
	public void OnStageItemClick(CmpStageItem _cmpItem)
	{
		SelectStage(_cmpItem);

		if(stageSelectDelegate_ != null)
		{
			stageSelectDelegate_(_cmpItem.itemData_);
		}

		//自身を非表示にして
		SetVisible(false);

		//詳細ウィンドウを表示する
		StartCoroutine(ShowAreaWindow(_cmpItem.itemData_));


		// AreaView is set last, so Update stops selecting rows while the area window is open.
		state_ = State.AreaView;
	}


	/// <summary>
	/// エリア選択中に閉じるボタンを押した時.
	/// </summary>
	public void OnAreaCloseBack()
	{
		//自身の表示を許可する
		SetVisible(true);
	}
}
