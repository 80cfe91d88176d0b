/*
 * Switches which detail every ability list item shows. OnTap advances the mode in a fixed cycle:
 * Name, Category, Attribute, Mp, CoolTime, then back to Name. Change pushes the mode to each
 * CmpAbilityListItem under scrollView_ and updates the indicator sprite to match.
 */
using System;
using UnityEngine;

public class CmpAbilityScrollViewChange : MonoBehaviour
{
	public enum Mode
	{
		Name,
		Category,
		Attribute,
		Mp,
		CoolTime
	}

	public GameObject scrollView_;

	public UISprite sprite_current_;

	/// <summary>
	/// Kept so the list can apply it again to newly built items.
	/// </summary>
	public Mode currentMode_;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void OnTap()
	{
		Mode cMode = Mode.Name;
		switch (currentMode_)
		{
		case Mode.Name:
			cMode = Mode.Category;
			break;
		case Mode.Category:
			cMode = Mode.Attribute;
			break;
		case Mode.Attribute:
			cMode = Mode.Mp;
			break;
		case Mode.Mp:
			cMode = Mode.CoolTime;
			break;
		case Mode.CoolTime:
			cMode = Mode.Name;
			break;
		}
		Change(cMode);
	}

	public void Change(Mode _mode)
	{
		currentMode_ = _mode;
		CmpAbilityListItem[] componentsInChildren = scrollView_.GetComponentsInChildren<CmpAbilityListItem>();
		foreach (CmpAbilityListItem cmpAbilityListItem in componentsInChildren)
		{
			cmpAbilityListItem.Change(currentMode_);
		}
		string text = "ab_category_";
		switch (currentMode_)
		{
		case Mode.Name:
			sprite_current_.spriteName = text + "name";
			break;
		case Mode.Category:
			sprite_current_.spriteName = text + "category";
			break;
		case Mode.Attribute:
			sprite_current_.spriteName = text + "attribute";
			break;
		case Mode.Mp:
			sprite_current_.spriteName = text + "mp";
			break;
		case Mode.CoolTime:
			sprite_current_.spriteName = text + "cooltime";
			break;
		}
		// Resizes the indicator to the new sprite's own pixel size.
		sprite_current_.MakePixelPerfect();
	}
}
