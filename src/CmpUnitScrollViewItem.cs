/*
 * Base class for scroll-view items. Start caches the nearest CmpUnitScrollViewItemDelegate, found
 * on this object or a parent, for subclasses to use.
 */
using UnityEngine;

public abstract class CmpUnitScrollViewItem : MonoBehaviour {
	protected CmpUnitScrollViewItemDelegate delegate_;
	// Use this for initialization
	void Start () {
		delegate_ = GetComponentInParent<CmpUnitScrollViewItemDelegate>();
	}
	
	public void OnDestroy () {
	
	}
}
