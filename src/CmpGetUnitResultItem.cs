/*
 * Sets up one entry in a list of unit results. SetData shows or hides the new marker, sets the
 * unit sprite, shows the rarity sprite when a name is given, and adds an evolution icon sized to
 * the background. It then fetches the tween component and calls Play and then Stop on it.
 */
using UnityEngine;

public class CmpGetUnitResultItem : MonoBehaviour 
{
	public UI2DSprite sprite_;
	public GameObject objNew_;
	public UISprite rarity_;

	API.PresentData unit_;


	public CmpUITweenControl tweenControl
	{
		get{ return tweenControl_;	}
		set{ tweenControl_ = value;	}
	}

	CmpUITweenControl tweenControl_;
	
	public API.PresentData unit
	{
		get{ return unit_;	}
	}

	void Start () 
	{
	}
	
	void Update () 
	{
	}

	public void SetData( Sprite _sprite, bool _new, API.PresentData _unit, string _raritySprite, MasterUnitData _masterUnit )
	{
		objNew_.SetActive( _new );
		sprite_.sprite2D = _sprite;
		unit_ = _unit;

		// With an empty name, the rarity sprite keeps its current visibility.
		if( string.IsNullOrEmpty( _raritySprite ) == false )
		{
			rarity_.gameObject.SetActive(true);
			rarity_.spriteName = _raritySprite;
		}

		UISprite background = this.GetComponent<UISprite>();
		if( background )
		{
			float width = background.width;
			CmpUnitIconEvolution ins = CmpUnitIconEvolution.CreateUnitFaceIconEvolution( this.gameObject, _masterUnit, width );
			ins.SetDepth( 15 );
		}
		
		// The object must carry a CmpUITweenControl, or this line throws.
		tweenControl_ = this.GetComponent<CmpUITweenControl>();
		tweenControl_.Play();
		tweenControl_.Stop();

	}
}
