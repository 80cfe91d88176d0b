/*
 * Loads the hunting scenario group table once into a static map from group id to group name;
 * ReloadHuntScenarioGroup empties that map and reads the table again.
 */
using System.Collections.Generic;

// ハンティングシナリオグループを読み込むための処理
public class MasterScenario
{
	public enum HuntMasterParam
	{
		id,
		name,
	}
	
	public static Dictionary<int, string> huntScenarioGroupList_ = null;
	
	public MasterScenario ()
	{
		
	}
	
	/* マスタロード */
	public static Dictionary<int, string> LoadHuntScenarioGroup ()
	{
		if (huntScenarioGroupList_ == null) {
			huntScenarioGroupList_ = new Dictionary<int, string> ();
			
			List<ContentValues> values = MasterAccess.SelectTableAll (MasterAccess.TABLE_NAME_hunt_scenario_group);
			
			for (int i = 0; i< values.Count; ++i) {
				// Columns are unboxed directly, and a repeated id keeps the last name read.
				int id = (int)values [i].Values [HuntMasterParam.id.ToString ()];
				string name = (string)values [i].Values [HuntMasterParam.name.ToString ()];
				
				huntScenarioGroupList_ [id] = name;
			}
		}
		
		return huntScenarioGroupList_;
	}
	
	/* リロード */
	public static Dictionary<int, string> ReloadHuntScenarioGroup ()
	{
		if (huntScenarioGroupList_ != null) {
			huntScenarioGroupList_.Clear ();
		}
		
		huntScenarioGroupList_ = null;
		
		return LoadHuntScenarioGroup ();
	}
}
