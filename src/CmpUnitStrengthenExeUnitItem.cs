/*
 * When its frame is tapped, plays the select sound and loads the unit selection scene directly,
 * without FadeManager; Start and Update are empty.
 */
using UnityEngine;

public class CmpUnitStrengthenExeUnitItem : MonoBehaviour {
	//================================================================
	// Use this for initialization
	//================================================================

	
	void Start ()
	{
		
	}
	
	
	void Update ()
	{
		
	}


	#region  ボタンタップ
	public void TapMaterialFrame()
	{
		//ボタンタップ音--------
		Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1.0f);
		Application.LoadLevel("UnitStrengthenUnitSelectScene");
	}
	#endregion
}
