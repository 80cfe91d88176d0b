/*
 * Fills one ability row with its category background, icon and name, and with either a progress
 * bar of the given value against the ability's required material volume or a fixed label once that
 * volume is reached.
 */
using UnityEngine;

public class CmpAbilityStateItem : MonoBehaviour
{
	private float baraWidth_ = 340f;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetData(MasterPartyAbilityData _data, int _value, Sprite _sprite)
	{
		AbilityParam.ABILITY_CATEGORY category = _data.typeInfo_.category_;
		// Inactive abilities always take the PASSIVE background, whatever their own category.
		if (!_data.isActive_)
		{
			category = AbilityParam.ABILITY_CATEGORY.PASSIVE;
		}
		base.transform.FindChild("IconBack").GetComponent<UISprite>().spriteName = AbilityColor.abilitySpriteName_[category];
		base.transform.FindChild("IconBack/Icon").GetComponent<UI2DSprite>().sprite2D = _sprite;
		base.transform.FindChild("Name").GetComponent<UILabel>().text = _data.name_;
		// At or past the required volume the numbers are blanked and the bar is left at its
		// current size.
		if (_value >= _data.material_volume_)
		{
			base.transform.FindChild("BarBase/Label").GetComponent<UILabel>().text = "獲得済み";
			base.transform.FindChild("BarBase/Max").GetComponent<UILabel>().text = string.Empty;
			base.transform.FindChild("BarBase/Value").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			base.transform.FindChild("BarBase/Max").GetComponent<UILabel>().text = _data.material_volume_.ToString();
			base.transform.FindChild("BarBase/Value").GetComponent<UILabel>().text = _value.ToString();
			// Bar width scales over 340 px, e.g. value 5 of volume 20 gives 340 * 5 / 20 = 85 px.
			base.transform.FindChild("BarBase/Bar").GetComponent<UISprite>().SetDimensions((int)(baraWidth_ * (float)_value / (float)_data.material_volume_), 50);
		}
	}
}
