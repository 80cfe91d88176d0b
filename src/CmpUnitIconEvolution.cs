/*
 * Sizes and fills a row of evolution-stage pips drawn over a unit icon. SetWidth derives the cell
 * width that SetEvolution, GetSize and GetOneSize all read, so it has to run first; before that
 * the width is 0 and the positions collapse to the origin. SetEvolution marks pips up to the
 * current stage as filled and hides pips at or past the unit's maximum. The two static factories
 * load the prefab under a parent, size it from the icon size, place it inside the icon and then
 * apply the unit's stages.
 */
using UnityEngine;

/// <summary>
/// ユニットの進化段階表示コンポーネント
/// </summary>
public class CmpUnitIconEvolution : MonoBehaviour
{
	/// <summary>
	/// Reference ratio: at a 20-unit cell a pip is 22 units, so pips scale to 1.1 times the cell.
	/// </summary>
	private readonly float Default_GridCellWidth = 20.0f;
	private readonly float Default_SpriteSize = 22.0f;
	/// <summary>
	/// The width is split into MaxEvolution+1 cells, one more than the number of pips.
	/// </summary>
	private readonly int MaxEvolution = 6;

	private float nowCellWidth_;
	private float spriteSize_;

	public UIGrid grid_evolution_;
	public UISprite[] sprite_evolutionGage_;
	public UISprite sprite_back_;

	public static readonly string	PrefabPath = "Prefabs/UnitCustom/IconEvolution";   //!< プレハブパス

	void Start()
	{
	}
	
	void OnDestroy()
	{
		grid_evolution_ = null;

		if(sprite_evolutionGage_ != null)
		{
			for (int i = 0; i < sprite_evolutionGage_.Length; i++)
			{
				sprite_evolutionGage_[i] = null;
			}
			sprite_evolutionGage_ = null;
		}

		sprite_back_ = null;
	}

	public void SetWidth( float _width )
	{
		if (grid_evolution_ == null ) { return; }
		if (sprite_evolutionGage_ == null) { return; }

		// For a width of 140 the cell is 140/7 = 20 and the pip is 22*20/20 = 22; both are
		// truncated to int when applied.
		nowCellWidth_ = _width / (MaxEvolution+1);
		spriteSize_ = Default_SpriteSize * nowCellWidth_ / Default_GridCellWidth;

		foreach (UISprite sprite in sprite_evolutionGage_)
		{
			if(sprite == null) { continue;}
			sprite.SetDimensions((int)spriteSize_, (int)spriteSize_);
		}

		if (sprite_back_)
		{
			// For width 140 the back bar is 130 by 20 and sits at x = -60+10 = -50, the centre of
			// the first cell of a centred row.
			sprite_back_.SetDimensions((int)(_width - nowCellWidth_ / 2), (int)nowCellWidth_);
			sprite_back_.transform.localPosition = new Vector3(-(nowCellWidth_ * MaxEvolution / 2) + nowCellWidth_ / 2, -1);
		}

		grid_evolution_.cellWidth = nowCellWidth_;
	}
	
	public void SetEvolution(MasterUnitData _unit, bool _center = false)
	{
		if (_unit == null) { SetEvolution(0, 0, false); return; }

		SetEvolution(_unit.evolutionNow_, _unit.evolutionMax_, _center);
	}

	public void SetEvolution(int _nowEvolution, int _MaxEvolution, bool _center = false)
	{
		if (grid_evolution_ == null ) { return; }
		if (sprite_evolutionGage_ == null) { return; }

		int maxValue = _MaxEvolution;
		int curValue = _nowEvolution;

		// Uses the same formula as the back bar's x, so a centred row lines up with the bar;
		// topRight leaves the grid at the local origin.
		Vector3 pivot = new Vector3(-(nowCellWidth_ * MaxEvolution/2)+ nowCellWidth_ / 2, 0);
		Vector3 topRight = Vector3.zero;

		if (maxValue <= 0) //Max進化段階数が0の場合は表示しない
		{
			grid_evolution_.gameObject.SetActive(false);
			SetBackVisble(false);
			return;
		}
		SetBackVisble(true);
		grid_evolution_.gameObject.SetActive(true);

		for (int i = 0; i < sprite_evolutionGage_.Length; i++)
		{
			if(sprite_evolutionGage_[i] == null)
			{
				continue;
			}

			sprite_evolutionGage_[i].gameObject.SetActive(true);

			// With now 2 and max 4 (and six pips), pips 0 and 1 are filled, 2 and 3 show the base
			// sprite, and 4 and 5 are hidden.
			if (i < curValue)
			{
				sprite_evolutionGage_[i].spriteName = "dankai_s";
			}
			else
			{
				sprite_evolutionGage_[i].spriteName = "dankai_s_base";
			}

			//進化段階0〜5
			if (i >= maxValue)
			{
				sprite_evolutionGage_[i].gameObject.SetActive(false);
			}
		}

		if (_center)
		{
			grid_evolution_.pivot = UIWidget.Pivot.Top;
			grid_evolution_.transform.localPosition = pivot;
		}
		else
		{
			grid_evolution_.pivot = UIWidget.Pivot.TopRight;
			grid_evolution_.transform.localPosition = topRight;
		}

		// Reposition lays the still-active pips out again with the current cellWidth and pivot.
		grid_evolution_.Reposition();
	}

	public void SetDepth( int _depth )
	{
		if (grid_evolution_ == null ) { return; }
		if (sprite_evolutionGage_ == null) { return; }

		foreach (UISprite sprite in sprite_evolutionGage_)
		{
			if(sprite == null) { continue;}
			// Pips are drawn one depth above the back bar so they stay in front of it.
			sprite.depth = _depth+1;
		}

		if (sprite_back_)
		{
			sprite_back_.depth = _depth;
		}
	}

	public void SetBackVisble( bool _visible )
	{
		if (sprite_back_)
		{
			sprite_back_.gameObject.SetActive(_visible);
		}
	}

	public Vector2 GetSize()
	{
		Vector2 size = Vector2.zero;
		if (sprite_evolutionGage_ != null && sprite_evolutionGage_.Length > 0 && grid_evolution_ != null)
		{
			// Height comes from the first pip, while width spans MaxEvolution cells regardless of
			// how many pips are shown.
			UISprite spriteData = sprite_evolutionGage_[0];
			size.y = spriteData.height;
			size.x = nowCellWidth_ * MaxEvolution;
		}


		return size;
	}

	public Vector2 GetOneSize()
	{
		Vector2 size = Vector2.zero;
		if (sprite_evolutionGage_ != null && sprite_evolutionGage_.Length > 0 && grid_evolution_ != null)
		{
			UISprite spriteData = sprite_evolutionGage_[0];
			size.y = spriteData.height;
			size.x = nowCellWidth_;
		}


		return size;
	}

	public static CmpUnitIconEvolution CreateUnitListIconEvolution( GameObject _parent, MasterUnitData _unitData, float _iconSize, float _typeIconSize, bool _top, bool _list = false )
	{
		GameObject loadGameObject = Singleton<ResourceLoader>.instance.LoadPrefab( PrefabPath );
		GameObject loadObject = NGUITools.AddChild( _parent, loadGameObject );
		CmpUnitIconEvolution cmpEvolution = loadObject.GetComponent<CmpUnitIconEvolution>();

		float offsetSize = 20;
		float resizeWidth = _iconSize - offsetSize;
		// For icon 100 and type icon 20, resizeWidth is 80 and the row gets 60, giving cells of
		// about 8.57.
		cmpEvolution.SetWidth(resizeWidth - _typeIconSize);
		Vector2 cmpSize = cmpEvolution.GetSize();
		Vector2 cmpOneSize = cmpEvolution.GetOneSize();
		Vector2 cmpPos = Vector2.zero;
		// Puts the row one cell in from the right half of the resized icon.
		cmpPos.x = (resizeWidth / 2) - cmpOneSize.x;
		if(_top)
		{
			// For top placement with resizeWidth 80 the y is 40 - h/2 - 20 in a list, or 40 - h/2
			// - 13.33 otherwise.
			cmpPos.y = (resizeWidth / 2) - (cmpSize.y / 2) - (_list ? offsetSize : offsetSize / 1.5f);
		}
		else
		{
			cmpPos.y =- (resizeWidth / 2) + (cmpSize.y / 2) + (_list ? offsetSize : offsetSize - 5);
		}
		loadObject.transform.localPosition = new Vector3(cmpPos.x, cmpPos.y);

		cmpEvolution.SetEvolution( _unitData );
		// SetEvolution turns the back bar on for units that have stages, so it is hidden again
		// afterwards.
		cmpEvolution.SetBackVisble( false );
		
		return cmpEvolution;
	}

	public static CmpUnitIconEvolution CreateUnitFaceIconEvolution( GameObject _parent, MasterUnitData _unitData, float _iconSize )
	{
		GameObject loadGameObject = Singleton<ResourceLoader>.instance.LoadPrefab( PrefabPath );
		GameObject loadObject = NGUITools.AddChild( _parent, loadGameObject );
		CmpUnitIconEvolution cmpEvolution = loadObject.GetComponent<CmpUnitIconEvolution>();
		
		// The face variant uses a smaller margin, gives the row the full resized width and centres
		// it along the bottom edge.
		float offsetSize = 5;
		float resizeWidth = _iconSize - offsetSize;
		cmpEvolution.SetWidth(resizeWidth);
		Vector2 cmpSize = cmpEvolution.GetSize();
		Vector2 cmpOneSize = cmpEvolution.GetOneSize();
		Vector2 cmpPos = Vector2.zero;
		cmpPos.x = (resizeWidth / 2) - cmpOneSize.x;
		
		cmpPos.y = -(resizeWidth / 2) + (cmpSize.y / 2);
		
		loadObject.transform.localPosition = new Vector3(cmpPos.x, cmpPos.y);
		cmpEvolution.SetEvolution( _unitData, true );

		return cmpEvolution;
	}
}
