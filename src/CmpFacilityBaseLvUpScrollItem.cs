/*
 * One group row in the base level-up list. SetData sets the heading, adds a
 * CmpFacilityBaseLvUpItem child with the display name for each facility type, then repositions the
 * grid so the children are laid out.
 */
using UnityEngine;

public class CmpFacilityBaseLvUpScrollItem : MonoBehaviour 
{
	public static readonly string PrefabPath = "Prefabs/Facility/BaseLvUpScrollItem";

	/// <summary>
	/// データ設定
	/// </summary>
	public void SetData(string _text, CmpFacilitySceneMain.FacilityType[] _facilityTypes)
	{
		transform.FindChild ("Text").GetComponent<UILabel>().text = _text;

		UIGrid grid = transform.FindChild ("Grid").GetComponent<UIGrid> ();
		for (int i = 0; i < _facilityTypes.Length; i++) {
			GameObject gObject = NGUITools.AddChild (grid.gameObject, Singleton<ResourceLoader>.instance.LoadPrefab (CmpFacilityBaseLvUpItem.PrefabPath));
			CmpFacilityBaseLvUpItem item = gObject.GetComponent<CmpFacilityBaseLvUpItem> ();
			item.SetData (CmpFacilitySceneMain.GetFacilityName(_facilityTypes [i]));
		}
		grid.Reposition ();
	}
}
