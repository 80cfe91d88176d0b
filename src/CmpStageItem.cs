/*
 * Represents one entry in the stage list. SetItemData fills in the title, shows a cleared mark
 * when all areas of the stage have a status of Play or later, and shows the time left until the
 * stage's end date. The sprite passed with the data is put on the item's own sprite and button
 * when SelectItem is called. A click is forwarded to clickDeleaget_, passing the item itself.
 */
using UnityEngine;



/// <summary>
/// 狩猟ダンジョン ステージアイテムコンポーネント.
/// </summary>
public class CmpStageItem : MonoBehaviour
{
	/// <summary>
	/// UI用のスプライト.
	/// </summary>
	private UI2DSprite uiSprite_;
	/// <summary>
	/// UI用のボタン.
	/// </summary>
	private UIButton uiButton_;

	/// <summary>
	/// クリアアイコンを表示するオブジェクト.
	/// </summary>
	public GameObject clearIconObj_;
	/// <summary>
	/// 期限の文章を表示するオブジェクト.
	/// </summary>
	public GameObject timeLimitObj_;
	/// <summary>
	/// テキスト:タイトル.
	/// </summary>
	public UILabel titleLabel_;
	/// <summary>
	/// テキスト:期限.
	/// </summary>
	public UILabel timeLimitLabel_;

	/// <summary>
	/// クリック時のデリゲータ.
	/// </summary>
	public OnItemClickDelegate clickDeleaget_;
	/// <summary>
	/// クリック時のデリゲータ.
	/// </summary>
	public delegate void OnItemClickDelegate(CmpStageItem _cmpItem);



	/// <summary>
	/// アイテム情報.
	/// </summary>
	public HuntingStage.SubHuntStage itemData_
	{
		get;
		private set;
	}

	/// <summary>
	/// アイテムのスプライト.
	/// </summary>
	private Sprite itemSprite_;



	/// <summary>
	/// 破棄時処理.
	/// </summary>
	void OnDestroy()
	{
		uiSprite_ = null;
		uiButton_ = null;
		clearIconObj_ = null;
		timeLimitObj_ = null;
		titleLabel_ = null;
		timeLimitLabel_ = null;

		clickDeleaget_ = null;
		itemData_ = null;
		itemSprite_ = null;
	}


	
	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake()
	{
		uiSprite_ = GetComponent<UI2DSprite>();
		uiButton_ = GetComponent<UIButton>();

		// clearIconObj_ and timeLimitObj_ must be assigned in the prefab. Both start hidden until
		// SetItemData decides whether to show them.
		clearIconObj_.SetActive(false);
		timeLimitObj_.SetActive(false);
	}


	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}


	/// <summary>
	/// アイテムデータを設定する.
	/// </summary>
	public void SetItemData(HuntingStage.SubHuntStage _itemData, Sprite _itemSprite = null)
	{
		itemData_ = _itemData;
		itemSprite_ = _itemSprite;

		if (titleLabel_)
		{
			titleLabel_.text = itemData_.name_;
		}

		if(clearIconObj_ != null && _itemData.area_ != null)
		{
			int count = 0;
			for (int i = 0; i < _itemData.area_.Length; ++i)
			{
				HuntingStage.SubHuntArea areaData = itemData_.area_[i];
				if(areaData == null)
					continue;

				// A null area is skipped without being counted, so any null entry keeps the mark
				// hidden. An empty area array counts as cleared, because 0 equals 0.
				if(areaData.status_ >= HuntingStage.STATUS.Play)
					count++;
			}
			if(count == _itemData.area_.Length)
			{
				clearIconObj_.SetActive(true);
			}
			else
			{
				clearIconObj_.SetActive(false);
			}
		}
		if(timeLimitLabel_)
		{
			//期限が設定されていたら、期限を表示する
			if (itemData_.master_.endDate_ > 0)
			{
				System.DateTime endDate = CommonUtility.UnixToDate(itemData_.master_.endDate_);
				System.DateTime nowDate = System.DateTime.Now;

				// Once the end date has passed, the label shows a dash instead of a negative
				// count.
				if (endDate < nowDate)
				{
					timeLimitLabel_.text = "残り ー";
				}
				else
				{
					System.TimeSpan timeSpan = endDate - nowDate;

					// The largest whole unit is shown. For example, 2 days 5 hours gives "2 days",
					// 5 hours 40 minutes gives "5 hours", 40 minutes 30 seconds gives "40
					// minutes", and under a minute gives "0 minutes".
					if (0 < (int)timeSpan.TotalDays)
					{
						int day = (int)timeSpan.TotalDays;
						timeLimitLabel_.text = string.Format("残り {0} 日", day);
					}
					else if (0 < (int)timeSpan.TotalHours)
					{
						int hour = (int)timeSpan.TotalHours;
						timeLimitLabel_.text = string.Format("残り {0} 時間", hour);
					}
					else
					{
						int minutes = (int)timeSpan.TotalMinutes;
						timeLimitLabel_.text = string.Format("残り {0} 分", minutes);
					}
				}


				timeLimitObj_.SetActive(true);
			}
			else
			{
				// An end time of zero or less means there is no deadline, so the time-left object
				// stays hidden.
				timeLimitObj_.SetActive(false);
			}
		}
	}


	/// <summary>
	/// アイテムの選択状態.
	/// </summary>
	public void SelectItem(bool _isSelect)
	{
		// Both components come from this GameObject in Awake. If either one is missing, the call
		// does nothing.
		if (uiSprite_ && uiButton_)
		{
			if (_isSelect)
			{
				uiSprite_.sprite2D = itemSprite_;
				uiButton_.normalSprite2D = itemSprite_;
			}
			else
			{
				uiSprite_.sprite2D = itemSprite_;
				uiButton_.normalSprite2D = itemSprite_;
			}
		}
	}


	/// <summary>
	/// クリック時.
	/// </summary>
	public void OnItemClick()
	{
		if(clickDeleaget_ != null)
		{
			clickDeleaget_(this);
		}
	}
}
