/*
 * Shows one ranking row: a medal sprite for ranks 1 to 3 or a text rank otherwise, the player's
 * name, value and unit level, and a unit icon that may need downloading. The value's caption and
 * suffix come from two 3-by-3 tables indexed by category and type. SetUnitIcon uses a sprite cache
 * and a per-image loading flag in WarData, so rows that ask for the same icon wait for one
 * download.
 */
using System.Collections;
using UnityEngine;

public class CmpTerritoryInfoRankingScrollItem : CmpFriendItem
{
	public UISprite rankIconImage_;

	public UI2DSprite unitIconImage_;

	public UILabel rankLabel_;

	public UILabel userNameLabel_;

	public UILabel infoTitleLabel_;

	public UILabel infoEndLabel_;

	public UILabel infoValueLabel_;

	public static readonly string[] RANK_ICON_NAME = new string[3] { "rank_1st", "rank_2nd", "rank_3rd" };

	/// <summary>
	/// The row index is the category's integer value and the column is the type's; setTabData
	/// always uses column 0 for PHASE.
	/// </summary>
	public static readonly string[,] INFO_TITLE = new string[3, 3]
	{
		{ "勝ち点", "投入数", "コンボ" },
		{ "勝ち点", "投入数", "コンボ" },
		{ "勝ち点", string.Empty, string.Empty }
	};

	public static readonly string[,] INFO_END = new string[3, 3]
	{
		{ "pt", "体", "回" },
		{ "pt", "体", "回" },
		{ "pt", string.Empty, string.Empty }
	};

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetVisible(bool _visible)
	{
		gameObject.SetActive(_visible);
	}

	public void setRankValue(int value)
	{
		// Ranks 1 to 3 show a medal picked at rank - 1 (rank 2 takes the second name) and hide the
		// text; any other value, including 0, hides the medal and shows the number with a suffix
		// from CommonUtility.
		if (value > 0 && value <= 3)
		{
			if (rankIconImage_ != null)
			{
				rankIconImage_.alpha = 255f;
				rankIconImage_.spriteName = RANK_ICON_NAME[value - 1];
			}
			if (rankLabel_ != null)
			{
				rankLabel_.alpha = 0f;
			}
			return;
		}
		if (rankIconImage_ != null)
		{
			rankIconImage_.alpha = 0f;
		}
		if (rankLabel_ != null)
		{
			rankLabel_.alpha = 255f;
			rankLabel_.text = string.Empty + value + CommonUtility.GetRankingUnit(value, false);
		}
	}

	public void setUserData(string name, int value, int _unitId, int _lv)
	{
		if (userNameLabel_ != null)
		{
			userNameLabel_.text = name;
		}
		if (infoValueLabel_ != null)
		{
			infoValueLabel_.text = string.Empty + value;
		}
		if (unitLvLabel_ != null)
		{
			unitLvLabel_.text = "Lv" + _lv;
		}
		// The icon loads in a coroutine on this row, so a Unity coroutine on it stops if the row
		// is destroyed first.
		StartCoroutine(SetUnitIcon(_unitId));
	}

	public void setTabData(WarRankingData.RANK_CATEGORY _category, WarRankingData.RANK_TYPE _type)
	{
		int num = (int)_type;
		switch (_category)
		{
		case WarRankingData.RANK_CATEGORY.PHASE:
			num = 0;
			break;
		}
		if (infoTitleLabel_ != null)
		{
			infoTitleLabel_.text = INFO_TITLE[(int)_category, num];
		}
		if (infoEndLabel_ != null)
		{
			infoEndLabel_.text = INFO_END[(int)_category, num];
		}
	}

	private IEnumerator SetUnitIcon(int _unitId)
	{
		string imgName = WarData.GetUnitImageName(_unitId);
		Sprite sprite = WarData.GetInstance().GetIconSprite(imgName);
		if (sprite == null && imgName != string.Empty)
		{
			// The first row that misses sets the loading flag and downloads; other rows with the
			// same name wait in the else branch until the flag clears, then read the cache.
			if (!WarData.GetInstance().IsLoadingIconSprite(imgName))
			{
				WarData.GetInstance().SetLoadingIconSprite(imgName, true);
				bool isDownloaded = false;
				UnitAsset.Load(imgName, delegate(UnitAsset _data)
				{
					string imgName2 = _data.ImgName;
					if (_data != null && _data.isSuccess())
					{
						_data.ReadIconSprite();
						_data.CloseBundle();
						sprite = _data.GetIconSprite();
						WarData.GetInstance().AddIconSprite(imgName2, sprite);
					}
					// The flag is cleared on failure too, so waiting rows stop polling and read
					// whatever the cache holds.
					WarData.GetInstance().SetLoadingIconSprite(imgName, false);
					isDownloaded = true;
				});
				while (!isDownloaded)
				{
					yield return 0;
				}
			}
			else
			{
				while (WarData.GetInstance().IsLoadingIconSprite(imgName))
				{
					yield return 0;
				}
				sprite = WarData.GetInstance().GetIconSprite(imgName);
			}
		}
		yield return 0;
		// The icon field is pointed at the base class's ui2dSprite_ before the sprite is assigned.
		unitIconImage_ = ui2dSprite_;
		unitIconImage_.sprite2D = sprite;
	}
}
