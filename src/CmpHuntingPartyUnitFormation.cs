/*
 * Fills one unit slot: the unit image, the attribute piece in either its normal or its big sprite,
 * a row of attribute icons and the frame sprite.
 */
using UnityEngine;

public class CmpHuntingPartyUnitFormation : MonoBehaviour
{
	private const string unitPath_ = "Image/Sprite/Unit/UILeft/";

	public UISprite sprite_ground_ = null;		//!< ユニット枠
	public UI2DSprite sprite_piece_ = null;		//!< ユニット属性
	public UI2DSprite sprite_piece_big_ = null;	//!< ユニット属性（大）
	public UISprite[] sprite_color_ = null;	//!< ユニット誕生色
	public UI2DSprite sprite_unit_ = null;		    //!< ユニット画像
	public Sprite unit_ = null;					//!< ユニット画像のリソース
	public Sprite piece_ = null;				//!< ユニット属性のリソース

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// _big decides which of the two piece sprites shows the piece; the other is cleared, so only
	/// one is ever displayed.
	/// </summary>
	public void SetData(string _spriteName, Sprite _unit, Sprite _piece, bool _big, UnitParam.ATTRIBUTE[] _attribute)
	{
		this.unit_ = _unit;
		this.piece_ = _piece;

		this.sprite_unit_.sprite2D	= this.unit_;

		this.sprite_piece_.sprite2D = _big ? null : _piece;
		this.sprite_piece_big_.sprite2D = _big ? this.piece_ : null;


		// Icons appear only when the first attribute is not NONE, and then every icon slot is
		// shown. Each slot gets "icon_zokusei" plus its attribute's integer value, and slots
		// beyond the attribute count get suffix "0". For example, three slots and one attribute
		// whose value is 2 give "icon_zokusei2", "icon_zokusei0", "icon_zokusei0".
		if(_attribute != null && _attribute.Length > 0 && _attribute[0] != UnitParam.ATTRIBUTE.NONE)
		{
			string atrItem = "icon_zokusei";
			for (int i = 0; i < this.sprite_color_.Length; ++i) {
				this.sprite_color_[i].gameObject.SetActive (true);
				if (i >= _attribute.Length) {
					this.sprite_color_ [i].spriteName = atrItem + "0";
				} else {
					string spriteStr = atrItem + "0";
					spriteStr = atrItem + string.Empty + ((int)_attribute [i]).ToString();
					this.sprite_color_ [i].spriteName = spriteStr;
				}
			}

		}else{
			for (int i = 0; i < this.sprite_color_.Length; ++i) {
				this.sprite_color_[i].gameObject.SetActive(false);
			}
		}

		this.sprite_ground_.spriteName 		= _spriteName;
	}
}
