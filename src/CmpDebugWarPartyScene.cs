/*
 * Editor for a debug party of non-player units, stored as JSON under the SaveData key held in the
 * static partyLabel_, which the caller sets before loading. _Start builds one CmpDebugWarPartyUnit
 * row per non-player unit with its saved count. _Update totals the counts into a label every
 * frame. Submit turns the rows back into JSON and saves them, while Back and Cancel leave without
 * saving.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// デバッグ:ロストバトルパーティシーン.
/// </summary>
public class CmpDebugWarPartyScene : CmpBaseScene
{
	/// <summary>
	/// スクロールビュー.
	/// </summary>
	public GameObject scrollView_;
	/// <summary>
	/// 最初のユニット生成位置.
	/// </summary>
	public GameObject unitBasePosition_;
	/// <summary>
	/// ボトムビュー.
	/// </summary>
	public GameObject bottomView_;
	/// <summary>
	/// 部隊数ラベル.
	/// </summary>
	public UILabel partyNum_;
	/// <summary>
	/// パーティユニット配列.
	/// </summary>
	CmpDebugWarPartyUnit[] unit_;

	/// <summary>
	/// 部隊ラベル.
	/// </summary>
	public static SaveData.SD_STR partyLabel_ = SaveData.SD_STR.debug_war_party;

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void _Start()
	{
		Dictionary<int, MasterUnitData> units_data = MasterUnitData.Load();
		
		// Falls back to the bundled default JSON text when nothing is saved under the key.
		string jsonstr = SaveDataManager.GetInstance().Get(partyLabel_,
		                                                  GetDefaultData());
		JsonData json = new JsonData();
		json.Parse(jsonstr);

		
		GameObject bodyPrefab = (GameObject)Resources.Load("Prefabs/Debug/DebugWarUnitLabel");
		// Sized from the unit count minus one, then trimmed by Array.Resize to the number of rows
		// actually filled.
		unit_ = new CmpDebugWarPartyUnit[units_data.Count - 1];
		int i = 0;
		foreach(MasterUnitData data_ in units_data.Values){
			if(!data_.IsPlayer()){
				GameObject object_ = NGUITools.AddChild(scrollView_, bodyPrefab);
				Vector3 pos = unitBasePosition_.transform.localPosition;
				// Rows step down 130 units each: with a base y of 0, rows sit at 0, -130 and -260.
				pos.y -= 130 * i;
				object_.transform.localPosition = pos;
				unit_[i] = object_.GetComponent<CmpDebugWarPartyUnit>();
				// The saved JSON maps each unit id, written as a string key, to a count.
				unit_[i].SetUnitData(data_, json.GetInt(""+data_.id_));
				i++;
			}
		}
		System.Array.Resize(ref unit_, i);
		
		Vector3 bottomPos = this.bottomView_.transform.localPosition;
		// Places the bottom view one row below the last: three rows with a base y of 0 put it at
		// -390.
		bottomPos.y = unitBasePosition_.transform.localPosition.y - unit_.Length*130;
		bottomView_.transform.localPosition = bottomPos;
	}
	
	/// <summary>
	/// 更新処理.
	/// </summary>
	public override void _Update()
	{
		int num = 0;
		foreach(CmpDebugWarPartyUnit unit in unit_){
			num += unit.count_;
		}
		partyNum_.text = "合計　" + num + " 体";
	}
	
	/// <summary>
	/// 処理開始.
	/// </summary>
	public override void _Awake()
	{
	}
	
	/// <summary>
	/// 終了処理.
	/// </summary>
	public override void _OnDestroy()
	{
	}
	
	/// <summary>
	/// 戻るボタンをタップした.
	/// </summary>
	public void OnTapBtnBack()
	{
		Application.LoadLevel("DebugScene");
	}
	
	/// <summary>
	/// キャンセルボタンをタップした.
	/// </summary>
	public void OnTapBtnCancel()
	{
		Application.LoadLevel("DebugScene");
	}
	
	/// <summary>
	/// 決定ボタンをタップした.
	/// </summary>
	public void OnTapBtnSubmit()
	{
		string json = "{";
		foreach(CmpDebugWarPartyUnit unit in unit_){
			// The string is longer than "{" only once an entry exists, so a comma goes before
			// every entry but the first. Ids 5 and 7 with counts 2 and 0 give {"5":2,"7":0}.
			if(json.Length > 1){
				json += ",";
			}
			json += "\"" + unit.id_ + "\":" + unit.count_;
		}
		json += "}";
		
		SaveDataManager.GetInstance().Set(partyLabel_, json);
		Application.LoadLevel("DebugScene");
	}
	
	/// <summary>
	/// デバッグ初期値を取得する.
	/// </summary>
	/// <returns>The default data.</returns>
	public static string GetDefaultData()
	{
		TextAsset text = (TextAsset)Resources.Load ("DataBase/debug_warparty_default");		
		return text.text;
	}
}
