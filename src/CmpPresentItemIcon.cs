/*
 * Draws one reward icon in the present box and handles touches on it. SetItemData picks the atlas
 * sprite, SetUnitData stores the unit and its sprites, and SetData sizes the icon and places the
 * count, unit type, rarity and attribute badges. A touch shows a shared detail popup above the
 * icon. For unit icons, holding about one second, checked in Update, hides the popup and opens a
 * unit info window. SetUnitData must run before SetData for the unit badges to appear.
 */
using System;
using UnityEngine;

public class CmpPresentItemIcon : MonoBehaviour
{
	public UISprite unitMax_;

	public UIDragScrollView dragScrollView_;

	private GameObject objTouchDatail_;

	private UILabel label_touchDatail_;

	private string drawDatail_;

	private float iconSize_;

	private TimeKeeper timeKeeper_;

	private UISprite itemIcon_;

	private MasterUnitData unitData_;

	private UnitParam.ATTRIBUTE[] attribute_;

	private Sprite unitTypeSprite_;

	private Sprite frontSprite_;

	private Sprite pieceSprite_;

	private bool unitSet_;

	private bool longTap_;

	/// <summary>
	/// Every icon looks up the same TouchDatail popup under UI Root, so only one detail text is
	/// visible at a time.
	/// </summary>
	private void Awake()
	{
		this.timeKeeper_ = new TimeKeeper();
		this.objTouchDatail_ = GameObject.Find("UI Root/MainWindow/TouchDatail");
		this.label_touchDatail_ = this.objTouchDatail_.transform.FindChild("Data/Label").GetComponent<UILabel>();
		this.itemIcon_ = base.GetComponent<UISprite>();
	}

	private void Start()
	{
	}

	/// <summary>
	/// After a long press on a unit icon, once the TimeKeeper reports one second since OnTouchDown,
	/// the popup closes and the unit info window opens. OnTouchUp clears longTap_, so the window
	/// opens only once per press.
	/// </summary>
	private void Update()
	{
		if (this.longTap_ && this.timeKeeper_.CheckPassageSeconds(1.0))
		{
			this.OnTouchUp();
			this.CreateUnitInfoWindow();
		}
	}

	public void OnDestroy()
	{
		if (this.itemIcon_ != null)
		{
			this.itemIcon_.atlas = null;
		}
	}

	public void SetUnitData(MasterUnitData _unit, Sprite _typeSpriet, Sprite _frontSprite, Sprite _pieceSprite)
	{
		this.unitSet_ = true;
		this.unitData_ = _unit;
		this.unitTypeSprite_ = _typeSpriet;
		this.frontSprite_ = _frontSprite;
		this.pieceSprite_ = _pieceSprite;
	}

	/// <summary>
	/// The atlas is only swapped when it holds the named sprite. The sprite name is set in every
	/// case.
	/// </summary>
	public void SetItemData(UIAtlas _atlas, string _spriteName)
	{
		if (this.itemIcon_ != null)
		{
			if (_atlas != null)
			{
				if (_atlas.GetSprite(_spriteName) != null)
				{
					this.itemIcon_.atlas = _atlas;
				}
			}
			this.itemIcon_.spriteName = _spriteName;
		}
	}

	public void SetData(Sprite _iconImg, string _drawDatail, float _iconSize, UnitParam.ATTRIBUTE[] _attribute)
	{
		this.SetData(_iconImg, _drawDatail, _iconSize, 0, _attribute);
	}

	/// <summary>
	/// A size of 0 keeps the current dimensions and uses 130 for layout. For example, at size 130,
	/// num is 55: the unit type badge sits at (-70, 70) and rarity at (55, 55). num then becomes
	/// -20, so attributes sit at y -20 with x 25 and 45. Without a unit, attributes stay at y 55.
	/// </summary>
	public void SetData(Sprite _iconImg, string _drawDatail, float _iconSize, int _num = 0, UnitParam.ATTRIBUTE[] _attribute = null)
	{
		base.transform.FindChild("Img").GetComponent<UI2DSprite>().sprite2D = _iconImg;
		if (_iconSize != 0f)
		{
			base.GetComponent<UISprite>().SetDimensions((int)_iconSize, (int)_iconSize);
			base.GetComponent<BoxCollider>().size = new Vector3(_iconSize, _iconSize, 0f);
			base.transform.FindChild("Img").GetComponent<UI2DSprite>().SetDimensions((int)_iconSize, (int)_iconSize);
		}
		else
		{
			_iconSize = 130f;
		}
		this.unitMax_.SetDimensions((int)_iconSize, (int)_iconSize / 4);
		this.unitMax_.gameObject.SetActive(false);
		float num = _iconSize / 2f - 10f;
		// A zero count hides the count label, and only then is the unit type badge placed.
		if (_num == 0)
		{
			base.transform.FindChild("Num").gameObject.SetActive(false);
			if (this.unitData_ != null)
			{
				UI2DSprite component = base.transform.FindChild("UnitType").GetComponent<UI2DSprite>();
				component.sprite2D = this.unitTypeSprite_;
				component.transform.localPosition = new Vector3(-(num + 15f), num + 15f);
			}
		}
		else
		{
			base.transform.FindChild("Num").GetComponent<UILabel>().text = "×" + _num.ToString();
		}
		UISprite component2 = base.transform.FindChild("Rarity").GetComponent<UISprite>();
		if (this.unitData_ != null && this.unitSet_)
		{
			// Rarity sprites are numbered from 1, so rarity 0 gives lea_1.
			component2.spriteName = "lea_" + ((int)(this.unitData_.rarity_ + 1));
			component2.transform.localPosition = new Vector3(num, num);
			num = -(_iconSize / 2f) + 45f;
			CmpUnitIconEvolution.CreateUnitFaceIconEvolution(base.gameObject, this.unitData_, _iconSize);
		}
		else
		{
			component2.gameObject.SetActive(false);
		}
		// Up to two attribute badges. A missing second entry hides Attribute2. Sprite names join
		// icon_zokusei with the enum value, for example value 2 gives icon_zokusei2.
		if (_attribute != null && _attribute.Length != 0 && _attribute[0] != UnitParam.ATTRIBUTE.NONE)
		{
			base.transform.FindChild("Attribute2").localPosition = new Vector3(_iconSize / 2f - 40f, num);
			base.transform.FindChild("Attribute1").localPosition = new Vector3(_iconSize / 2f - 20f, num);
			string text = "icon_zokusei";
			for (int i = 0; i < 2; i++)
			{
				if (i >= _attribute.Length)
				{
					base.transform.FindChild("Attribute" + (i + 1)).gameObject.SetActive(false);
				}
				else
				{
					string spriteName = string.Concat(new object[]
					{
						text,
						string.Empty,
						(int)_attribute[i]
					});
					base.transform.FindChild("Attribute" + (i + 1)).GetComponent<UISprite>().spriteName = spriteName;
				}
			}
		}
		else
		{
			base.transform.FindChild("Attribute1").gameObject.SetActive(false);
			base.transform.FindChild("Attribute2").gameObject.SetActive(false);
		}
		this.attribute_ = _attribute;
		this.iconSize_ = _iconSize;
		this.drawDatail_ = _drawDatail;
	}

	/// <summary>
	/// Opens a unit info window in PRESENT mode with the stored sprites and attributes. The window
	/// destroys itself through its delegate. Nothing happens when no unit is set.
	/// </summary>
	private void CreateUnitInfoWindow()
	{
		if (this.unitData_ != null)
		{
			GameObject original = Singleton<ResourceLoader>.instance.LoadPrefab(CmpUnitInfoWindow.prefabPath);
			GameObject window = NGUITools.AddChild(GameObject.Find("UI Root"), original);
			CmpUnitInfoWindow component = window.GetComponent<CmpUnitInfoWindow>();
			AllInOneUnitData allInOneUnitData = AllInOneUnitData.Parse(this.unitData_);
			allInOneUnitData.color_ = this.attribute_;
			component.SetMode(CmpUnitInfoWindow.Mode.PRESENT);
			component.SetInfoDepth(20);
			component.SetData(allInOneUnitData, this.frontSprite_, this.pieceSprite_, this.unitTypeSprite_);
			component.delegate_ = delegate()
			{
				UnityEngine.Object.Destroy(window);
			};
		}
	}

	/// <summary>
	/// Places the popup above the icon, half the icon size plus 20 higher. The long-press timer
	/// starts only for icons that went through SetUnitData.
	/// </summary>
	public void OnTouchDown()
	{
		if (base.gameObject.activeInHierarchy)
		{
			this.objTouchDatail_.SetActive(true);
			this.label_touchDatail_.text = this.drawDatail_;
			Vector3 position = base.transform.position;
			this.objTouchDatail_.transform.position = position;
			this.objTouchDatail_.transform.localPosition += new Vector3(0f, this.iconSize_ / 2f + 20f, 0f);
			if (this.unitSet_)
			{
				this.longTap_ = true;
				this.timeKeeper_.SetTime();
			}
		}
	}

	public void OnTouchUp()
	{
		this.objTouchDatail_.SetActive(false);
		this.longTap_ = false;
	}
}
