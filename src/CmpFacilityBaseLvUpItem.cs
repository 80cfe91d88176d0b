/*
 * One facility name row. SetSmithy turns it into a wider 470 by 50, left-pivoted row with fixed
 * smithy text and the label inset 20 from the left.
 */
using UnityEngine;

public class CmpFacilityBaseLvUpItem : MonoBehaviour 
{
	/// <summary>
	/// ラベル
	/// </summary>
	public UILabel label_;

	/// <summary>
	/// 背景
	/// </summary>
	public UISprite back_;

	public static readonly string PrefabPath = "Prefabs/Facility/BaseLvUpItem";

	/// <summary>
	/// データ設定
	/// </summary>
	public void SetData(string _facilityName)
	{
		label_.text = _facilityName;
	}

	public void SetSmithy()
	{
		label_.text = "鍛冶場(かつ特定条件クリアで建設可能)";
		label_.SetDimensions (470, 50);
		back_.SetDimensions (470, 50);
		label_.pivot = UIWidget.Pivot.Left;
		back_.pivot = UIWidget.Pivot.Left;
		label_.transform.localPosition = new Vector3 (20, 0, 0);
	}
}
