/*
 * A touch target that CmpTouchManager registers at depth 90 in Start and removes on destroy. Its
 * handlers do nothing. ChangeTouchDepth detaches it and then attaches it at the new depth.
 */
using UnityEngine;

public class CmpUnitScrollViewWall : CmpTouchManager.CmpTarget {
	
	// Use this for initialization
	void Start () {
		TraceLogUtility.Log( "Attach");
		CmpTouchManager.Attach( this, 90, false);
	}
	
	public void OnDestroy(){
		CmpTouchManager.Detach( this);
	}
	
	public void ChangeTouchDepth( int _depth){
		CmpTouchManager.Detach( this);
		CmpTouchManager.Attach( this, _depth, false);
	}
	
	public override void OnTouchDown( Vector3 _touchPos){
	}
	public override void OnTouchDrag( Vector3 _touchPos){
	}
	public override void OnTouchUp( Vector3 _touchPos){
	}
}
