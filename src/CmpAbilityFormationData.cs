/*
 * Creates ten ability cells as children in two rows of five and fills cell n from element n of the
 * ability array. Cells with no matching element are shown as empty.
 */
using UnityEngine;

public class CmpAbilityFormationData : MonoBehaviour {

	public GameObject ability_prefab;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetAbilityFormationData(AllInOnePartyAbilityData[] _abilityData, SpriteAsset _abilityIconAssets){

		// Each call adds ten new children, and none are removed here.
		for (int abilityPanelNum = 0; abilityPanelNum < 10; ++abilityPanelNum) {
			GameObject ability = NGUITools.AddChild( this.gameObject, ability_prefab ) ;
			ability.name = "AbilityData" + abilityPanelNum;

			// The column is the index mod 5 and the row comes from integer division. For index 7,
			// x = -350 + 2*175 = 0 and y = 65 - 1*150 = -85.
			Vector3 position = new Vector3( -350.0f + (((abilityPanelNum < 5) ? abilityPanelNum : abilityPanelNum - 5 ) * 175.0f),
											 65.0f - (abilityPanelNum / 5 * 150.0f),
											 0.0f );
			ability.transform.localPosition = position;

			if (_abilityData != null) {
				// A null array, an array shorter than ten, or a null element all give an empty
				// cell. Filled cells need a non-null master_, whose icon_img_ selects the sprite.
				if (_abilityData.Length > abilityPanelNum && _abilityData[abilityPanelNum] != null) {
					ability.GetComponent<CmpAbilityData> ().SetData (_abilityData [abilityPanelNum], _abilityIconAssets.GetSprite (_abilityData [abilityPanelNum].master_.icon_img_));
				} else {
					ability.GetComponent<CmpAbilityData> ().SetNullData ();
				}
			} else {
				ability.GetComponent<CmpAbilityData> ().SetNullData ();
			}
		}
	}

}
