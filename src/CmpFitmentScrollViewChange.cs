/*
 * Switches the equipment list between a name display and a rarity display, passing the mode to
 * every item under the scroll view and showing the matching category sprite on the button.
 */
using UnityEngine;

public class CmpFitmentScrollViewChange : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnTap()
	{
		// Each tap flips between Name and Rarity.
		Mode next = Mode.Name;
		switch(currentMode_)
		{
		case Mode.Name:
			next = Mode.Rarity;
			break;
		case Mode.Rarity:
			next = Mode.Name;
			break;
		}

		Change(next);
	}

	public void Change(Mode _mode)
	{
		currentMode_ = _mode;
		CmpAbilityLearningFitmentItem[] items = scrollView_.GetComponentsInChildren<CmpAbilityLearningFitmentItem>();
		
		foreach (CmpAbilityLearningFitmentItem item in items)
		{
			item.Change(currentMode_);
		}

		string sprite = "ab_category_";
		switch (currentMode_)
		{
		case Mode.Name:
			sprite += "name";
			break;
		case Mode.Rarity:
			sprite += "grade";
			break;
		}
		sprite_current_.spriteName = sprite;
		// Resizes the sprite to the new image's own size.
		sprite_current_.MakePixelPerfect();
	}

	public enum Mode
	{		
		Name,
		Rarity,
	}

	public GameObject scrollView_;
	public UISprite sprite_current_;

	/// <summary>
	/// Not serialized, so each run starts at Name, the enum's first value, until Change sets it.
	/// </summary>
	[System.NonSerialized]
	public Mode currentMode_;
}
