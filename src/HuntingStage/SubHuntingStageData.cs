/*
 * Builds SubHuntStage objects that join a stage master row with its areas and the player's area
 * status. Each constructor except the parameterless one ends in SetMaster, which maps the master
 * stage type onto STAGE_TYPE. SetMaster also collects every master area whose sgate_id_ matches
 * the stage id and sorts them with Sort_Area. The parameterless constructor instead assembles a
 * fixed dungeon stage from inline JSON. Sort_Stage and Sort_Area both order by descending sort_,
 * and Delete releases the area array.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace HuntingStage
{
	/// ====================================================================================================
	/// <summary>
	/// 狩猟ステージソートクラス
	/// </summary>
	public class Sort_Stage : IComparer<SubHuntStage>
	{
		//===========================================================================
		//
		//	メソッド
		//
		//===========================================================================
		#region メソッド

		//================================================================
		/// <summary>Compare</summary>
		/// <param name=t1>ステージ</param>
		/// <param name=t2>比較対象ステージ</param>
		//================================================================
		public int Compare(SubHuntStage t1, SubHuntStage t2)
		{
			// Returns t2 minus t1, so a higher sort_ comes first. With sort_ 1 and 3, Compare
			// gives 3 - 1 = 2, and the stage with sort_ 1 goes after.
			return t2.sort_ - t1.sort_;
		}
		#endregion
	}

	/// ====================================================================================================
	/// <summary>
	/// 狩猟ステージエリアソートクラス
	/// </summary>
	public class Sort_Area : IComparer<SubHuntArea>
	{
		//===========================================================================
		//
		//	メソッド
		//
		//===========================================================================
		#region メソッド

		//================================================================
		/// <summary>Compare</summary>
		/// <param name=t1>エリア</param>
		/// <param name=t2>比較対象エリア</param>
		//================================================================
		public int Compare(SubHuntArea t1, SubHuntArea t2)
		{
			// Same descending order as Sort_Stage, applied to areas.
			return t2.sort_ - t1.sort_;
		}
		#endregion
	}

	/// ====================================================================================================
	/// <summary>
	/// 画面の情報保存用クラス
	/// </summary>
	[System.Serializable]
	public class SubHuntStage
	{
		//===========================================================================
		//
		//	メンバ変数
		//
		//===========================================================================
		#region メンバ変数
		/// <summary> ID</summary>
		public int id_;
		/// <summary> ソート番号</summary>
		public int sort_;
		/// <summary> ステージタイプ</summary>
		public STAGE_TYPE type_;
		/// <summary> ステージ名</summary>
		public string name_;
		/// <summary> ステージ説明</summary>
		public string description_;
		/// <summary> ステージ画像</summary>
		public string image_;
		/// <summary> ステージステータス</summary>
		public STATUS status_;
		/// <summary> マスターデータ</summary>
		public MasterHuntingStageData master_;
		/// <summary> エリア情報</summary>
		public SubHuntArea[] area_;
		#endregion
		//===========================================================================
		//
		//	メソッド
		//
		//===========================================================================
		#region メソッド
		public SubHuntStage(MasterHuntingStageData _stageMaster, Dictionary<int, API.HuntingAreaData> _areaStatusList)
		{
			SetMaster(_stageMaster, _areaStatusList);
			status_ = STATUS.None;
		}
		public SubHuntStage(API.HuntingStageData _stage, Dictionary<int, API.HuntingAreaData> _areaStatusList)
		{
			API.HuntingStageData stage = _stage;

			Dictionary<int, MasterHuntingStageData> list = MasterHuntingStageData.Load();
			// The stage id must exist in the master, or the indexer throws. status_ is the server
			// value cast to STATUS.
			SetMaster(list[stage.id_], _areaStatusList);
			status_ = ((STATUS)stage.status_);
		}
		public SubHuntStage(int _stageId)
		{
			Dictionary<int, MasterHuntingStageData> list = MasterHuntingStageData.Load();
			if(list.ContainsKey(_stageId) == true)
			{
				// Passing null for the status lookup means SetMaster adds no areas.
				SetMaster(list[_stageId], null);
			}
			status_ = STATUS.None;
		}

		public SubHuntStage()
		{
			// Builds a Dungeon stage with no server data; the stage and its single area come from
			// fixed JSON strings instead of the master tables.
			JsonData json = new JsonData();
			string param = "{";
			param += "\"id\":99999,";
			param += "\"name\":\"挑戦者の洞窟\",";
			param += "\"description\":\"挑戦者\nの\n洞窟\",";
			param += "\"stage_type\":11,";
			param += "\"start_date\":1,";
			param += "\"open\":1,";
			param += "\"image\":\"001\",";
			param += "\"order_num\":1,";
			param += "\"unlock_type\":0";
			param += "}";
			json.Parse(param);
			master_ = new MasterHuntingStageData(json);

			id_ = master_.id_;
			sort_ = master_.sort_;
			// type_ is set directly to Dungeon rather than through SetMaster's mapping.
			type_ = STAGE_TYPE.Dungeon;
			name_ = master_.name_;
			description_ = master_.description_;
			image_ = master_.image_;

			JsonData json2 = new JsonData();
			string param2 = "{";
			param2 += "\"id\":99999,";
			param2 += "\"order_num\":99999,";
			param2 += "\"stage_id_\":99999,";
			param2 += "\"name\":\"通常\",";
			param2 += "\"stamina\":5,";
			param2 += "\"wave\":5,";
			param2 += "\"complete_description\":\"-----\",";
			param2 += "\"unlock_type\":0";
			param2 += "}";
			json2.Parse(param2);
			MasterHuntingAreaData area = new MasterHuntingAreaData(json2);
			// The area goes through SubHuntArea's master constructor, so its status is None and
			// its drops come from the reward table for its id.
			area_ = new SubHuntArea[]{ new SubHuntArea(area){} };
		}
		private void SetMaster(MasterHuntingStageData _stageMaster, Dictionary<int, API.HuntingAreaData> _areaStatusList)
		{
			master_ = _stageMaster;
			id_ = master_.id_;
			sort_ = master_.sort_;
			// Tutorial stages are shown as Story and EndlessDungeon as Dungeon. Every type not
			// listed here, such as the weekday types, is shown as Weekly.
			if(master_.stageType_ == MasterHuntingStageData.StageType.Story)
			{
				type_ = STAGE_TYPE.Story;
			}
			else if(master_.stageType_ == MasterHuntingStageData.StageType.Limited)
			{
				type_ = STAGE_TYPE.Limited;
			}
			else if(master_.stageType_ == MasterHuntingStageData.StageType.Tutorial)
			{
				type_ = STAGE_TYPE.Story;
			}
			else if(master_.stageType_ == MasterHuntingStageData.StageType.EndlessDungeon)
			{
				type_ = STAGE_TYPE.Dungeon;
			}
			else
			{
				type_ = STAGE_TYPE.Weekly;
			}
			name_ = master_.name_;
			description_ = master_.description_;
			image_ = master_.image_;

			ArrayList areaList = new ArrayList();
			Dictionary<int, MasterHuntingAreaData> areaMaster = MasterHuntingAreaData.Load();
			foreach(KeyValuePair<int, MasterHuntingAreaData> area in areaMaster)
			{
				// Only areas whose sgate_id_ equals this stage's id belong to it.
				if(area.Value.sgate_id_ != id_)
				{
					continue;
				}

				int key = area.Value.id_;
				SubHuntArea subArea = null;
				// With a lookup, an area is kept only if it has a status entry or an unlock type
				// of 0; without a lookup, no area is kept.
				if(_areaStatusList != null)
				{
					if(_areaStatusList.ContainsKey(key) == true)
					{
						subArea = new SubHuntArea(_areaStatusList[key]);
					}
					else if(area.Value.unlockType_ == 0)
					{
						subArea = new SubHuntArea(area.Value);
					}
					else
					{
						continue;
					}
					areaList.Add(subArea);
				}
			}
			area_ = CommonUtility.ListToArray<SubHuntArea>(areaList);

			Array.Sort(area_, new Sort_Area());
		}

		/// <summary>
		/// 消去処理
		/// </summary>
		public void Delete()
		{
			if(area_ != null)
			{
				for(int i = 0; i < area_.Length; ++i)
				{
					if(area_[i] == null)
					{
						continue;
					}
					
					area_[i].Delete();
					// Each slot is nulled after Delete and then the array is dropped, so a second
					// Delete call does nothing.
					area_[i] = null;
				}
				area_ = null;
			}
		}
		#endregion
	}
}
