/*
 * Loads endless-dungeon floor layouts from a bundled JSON resource into a static dictionary keyed
 * by id, built once by Load and rebuilt by ReLoad. Each floor parses its camera and area sizes
 * from "x,y" strings and builds one EnemyPopTable per GroupRank value from the shared
 * enemy_pop_area object. GetRandomFloorData and GetSaveDataForFloorData read that static
 * dictionary directly, so Load must have run before them. IntToGroupRank maps integer ranks from
 * master data onto GroupRank, falling back to rank_f.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EndlessDungeon
{
	/// <summary>
	/// 無限迷宮の地形管理.
	/// </summary>
	public class EndlessDungeonFloor
	{
		/// <summary> ログのタグ. </summary>
		private static readonly string LogTag = "EndlessDungeonFloor#"; 
		/// <summary> 無限迷宮マスターデータ </summary>
		private static Dictionary<int, EndlessDungeonFloor> master_;
		/// <summary> ID </summary>
		public int id_;
		/// <summary> カメラ位置 </summary>
		public Position cameraPos_;
		/// <summary> 歩ける広さ </summary> 
		public Position areaPos_;
		/// <summary> 地形の種類 </summary>
		public int areaType_;
		/// <summary> ランク別敵配置テーブル. </summary>
		public Dictionary<GroupRank,EnemyPopTable> list_;

		/// <summary>
		/// 無限迷宮データ読み込み処理.
		/// </summary>
		public static Dictionary<int, EndlessDungeonFloor> Load()
		{
			// Built once; later calls return the same dictionary without reading the resource
			// again.
			if(master_ == null)
			{
				master_ = new Dictionary<int, EndlessDungeonFloor>();

				JsonData outJson = new JsonData();
				outJson.ParseResource("DataBase/EndlessDungeon/EndlessDungeonEnemyPopTable");
				// If the root key is missing, the cache stays an empty dictionary rather than
				// null, so later calls do not retry the read.
				if(outJson.IsKey("endless_dungeon_enemy_pop_table"))
				{
					JsonData[] master = outJson.GetJsonArray("endless_dungeon_enemy_pop_table");
					foreach(JsonData v in master)
					{
						EndlessDungeonFloor param = new EndlessDungeonFloor(v);
						// Dictionary.Add throws on a duplicate id, so each row's id must be unique
						// in the resource.
						master_.Add(param.id_ , param);
					}
				}
			}
			return master_;
		}

		/// <summary>
		/// 無限迷宮データ再読み込み処理.
		/// </summary>
		public static Dictionary<int, EndlessDungeonFloor> ReLoad()
		{
			if(master_ != null)
			{
				// Clear empties the dictionary object itself, so a caller still holding the result
				// of an earlier Load sees it become empty before the new one is built.
				master_.Clear();
				master_ = null;
			}
			return Load();
		}

		////////////////////////////////////////////
		/// <summary>
		/// コンストラクタ
		/// </summary>
		////////////////////////////////////////////
		public EndlessDungeonFloor(JsonData _json)
		{
			// Fields whose key is missing keep their defaults: 0 for the numbers and null for the
			// two positions.
			if(_json.IsKey("id"))
			{
				id_ = _json.GetInt("id");
			}

			if(_json.IsKey("camera"))
			{
				string cameraStr = _json.GetString("camera");
				if(!string.IsNullOrEmpty(cameraStr))
				{
					string[] cameraSp = cameraStr.Split(',');
					// Only a string with exactly one comma is used; otherwise cameraPos_ stays
					// null. For example "5,3" gives x 5 and y 3, while "a,3" gives the fallback x
					// 7 and y 3 and writes a log line.
					if(cameraSp != null && cameraSp.Length == 2)
					{
						cameraPos_ = new Position();

						if(int.TryParse(cameraSp[0] ,out cameraPos_.x_ ) == false)
						{
							cameraPos_.x_ = 7;
							TraceLogUtility.Log(LogTag + " camera pos int TryParse Error. " + cameraSp[0]);
						}
						if(int.TryParse(cameraSp[1] ,out cameraPos_.y_ ) == false)
						{
							cameraPos_.y_ = 4;
							TraceLogUtility.Log(LogTag + " camera pos int TryParse Error. " + cameraSp[1]);
						}
					}
				}
			}
			if(_json.IsKey("area"))
			{
				string areaStr = _json.GetString("area");
				if(!string.IsNullOrEmpty(areaStr))
				{
					string[] areaSp = areaStr.Split(',');
					if(areaSp != null && areaSp.Length == 2)
					{
						// Same rules as the camera: exactly two parts, with fallback 7 for x and 4
						// for y when a part is not an integer.
						areaPos_ = new Position();

						if(int.TryParse(areaSp[0] ,out areaPos_.x_ ) == false)
						{
							areaPos_.x_ = 7;
							TraceLogUtility.Log(LogTag + " area pos int TryParse Error. " + areaSp[0]);
						}
						if(int.TryParse(areaSp[1] ,out areaPos_.y_ ) == false)
						{
							areaPos_.y_ = 4;
							TraceLogUtility.Log(LogTag + " area pos int TryParse Error. " + areaSp[1]);
						}
					}
				}
			}
			if(_json.IsKey("area_type"))
			{
				areaType_ = _json.GetInt("area_type");
			}

			// Created before the key check, so list_ is never null, only empty when the floor has
			// no enemy_pop_area.
			list_ = new Dictionary<GroupRank, EnemyPopTable>();

			if(_json.IsKey("enemy_pop_area"))
			{
				JsonData popAreaJson = _json.GetJson("enemy_pop_area");
				if(popAreaJson != null)
				{
					// Every GroupRank value gets a table built from the same JSON object, and each
					// table picks its own key by rank name.
					foreach (GroupRank rank  in Enum.GetValues(typeof(GroupRank)))
					{
						EnemyPopTable popTable = new EnemyPopTable(rank ,popAreaJson);
						list_.Add(rank, popTable);
					}
				}
			}
		}
		//////////////////////共通/////////////////////////

		/// <summary>
		/// 座標クラス
		/// </summary>
		public class Position
		{
			/// <summary> x </summary>
			public int x_;
			/// <summary> y </summary>
			public int y_;
			
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public Position(){}
		};

		/// <summary>
		/// 整数を無限迷宮敵大物ランクに変換.
		/// </summary>
		public static GroupRank IntToGroupRank(int _rank)
		{
			// Values outside 0 to the MasterGroupRank length minus one skip the switch. For
			// example, -1 or a value equal to that length returns rank_f.
			if(0 <= _rank && _rank < CommonUtility.GetEnumLength<MasterGroupRank>())
			{
				MasterGroupRank popMasterRank = (MasterGroupRank)_rank;
				switch(popMasterRank)
				{
				case MasterGroupRank.boss:
					return GroupRank.boss;
				case MasterGroupRank.unique:
					return GroupRank.unique;
				case MasterGroupRank.rank_s:
					return GroupRank.rank_s;
				case MasterGroupRank.rank_a:
					return GroupRank.rank_a;
				case MasterGroupRank.rank_b:
					return GroupRank.rank_b;
				case MasterGroupRank.rank_c:
					return GroupRank.rank_c;
				case MasterGroupRank.rank_d:
					return GroupRank.rank_d;
				case MasterGroupRank.rank_e:
					return GroupRank.rank_e;
				case MasterGroupRank.rank_f:
					return GroupRank.rank_f;
				}
			}
			return GroupRank.rank_f;
		}

		/// <summary>
		/// ランダムな地形データの取得.
		/// </summary>
		public static EndlessDungeonFloor GetRandomFloorData()
		{
			EndlessDungeonFloor floor= null;
			// Keys are copied into an array so one can be picked by index. master_ must be loaded
			// and hold at least one entry.
			int[] masterArray = new int[master_.Keys.Count];
			master_.Keys.CopyTo(masterArray, 0);
			int floorDataCount = masterArray.Length;
			// Unity's integer Random.Range excludes the maximum, so with 4 floors the index runs
			// from 0 to 3.
			int index = masterArray[UnityEngine.Random.Range(0,floorDataCount)];
			// The key came from master_ itself, so this lookup finds it.
			if(master_.ContainsKey(index))
			{
				floor = master_[index];
			}
			return floor;
		}

		/// <summary>
		/// セーブデータの取得.
		/// </summary>
		/// <param name="_groupId">_group identifier.</param>
		public static EndlessDungeonFloor GetSaveDataForFloorData(int _groupId)
		{
			EndlessDungeonFloor putData = null;
			// Returns null when Load has not run or the id is unknown; it does not load on demand.
			if(master_ != null)
			{
				if(master_.ContainsKey(_groupId))
				{
					putData = master_[_groupId];
				}
			}
			return putData;
		}
	}
}
