/*
 * Fills one use-count row as either a text label or a sprite icon, each paired with a value label,
 * and hides the other layout.
 */
using UnityEngine;

public class CmpFacilityUseNumItem : MonoBehaviour {

	public static readonly string PrefabPath = "Prefabs/Facility/UseNumItem";

	public GameObject textType_;
	public GameObject iconType_;

	public void SetTextType(string _itemName, string _value)
	{
		textType_.transform.FindChild("Item").GetComponent<UILabel>().text = _itemName;
		textType_.transform.FindChild("Value").GetComponent<UILabel>().text = _value;
		// Neither method activates its own layout object, so its active state comes from the
		// prefab.
		iconType_.SetActive(false);
	}

	public void SetIconType(string _iconName, string _value)
	{
		iconType_.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = _iconName;
		iconType_.transform.FindChild("Value").GetComponent<UILabel>().text = _value;
		textType_.SetActive(false);
	}
}
