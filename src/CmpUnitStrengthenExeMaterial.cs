/*
 * Loads the unit selection scene when the material frame is tapped; Start and Update do nothing.
 */
using UnityEngine;

/// <summary>
/// ユニット強化に使う素材アイテムを管理するスクリプト.
/// </summary>
public class CmpUnitStrengthenExeMaterial : MonoBehaviour
{
	#region user_code
	void Start ()
	{
	
	}

	void Update ()
	{
	
	}
	
	/// <summary>
	/// 素材フレームタップ.
	/// </summary>
	public void TapMaterialFrame()
	{
		Application.LoadLevel("UnitStrengthenUnitSelectScene");
	}
	#endregion user_code
}
