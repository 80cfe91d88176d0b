/*
 * Shows an ability's target area as a grid of NGUI sprites. Awake finds the numbered row children
 * and the numbered panel children under them, and caches each panel's sprite in a two-dimensional
 * array indexed by row and panel. SetRangeData then marks cells given as offsets from the grid's
 * middle. Each call first resets every cell to the disabled sprite, so a new range fully replaces
 * the previous one.
 */
using System.Collections.Generic;
using UnityEngine;

public class CmpAbilityRangeView : MonoBehaviour
{
	public const string TABLE_NAME = "RangeTable";

	public const string PANEL_NAME = "square";

	public static readonly Color PANEL_COLOR_ENABLE = new Vector4(1f, 0.49f, 0.33f, 1f);

	public static readonly Color PANEL_COLOR_DISABLE = Color.black;

	public static readonly string PANEL_SPRITENAME_ENABLED = "masu_area";

	public static readonly string PANEL_SPRITENAME_DISBLE = "masu_black";

	public static readonly string PANEL_SPRITENAME_CENTER = "masu_center";

	/// <summary>
	/// Row objects in discovery order; index i holds the child whose name ends in i + 1.
	/// </summary>
	private List<GameObject> Table_;

	private UISprite[,] Sprite_;

	private int table_max_;

	private int panel_max_;

	private void Awake()
	{
		panel_max_ = 0;
		table_max_ = 0;
		Table_ = new List<GameObject>();
		// Counting stops at the first missing number, so a gap in the child names hides every row
		// after it.
		while (true)
		{
			if (!base.transform.FindChild(TABLE_NAME + (table_max_ + 1)))
			{
				break;
			}
			Table_.Add(base.transform.FindChild(TABLE_NAME + (table_max_ + 1)).gameObject);
			table_max_++;
		}
		if (table_max_ > 0)
		{
			while (true)
			{
				// The panel count is taken from the first row only and then used for every row.
				if (!Table_[0].transform.FindChild(PANEL_NAME + (panel_max_ + 1)))
				{
					break;
				}
				panel_max_++;
			}
			if (panel_max_ > 0)
			{
				Sprite_ = new UISprite[table_max_, panel_max_];
				for (int i = 0; i < table_max_; i++)
				{
					for (int j = 0; j < panel_max_; j++)
					{
						GameObject gameObject = Table_[i].transform.FindChild(PANEL_NAME + (j + 1)).gameObject;
						Sprite_[i, j] = gameObject.GetComponent<UISprite>();
					}
				}
			}
			else
			{
				TraceLogUtility.Log("CmpAbilityRangeView panel_max_ = 0");
			}
		}
		else
		{
			TraceLogUtility.Log("CmpAbilityRangeView table_max_ = 0");
		}
		InitializePanelColor();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void InitializePanelColor()
	{
		// Despite the method name, this changes the sprite name, not the tint, of every cell.
		for (int i = 0; i < table_max_; i++)
		{
			for (int j = 0; j < panel_max_; j++)
			{
				SetPanelColor(i, j, _enabled: false);
			}
		}
	}

	private void SetPanelColor(int table, int panel, Color color)
	{
		Sprite_[table, panel].color = color;
	}

	private void SetPanelColor(int _table, int _panel, bool _enabled)
	{
		Sprite_[_table, _panel].spriteName = ((!_enabled) ? PANEL_SPRITENAME_DISBLE : PANEL_SPRITENAME_ENABLED);
	}

	private void SetCenterPanelColor(int _table, int _panel)
	{
		Sprite_[_table, _panel].spriteName = PANEL_SPRITENAME_CENTER;
	}

	public void SetRangeData(int[][] range)
	{
		InitializePanelColor();
		for (int i = 0; i < range.Length; i++)
		{
			// Offsets are relative to the middle cell. With 5 rows and 5 panels, num and num2 are
			// both 2, so the entry {-1, 2} marks row 1, panel 4. Each entry needs at least two
			// elements.
			int num = table_max_ / 2;
			int num2 = panel_max_ / 2;
			// The origin entry {0, 0} gets the center sprite instead of the enabled one.
			if (range[i][0] == 0 && range[i][1] == 0)
			{
				SetCenterPanelColor(range[i][0] + num, range[i][1] + num2);
			}
			else
			{
				SetPanelColor(range[i][0] + num, range[i][1] + num2, _enabled: true);
			}
		}
	}
}
