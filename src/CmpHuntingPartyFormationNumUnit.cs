/*
 * Shows six pips from the NumUnit0 to NumUnit5 children, found in Start, which must run before
 * SetNumUnit.
 */
using UnityEngine;

public class CmpHuntingPartyFormationNumUnit : MonoBehaviour
{
	private UISprite[] sprite_;

	void Start()
	{
		sprite_ = new UISprite[6];

		for ( int i = 0; i < sprite_.Length; ++i )
		{
			sprite_[i] = transform.FindChild( "NumUnit"+i ).GetComponent<UISprite>();
		}
	}

	void Update()
	{

	}

	//所持最大数をセットする
	public void SetNumUnit( int _numUnit )
	{
		for ( int i = 0; i < sprite_.Length; ++i )
		{
			// Six or more makes every pip red; otherwise the first n are yellow and the rest base,
			// e.g. 2 gives two yellow and four base.
			if ( _numUnit >= sprite_.Length )
			{
				sprite_[i].spriteName = "unit_red";
			}
			else if ( _numUnit == 0 )
			{
				//何もない時は土台のユニットの機能を全ドットだす
				sprite_[i].spriteName = "unit_base";
			}
			else if ( _numUnit > i )
			{
				sprite_[i].spriteName = "unit_yellow";
			}
			else {
				sprite_[i].spriteName = "unit_base";
			}

			sprite_[i].MakePixelPerfect();
		}
	}
}
