/*
 * Builds an endless dungeon stage from stage JSON through the hunting stage parser. Each wave is
 * treated as one floor, starting at firstFloorIndex + 1, and each enemy gets a floor-specific data
 * id. CreateStage loads the floor master before construction. Later, SetFloorData attaches a floor
 * layout to one wave: it copies the party area, area type and camera center into the wave, stores
 * the wave back in the stage, and rebuilds that wave's list of squares where enemies may appear at
 * random.
 */
using System.Collections.Generic;

namespace EndlessDungeon
{
	/// <summary>
	/// 無限迷宮のステージ情報
	/// hunt2/play/start・hunt2/play/waveclear の "stage_data" を読む。形は "hunting_map" と同じで、
	/// 1ウェーブが1階層 (firstFloorIndex+1 階から5階層分)。
	/// 敵の位置・パーティーエリア・カメラは地形(EndlessDungeonFloor)を割り当てた時に決まる
	/// </summary>
	public class EndlessDungeonStage : ParserHuntingStage
	{
		#region Field

		/// <summary>最初のウェーブの階層番号 - 1</summary>
		public int firstFloorIndex_;

		/// <summary>
		/// ウェーブ毎の、敵をランダムに出現させてよいマスのリスト (EnemyPopTable.SquareXyToInt の値)
		/// 地形を割り当てた時に作る: マップの全マスから、パーティーエリアの周囲1マスを除いたもの
		/// </summary>
		public List<int>[] randomPopSquares_;

		#endregion

		#region Constructor

		private EndlessDungeonStage(JsonData _json, int _firstFloorIndex) : base(_json, true)
		{
			firstFloorIndex_ = _firstFloorIndex;
			// One slot per wave, all null until SetFloorData fills them.
			randomPopSquares_ = new List<int>[waveInfo_.wave_.Length];

			// 階層専用の敵データID (敵マスターの "floor"・"boss" から作るIDと同じ)
			for (int waveIndex = 0; waveIndex < waveInfo_.wave_.Length; ++waveIndex)
			{
				foreach (Enemy enemy in waveInfo_.wave_[waveIndex].enemyList_)
				{
					// Example: with firstFloorIndex 10, wave index 2 is floor 13; boss rank passes
					// 1 and every other rank passes 0.
					int isBoss = enemy.rank_ == (int)MasterGroupRank.boss ? 1 : 0;
					enemy.endlessDataId_ = MasterEnemyData.CreateEndlessDungeonDataID(_firstFloorIndex + waveIndex + 1, enemy.id_, isBoss);
				}
			}
		}

		#endregion

		#region Function

		/// <summary>
		/// ステージ情報の作成
		/// </summary>
		/// <param name="_json">"stage_data"</param>
		/// <param name="_firstFloorIndex">最初のウェーブの階層番号 - 1</param>
		public static EndlessDungeonStage CreateStage(JsonData _json, int _firstFloorIndex)
		{
			// 地形を割り当てるための地形マスター
			EndlessDungeonFloor.Load();

			return new EndlessDungeonStage(_json, _firstFloorIndex);
		}

		/// <summary>
		/// ウェーブに地形を割り当てる
		/// パーティーエリア・向き・カメラを地形のものにし、ランダム出現のマスを作る
		/// </summary>
		/// <param name="_stage">ステージ</param>
		/// <param name="_waveIndex">ウェーブ番号</param>
		/// <param name="_floorData">地形</param>
		/// <param name="_wave">ウェーブ</param>
		public static void SetFloorData(EndlessDungeonStage _stage, int _waveIndex, EndlessDungeonFloor _floorData, ref ParserHuntingStage.Wave _wave)
		{
			// A null wave leaves everything unchanged.
			if (_wave == null)
			{
				return;
			}

			_wave.floorData_ = _floorData;
			// A null floor still clears floorData_, but the wave keeps its old party area and
			// camera; a missing area or camera position on a floor likewise keeps the old value.
			if (_floorData != null)
			{
				if (_floorData.areaPos_ != null)
				{
					_wave.partyArea_ = new Position(_floorData.areaPos_.x_, _floorData.areaPos_.y_);
				}
				_wave.partyAreaTypeNo_ = _floorData.areaType_;
				if (_floorData.cameraPos_ != null)
				{
					_wave.cameraCenter_ = new Position(_floorData.cameraPos_.x_, _floorData.cameraPos_.y_);
				}
			}

			// With a null stage or an out-of-range index, the wave passed by ref has already been
			// updated but is not stored, and no appear squares are made for it.
			if (_stage == null || _waveIndex < 0 || _stage.waveInfo_.wave_.Length <= _waveIndex)
			{
				return;
			}

			// Replaces the stage's entry with the passed wave, which may be a different object
			// from the one parsed.
			_stage.waveInfo_.wave_[_waveIndex] = _wave;
			_stage.randomPopSquares_[_waveIndex] = _stage.CreateRandomPopSquares(_wave);
		}

		#endregion

		#region Local

		/// <summary>
		/// ランダム出現のマス: マップの全マスから、パーティーエリアの周囲1マスを除いたもの
		/// </summary>
		private List<int> CreateRandomPopSquares(ParserHuntingStage.Wave _wave)
		{
			List<int> squares = new List<int>();
			int width = mainInfo_.squares_.width_;
			int height = mainInfo_.squares_.height_;
			Position area = _wave.partyArea_;

			for (int x = 0; x < width; ++x)
			{
				for (int y = 0; y < height; ++y)
				{
					// The 3x3 block centered on the party area is skipped. Example: on a 5x4 map
					// with the area at (2,1), x 1..3 and y 0..2 are removed, leaving 11 of 20
					// squares. With no party area, every square is kept, in column order.
					if (area != null
					 && area.x_ - 1 <= x && x <= area.x_ + 1
					 && area.y_ - 1 <= y && y <= area.y_ + 1)
					{
						continue;
					}
					squares.Add(EnemyPopTable.SquareXyToInt(x, y));
				}
			}
			return squares;
		}

		#endregion
	}
}
