/*
 * Plays the reveal of one newly obtained unit, then opens its detail window. SetData (for a
 * PresentData reward) or SetData_Hunt (for an AllInOneUnitData plus UnitAsset) fills the sprite,
 * name, speech, rarity and evolution widgets, hides them and restarts the timer. Update then steps
 * through the states Slide, NameOpen and Wait. A tap in Wait calls CreateUnitInfo or
 * CreateUnitInfo_Hunt, depending on which setter ran last. That call switches to Info and opens a
 * CmpUnitInfoWindow. TapInfoTouchPanel asks the window to close, and the delegate handed to the
 * window calls finished_delegate_.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpGetNewUnit : MonoBehaviour 
{
	public delegate void getNewUnitFinished();

	/// <summary>
	/// Called from the info window's close delegate, before the window (and, on the gatsha path,
	/// this object) is destroyed.
	/// </summary>
	public getNewUnitFinished finished_delegate_;

	public UI2DSprite unitSprite_;
	public UILabel label_unitName_;
	public UI2DSprite label_rarity_;
	public UILabel label_serif_;
	public GameObject objNew_;

	public Transform firstNameBack_;
	public Transform NameBack_;

	public GameObject objUnitInfoTouch_;
	public GameObject rareText_;

	public GameObject effect_;

	public GameObject preUnitInfo_;
	public GameObject preEffect_R_;
	public GameObject preEffect_SR_;
	public GameObject preEffect_LE_;
	public GameObject realityFont_R_;
	public GameObject realityFont_SR_;
	public GameObject realityFont_LE_;

	/// <summary>
	/// Indexed by rarity in order N, N_PLUS, R, R_PLUS, SR, SSR, LE, so an LE unit needs at least
	/// seven entries.
	/// </summary>
	public Sprite[] realityPanel_;

    // ユニット進化数
    CmpUnitIconEvolution cmpIconEvolution_;

	API.PresentData unitData_			= null;
	UnitAsset		unitAssetData_	= null;	
	Sprite 	frontSprite_		= null;
	
	enum State
	{
		Slide,
		NameOpen,
		Wait,
		Info,
	}
	/// <summary>
	/// Starts at Slide because both setters set it; Info is the final state and Update does nothing
	/// in it.
	/// </summary>
	State state_;

	UnitOptionAsset optionAsset_ = null;
	CmpUnitInfoWindow cmpInfo_		= null;

	/// <summary>
	/// Reset by the setters for the slide and by the CreateUnitInfo methods for the 0.2 s tap guard
	/// in TapInfoTouchPanel.
	/// </summary>
	TimeKeeper	time_	= new TimeKeeper();
	float			second_ = 0f;

	/// <summary>
	/// Both default to true; NameOpen reads them to decide whether the rarity panel and rare text
	/// appear.
	/// </summary>
	bool realityOutput_ = true;
	bool rareTextOutput_ = true;


/// <summary>
/// Drops references held by this component, including the sprite slots in realityPanel_.
/// </summary>
void OnDestroy()
{
	finished_delegate_ = null;

	optionAsset_ = null;
	if( realityPanel_ != null )
	{
		for( int i = 0; i < realityPanel_.Length; ++i )
		{
			realityPanel_[i] = null;
		}
	}

	unitData_   = null;
	unitAssetData_ = null;

	cmpInfo_ = null;

	time_ = null;

	allUnitData_ = null;

    cmpIconEvolution_ = null;
}

	void Start () 
	{
	}
	
	void Update () 
	{
		switch( state_ )
		{
		case State.Slide:
			{
				// The same value, second_ minus the time left, drives both the game speed and the
				// slide. For example, at 0.5 the speed is 3.5 and x is 640; Mathf.Lerp clamps t,
				// so from 1 upward x stays at 340.
				TimeKeeper.Speed( 1f + ( second_  - (float)time_.GetTimeLeftSeconds( second_ ) ) * 5f );
				unitSprite_.transform.localPosition = new Vector3( Mathf.Lerp( 940f, 340f,  second_  - (float)time_.GetTimeLeftSeconds( second_ )  ), unitSprite_.transform.localPosition.y, 0f );
				// When the timer passes second_, speed returns to normal and the name banner
				// starts opening.
				if( time_.CheckPassageSeconds( second_ ) == true )
				{
					Singleton< SoundManager >.instance.Play( SoundType.SE, SoundResource.CommonSE( SoundResource.SE_COMMON_TYPE.SUCCESS ), 1.0f );
					TimeKeeper.Speed( 1f );
					time_.SetTime();
					second_ = 2.0f;
					state_ = State.NameOpen;
				}
			}
			break;
		case State.NameOpen:
			{
				// The banner grows 2 units of y scale per second, so from 0 it reaches 1 in half a
				// second.
				float fScale = firstNameBack_.localScale.y + (2f) * Time.deltaTime;
				firstNameBack_.localScale = new Vector3( 1f, fScale, 1f );
				// At full height the temporary banner is swapped for the real one, and every
				// widget the setters hid is shown.
				if( firstNameBack_.localScale.y >= 1f )
				{
					firstNameBack_.gameObject.SetActive( false );
					NameBack_.gameObject.SetActive( true );
					effect_.SetActive( true );

					objNew_.SetActive(true);

					label_serif_.gameObject.SetActive(true);

					label_unitName_.gameObject.SetActive( true );
					if( realityOutput_ )
					{
					label_rarity_.gameObject.SetActive( true );
					}
					if( rareTextOutput_ )
					{
					rareText_.SetActive( true );
					}

                    // 進化表示
                    if (cmpIconEvolution_ != null)
                    {
                        cmpIconEvolution_.gameObject.SetActive(true);
                    }

					state_ = State.Wait;
				}
			}
			break;
		case State.Wait:
			// The mouse is checked only when there are no touches, so one tap cannot open the
			// window twice in a frame.
			if( Input.touchCount > 0 )
			{
				Touch touch = Input.GetTouch(0);
				if( touch.phase == TouchPhase.Began )
				{
					if( isGatsha_ == true )
					{
						CreateUnitInfo();
					}
					else
					{
						CreateUnitInfo_Hunt();
					}
				}
			}
			else if( Input.GetMouseButtonDown(0) == true )
			{
				if( isGatsha_ == true )
				{
					CreateUnitInfo();
				}
				else
				{
					CreateUnitInfo_Hunt();
				}
			}
				break;
		case State.Info:
			{
			}
			break;
		default:
			break;
		}
	}

	public void SetUnitOptionAsset( UnitOptionAsset _optionAsset )
	{
		optionAsset_ = _optionAsset;
	}

	/// <summary>
	/// Sets the gatsha path, which CreateUnitInfo later uses; the big and front sprites come from
	/// the caller.
	/// </summary>
	public void SetData( API.PresentData _unit, Sprite _big, Sprite _front )
	{
		isGatsha_ = true;

		state_ = State.Slide;
		unitData_	= _unit;

		frontSprite_	= _front;
		unitSprite_.sprite2D = _big;
		Dictionary<int, MasterUnitData> master = MasterUnitData.Load();
		Dictionary<int, MasterUnitLibrary> libUnits	= MasterUnitLibrary.Load();

		// Throws if the reward id is missing from the master table.
		MasterUnitData master_unit = master[_unit.reward_.id_];
		label_unitName_.text = master_unit.name_;
		label_unitName_.gameObject.SetActive( false );
		Sprite rarity = null;
		GameObject fix = null;
		GameObject reality = null;
		// N and N_PLUS get only a panel sprite; R and above also get an effect prefab and a rarity
		// font object.
		switch( master_unit.rarity_ )
		{
		case UnitParam.UNIT_RARITY.N:
			rarity = realityPanel_[0];

			break;
		case UnitParam.UNIT_RARITY.N_PLUS:
			rarity = realityPanel_[1];
			break;
		case UnitParam.UNIT_RARITY.R:
			rarity = realityPanel_[2];
			fix = preEffect_R_; reality = realityFont_R_;
			break;
		case UnitParam.UNIT_RARITY.R_PLUS:
			rarity = realityPanel_[3];
			fix = preEffect_R_; reality = realityFont_R_;
			break;
		case UnitParam.UNIT_RARITY.SR:
			rarity = realityPanel_[4];
			fix = preEffect_SR_; reality = realityFont_SR_;
			break;
		case UnitParam.UNIT_RARITY.SSR:
			rarity = realityPanel_[5];
			fix = preEffect_SR_; reality = realityFont_SR_;
			break;
		case UnitParam.UNIT_RARITY.LE:
			rarity = realityPanel_[6];
			fix = preEffect_LE_; reality = realityFont_LE_;
			break;
		default:
			break;
		}

		Vector3 new_pos = objNew_.transform.localPosition;
		new_pos.x = label_unitName_.transform.localPosition.x;
		Vector2 vSize = CmpAdventureMainWindowText.GetTextSize( label_unitName_.text, label_unitName_.fontSize, null );
		new_pos.x -= vSize.x / 2f - objNew_.GetComponent<UI2DSprite>().width/2;

		objNew_.SetActive(false);
		
		// Matches the library entry by collection id; if none matches, label_serif_ keeps whatever
		// text it had.
		foreach( MasterUnitLibrary lib in libUnits.Values )
		{
			if( lib.id_ == master_unit.collectionId_ )
			{
				label_serif_.text = lib.speech_;
				TraceLogUtility.Log( ""+_unit.reward_.id_+ ":" + lib.name_ + "<" + lib.speech_ + "\n" + lib.description_ );
				break;
			}
		}
		label_serif_.gameObject.SetActive(false);

		label_rarity_.sprite2D = rarity;

        // 進化表示
        SetUnitIconEvolution(master_unit);
        cmpIconEvolution_.gameObject.SetActive(false);

		// The font object is parented under rareText_ at unit scale and zero offset, so it takes
		// rareText_'s placement.
		if( reality != null )
		{
			GameObject add = (GameObject)GameObject.Instantiate( reality );
			add.transform.parent = rareText_.transform;
			add.transform.localScale = Vector3.one;
			add.transform.localPosition = Vector3.zero;
		}
		rareText_.SetActive(false);
		label_rarity_.gameObject.SetActive( false );

		if( fix != null )
		{
			NGUITools.AddChild( effect_, fix );
		}
		effect_.SetActive(false);

		// Starts the slide timer; Update's Slide branch measures against this second_ value of 2.
		time_.SetTime();
		second_ = 2.0f;
	}

	public void CreateUnitInfo()
	{
		// Leaving Wait stops Update from reacting to further taps.
		state_ = State.Info;

		UIPanel panel = this.GetComponent<UIPanel>();
		panel.enabled = false;

		Singleton< SoundManager >.instance.Play( SoundType.SE, SoundResource.CommonSE( SoundResource.SE_COMMON_TYPE.BUTTON ), 1.0f );
		
		// The window is parented under the scene object named "UI Root", so the scene must contain
		// one.
		GameObject info = (GameObject)NGUITools.AddChild(GameObject.Find("UI Root"), preUnitInfo_ );
		cmpInfo_ = info.GetComponent<CmpUnitInfoWindow>();

		AllInOneUnitData allin = AllInOneUnitData.Parse( unitData_ );
		//色が変わっていたらサーバーデータを使って情報を上書きする
		if( unitData_.color_ != null )
		{
			allin.color_ = unitData_.color_;
		}


		Sprite komaSp = null;
		Sprite iconSp = null;
		IntentManager intent = Singleton<IntentManager>.instance;
		IntentManager.Intent intentUnitInfo = intent.getIntent("Gatsha");

		// On first use an empty "Gatsha" intent is registered and the koma and icon sprites stay
		// null. Otherwise the intent must hold a UnitOptionAsset under "PieceAssets".
		if (intentUnitInfo == null)
		{
			intentUnitInfo = new IntentManager.Intent();
			intent.putIntent("Gatsha", intentUnitInfo);
		}
		else
		{
			komaSp = ((UnitOptionAsset)intentUnitInfo.getObject("PieceAssets")).GetUnitKoma(allin.master_.rarity_);
			iconSp = ((UnitOptionAsset)intentUnitInfo.getObject("PieceAssets")).GetIcon(allin.master_.unitType_);
		}
		
		cmpInfo_.SetMode( CmpUnitInfoWindow.Mode.GATSHA_RESULT );
		
		Sprite front = null;
		// A UnitAsset, when one is set, takes priority over the front sprite passed to SetData.
		if( unitAssetData_ != null )
		{
			front = unitAssetData_.GetFrontSprite();
		}
		else
		{
			front = frontSprite_;
		}
		cmpInfo_.SetData( allin, front, komaSp, iconSp );
		cmpInfo_.delegate_ = () => 
		{
			objUnitInfoTouch_.SetActive( false );

			if( finished_delegate_ != null )
			{
				finished_delegate_();
			}

			// Closing destroys both the window and this reveal object.
			Destroy(info);
			Destroy(this.gameObject);
		};
		
		objUnitInfoTouch_.SetActive(true);
		
		// Restarts the timer so TapInfoTouchPanel ignores taps for 0.2 s after the window opens.
		time_.SetTime();
	}

private bool isGatsha_;

private AllInOneUnitData allUnitData_ = null;

/// <summary>
/// Mirrors SetData for units given as AllInOneUnitData; _asset must be non-null because its big
/// sprite is read at once. Unlike SetData, it turns the UIPanel on and plays the button sound.
/// </summary>
public void SetData_Hunt( AllInOneUnitData _unit, UnitAsset _asset )
{
	isGatsha_ = false;
	state_ = State.Slide;

	allUnitData_ = _unit;
	unitAssetData_ = _asset;
	unitSprite_.sprite2D = _asset.GetBigSprite();

	Dictionary<int, MasterUnitData> master = MasterUnitData.Load();

	MasterUnitData master_unit = master[allUnitData_.master_.id_];
label_unitName_.text = master_unit.name_;
	label_unitName_.gameObject.SetActive( false );

	Sprite rarity = null;
	GameObject fix = null;
	GameObject reality = null;
	switch( master_unit.rarity_ )
	{
		case UnitParam.UNIT_RARITY.N:
			rarity = realityPanel_[0];
			break;
		case UnitParam.UNIT_RARITY.N_PLUS:
			rarity = realityPanel_[1];
			break;
		case UnitParam.UNIT_RARITY.R:
			rarity = realityPanel_[2];
			fix = preEffect_R_; reality = realityFont_R_;
			break;
		case UnitParam.UNIT_RARITY.R_PLUS:
			rarity = realityPanel_[3];
			fix = preEffect_R_; reality = realityFont_R_;
			break;
		case UnitParam.UNIT_RARITY.SR:
			rarity = realityPanel_[4];
			fix = preEffect_SR_; reality = realityFont_SR_;
			break;
		case UnitParam.UNIT_RARITY.SSR:
			rarity = realityPanel_[5];
			fix = preEffect_SR_; reality = realityFont_SR_;
			break;
		case UnitParam.UNIT_RARITY.LE:
			rarity = realityPanel_[6];
			fix = preEffect_LE_; reality = realityFont_LE_;
			break;
		default:
			break;
	}

		UIPanel panel = this.GetComponent<UIPanel>();
		panel.enabled = true;

	Singleton< SoundManager >.instance.Play( SoundType.SE, SoundResource.CommonSE( SoundResource.SE_COMMON_TYPE.BUTTON ), 1.0f );

	Vector3 new_pos = objNew_.transform.localPosition;
	new_pos.x = label_unitName_.transform.localPosition.x;
	Vector2 vSize = CmpAdventureMainWindowText.GetTextSize( label_unitName_.text, label_unitName_.fontSize, null );
	new_pos.x -= vSize.x / 2f - objNew_.GetComponent<UI2DSprite>().width/2;
	objNew_.SetActive(false);
	
	// Cleared first, so a unit with no library entry shows an empty speech line.
	label_serif_.text = string.Empty;
	MasterUnitLibrary tmp = MasterUnitLibrary.GetTargetLibrary( allUnitData_.master_ );
	if( tmp != null )
	{
		label_serif_.text = tmp.speech_;
	}
	label_serif_.gameObject.SetActive(false);
	label_rarity_.sprite2D = rarity;

    // 進化表示
    SetUnitIconEvolution(master_unit);
    cmpIconEvolution_.gameObject.SetActive(false);

	if( reality != null )
	{
		GameObject add = (GameObject)GameObject.Instantiate( reality );
		add.transform.parent = rareText_.transform;
		add.transform.localScale = Vector3.one;
		add.transform.localPosition = Vector3.zero;
	}
	rareText_.SetActive(false);
	label_rarity_.gameObject.SetActive( false );

	if( fix != null )
	{
		NGUITools.AddChild( effect_, fix );
	}
	effect_.SetActive(false);

	time_.SetTime();
	second_ = 2.0f;
}
	
	public void CreateUnitInfo_Hunt()
	{
		state_ = State.Info;
		
		UIPanel panel = this.GetComponent<UIPanel>();
		panel.enabled = false;

		Singleton< SoundManager >.instance.Play( SoundType.SE, SoundResource.CommonSE( SoundResource.SE_COMMON_TYPE.BUTTON ), 1.0f );
		// The window is added next to this object, so this object must have a parent.
		GameObject parent = this.transform.parent.gameObject;
		GameObject info = (GameObject)NGUITools.AddChild(parent, preUnitInfo_ );
		cmpInfo_ = info.GetComponent<CmpUnitInfoWindow>();
		
		AllInOneUnitData allin = allUnitData_;
		// color_ is replaced by a one-element array holding the default ATTRIBUTE value.
		allin.color_ = new UnitParam.ATTRIBUTE[1];

		Sprite komaSp = null;
		Sprite iconSp = null;
		// The sprites come from SetUnitOptionAsset; without it, both stay null.
		if( optionAsset_ != null )
		{
			komaSp = optionAsset_.GetUnitKoma( allin.master_.rarity_ );
			iconSp = optionAsset_.GetIcon( allin.master_.unitType_ );
		}
		
		cmpInfo_.SetMode( CmpUnitInfoWindow.Mode.GATSHA_RESULT );
		
		cmpInfo_.SetData( allin, unitAssetData_.GetFrontSprite(), komaSp, iconSp );
		cmpInfo_.delegate_ = () => 
		{
			objUnitInfoTouch_.SetActive( false );

			if( finished_delegate_ != null )
			{
				finished_delegate_();
			}

			// Unlike the gatsha path, only the window is destroyed, so this object outlives it.
			Destroy(info);
		};
		
		objUnitInfoTouch_.SetActive(true);
		
		time_.SetTime();
	}

    // 進化表示
    void SetUnitIconEvolution(MasterUnitData _unitData)
    {
        // The evolution icon is created once and reused, so calling a setter again does not add
        // another one.
        if( cmpIconEvolution_ == null )
        {
            GameObject pref = Singleton<ResourceLoader>.instance.LoadPrefab( CmpUnitIconEvolution.PrefabPath );
            GameObject obj = (GameObject)NGUITools.AddChild(this.gameObject, pref);

            cmpIconEvolution_ = obj.GetComponent<CmpUnitIconEvolution>();
        }

        cmpIconEvolution_.SetDepth( 11 );
        cmpIconEvolution_.transform.localPosition = new Vector3( 595, -240 );

        cmpIconEvolution_.SetWidth( 220 );

        // Shows the unit's current and maximum evolution counts from the master data.
        cmpIconEvolution_.SetEvolution( _unitData.evolutionNow_, _unitData.evolutionMax_, false );
        cmpIconEvolution_.SetBackVisble( false );
    }

	public void TapInfoTouchPanel()
	{
		if( cmpInfo_ != null )
		{
			// Taps within 0.2 s of opening the window are ignored.
			if( time_.CheckPassageSeconds( 0.2f ) == true )
			{
				Singleton< SoundManager >.instance.Play( SoundType.SE, SoundResource.CommonSE( SoundResource.SE_COMMON_TYPE.BUTTON ), 1.0f );
				cmpInfo_.OnTap_Close();
			}
		}
	}

	public void SetOutputRreality( bool _isOutput )
	{
		realityOutput_ = _isOutput;
	}

	public void SetOutputRareText( bool _isOutput )
	{
		rareTextOutput_ = _isOutput;
	}
}
