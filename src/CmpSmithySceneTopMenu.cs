/*
 * Top menu of the smithy scene: each button handler switches the linked CmpSmithyScene to one draw
 * type (equipment create or sell, material sell or scrap), and OnDestroy drops the scene
 * reference.
 */
using UnityEngine;

public class CmpSmithySceneTopMenu : MonoBehaviour {
	public CmpSmithyScene scene_;
	
	void Awake () {
	}
	
	void Start () {
	}
	
	void Update () {
	}

	void OnDestroy () {
		scene_ = null;
	}

	public void OnClickButtonEquipCreate () {
		scene_.ChangeDrawType(CmpSmithyScene.DrawType.EquipCreate);
	}
	public void OnClickButtonEquipSell () {
		scene_.ChangeDrawType(CmpSmithyScene.DrawType.EquipSell);
	}
	public void OnClickButtonMaterialSell () {
		scene_.ChangeDrawType(CmpSmithyScene.DrawType.MaterialSell);
	}
	public void OnClickButtonMaterialScrap () {
		scene_.ChangeDrawType(CmpSmithyScene.DrawType.MaterialScrap);
	}
}
