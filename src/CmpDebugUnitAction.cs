/*
 * Handles touches and the setup order for the unit test scene. It registers with CmpTouchManager,
 * and once the scene reaches Idle it sets up the battle units and player manager, then moves the
 * scene to Wait. The debug start button sets Start, and the next Update starts units and player,
 * then sets Play. A tap on a map square selects a party unit or requests a move within the party
 * area.
 */
using UnityEngine;
using Battle;

public class CmpDebugUnitAction : CmpTouchManager.CmpTarget {
	public CmpDebugHuntingUnitTestScene scene_;
	public CmpSquares cmpSquares_;
	public CmpBattleUnitManager unitManager_;
    public CmpBattlePartyUnit playerUnit_;
    public CmpPlayerManager playerManager_;

	// ====================================== monobehaviour
    private void Awake(){

    }
	private void Start(){
		CmpTouchManager.Attach( this );
		CmpTouchManager.SetTouchable( true );
	}
	private void Update(){
		switch( scene_.state_ ){
		case CmpDebugHuntingUnitTestScene.State.Idle:
			// The squares are given to the unit manager before Init, the party is set up and
			// placed before the enemies, and the player manager is initialised with the finished
			// unit manager.
			unitManager_.SetSquares( cmpSquares_ );
			unitManager_.Init(null,null);
			unitManager_.InitPartySetting();
			unitManager_.SettingPartyUnitPosition();
			unitManager_.InitEnemySetting();
            playerManager_.Initialize(unitManager_);
            playerManager_.SettingAbilitySlot(null);
			// Moving to Wait stops this setup from running again on the next frame.
			scene_.state_ = CmpDebugHuntingUnitTestScene.State.Wait;
			break;
		case CmpDebugHuntingUnitTestScene.State.Start:
            unitManager_.SetStart();
            playerManager_.SetStart();
            scene_.state_ = CmpDebugHuntingUnitTestScene.State.Play;
			break;
		}
	}

	// ====================================== event
	public void OnDebugStartButton(){
		scene_.state_ = CmpDebugHuntingUnitTestScene.State.Start;
	}

	public override void OnTouchDown( Vector3 _touchPos ) {
		// Only colliders on the "Map" layer are tested. A zero direction makes this a point check
		// at the touch position.
		int mask = 1 << LayerMask.NameToLayer("Map");
		RaycastHit2D hit = Physics2D.Raycast( _touchPos, Vector2.zero, 20.0f, mask );
		if( hit ){
			GameObject target = hit.collider.gameObject;
			SquaresPosition tgt_squarePos = cmpSquares_.getSquarePosition( target );

			bool inPartyArea = unitManager_.CheckInPartyArea( tgt_squarePos );
			if( inPartyArea ){
				// With no unit selected, a tap selects a party unit standing on that square. With
				// a unit selected, a tap requests a move to the square.
				if( !unitManager_.IsUnitSelect() ){
					CmpBattleUnitBase cmpStayUnit = unitManager_.CheckStayUnit( tgt_squarePos );
					if( cmpStayUnit && cmpStayUnit.unitType_ == CmpBattleUnitBase.UnitType.Party ){
						unitManager_.SelectMovePartyUnit( (CmpBattlePartyUnit)cmpStayUnit );
					}
				}else{
					unitManager_.RequestMovePosition( tgt_squarePos );
				}
			}else{
				// A tap outside the party area cancels the current selection.
				unitManager_.SelectCancel();
			}
		}
	}
	
	public override void OnTouchDrag( Vector3 _touchPos ) {
	}
	
	public override void OnTouchUp( Vector3 _touchPos ) {
	}
	// ====================================== local
}
