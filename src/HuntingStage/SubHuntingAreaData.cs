/*
 * Builds the screen-side data for one hunting area by copying fields from its
 * MasterHuntingAreaData and attaching the drop rewards listed for that area id. The constructors
 * differ in how the master row is found and where status_ comes from: a server status entry, a
 * master row given directly, or an id looked up in the master dictionary. GetAreaBonusStr maps a
 * bonus type to display text by its integer value.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace HuntingStage
{
	/// ====================================================================================================
	/// <summary>
	/// 画面の情報保存用クラス
	/// </summary>
	[System.Serializable]
	public class SubHuntArea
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
		/// <summary> エリア名</summary>
		public string name_;
		/// <summary> マックスウェーブ数</summary>
		public int wave_;
		/// <summary> 消費スタミナ</summary>
		public int stamina_;
		/// <summary> 消化時報酬説明</summary>
		public string completeDescription_;
		/// <summary> ステージステータス</summary>
		public STATUS status_;
		/// <summary> ステージボーナスタイプ</summary>
		public BONUS_TYPE bonus_type_;
		/// <summary> ドロップ報酬</summary>
		public RewardData[] drop_;
		/// <summary> マスターデータ</summary>
		public MasterHuntingAreaData master_;
		#endregion

		//===========================================================================
		//
		//	メソッド
		//
		//===========================================================================
		#region メソッド

		public SubHuntArea(API.HuntingAreaData _area)
		{
			Dictionary<int, MasterHuntingAreaData> list = MasterHuntingAreaData.Load();
			// The id is looked up with the indexer, so an area id absent from the master throws
			// KeyNotFoundException.
			SetMaster(list[_area.id_]);
			status_ = ((STATUS)_area.status_);
		}

		public SubHuntArea(MasterHuntingAreaData _master)
		{
			SetMaster(_master);
			status_ = STATUS.None;
		}

		public SubHuntArea(int _areaId)
		{
			Dictionary<int, MasterHuntingAreaData> list = MasterHuntingAreaData.Load();
			// An unknown id leaves every copied field at its default and master_ null.
			if(list.ContainsKey(_areaId) == true)
			{
				SetMaster(list[_areaId]);
			}
			status_ = STATUS.None;
		}

		public SubHuntArea()
		{
			// Used without master data, so only name_ is set, to an empty string.
			name_ = string.Empty;
		}
		/// <summary>
		/// マスターのセット処理
		/// </summary>
		/// <param name="_master"></param>
		private void SetMaster(MasterHuntingAreaData _master)
		{
			master_ = _master;
			id_ = master_.id_;
			sort_ = master_.sort_;
			name_ = master_.name_;
			wave_ = master_.wave_;
			stamina_ = master_.stamina_;
			completeDescription_ = master_.completeDescription_;

			// ドロップデータのセット
			Dictionary<int, List<RewardData>> drop = RewardData.Load();
			// drop_ stays null when the reward table has no entry for this id, so readers must
			// allow for a null array.
			if(drop != null)
			{
				if(drop.ContainsKey(id_) == true)
				{
					List<RewardData> dropList = drop[id_];
					
					// Copied into a new array of the same length, so changes to this array do not
					// reach the shared list.
					drop_ = new RewardData[dropList.Count];
					for(int i = 0; i < drop_.Length; ++i)
					{
						drop_[i] = dropList[i];
					}
				}
			}



		}

		/// <summary>
		/// 消去処理
		/// </summary>
		public void Delete()
		{
		}

		/// <summary>
		/// 狩猟エリアボーナスの補足説明の文字を返す（単体）
		/// </summary>
		/// <param name="_type">ボーナスタイプ</param>
		/// <returns>結果</returns>
		private static readonly string[] BonusText ={"",
													 "ドロップ×1.5",
													 "ゴルド×1.5",
													 "スタミナ1/2"};
		public static string GetAreaBonusStr(BONUS_TYPE _type)
		{
			string text = string.Empty;
			int param = (int)_type;
			// Out-of-range values such as -1 or 4 give an empty string, and so does value 0
			// through the first array entry.
			if(0 <= param && param < BonusText.Length)
			{
				text = BonusText[(int)_type];
			}
			return text;
		}
		#endregion
	}
}
