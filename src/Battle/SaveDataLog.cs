/*
 * Restores a saved stage snapshot from a JSON string. Parse fills the public fields with the enemy
 * list, elapsed time, wave and floor indices, passive and drop strings and enemy score. Each enemy
 * is a colon-separated text record. ConvertText writes that record from a live enemy unit and
 * EnemyPase reads one back, so the two formats must stay in step. Clear drops the enemy array.
 */
using System;

namespace Battle {
	
	/// <summary>
	/// ステージデータログ
	/// </summary>
	public class SaveDataLog {
		
		public ParserHuntingStage.Enemy[] enemyList_;
		public float time_;	
		public int waveIndex_;
		public string passiveData_;
		public string dropData_;
		public int floorIndex_;
		public int enemyScore_;
		
		public SaveDataLog(){}
		
		public void Parse(string _str){
			JsonData jd = new JsonData();
			jd.Parse(_str);
			
			string[] enemyStr = jd.GetStringArray("enemy");
			if(enemyStr != null){
				enemyList_ = new ParserHuntingStage.Enemy[enemyStr.Length];
				for(int i = 0; i < enemyStr.Length; ++i){
					// Each element of the "enemy" array is one record in the format that
					// ConvertText produces.
					enemyList_[i] = EnemyPase(enemyStr[i]);
				}
			}
			string timeStr = jd.GetString("time");
			// time_ is only overwritten when the key has text; otherwise it keeps its current
			// value, which is 0 on a new object.
			if(!string.IsNullOrEmpty(timeStr)){
				time_ = Single.Parse(timeStr);
			}
			waveIndex_ = jd.GetInt("wave_index");
			floorIndex_ = jd.GetInt("floor_index");
			passiveData_ = jd.GetString("passive_data");
			// The drop string is read from the "drop_count" key.
			dropData_ = jd.GetString("drop_count");
			enemyScore_ = jd.GetInt("enemy_score");
		}
		
		public void Clear(){
			if(enemyList_ != null){
				for(int i = 0; i < enemyList_.Length; ++i){
					enemyList_[i] = null;
				}
				enemyList_ = null;
			}
		}
		
		public static ParserHuntingStage.Enemy EnemyPase(string _enemyStr){
			ParserHuntingStage.Enemy data = null;
			if(!string.IsNullOrEmpty(_enemyStr)){
				// The layout is "temp_id:id:hp:x,y". For example, "3:1205:87:2,4" gives temp_id_
				// 3, id_ 1205, hp_ 87 and pos_ (2,4). Fewer than four fields, or non-numeric
				// parts, throw from indexing or Int32.Parse.
				string[] enemyStrList = _enemyStr.Split(':');
				if(enemyStrList != null){
					data = new ParserHuntingStage.Enemy();
					data.temp_id_ = Int32.Parse(enemyStrList[0]);
					data.id_ 	= Int32.Parse(enemyStrList[1]);
					data.hp_ 	= Int32.Parse(enemyStrList[2]);
					string enemyPos = enemyStrList[3];
					string[] posStrList = enemyPos.Split(',');
					data.pos_ = new ParserHuntingStage.Position();
					data.pos_.x_ = Int32.Parse(posStrList[0]);
					data.pos_.y_ = Int32.Parse(posStrList[1]);
				}
			}
			return data;
		}
		
		public static string ConvertText( CmpBattleEnemyUnit _enemy ){
			string data = string.Empty;
			if(_enemy != null){
				ParserHuntingStage.Enemy baseData = _enemy.baseData_;
				int temp_id = baseData.temp_id_;
				int id 		= baseData.id_;
				// HP is floored so that EnemyPase can read it back with Int32.Parse; for example,
				// 86.7 is stored as 86.
				int hp 		= (int)UnityEngine.Mathf.FloorToInt( _enemy.GetCurrentHP() );
				SquaresPosition sqPos = _enemy.currentPos_;
				data = string.Format("{0}:{1}:{2}:{3},{4}", temp_id , id , hp , sqPos.x, sqPos.y);
			}
			// A null enemy gives an empty string, and EnemyPase turns an empty string back into
			// null.
			return data;
		}
	}
}
