/*
 * Confirms an ability fusion before it runs. SetData stores the target item and its material
 * items, fills a scroll grid with copies of the materials that cannot be tapped, shows the gold
 * and food cost, and opens the window. TapFusion runs the scene's _FusionAbility coroutine with
 * the target's id. Only when that coroutine reports success does the window close, ask the scene
 * to show the result window with the stored items, and destroy itself. TapClose closes and
 * destroys the window without fusing.
 */
using UnityEngine;

public class CmpAbilityFusionConfimationWindow : CmpUIWindow
{
	public static readonly string PrefabPath = "Prefabs/AbilityCustom/FusionConfimationWindow";

	private CmpAbilityFusionItem abilityItem_;
	private CmpAbilityFusionItem[] useAbilityItems_;
	
	private void Start()
	{
	}
	
	private void Update()
	{
	}

	public void SetData(CmpAbilityFusionItem _abilityItem, CmpAbilityFusionItem[] _items)
	{
		abilityItem_ = _abilityItem;
		useAbilityItems_ = _items;

		UIGrid grid = windowUISprite_.transform.FindChild ("AbilityScrollBView/Scroll View/Grid").GetComponent<UIGrid> ();

		for (int i = 0; i < _items.Length; i++)
		{
			GameObject obj = 
				NGUITools.AddChild (grid.gameObject, Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/AbilityCustom/FusionAbilityItem"));
			CmpAbilityFusionItem cmp = obj.GetComponent<CmpAbilityFusionItem>();
			// Null open flags make SetData gray the copy (isOpen stays false), so the next line
			// sets it back to white.
			cmp.SetData (_items[i].abilityData, _items[i].sprite_icon_.sprite2D, null, null);
			cmp.ColorChange(0);
			// Turning off the collider stops the copy from taking taps, which would otherwise open
			// the use window from inside this dialog.
			obj.GetComponent<BoxCollider>().enabled = false;
		}
		// Reposition runs once, after every material child has been added, and the scroll view is
		// then reset to its start.
		grid.Reposition();
		windowUISprite_.transform.FindChild ("AbilityScrollBView/Scroll View").GetComponent<UIScrollView>().ResetPosition ();

		// Both costs come from the target ability's master data, not from the materials.
		windowUISprite_.transform.FindChild ("Cost/GoldValue").GetComponent<UILabel> ().text = "" + _abilityItem.abilityData.mixCost_;
		windowUISprite_.transform.FindChild ("Cost/FoodValue").GetComponent<UILabel> ().text = "" + _abilityItem.abilityData.mixCostFood_;

		Open ();
	}

	public void TapFusion()
	{
		CmpAbilityFusionSceneMain cmpMain = GameObject.Find("RootObject/Script").GetComponent<CmpAbilityFusionSceneMain>();
		StartCoroutine (cmpMain._FusionAbility (
			delegate()
			{
				// This delegate is the completion callback that _FusionAbility invokes only on
				// success, so on an error the confirmation window stays open.
				closeFinishDelegate_ = 
				delegate()
				{
					cmpMain.SetDataResutlWindow(abilityItem_, useAbilityItems_);
					Destroy(gameObject);
				};
				Close();
			},
			abilityItem_.abilityData.id_));
	}

	public void TapClose()
	{
		closeFinishDelegate_ = 
			delegate()
		{
						Destroy(gameObject);
				};
		Close();
	}
}
