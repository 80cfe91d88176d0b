/*
 * Awake places topWall_ at the top edge of the scroll panel and bottomWall_ at its bottom edge,
 * both as wide as the panel. The heights use integer math. For example, a panel at y 40 with
 * height 500 gives top (720-40-500)/2 = 90 and bottom (720+40-500)/2+50 = 180. SetWallDepth passes
 * a touch depth to each wall's CmpUnitScrollViewWall, which each assigned wall must carry.
 */
using UnityEngine;

public class CmpUnitScrollViewWallParent : MonoBehaviour {
	public UIPanel scrollView_;
	public UIWidget bottomWall_;
	public UIWidget topWall_;
	void Awake () {
		if( scrollView_ != null){
			Vector2 size = scrollView_.GetViewSize();
			Vector3 pos = scrollView_.transform.localPosition;
			if( topWall_ != null){
				topWall_.transform.localPosition = new Vector3( pos.x, pos.y + size.y/2f, 0);
				topWall_.SetDimensions( (int)size.x, (720-(int)pos.y - (int)size.y)/2);
			}
			if( bottomWall_ != null){
				bottomWall_.transform.localPosition = new Vector3( pos.x, pos.y + ( -(size.y/2f)), 0);
				bottomWall_.SetDimensions( (int)size.x, ((720+(int)pos.y - (int)size.y)/2) + 50);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetWallDepth( int _depth){
		if( topWall_ != null){
			topWall_.GetComponent<CmpUnitScrollViewWall>().ChangeTouchDepth( _depth);
		}
		if( bottomWall_ != null){
			bottomWall_.GetComponent<CmpUnitScrollViewWall>().ChangeTouchDepth( _depth);
		}
	}
	
}
