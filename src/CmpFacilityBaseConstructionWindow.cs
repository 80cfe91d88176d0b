/*
 * Fills the base construction window with what the next base level unlocks, then passes the rest
 * to the inherited SetData. SearchFacilityLevelCap groups facility types by the facility level
 * that requires the next base level. SetBaseData adds one scroll item per group, pulls the smithy
 * out into its own special row and repositions the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpFacilityBaseConstructionWindow : CmpFacilityConstructionWindow
{
	public static readonly string PrefabPath_Base = "Prefabs/Facility/BaseConstructionWindow";

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// ウィンドウデータ設定
	/// </summary>
	public void SetBaseData(string _spriteName, bool _construction, CmpFacilityItem _item)
	{
		// Resets the scale to 1 once opening finishes.
		this.openFinishDelegate_ = () => {
			transform.localScale = new Vector3 (1, 1, 1);
		};

		// Keys are facility levels and values are lists of facility types; for a base at level 2
		// this looks for requirements equal to 3.
		Dictionary<int, System.Collections.ArrayList> info = SearchFacilityLevelCap (_item.facilityData.level_ + 1);
		UIGrid grid = windowUISprite_.transform.FindChild ("LevelUpItemScrollView/Scroll View/Grid").GetComponent<UIGrid> ();

		// レベルアップ則を追加
		foreach (int level in info.Keys) {
			bool isSmithy = false;

			// 鍛冶だけ例外
			if (info[level].IndexOf(CmpFacilitySceneMain.FacilityType.Smithy) > -1)
			{
				// Removed from the group's list; a special smithy row is added after the group's
				// row instead. A group left empty still gets its heading row.
				info[level].Remove (CmpFacilitySceneMain.FacilityType.Smithy);
				isSmithy = true;
			}

			GameObject gObject = NGUITools.AddChild (grid.gameObject, Singleton<ResourceLoader>.instance.LoadPrefab (CmpFacilityBaseLvUpScrollItem.PrefabPath));
			CmpFacilityBaseLvUpScrollItem item = gObject.GetComponent<CmpFacilityBaseLvUpScrollItem> ();

			string tileString = "Lv." + level + "にレベルアップできる施設";
			// Level 1 entries are new constructions, so their heading names the base level
			// instead.
			if (level == 1)
			{
				tileString = "拠点Lv." + (_item.facilityData.level_ + 1) + "で建設できる施設";
			}

			item.SetData (tileString, CommonUtility.ListToArray<CmpFacilitySceneMain.FacilityType>(info [level]));

			// 鍛冶だけ例外
			if (isSmithy)
			{
				GameObject gObject2 = NGUITools.AddChild (grid.gameObject, Singleton<ResourceLoader>.instance.LoadPrefab (CmpFacilityBaseLvUpItem.PrefabPath));
				CmpFacilityBaseLvUpItem item2 = gObject2.GetComponent<CmpFacilityBaseLvUpItem> ();
				item2.SetSmithy ();
			}
		}	
		
		grid.Reposition ();

		if( info != null )
		{
			info.Clear();
			info = null;
		}

		SetData (_spriteName, _construction, _item);
	}

	Dictionary<int, System.Collections.ArrayList> SearchFacilityLevelCap(int _nextLv)
	{
		var masterFData = MasterFacilityData.Load ();
		Dictionary<int, System.Collections.ArrayList> facilityList = new Dictionary<int, System.Collections.ArrayList>();
		if (masterFData != null)
		{
			foreach( MasterFacilityData.TYPE type in masterFData.Keys )
			{
				if (masterFData[type] == null)
					continue;

				// ギルドはスキップ
				if( type == MasterFacilityData.TYPE.GUILD )
					continue;

				foreach( int key in masterFData[type].Keys )
				{
					MasterFacilityData data = masterFData[type][key];
					if (data == null)
						continue;

					// Only the first level of a type, in enumeration order, that needs exactly the
					// next base level is counted, since the break ends that type's search.
					if (data.reqHomeLevel_ != _nextLv)
						continue;
				
					if (facilityList.ContainsKey (key) == false) {
						facilityList[key] = new System.Collections.ArrayList();
					}
					facilityList[key].Add (CmpFacilitySceneMain.GetFacilityType( type ) );
					break;
				}
			}
		}
		return facilityList;
	}

}
