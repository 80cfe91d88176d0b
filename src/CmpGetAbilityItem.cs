/*
 * Fills one acquired-ability entry with its category background, icon and name.
 */
using UnityEngine;

public class CmpGetAbilityItem : MonoBehaviour
{
	public UISprite base_;

	public UI2DSprite icon_;

	public UILabel name_;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetData(MasterPartyAbilityData _ability, Sprite _icon)
	{
		AbilityParam.ABILITY_CATEGORY category = _ability.typeInfo_.category_;
		// As in the ability row, an inactive ability shows the PASSIVE background.
		if (!_ability.isActive_)
		{
			category = AbilityParam.ABILITY_CATEGORY.PASSIVE;
		}
		this.base_.spriteName = AbilityColor.abilitySpriteName_[category];
		this.icon_.sprite2D = _icon;
		this.name_.text = _ability.name_;
	}

	/// <summary>
	/// The API form has no icon, so the icon sprite is set to null.
	/// </summary>
	public void SetData(API.AbilityData _ability)
	{
		this.SetData(_ability.master_, null);
	}
}
