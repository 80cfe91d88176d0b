/*
 * Shows one ability cell. SetData(data, icon) or SetNullData copies values into private fields,
 * then the parameterless SetData pushes those fields onto the sprites and labels. The power, MP
 * and CT labels show "---" when there is no data. For passive and special abilities they also show
 * "---" when the value has no meaning.
 */
using UnityEngine;

public class CmpAbilityData : MonoBehaviour {

	public UISprite sprite_IconBack_;
	public UISprite sprite_Attribute_;
	public UILabel label_Name_;
	public UI2DSprite sprite_Ico_;
	public UILabel label_Power_;
	public UILabel label_Mp_;
	public UILabel label_CT_;

	private AllInOnePartyAbilityData data_;

	private int attribute_ = -1;
	private string name_ = "---";
	private Sprite ico_;
	private AbilityParam.ABILITY_CATEGORY type_;
	private float power_;
	private int mp_;
	private float ct_;

	private static readonly string NoParamaterText = "---";

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Resets to an empty cell. type_ is set to PASSIVE so the sprite lookups still find a key, and
	/// the null data_ makes every text getter return "---".
	/// </summary>
	public void SetNullData() {
		this.data_ = null;
		this.attribute_ = -1;
		this.name_ = "---";
		this.ico_ = null;
		this.type_ = AbilityParam.ABILITY_CATEGORY.PASSIVE;
		this.power_ = 0;
		this.mp_ = 0;
		this.ct_ = 0;
		this.SetData();
	}

	/// <summary>
	/// _data and its master_ are dereferenced directly, so neither may be null.
	/// </summary>
	public void SetData(AllInOnePartyAbilityData _data, Sprite _ico) {
		this.data_ = _data;
		this.attribute_ = (int)_data.master_.attribute_;
		this.name_ = _data.master_.name_;
		this.ico_ = _ico;
		this.type_ = _data.master_.typeInfo_.category_;
		this.power_ = _data.master_.power_;
		this.mp_ = _data.master_.mp_;
		this.ct_ = _data.master_.ct_;
		this.SetData();
	}

	public void SetData(){
		Color color = Color.gray;

        // An inactive ability is drawn with the passive frames. Because type_ itself is
        // overwritten, the text getters also apply the passive rules to it.
        if (null != data_ && !data_.master_.isActive_)
        {
            type_ = AbilityParam.ABILITY_CATEGORY.PASSIVE;
        }


        sprite_Attribute_.spriteName = AbilityColor.abilityHuntingSpriteName_[type_];
        sprite_IconBack_.spriteName = AbilityColor.abilitySpriteName_[type_];

        color = new Color(color.r - 0.1f, color.g - 0.1f, color.b - 0.1f);


		// An empty name is written as null label text.
		label_Name_.text = (this.name_ == string.Empty ? null : this.name_);
		sprite_Ico_.sprite2D = ico_;

		label_Power_.text = this.GetTextPower();
		label_Mp_.text = this.GetTextMp();
		label_CT_.text = this.GetTextCt();
	}

	private string GetTextPower() {
		if (this.data_ == null || this.data_.master_ == null) {
			return NoParamaterText;
		}

		// For passive and special abilities, power is shown only for the heal types below; every
		// other type shows "---".
		if (this.type_ == AbilityParam.ABILITY_CATEGORY.PASSIVE ||
			this.type_ == AbilityParam.ABILITY_CATEGORY.SPECIAL) {
			
			switch (this.data_.master_.type_) {

			case AbilityParam.ABILITY_TYPE.HEAL_HP:
			case AbilityParam.ABILITY_TYPE.HEAL_HP_PERCENTAGE:
			case AbilityParam.ABILITY_TYPE.HEAL_HP_USER:
			case AbilityParam.ABILITY_TYPE.HEAL_MP:
				break;

			default:
				return NoParamaterText;
			}
		}

		// Scales to a percentage and truncates. The 0.001 offset keeps a float product such as
		// 28.9999 from dropping to 28, since (int)(28.9999 + 0.001) = 29. A power of 1.5 shows as
		// 150.
		return ((int)((power_ * 100) + 0.001f)).ToString();
	}

	private string GetTextMp() {
		if (this.data_ == null || this.data_.master_ == null) {
			return NoParamaterText;
		}

		if (this.type_ == AbilityParam.ABILITY_CATEGORY.PASSIVE ||
			this.type_ == AbilityParam.ABILITY_CATEGORY.SPECIAL) {

			// Only passive and special abilities hide a zero cost; the other categories show "0".
			if (this.mp_ == 0) {
				return NoParamaterText;
			}
		}

		return this.mp_.ToString();
	}

	private string GetTextCt() {
		if (this.data_ == null || this.data_.master_ == null) {
			return NoParamaterText;
		}

		if (this.type_ == AbilityParam.ABILITY_CATEGORY.PASSIVE ||
			this.type_ == AbilityParam.ABILITY_CATEGORY.SPECIAL) {
			
			if (this.ct_ == 0.0f) {
				return NoParamaterText;
			}
		}

		// Appends 秒 (seconds) using the current culture's number format, so 2.5 shows as "2.5秒".
		return string.Format("{0}秒", this.ct_);
	}
}
