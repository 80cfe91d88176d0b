using UnityEngine;


/// <summary>
/// 装備品のドラッグ＆ドロップの親
/// </summary>
public abstract class CmpFitmentDelegate : MonoBehaviour
{

	/// <summary>
	/// Implementers get the touched object and its world-space position for each phase.
	/// </summary>
	public abstract void OnTouchDown ( GameObject _obj, Vector3 _worldPos );
	public abstract void OnTouchDrag ( GameObject _obj, Vector3 _worldPos );
	public abstract void OnTouchUp ( GameObject _obj, Vector3 _worldPos, bool _over );

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
