/*
 * Shows one ability cell. SetData fills the name, icon and category sprite and stores the ability
 * together with its fusion materials and their open flags. The cell is white only when every
 * material flag is true and gray otherwise. The touch handlers tell a tap from a drag: a drag-over
 * sets isDrag_, and touch-up opens the use window for this cell only when no drag happened.
 */
using UnityEngine;

public class CmpAbilityFusionItem : MonoBehaviour
{
	public UIDragScrollView dragScrollView_;
	public UISprite backSprite_;
	public UILabel label_name_;
	public UI2DSprite sprite_icon_;
	public UISprite sprite_att_;

	private Vector3 tapPosition_;
	private MasterPartyAbilityData abilityData_;
	private MasterPartyAbilityData[] mixAbilities_;
	/// <summary>
	/// Runs parallel to mixAbilities_: entry i says whether material i is owned with OPEN status.
	/// </summary>
	private bool[] mixAbilitiesOpen_;

	private bool isDrag_ = false;

	private void Update()
	{

	}

	public void SetData(MasterPartyAbilityData _abilityData, Sprite _icon, MasterPartyAbilityData[] _mix, bool[] _openMix)
	{
		label_name_.text = _abilityData.name_;
		sprite_icon_.sprite2D = _icon;
		AbilityParam.ABILITY_CATEGORY category = _abilityData.typeInfo_.category_;
		
		// Inactive abilities always get the PASSIVE attribute sprite, whatever their type
		// category.
		if (_abilityData.isActive_ == false)
		{
			category = AbilityParam.ABILITY_CATEGORY.PASSIVE;
		}
		sprite_att_.spriteName = AbilityColor.abilitySpriteName_[category];

		abilityData_ = _abilityData;
		mixAbilities_ = _mix;
		mixAbilitiesOpen_ = _openMix;

		// Null flags leave the cell gray. An empty flag array gives openCount 0 == Length 0, so a
		// cell with no materials counts as open and is white.
		bool isOpen = false;
		if (_openMix != null)
		{
			int openCount = 0;

			for (int i = 0; i < _openMix.Length; i++)
			{
				if (_openMix[i] == true)
				{
					openCount++;
				}
			}

			if(openCount == _openMix.Length)
			{
				isOpen = true;
			}
		}

		ColorChange((isOpen == true) ? 0 : 1);
	}

	public void ColorChange(int _type)
	{
		Color tempColor = Color.white;
		// Only 1 gives gray; 0 and any other value fall through to white.
		switch(_type)
		{
		case 0:
		default:
			tempColor = Color.white;
			break;
		case 1:
			tempColor = Color.gray;
			break;
		}

		label_name_.color = tempColor;
		// label_name_ is used without a check, but the three sprites may be unassigned and are
		// skipped when null.
		if (backSprite_ != null)
		{
			backSprite_.color = tempColor;
		}
		if (sprite_icon_ != null)
		{
			sprite_icon_.color = tempColor;
		}
		if (sprite_att_ != null)
		{
			sprite_att_.color = tempColor;
		}
	}

	public void SetScrollView(UIScrollView _scrollview)
	{
		dragScrollView_.scrollView = _scrollview;
	}

	public void OnTouchDown()
	{

	}

	public void OnTouchUp()
	{
		if (isDrag_ == false)
		{
			Singleton<SoundManager>.instance.Play( SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT) ,1.0f);
			TapItem();
		}

		// Cleared after every touch-up so that a drag does not suppress the next tap.
		isDrag_ = false;
	}

	public void OnTouchDragOver()
	{
		isDrag_ = true;
		TraceLogUtility.Log("dragOver");
	}
	
	/// <summary>
	/// The use window is created under "UI Root" and receives this cell, which gives it access to
	/// the ability, its materials and the open flags through the accessors below.
	/// </summary>
	public void TapItem()
	{
		GameObject go = GameObject.Find ("UI Root");
		GameObject obj = NGUITools.AddChild (go, Singleton<ResourceLoader>.instance.LoadPrefab(CmpAbilityFusionUseWindow.PrefabPath));
		CmpAbilityFusionUseWindow cmp = obj.GetComponent<CmpAbilityFusionUseWindow> ();
		cmp.SetData (this);
	}

	// [アクセサ]
	public MasterPartyAbilityData abilityData
	{
		get { return abilityData_; }
	}

	public MasterPartyAbilityData[] mixAbilities
	{
		get { return mixAbilities_; }
	}

	public bool[] mixAbilitiesOpen
	{
		get { return mixAbilitiesOpen_; }
	}
}
