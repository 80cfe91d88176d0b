/*
 * Shows a scrollable list of hunting areas for one stage and reports which area the player picks.
 * SetAreaItemList copies the given areas and starts a coroutine. The coroutine builds one list
 * item per frame, reusing items that Clear parked before it instantiates new ones from the prefab
 * loaded in Start. Once the list is built, Update moves the state from ViewSetup to View. Item
 * clicks come back through OnAreaItemClick and go out through areaSelectDelegate_, while the back
 * button hides the window, clears the list and fires closeBackDelegate_.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class CmpContentWindow : MonoBehaviour
{
	/// <summary>
	/// Lifecycle of the list: Idle after Start or Clear, Setting while CreateList runs, ViewSetup
	/// once every item exists, and View one Update later.
	/// </summary>
	public enum State
	{
		Idle,
		Setting,
		ViewSetup,
		View,

	}

	/// <summary>
	/// Resource path of the area item prefab; Load and Start both request it from the loader under
	/// the same category.
	/// </summary>
	private const string AREA_PREFAB_PATH = "Prefabs/HuntingStageSelect/AreaItem";
	/// <summary>
	/// Format for item object names, filled with the area's id_, so an area with id_ 3 gives
	/// "AreaItem_3".
	/// </summary>
	private const string AREA_ITEM_NAME = "AreaItem_{0}";

	public State state_ { get; private set; }
	public bool isVisible_ { get; private set; }

	public CmpStageWindow parentWindow_;

	/// <summary>セーブ時の親オブジェクト</summary>
	public GameObject saveAnchor_;
	/// <summary>リスト部分スクロールビュー</summary>
	public UIScrollView scrollView_;
	/// <summary>センターアンカー</summary>
	public Transform centerAnchor_;
	/// <summary>リストを並べるグリッド</summary>
	public UIGrid uiGrid_;
	/// <summary>ヘッダーのトピック</summary>
	public UILabel parentTopicLabel_;

	/// <summary>コンテンツエリアのリスト生成用プレハブ</summary>
	private GameObject prefab_;

	/// <summary>リスト用データ参照</summary>
	private List<HuntingStage.SubHuntArea> areaItems_ = new List<HuntingStage.SubHuntArea>();
	/// <summary>生成したリストのアイテム管理リスト</summary>
	private List<CmpAreaItem> itemList_ = new List<CmpAreaItem>();
	/// <summary>
	/// Items parked under saveAnchor_ by Clear; GetSaveItem takes from the front of this list
	/// before any new instance is made.
	/// </summary>
	private List<CmpAreaItem> saveList_ = new List<CmpAreaItem>();

	/// <summary>外部クローズ通知用デリゲート</summary>
	public OnCloseBackDelegate closeBackDelegate_;
	/// <summary>外部エリア選択通知用デリゲート</summary>
	public OnAreaSelectDelegate areaSelectDelegate_;

	/// <summary>アイテムクリック通知用インターフェース</summary>
	public AreaItemInterface clickInterface_{ get; set; }

	/// <summary>
	/// Stage name kept from SetTopic; only the label receives the second, area-level name.
	/// </summary>
	public string parentStageName_ { get; private set; }

	/// <summary>
	/// Requests the area item prefab ahead of use and yields one frame; the returned object is
	/// discarded here and Start requests it again.
	/// </summary>
	public static IEnumerator Load()
	{
		Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.HuntingStage, AREA_PREFAB_PATH);
		yield return 0;
	}

	private void OnDestroy()
	{
		prefab_ = null;
		areaItems_ = null;

		parentWindow_ = null;
		scrollView_ = null;
		centerAnchor_ = null;
		uiGrid_ = null;
		parentTopicLabel_ = null;

		if (itemList_ != null)
		{
			itemList_.Clear();
			itemList_ = null;
		}
		if (saveList_ != null)
		{
			saveList_.Clear();
			saveList_ = null;
		}

		areaSelectDelegate_ = null;
		closeBackDelegate_ = null;
		clickInterface_ = null;
	}

	// Use this for initialization
	private void Awake()
	{
		areaItems_ = new List<HuntingStage.SubHuntArea>();
		itemList_ = new List<CmpAreaItem>();
		saveList_ = new List<CmpAreaItem>();
	}

	void Start()
	{
		// The prefab must be in place before CreateList runs, since CreateAreaItem instantiates it
		// whenever no parked item is available.
		prefab_ = Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.HuntingStage, AREA_PREFAB_PATH);

		state_ = State.Idle;
	}

	// Update is called once per frame
	void Update()
	{
		switch (state_)
		{
			case State.Idle:
				break;

			case State.Setting:
				break;

			case State.ViewSetup:
				// ViewSetup lasts exactly one Update: on the first frame after CreateList
				// finishes, the state becomes View.
				state_ = State.View;
				break;

			case State.View:
				break;
		}
	}

	/// <summary>
	/// 内部トピック部分の文言設定.
	/// </summary>
	/// <param name="_name"></param>
	public void SetTopic(string _stageName, string _name)
	{
		// Unity object truthiness: the label is written only if it is assigned and not destroyed;
		// the stage name is stored either way.
		if (parentTopicLabel_)
		{
			parentTopicLabel_.text = _name;
		}

		parentStageName_ = _stageName;
	}

	/// <summary>
	/// エリア・アイテムデータのリストセット.
	/// </summary>
	/// <param name="_list"></param>
	public void SetAreaItemList(HuntingStage.SubHuntArea[] _list)
	{
		// Appends to areaItems_ without emptying it, so without a Clear before this call
		// CreateList also builds items again for the areas of the earlier call.
		for (int i = 0; i < _list.Length; ++i)
		{
			areaItems_.Add(_list[i]);
		}

		state_ = State.Setting;
		StartCoroutine(CreateList());
	}

	/// <summary>
	/// リストの作成
	/// </summary>
	private IEnumerator CreateList()
	{
		// Waits one frame first, so the first item appears on the frame after SetAreaItemList.
		yield return 0;

		if (areaItems_ != null)
		{
			for (int i = 0; i < areaItems_.Count; i++)
			{
				// Null entries are skipped and produce no item.
				if (areaItems_[i] == null)
					continue;

				CreateAreaItem(areaItems_[i]);

				if (uiGrid_)
				{
					// The grid is laid out again and the scroll reset after each item, one item
					// per frame; with 5 areas the list is complete after six yields.
					uiGrid_.Reposition();
				}

				if (scrollView_)
				{
					scrollView_.ResetPosition();
				}

				yield return 0;
			}
		}

		// These final calls have no null checks, so uiGrid_ and scrollView_ must both be assigned
		// by this point.
		uiGrid_.Reposition();
		scrollView_.UpdatePosition();
		state_ = State.ViewSetup;
	}

	/// <summary>
	/// リストアイテムの作成
	/// </summary>
	private void CreateAreaItem(HuntingStage.SubHuntArea _huntStageData)
	{
		// Reuses a parked item if one exists; otherwise a new prefab instance is made.
		var item = GetSaveItem();
		if (item == null)
		{
			item = GameObject.Instantiate(prefab_) as GameObject;
		}

		// Reused items are renamed too, so the name always matches the area now shown.
		item.name = string.Format(AREA_ITEM_NAME, _huntStageData.id_);

		if (uiGrid_)
			item.transform.parent = uiGrid_.transform;

		item.transform.localScale = new Vector3(1f, 1f, 1f);
		var centerLocalX = centerAnchor_.localPosition.x;
		// Starts the item at the anchor's x; the grid's Reposition in CreateList then sets its
		// place in the list.
		item.transform.localPosition = new Vector3(centerLocalX, 0f, 0f);

		CmpAreaItem cmpAreaItem = item.GetComponent<CmpAreaItem>();

		if (cmpAreaItem)
		{
			cmpAreaItem.SetItemData(_huntStageData);
			// Routes the item's click to this window, which forwards it to areaSelectDelegate_.
			cmpAreaItem.clickDeleaget_ = OnAreaItemClick;
			cmpAreaItem.clickInterface_ = clickInterface_;
		}

		// Added even when the component is missing; Clear skips such null entries.
		itemList_.Add(cmpAreaItem);

	}

	/// <summary>
	/// 画面表示設定
	/// </summary>
	/// <param name="_visible"></param>
	public void SetVisible(bool _visible)
	{
		isVisible_ = _visible;

		if (isVisible_)
		{
			// Shown at y -20; when hidden the window moves to y -1000 instead of being
			// deactivated, so its coroutines keep running.
			transform.localPosition = new Vector3(0f, -20f, 0f);
		}
		else
		{
			transform.localPosition = new Vector3(0f, -1000f, 0f);
		}
	}

	private GameObject GetSaveItem()
	{
		if (saveList_ != null && 0 < saveList_.Count)
		{
			// Takes the first parked item; Clear appends to the end, so items are reused in the
			// order they were parked.
			var item = saveList_[0];
			saveList_.Remove(item);

			return item.gameObject;
		}

		return null;
	}

	public void Clear()
	{
		if (itemList_ != null && saveList_ != null)
		{
			for (int i = 0; i < itemList_.Count; ++i)
			{
				var item = itemList_[i];

				if (item == null)
					continue;

				// Parks the item: it is reparented under saveAnchor_, its local x is zeroed with y
				// and z kept, and it is set gone.
				item.transform.parent = saveAnchor_.transform;
				Vector3 itemPos = item.transform.localPosition;
				itemPos.x = 0f;
				item.transform.localPosition = itemPos;

				item.SetGone();

				saveList_.Add(item);
			}

			// itemList_ is emptied while the items live on in saveList_ for the next
			// CreateAreaItem calls.
			itemList_.Clear();
		}

		if (areaItems_ != null)
		{
			areaItems_.Clear();
		}

		if (uiGrid_)
		{
			uiGrid_.Reposition();
		}

		// Back to Idle, ready for the next SetTopic and SetAreaItemList.
		state_ = State.Idle;

	}

	/// <summary>
	/// リストアイテム押下
	/// </summary>
	/// <param name="_data"></param>
	public void OnAreaItemClick(HuntingStage.SubHuntArea _data)
	{
		// 外部通知
		if (areaSelectDelegate_ != null)
		{
			// Passes the clicked area's data unchanged to the subscriber.
			areaSelectDelegate_(_data);
		}
	}

	/// <summary>
	/// 戻るボタン押下
	/// </summary>
	public void OnCloseBackButton()
	{
		// Hides, then clears, then notifies, so the listener sees a hidden, empty window.
		SetVisible(false);
		Clear();

		// 外部通知
		if (closeBackDelegate_ != null)
		{
			closeBackDelegate_();
		}
	}

	/// <summary>
	/// 外部クローズ通知用デリゲート
	/// </summary>
	public delegate void OnCloseBackDelegate();

	/// <summary>
	/// 外部エリア選択通知用デリゲート
	/// </summary>
	public delegate void OnAreaSelectDelegate(HuntingStage.SubHuntArea _areaData);
}
