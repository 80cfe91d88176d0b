/*
 * Shows one ability's name, type, range and power as a debug list row. Tapping the row passes its
 * stored entry to CloseSelector on the "SceneScript" object, so SetData must run first or null is
 * passed.
 */
using UnityEngine;

public class CmpDebugHuntingAbilityLabel : MonoBehaviour
{
	public UILabel text_name_;
	public UILabel text_type_;
	public UILabel text_range_;
	public UILabel text_power_;
	MasterPartyAbilityData master_;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetData( MasterPartyAbilityData _master )
	{
		master_ = _master;

		text_name_.text = master_.name_;
		text_type_.text = master_.type_.ToString ();
		text_range_.text = master_.range_.ToString ();
		text_power_.text = string.Empty + master_.power_;
	}

	public void OnTapBtnSelect()
	{
		GameObject
			.Find ("SceneScript")
			.GetComponent< CmpDebugHuntingAbilityScene >()
			.CloseSelector( master_ );
	}
}
