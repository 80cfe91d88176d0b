using UnityEngine;

/// <summary>
/// Touch callbacks for scroll view items. Each subclass decides the bool result returned for each
/// touch phase.
/// </summary>
public abstract class CmpUnitScrollViewItemDelegate : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public abstract bool OnTouchDown( GameObject _obj, Vector3 _worldPos);
	
	public abstract bool OnTouchDrag( GameObject _obj, Vector3 _worldPos, bool _over);

	public abstract bool OnTouchUp( GameObject _obj, Vector3 _worldPos, bool _over);

	public abstract void OnTouchCancel( GameObject _obj);
}
