/*
 * Holds one ability slot on a debug screen. Tapping the slot asks the "SceneScript" object to open
 * its selector for this slot, SetAbility and RemoveData fill or clear the slot, and GetAbility
 * returns the held entry.
 */
using UnityEngine;

public class CmpDebugHuntingAbilityEditor : MonoBehaviour
{
	public UILabel text_ability_;
	public UILabel text_no_;
	MasterPartyAbilityData current_;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnTapButton_Ability()
	{
		GameObject
			.Find ("SceneScript")
			.GetComponent< CmpDebugHuntingAbilityScene >()
			.OpenSelector( this );
	}

	public void OnTapButton_Remove()
	{
		RemoveData ();
	}

	public void OnSubmit_Lv()
	{
	}

	public void RemoveData()
	{
		text_ability_.text = "-";
		// After clearing, GetAbility returns null and the label shows "-".
		current_ = null;
	}

	public void SetAbility( MasterPartyAbilityData _data )
	{
		text_ability_.text = _data.name_;
		current_ = _data;
	}

	public void SetNo( int _no )
	{
		text_no_.text = string.Empty + _no;
	}
	public MasterPartyAbilityData GetAbility()
	{
		return current_;
	}
}
