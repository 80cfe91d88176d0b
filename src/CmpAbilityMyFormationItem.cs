/*
 * Represents one formation slot that takes touches: pressing it shows its ability in the drag icon
 * and the data window, dragging moves that icon, and releasing it either swaps it with the slot
 * under the finger or empties it when dropped on the list. Every action goes through
 * CmpAbilityFormationScene.cmpMain_, so that scene must be awake first.
 */
using UnityEngine;

public class CmpAbilityMyFormationItem : CmpTouchManager.CmpTarget
{
	public UISprite type_;

	public UI2DSprite icon_;

	public UILabel number_;

	public UISprite numberBG_;

	private AllInOnePartyAbilityData data_;

	public AllInOnePartyAbilityData data
	{
		get
		{
			return data_;
		}
		set
		{
			data_ = value;
		}
	}

	private void Start()
	{
		// Registers with the touch manager so the touch overrides below receive input; OnDestroy
		// removes it.
		CmpTouchManager.Attach(this);
	}

	public void OnDestroy()
	{
		CmpTouchManager.Detach(this);
	}

	private void Update()
	{
	}

	public override void OnTouchDown(Vector3 _touchPos)
	{
		if (!CmpAbilityFormationScene.cmpMain_.NotTouchTutorial())
		{
			CmpAbilityFormationScene.cmpMain_.SetGetAbility(data_, _touchPos);
			CmpAbilityFormationScene.cmpMain_.SetDataWindow(data_);
		}
	}

	public override void OnTouchDrag(Vector3 _touchPos)
	{
		// Moves the drag icon even during the tutorial; SetDragPos only checks whether an icon is
		// set.
		CmpAbilityFormationScene.cmpMain_.SetDragPos(_touchPos);
	}

	public override void OnTouchUp(Vector3 _touchPos)
	{
		if (data_ != null && !CmpAbilityFormationScene.cmpMain_.NotTouchTutorial())
		{
			CmpAbilityFormationScene cmpMain_ = CmpAbilityFormationScene.cmpMain_;
			int hitNumber = cmpMain_.HitCheck(_touchPos);
			if (hitNumber >= 0)
			{
				int number = 0;
				// The slot index comes from the 1-based number on the label, so label "3" refers
				// to slot 2.
				int.TryParse(number_.text, out number);
				if (hitNumber == 10)
				{
					cmpMain_.SetAbilityMyFormation(number - 1, null);
				}
				else
				{
					cmpMain_.ChangeAbilityMyFormation(hitNumber, number - 1);
				}
			}
			// Hides the drag icon after each release, whether or not the drop hit anything.
			cmpMain_.SetGetAbility(null, _touchPos);
		}
	}

	public void SetNullData(int _number)
	{
		data_ = null;
		type_.spriteName = "hunt_abmpanygage";
		icon_.sprite2D = null;
		SetData(_number);
	}

	public void SetData(AllInOnePartyAbilityData _abilityData, int _number, Sprite _icon)
	{
		data_ = _abilityData;
		AbilityParam.ABILITY_CATEGORY category = _abilityData.master_.typeInfo_.category_;
		if (!_abilityData.master_.isActive_)
		{
			category = AbilityParam.ABILITY_CATEGORY.PASSIVE;
		}
		type_.spriteName = AbilityColor.abilitySpriteName_[category];
		icon_.sprite2D = _icon;
		SetData(_number);
	}

	/// <summary>
	/// For numbers 1 to 5, negates the x of the label and its badge each time it runs.
	/// </summary>
	private void SetData(int _number)
	{
		number_.text = _number.ToString();
		if (_number <= 5)
		{
			Vector3 localPosition = number_.transform.localPosition;
			localPosition.x *= -1f;
			number_.transform.localPosition = localPosition;
			localPosition = numberBG_.transform.localPosition;
			localPosition.x *= -1f;
			numberBG_.transform.localPosition = localPosition;
		}
	}

	public void Renewal(Sprite _icon)
	{
		// An empty slot gets the empty-gauge sprite and no icon.
		if (data_ == null)
		{
			type_.spriteName = "hunt_abmpanygage";
			icon_.sprite2D = null;
			return;
		}
		AbilityParam.ABILITY_CATEGORY category = data_.master_.typeInfo_.category_;
		if (!data_.master_.isActive_)
		{
			category = AbilityParam.ABILITY_CATEGORY.PASSIVE;
		}
		type_.spriteName = AbilityColor.abilitySpriteName_[category];
		icon_.sprite2D = _icon;
	}
}
