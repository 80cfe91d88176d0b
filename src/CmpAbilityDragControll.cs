/*
 * Handles dragging an ability icon from the HUD onto the battle grid. Awake registers this object
 * as the listener of the CmpUIDragDropRoot on the same GameObject, and that root calls the OnDrag
 * callbacks. OnDragStart caches the ability's range offsets, OnDragging highlights the squares
 * those offsets cover around the square under the pointer, and OnDragFinish removes the highlight.
 * OnDragFinish then either cancels the ability or spawns one effect per target square and notifies
 * the ability. A drop is refused if it misses the grid, the game is paused, a tutorial step
 * forbids it, the player is sealed, or the player is silenced and the ability is magic.
 */
using UnityEngine;
using System;
using System.Collections;
using Battle;
using AbilityRange = AbilityParam.ABILITY_RANGE;


/// <summary>
/// HUD上の、アビリティのドラッグ＆ドロップ管理クラス.
/// </summary>
public class CmpAbilityDragControll : MonoBehaviour, DragItemListener
{
	//---------------------------------------------------------
	public CmpSquares cmpSquares_;
	public CmpPlayerManager cmpPlayerManager_;
	public CmpBattleUnitManager cmpUnitManager_;
	public GameObject abilityEffectArea_;
	public CmpGuideArrow arrow_;

	public CmpAbilityShortageEffect shortageEffect_;
	//----------------------------------------------------------
	private CmpUIDragDropRoot dragRoot_;

	// 対象アビリティ.
	private CmpAbilityDragItem abilityDragItem_;

	// 縦軸、横軸の順序
	private int[][] abilityRange_;

	// アビリティ範囲.
	private SquaresPosition[] areaPos_;

	// 対象アビリティの現在位置.
	private SquaresPosition currentPos_;

	// エフェクト用のプレハブ.
	private static readonly string PrefabName = "Prefabs/Hunting/Parts/Effect";
	/// <summary>
	/// Color slot used by both SetSquareColor and ClearSquareColor, so the highlight set while
	/// dragging is the one removed later.
	/// </summary>
	public static readonly long SquareColorIndex = 99;
	private GameObject effectPrefab_;

	// ドラッグ状態.
	private bool isDragging_;

    /// <summary>
    /// 初期化
    /// </summary>
	private void Awake()
	{
		// The drag root must be on the same GameObject; without it no drag callbacks reach this
		// class.
		dragRoot_ = transform.GetComponent<CmpUIDragDropRoot>();
		if ( !dragRoot_ )
		{
			TraceLogUtility.ErrorLog( "CmpAbilityDragControll#Awake Not Found Component. <CmpUIDragDropRoot>" );
		}
		else
		{
			dragRoot_.listener_ = this;
		}
		if ( !abilityEffectArea_ )
		{
			TraceLogUtility.ErrorLog( "CmpAbilityDragControll#Awake Not Found Object. <abilityEffectArea_>" );
		}
		// Prefab instantiated once per target square in UseAbility.
		effectPrefab_ = Singleton<ResourceLoader>.instance.LoadPrefab( RCATEGORY.Hunting, PrefabName );
		if ( !effectPrefab_ )
		{
			TraceLogUtility.ErrorLog( "CmpAbilityDragControll#Awake Not Found Prefab. <effectPrefab_>" );
		}
		isDragging_ = false;
	}

	private void Start()
	{
	}
	
    /// <summary>
    /// 破棄
    /// </summary>
	private void OnDestroy()
	{
		abilityDragItem_ = null;
		dragRoot_ = null;
		if( areaPos_ != null )
		{
			for( int i=0; i<areaPos_.Length; ++i )
			{
				areaPos_[ i ] = null;
			}
			areaPos_ = null;
		}
		abilityRange_ = null;
		currentPos_ = null;
		shortageEffect_ = null;
		cmpUnitManager_ = null;
		cmpPlayerManager_ = null;
	}
	
    /// <summary>
    /// 更新
    /// </summary>
	private void Update()
	{
	}

    // ドラッグ時のガイド表示.
    private void SetDragObjVisible( bool _visible )
    {
        // Shows or hides the grid mesh. The guide arrow is started only when showing, aimed at the
        // dragged icon.
        cmpSquares_.SetFieldMeshVisible(_visible);

        if (_visible)
        {
            arrow_.Run(abilityDragItem_.gameObject);
        }
    }

	//--------------------------------------------------------------------------
	// ドラッグ時のコールバック
	//--------------------------------------------------------------------------

	/// <summary>
	/// ドラッグ開始.
	/// </summary>
	/// <param name="_dragIcon">Drag icon.</param>
    public void OnDragStart( CmpAbilityDragItem _dragIcon )
    {
		abilityDragItem_ = _dragIcon;

		// Each entry is an offset pair, read as [i][0] for x and [i][1] for y in OnDragging.
		// areaPos_ gets one slot per offset.
		abilityRange_ = _dragIcon.abilityControl_.GetAbilityRange();
		int size = abilityRange_.Length;
		// A fresh array with every slot null. DeleteColorForAbilityRange loops over this array, so
		// OnDragFinish and OnDragCancel depend on OnDragStart having run first.
		areaPos_ = new SquaresPosition[ size ];
		for( int i=0; i<areaPos_.Length; ++i )
		{
			areaPos_[ i ] = null;
		}

        isDragging_ = true;

		SoundResource.SE_HUNT_TYPE dragSE = SoundResource.SE_HUNT_TYPE.ABILITY_DRAG;

        Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.HuntSE(dragSE), 1.0f);

		SetDragObjVisible( true );
    }

	/// <summary>
	/// ドラッグ中.
	/// </summary>
	/// <param name="_dragIcon">Drag icon.</param>
	/// <param name="_worldPos">World position.</param>
	public void OnDragging( CmpAbilityDragItem _dragIcon, Vector3 _worldPos )
	{
		// Null when the pointer is not over a Map-layer collider; the previous highlight is then
		// left as it was.
		SquaresPosition pos = DragPositionCheck( _worldPos );
		if( pos == null )
		{
			return;
		}

		// Abilities with SELF range show no target highlight.
		if( _dragIcon.abilityControl_.abilityData_.data_.range_ == AbilityRange.SELF )
		{
			return;
		}
		
		if( currentPos_ != null )
		{
			// Skips recoloring while the pointer stays on the same square. currentPos_ is not
			// reset in OnDragStart, so it may still hold the square of the previous drop.
			if( pos.x == currentPos_.x && pos.y == currentPos_.y )
			{
				return;
			}
		}
		
		currentPos_ = pos;
		
		// 前の色をクリア.
		DeleteColorForAbilityRange();
		
		// 新しくアビリティの範囲を色をつける.
		for( int i=0; i<abilityRange_.Length; ++i )
		{
			// Example: with the pointer on (3,2) and an offset of [1,0], square (4,2) is colored.
			int x = currentPos_.x + abilityRange_[ i ][ 0 ];
			int y = currentPos_.y + abilityRange_[ i ][ 1 ];
			
			if( cmpSquares_ )
			{
				// SetSquarePosition fills the slot by ref. Slots that stay null are not colored
				// here and are skipped when clearing.
				cmpSquares_.SetSquarePosition( ref areaPos_[ i ], x, y );
				if( areaPos_[ i ] != null )
				{
					cmpSquares_.SetSquareColor( SquareColorIndex, CmpSquareColorManager.SquareOption.PartyAction, areaPos_[ i ],
	                                                   CmpSquareColorManager.Size.Large, false);
				}
			}
		}
	}

	/// <summary>
	/// ドラックアンドドロップ終了.
	/// </summary>
	/// <param name="_dragIcon">Drag icon.</param>
	/// <param name="_worldPos">World position.</param>
	public void OnDragFinish( CmpAbilityDragItem _dragIcon, Vector3 _worldPos )
	{
		// Removes the highlight first, so every exit path below leaves the grid uncolored.
		DeleteColorForAbilityRange();
		
		// 座標が範囲ないかのチェック.
		SquaresPosition pos = DragPositionCheck( _worldPos );
		// Keeps the drop square, which may be null; UseAbility below reads this value.
		currentPos_ = pos;
		if( pos == null )
		{
			isDragging_ = false;
			CancelAbility();
			return;
		}

		//メニュー等画面表示中の場合かつロングピースした場合はアビリティ解除
		if (HuntingGameManager.instance.isPause)
		{
			isDragging_ = false;
			CancelAbility();
			return;
		}
		
        // ドラック中でなければ弾く.
        if( !isDragging_ )
        {
			CancelAbility();
            return;
        }

		TraceLogUtility.Log( "/////////////OnDragFinish isDragging="+isDragging_ );

		// アビリティの使用可能チェック.
		if( _dragIcon.abilityControl_.CheckAvailableAbility() )
		{
			if( Singleton<UserDataManager>.instance.IsTutorial() )
			{
				// Tutorial gates. At step (10,1) and at (11,4) the drop must land on a square
				// holding an enemy, which advances the tutorial, and any other drop is cancelled.
				// At (11,4) a failed drop also sets the step number back to 3, and at (11,3) every
				// drop is cancelled.
				if( Singleton<UserDataManager>.instance.CompareTutorial( TutorialState.State_10, 1 ) )
				{
					SquareStayInfo stay10 = cmpSquares_.GetSquareInfo( pos );
					if( stay10 != null && stay10.currentUnit_ != null && stay10.currentUnit_.unitType_ == UnitType.Enemy )
					{
						Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
					}
					else
					{
						isDragging_ = false;
						CancelAbility();
						return;
					}
				}
				else if( Singleton<UserDataManager>.instance.CompareTutorial( TutorialState.State_11, 3 ) )
				{
					isDragging_ = false;
					CancelAbility();
					return;
				}
				else if( Singleton<UserDataManager>.instance.CompareTutorial( TutorialState.State_11, 4 ) )
				{
					SquareStayInfo stay11 = cmpSquares_.GetSquareInfo( pos );
					if( stay11 != null && stay11.currentUnit_ != null && stay11.currentUnit_.unitType_ == UnitType.Enemy )
					{
						Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
					}
					else
					{
						isDragging_ = false;
						CancelAbility();
						Singleton<UserDataManager>.instance.tutorial.StateNumber = 3;
						return;
					}
				}
			}

			if( cmpPlayerManager_!=null )
			{
				CmpBattlePartyUnit playerUnit = cmpPlayerManager_.playerUnit_;
				if( playerUnit!=null && playerUnit.buffManager_!=null )
				{
					// A sealed player cannot use any ability, and a silenced player cannot use a
					// magic one. The refusal effect is shown on the drop square.
					if( playerUnit.buffManager_.CheckSealed()
					   ||(_dragIcon.GetAbility().GetIsMagic() && playerUnit.buffManager_.CheckSilence()) )
					{
						isDragging_ = false;
						CancelAbility();

						if( shortageEffect_ )
						{
							SquareStayInfo stay = cmpSquares_.GetSquareInfo( pos );
							if( stay != null )
							{
								shortageEffect_.StartEffect( CmpAbilityShortageEffect.Type.SILENT_SEALED, stay.square_.gameObject.transform.position );
							}
						}

						return;
					}
				}
			}

			UseAbility( currentPos_ );
		    
		}
		else
		{
			// CheckAvailableAbility failed, so the ability is cancelled and the MP/cooldown effect
			// is shown on the drop square.
			CancelAbility();

			if( shortageEffect_ )
			{
				SquareStayInfo stay = cmpSquares_.GetSquareInfo( pos );
				if( stay != null )
				{
					shortageEffect_.StartEffect( CmpAbilityShortageEffect.Type.MP_COOLTIME, stay.square_.gameObject.transform.position );
				}
			}
		}
        // Reached only after a use or the not-usable branch. The early returns above have already
        // hidden the guides through CancelAbility.
        isDragging_ = false;
        SetDragObjVisible( false );
	}

	/// <summary>
	/// 破棄する前の処理.
	/// </summary>
	/// <param name="_dragIcon">Drag icon.</param>
	/// <param name="_isDragging">If set to <c>true</c> is dragging.</param>
	public void OnDragCancel( CmpAbilityDragItem _dragIcon, bool _isDragging )
	{
		// While the drag is still active only the highlight is removed; otherwise the ability is
		// cancelled and the guides hidden.
		if( _isDragging )
		{
			DeleteColorForAbilityRange();
		}
		else
		{
			CancelAbility();

            SetDragObjVisible( false );
        }
	}

	/// <summary>
	/// ドラッグ情報を初期化.
	/// </summary>
	public void DragCancel()
	{
		TraceLogUtility.Log( "/////////////ODragCancel" );
		// Does nothing once no drag is in progress. Otherwise it cancels the ability and also
		// tells the drag root to drop its own drag state.
		if( isDragging_ )
		{
			TraceLogUtility.Log( "/////////////ODragCancel -- "+isDragging_ );
            CancelAbility();

			isDragging_ = false;
			if( dragRoot_ )
			{
				dragRoot_.DragCancel();
			}
		}
	}
	
	/// <summary>
	/// アビリティが使う範囲の色を取り消す.
	/// </summary>
	private void DeleteColorForAbilityRange()
	{
		for( int i=0; i<areaPos_.Length; ++i )
		{
			SquaresPosition pos = areaPos_[ i ];
			if( pos == null )
			{
				continue;
			}

			if( cmpSquares_ )
			{
				cmpSquares_.ClearSquareColor( SquareColorIndex, CmpSquareColorManager.SquareOption.PartyAction, pos );
			}
		}
	}

	/// <summary>
	/// アビリティを取り消し、元の位置に戻す.
	/// </summary>
	private void CancelAbility()
	{
        // Every refusal path in OnDragFinish ends here: the guides are hidden first, then the
        // ability control is told to cancel.
        SetDragObjVisible( false );

		if( abilityDragItem_ != null )
		{
			abilityDragItem_.abilityControl_.CancelAbility();
		}
	}

	/// <summary>
	/// アビリティを使用し、エフェクトを表示.
	/// </summary>
	/// <param name="_pos">Position.</param>
	private void UseAbility( SquaresPosition _pos )
	{
		CmpBattleUnitBase player = cmpUnitManager_.playerUnit_;

		// アビリティ作用範囲のマス情報を取得.
		ArrayList checkArea = cmpSquares_.CheckTargetSquares_GetInfo( _pos, abilityRange_ );

		// 同じマスのプレイヤーが複数取得されない為の配列.
		ArrayList unitMass = new ArrayList();

		PlayerAbility ability = abilityDragItem_.abilityControl_.abilityData_;

		// アビリティがパーティ作用(単体指定など)ならば、丸アイコンを表示する.
		if( ability.data_.range_ != AbilityRange.SELF )
		{
			// One effect object is spawned for each non-null square in the range.
			for( int i=0; i<checkArea.Count; ++i )
			{
				SquareStayInfo stayInfo = (SquareStayInfo)checkArea[ i ];
				if( stayInfo == null )
				{
					continue;
				}

				ArrayList squares = new ArrayList();
				squares.Add( stayInfo );

				ArrayList units = new ArrayList();
				bool isSet = false;
				// unitMass records the units already handed to an effect, so a unit standing on
				// several squares is passed only once; its later squares get an empty units list.
				if( stayInfo.currentUnit_ != null )
				{
					for( int j=0; j<unitMass.Count; ++j )
					{
						CmpBattleUnitBase unit = (CmpBattleUnitBase)unitMass[ j ];

						if( stayInfo.currentUnit_.Equals( unit ) )
						{
							isSet = true;
						}
					}
				}

				// An empty square never matches anything in unitMass, so its null currentUnit_ is
				// added both to unitMass and to units.
				if( !isSet )
				{
					unitMass.Add( stayInfo.currentUnit_ );
					units.Add( stayInfo.currentUnit_ );
				}

				// アビリティエフェクトを複製して、マターリする.
				GameObject effectObj = GameObject.Instantiate( effectPrefab_ ) as GameObject;
				effectObj.transform.parent = abilityEffectArea_.transform;
				CmpPlayerAbilityEffect effect = effectObj.GetComponent< CmpPlayerAbilityEffect >();

				SquareStayInfo stay = (SquareStayInfo)squares[ 0 ];
				// Keeps the prefab's own z so the effect's draw depth is unchanged, and takes x
				// and y from the square's local position.
				float depth = effectObj.transform.localPosition.z;
				Vector3 pos = stay.square_.transform.localPosition;
				pos.z = depth;
				effectObj.transform.localPosition = pos;
				
				effect.Initialize( ability.effectPrefab_, squares, units, ability, player );
				effect.AnimationPlay();
			}

		}
		else
		{
			// アビリティがプレイヤー作用ならば、ダメージ計算に使う.
			checkArea = cmpSquares_.CheckTargetSquares_GetInfo( player.currentPos_, abilityRange_ );

			// Only the first square of the range around the player's own position is used, and
			// units is passed as null.
			SquareStayInfo stayInfo = (SquareStayInfo)checkArea[ 0 ];
			if( stayInfo != null )
			{
				ArrayList squares = new ArrayList();
				squares.Add( stayInfo );

				// アビリティエフェクトを複製して、マターリする.
				GameObject effectObj = GameObject.Instantiate( effectPrefab_ ) as GameObject;
				effectObj.transform.parent = abilityEffectArea_.transform;
				Vector3 pos = stayInfo.square_.transform.localPosition;
				pos.z = effectObj.transform.localPosition.z;
				// Places the effect 0.64 units above the square.
				pos.y = pos.y + 0.64f;
				effectObj.transform.localPosition = pos;

				CmpPlayerAbilityEffect effect = effectObj.GetComponent< CmpPlayerAbilityEffect >();

				effect.Initialize( ability.effectPrefab_, squares, null, ability, player );
				effect.AnimationPlay();
			}
		}

		if( abilityDragItem_ != null )
		{
			// The ability control is notified only after all effects have been spawned.
			abilityDragItem_.abilityControl_.UseAbility();
		}
	}

	/// <summary>
	/// キャンセルチェック.
	/// </summary>
	/// <returns>The cancel check.</returns>
	/// <param name="_pos">Position.</param>
	public bool AbilityCancelCheck( Vector3 _pos )
	{
		// A ray with zero direction only tests colliders at the point itself, so this returns true
		// when any UI-layer collider lies under _pos.
		int layerMask = 1 << LayerMask.NameToLayer( "UI" );
		RaycastHit2D hit = Physics2D.Raycast( _pos, Vector2.zero, 20, layerMask );
		if( hit )
		{
			return ( true );
		}

		return ( false );
	}

	/// <summary>
	/// 範囲チェック.
	/// </summary>
	/// <returns>The position check.</returns>
	/// <param name="_pos">Position.</param>
	public SquaresPosition DragPositionCheck( Vector3 _pos )
	{
		int layerMask = 1 << LayerMask.NameToLayer( "Map" );
		// Same point test on the Map layer. It returns the grid position that cmpSquares_ maps the
		// hit object to, or null when nothing is hit.
		RaycastHit2D hit = Physics2D.Raycast( _pos, Vector2.zero, 20, layerMask );
		if ( hit )
		{
			GameObject hitObj = hit.collider.gameObject;

			SquaresPosition iPos2 = cmpSquares_.getSquarePosition( hitObj );

			return ( iPos2 );
		}

		return ( null );
	}

}
