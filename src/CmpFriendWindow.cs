/*
 * Shows the friend and mercenary units that can join a hunt, and reports a pick or an info
 * request. LoadFriendUnit loads the unit option asset and one unit asset per distinct bundle into
 * unitAssetList_, and CreateAreaItem looks rows up there, so rows only get icons if that load has
 * finished. SetFriendItemList appends entries and starts a coroutine that builds one row per
 * frame, after which Update moves from ViewSetup to View. SetTopic fits the stage and area names
 * into the label width. SetVisible both moves the window and swaps the friendly-forces heading for
 * the mode buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CmpFriendWindow : MonoBehaviour
{
	/// <summary>
	/// Idle after Start, Setting while CreateList runs, ViewSetup once every row exists, and View
	/// one Update later; nothing here returns it to Idle.
	/// </summary>
	public enum State
	{
		Idle,
		Setting,
		ViewSetup,
		View,
	}

	/// <summary>フレンド作成プレハブのアドレス</summary>
	private const string FRIEND_PREFAB_PATH = "Prefabs/HuntingStageSelect/FriendItem";
	/// <summary>作成new GameObjectIDデバッグ形式</summary>
	private const string FRIEND_ITEM_NAME = "FriendItem_{0}";

	public State state_ { get; private set; }
	public bool isVisible_ { get; private set; }

	/// <summary>親ウィンドウ</summary>
	public CmpStageWindow parentWindow_;

	/// <summary>ウィンドウスクロールビュー格納親オブジェクト</summary>
	public UIScrollView scrollView_;
	/// <summary>アイテム作成用アンカー</summary>
	public Transform centerAnchor_;
	/// <summary>アイテムを格納するグリッド</summary>
	public UIGrid uiGrid_;
	/// <summary>ネームラベル</summary>
	public UILabel topicLabel_;
	/// <summary>味方部隊トピック</summary>
	public GameObject friendlyForces_;
	/// <summary>探索ボタン</summary>
	public GameObject buttonStory_;
	/// <summary>金策ボタン</summary>
	public GameObject buttonWeekly_;
	/// <summary>期間限定ボタン</summary>
	public GameObject buttonPeriod_;

	/// <summary>アイテム作成用プレハブグローバルアドレス</summary>
	private GameObject prefab_;

	/// <summary>親ウィンドウ遷移用デリゲート</summary>
	public OnCloseBackDelegate closeBackDelegate_;

	/// <summary>親ウィンドウにフレンド選択通知を行うデリゲート</summary>
	public OnFriendSelectDelegate friendSelectDelegate_;

	/// <summary>親ウィンドウにフレンド情報選択通知を行うデリゲート</summary>
	public OnFriendInfoDelegate friendInfotDelegate_;

	/// <summary>
	/// Only appended to by SetFriendItemList and emptied only in OnDestroy, so each later call
	/// makes CreateList build rows for all earlier entries again.
	/// </summary>
	public List<HuntingStage.SubMercenaryItem> dataList_;

	/// <summary>
	/// Full "stage&gt;area" text with NGUI color markup, kept unshortened even when the label shows
	/// a shortened form.
	/// </summary>
	public string baseTopicText_ { get; private set; }

	/// <summary>
	/// Found on topicLabel_ in Awake; its width drives the fitting in SetTopic.
	/// </summary>
	private UIWidget topicWidget_;

	/// <summary>ユニットオプションアセット</summary>
	private UnitOptionAsset optionAsset_;
	/// <summary>
	/// Keyed by asset bundle name and filled by the load callbacks in LoadFriendUnit.
	/// </summary>
	private Dictionary<string, UnitAsset> unitAssetList_;


	public static IEnumerator Load()
	{
		Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.HuntingStage, FRIEND_PREFAB_PATH);
		yield return 0;
	}

	/// <summary>
	/// ユニットアセットをロード
	/// </summary>
	/// <param name="_list"></param>
	/// <returns></returns>
	public IEnumerator LoadFriendUnit(List<HuntingStage.SubMercenaryItem> _list)
	{
		yield return 0;

		optionAsset_ = null;
		// The loaded asset arrives in the callback; the wait loop near the end of this coroutine
		// holds until optionAsset_ is no longer null.
		UnitOptionAsset.Load(
			(_data) =>
			{
				optionAsset_ = _data;
			},
			false
			);

		// Maps each bundle requested so far to whether its load callback has run; it also
		// deduplicates, so two entries sharing a bundle start only one load.
		var resList = new Dictionary<string, bool>();

		foreach (var item in _list)
		{
			if (item == null)
				continue;

			var imgName = item.unitData_.master_.imgName_;
			string key = UnitAsset.GetBundleName(imgName);

			if (resList.ContainsKey(key))
			{
				continue;
			}

			resList.Add(key, false);

			UnitAsset.Load(
				imgName,
				(_data) =>
				{
					// The icon is read before the bundle is closed; this asset object is what rows
					// receive later.
					_data.ReadIconSprite();
					_data.CloseBundle();

					// 取得できたユニットはロードテーブルから除外
					var bundleName = _data.BundleName;
					if (resList.ContainsKey(bundleName))
					{
						// Marks the bundle done; a bundle name not in resList is still stored
						// below but never counted as done.
						resList[bundleName] = true;
					}

					if (unitAssetList_ == null)
					{
						unitAssetList_ = new Dictionary<string, UnitAsset>();
					}

					// Dictionary.Add throws if the same bundle name is stored twice.
					unitAssetList_.Add(bundleName, _data);
				}
				);

			yield return 0;
		}

		bool res = false;
		// Polls once per frame until every requested bundle is marked true; with an empty list
		// resList is empty and the loop ends after one frame.
		while (!res)
		{
			yield return 0;

			// 現在ロード中の状況をロードすべきアセットリストと比較して
			// 足りていない場合は引き続きロードが終わるまで待機する
			res = true;
			foreach (var key in resList)
			{
				if (!key.Value)
				{
					res = false;
					break;
				}
			}
		}

		// Waits for the option asset callback, then reads its icons and koma on AssetManager's
		// coroutine runner, which OnFriendItemInfoClick and the rows use later.
		while (optionAsset_ == null)
		{
			yield return 0;
		}
		yield return Singleton<AssetManager>.instance.StartCoroutine(optionAsset_.ReadIcon());

		// コマ
		yield return Singleton<AssetManager>.instance.StartCoroutine(optionAsset_.ReadKoma());
	}

	private void OnDestroy()
	{
		parentWindow_ = null;
		scrollView_ = null;
		centerAnchor_ = null;
		uiGrid_ = null;
		topicLabel_ = null;
		prefab_ = null;
		friendlyForces_ = null;
		buttonStory_ = null;
		buttonWeekly_ = null;
		buttonPeriod_ = null;

		closeBackDelegate_ = null;
		friendSelectDelegate_ = null;
		friendInfotDelegate_ = null;

		if (dataList_ != null)
		{
			dataList_.Clear();
			dataList_ = null;
		}

		if (unitAssetList_ != null)
		{
			// The unit asset dictionary is emptied, and the option asset is cleared through its
			// own Clear.
			unitAssetList_.Clear();
		}

		if (optionAsset_ != null)
		{
			optionAsset_.Clear();
		}

		topicWidget_ = null;

	}

	// Use this for initialization
	private void Awake()
	{
		if (topicLabel_)
		{
			// topicWidget_ is found only if topicLabel_ is assigned at Awake; without it SetTopic
			// shows the names unshortened.
			topicWidget_ = topicLabel_.GetComponent<UIWidget>();
		}

		dataList_ = new List<HuntingStage.SubMercenaryItem>();

		unitAssetList_ = new Dictionary<string, UnitAsset>();
	}

	void Start()
	{
		prefab_ = Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.HuntingStage, FRIEND_PREFAB_PATH);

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
				state_ = State.View;
				break;

			case State.View:
				break;
		}
	}

	public void SetTopic(string _stageName, string _areaName)
	{
		if (topicLabel_)
		{
			var parentStr = _stageName;
			var secondStr = _areaName;
			var addStr = string.Empty;

			if (topicWidget_)
			{
				// Widgetの横幅を参照して文字数が収まるように調整
				var width = topicWidget_.width;

				// 収まる文字数
				var fitStrCount = Mathf.FloorToInt(((float)width / (float)topicLabel_.fontSize)) - 1;

				// 残りの文字数
				var remainStr = fitStrCount - _stageName.Length;

				// Example: a 300-wide widget at font size 20 fits floor(300/20) - 1 = 14
				// characters, and a 10-character stage name leaves remainStr 4. At exactly 0 the
				// area name is dropped with no ellipsis; below 0 the stage name is kept whole and
				// "..." is appended.
				if (remainStr <= 0)
				{
					// エリア名不要
					secondStr = string.Empty;

					// ステージ & 省略文字(...)
					if (remainStr < 0)
					{
						addStr = "...";
					}

				}
				else
				{
					// 残り文字数にてエリア名が収まるかチェック
					var remFit = remainStr - _areaName.Length;

					// With remainStr 4, an area name of up to 4 characters is shown whole, while a
					// 6-character name becomes its first 4 characters plus "...".
					if (0 <= remFit)
					{
						// 収まるのでそのまま
						// ステージ & 区切り(>) & エリア名
					}
					else
					{
						// エリア名省略文字付で収める
						secondStr = _areaName.Substring(0, remainStr);
						addStr = "...";

					}
				}
			}

			// An empty second part prints the stage name alone, with no ">" separator.
			if (string.IsNullOrEmpty(secondStr))
			{
				// ハイフンなし
				topicLabel_.text = string.Format("{0}{1}", parentStr, addStr);
			}
			else
			{
				// NGUI color markup: the ">" separator is drawn in ff9900 and [-] restores the
				// previous color before the area name.
				var color = @"[ff9900]";
				topicLabel_.text = string.Format("{0}{1}>[-]{2}{3}", parentStr, color, secondStr, addStr);
			}

		}

		// Set whether or not the label exists, and always holds the full names.
		baseTopicText_ = string.Format("{0}[ff9900]>[-]{1}", _stageName, _areaName);
	}

	/// <summary>
	/// フレンドアイテムのリストセット.
	/// </summary>
	/// <param name="_list"></param>
	public void SetFriendItemList(List<HuntingStage.SubMercenaryItem> _list)
	{
		// Appends to dataList_; prefab_ from Start must be loaded before the rows are built.
		for (int i = 0; i < _list.Count; ++i)
		{
			dataList_.Add(_list[i]);
		}

		state_ = State.Setting;
		StartCoroutine(CreateList());
	}

	/// <summary>
	/// リストアイテムの生成
	/// </summary>
	/// <returns></returns>
	private IEnumerator CreateList()
	{
		// Waits one frame, so the first row appears on the frame after SetFriendItemList.
		yield return 0;

		if (dataList_ != null)
		{
			for (int i = 0; i < dataList_.Count; i++)
			{
				if (dataList_[i] == null)
					continue;

				// The row name uses list index i, so a skipped null entry leaves a gap in the
				// numbering.
				CreateAreaItem(dataList_[i], i);

				if (uiGrid_)
				{
					uiGrid_.Reposition();
				}

				if (scrollView_)
				{
					scrollView_.ResetPosition();
				}

				// One row per frame.
				yield return 0;
			}
		}

		state_ = State.ViewSetup;
	}

	/// <summary>
	/// リストアイテムの作成
	/// </summary>
	private void CreateAreaItem(HuntingStage.SubMercenaryItem _data, int _index)
	{
		var item = GameObject.Instantiate(prefab_) as GameObject;

		item.name = string.Format(FRIEND_ITEM_NAME, _index);

		if (uiGrid_)
			item.transform.parent = uiGrid_.transform;

		item.transform.localScale = new Vector3(1f, 1f, 1f);
		var centerLocalX = centerAnchor_.localPosition.x;
		item.transform.localPosition = new Vector3(centerLocalX, 0f, 0f);

		var cmpFriendItem = item.GetComponent<CmpFriendItem>();

		var bundleName = UnitAsset.GetBundleName(_data.unitData_.master_.imgName_);
		UnitAsset asset = null;
		// A row whose bundle was not loaded gets a null asset, so its face icon stays empty.
		if (unitAssetList_.ContainsKey(bundleName))
		{
			asset = unitAssetList_[bundleName];
			TraceLogUtility.Log("/////////////////// bundleName=" + bundleName + " ," + _data.unitData_.master_.imgName_ + " ," + _data.id_);
		}

		if (cmpFriendItem)
		{
			// optionAsset_ is still null if LoadFriendUnit has not got its option asset yet, and
			// the row then gets no type icon.
			cmpFriendItem.SetItemData(_data, asset, optionAsset_);
			cmpFriendItem.clickDeleaget_ = OnFriendItemClick;
			cmpFriendItem.infoClickDelegate_ = OnFriendItemInfoClick;
		}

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
			// Showing lays out the grid again and resets the scroll; hiding moves the window to y
			// -1000 without deactivating it.
			transform.localPosition = new Vector3(0f, -20f, 0f);

			if (uiGrid_)
			{
				uiGrid_.Reposition();
			}

			if (scrollView_)
			{
				scrollView_.ResetPosition();
			}
		}
		else
		{
			transform.localPosition = new Vector3(0f, -1000f, 0f);
		}

		// The friendly-forces heading is active only while the window is visible, and the three
		// mode buttons only while it is hidden.
		if (friendlyForces_)
		{
			friendlyForces_.SetActive(_visible);
		}

		if (buttonStory_)
		{
			buttonStory_.SetActive(!_visible);
		}

		if (buttonWeekly_)
		{
			buttonWeekly_.SetActive(!_visible);
		}

		if (buttonPeriod_)
		{
			buttonPeriod_.SetActive(!_visible);
		}
	}

	/// <summary>
	/// フレンドアイテム押下
	/// </summary>
	/// <param name="_cmpItem"></param>
	public void OnFriendItemClick(CmpFriendItem _cmpItem)
	{
		// 外部通知
		if (friendSelectDelegate_ != null)
		{
			// Forwards only the entry data, not the row component.
			friendSelectDelegate_(_cmpItem.itemData_);
		}
	}

	public void OnFriendItemInfoClick(CmpFriendItem _cmpItem)
	{
		// 外部通知
		if (friendInfotDelegate_ != null)
		{
			// Both sprites stay null when the entry data, its unit data or the option asset is
			// missing; the delegate is still called.
			Sprite iconSprite = null;
			Sprite komaSprite = null;

			if (_cmpItem.itemData_ != null && optionAsset_ != null)
			{
				var data = _cmpItem.itemData_.unitData_;

				if (data != null)
				{
					// Type icon by unit type and koma by rarity, both from the option asset loaded
					// in LoadFriendUnit.
					iconSprite = optionAsset_.GetIcon(data.master_.unitType_);
					komaSprite = optionAsset_.GetUnitKoma(data.master_.rarity_);
				}
			}

			friendInfotDelegate_(_cmpItem.itemData_, iconSprite, komaSprite);
		}
	}

	/// <summary>
	/// 戻るボタン押下
	/// </summary>
	public void OnCloseBackButton()
	{
		// Only hides the window before notifying; the rows and dataList_ stay as they are.
		SetVisible(false);

		// 外部通知
		if (closeBackDelegate_ != null)
		{
			closeBackDelegate_();
		}
	}

	public delegate void OnCloseBackDelegate();

	public delegate void OnFriendSelectDelegate(HuntingStage.SubMercenaryItem _friendData);

	public delegate void OnFriendInfoDelegate(HuntingStage.SubMercenaryItem _friendData, Sprite _iconSprite, Sprite _komaSprite);
}
