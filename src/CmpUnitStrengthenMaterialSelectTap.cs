/*
 * Touch handler for the material list: when a touch ends with _over false, it passes the touched
 * object's CmpMaterialItem to the scene's SetSelectMaterial.
 */
using UnityEngine;

public class CmpUnitStrengthenMaterialSelectTap : MonoBehaviour, CmpMaterialDelegate {
	public void OnTouchDown(GameObject _obj, Vector3 _worldPos) {	
		
	}
	
	public void OnTouchDrag(GameObject _obj, Vector3 _worldPos) {
		
	}
	
	public void OnTouchUp(GameObject _obj, Vector3 _worldPos, bool _over) {
		if(!_over) {
			this.GetComponent<CmpUnitStrengthenMaterialSelectSceneMain>().SetSelectMaterial(_obj.GetComponent<CmpMaterialItem>());
		}
	}
}
