/*
 * Builds a hunting stage description from a JsonData tree. The outer constructor reads the stage
 * and area ids, then MainInfo, WaveInfo, Wave, Squares, Position and Enemy each read their own
 * sub-object. Each starts from defaults, so missing keys or null sub-objects still leave usable
 * values: empty strings, 180 seconds, a 12×9 grid and empty arrays. After all waves are read, the
 * outer constructor numbers enemies in order across every wave and assigns temporary ids. Enemy
 * can also turn itself back into a key/value map that SetValues reads again.
 */
using System.Collections.Generic;
using EndlessDungeon;

/// <summary>
/// 探索ステージ情報の解析
/// hunt/play/start の "hunting_map" (またはデバッグ用の DataBase/HuntingMapInfo_*) を読み、
/// マップ(マス)・ウェーブ・敵の配置を持つ
///
/// {
///   "stage_id" : 1, "area_id" : 101,
///   "main_info" : { "background" : "stage_001", "bgm_normal" : "bgm003", "bgm_boss" : "bgm004",
///                   "time" : 180, "squares" : { "width" : 12, "height" : 9 } },
///   "wave_info" : { "waves" : [
///       { "party_area" : { "x" : 2, "y" : 4 }, "party_area_type" : 0, "camera_center" : { "x" : 6, "y" : 4 },
///         "enemies" : [ { "temp_id" : 1, "id" : 101, "rank" : 0, "hp" : -1, "x" : 8, "y" : 4, "timer" : 0 } ] } ] }
/// }
/// </summary>
public class ParserHuntingStage
{
	#region Define

	/// <summary>データに制限時間が無い時の制限時間(秒)</summary>
	public static readonly int DefaultTime = 180;

	/// <summary>データにマスの数が無い時の横のマス数 (CmpHuntingSceneの既定値)</summary>
	public static readonly int DefaultSquareWidth = 12;

	/// <summary>データにマスの数が無い時の縦のマス数 (CmpHuntingSceneの既定値)</summary>
	public static readonly int DefaultSquareHeight = 9;

	#endregion

	#region Field

	/// <summary>ステージID</summary>
	public int stageId_;

	/// <summary>エリアID</summary>
	public int areaId_;

	/// <summary>ステージのメイン情報 (背景・BGM・制限時間・マス)</summary>
	public MainInfo mainInfo_;

	/// <summary>ウェーブ情報</summary>
	public WaveInfo waveInfo_;

	#endregion

	#region Constructor

	public ParserHuntingStage()
	{
		// Defaults are set here because the JsonData constructor chains to this one, so its
		// objects are non-null even when _json is null.
		mainInfo_ = new MainInfo();
		waveInfo_ = new WaveInfo();
	}

	/// <summary>
	/// ステージ情報を読む
	/// </summary>
	/// <param name="_json">ステージ情報</param>
	/// <param name="_isServer">サーバーから受け取ったデータか。
	/// サーバーのデータは敵の一時ID("temp_id")をそのまま使う (ウェーブ報告・中断データと照合するため)。
	/// ローカルのデータは敵の一時IDをステージ内で1から振る</param>
	public ParserHuntingStage(JsonData _json, bool _isServer) : this()
	{
		if (_json == null)
		{
			// Returning here leaves stageId_ and areaId_ at 0 and the info objects at their
			// defaults.
			return;
		}

		stageId_ = _json.GetInt("stage_id");
		areaId_ = _json.GetInt("area_id");

		mainInfo_ = new MainInfo(_json.GetJson("main_info"));
		waveInfo_ = new WaveInfo(_json.GetJson("wave_info"));

		// 一時ID
		int tempId = 0;
		// The counter runs across all waves rather than restarting per wave. For example, waves
		// with 2 and 3 enemies get ids 1,2 and then 3,4,5.
		foreach (Wave wave in waveInfo_.wave_)
		{
			foreach (Enemy enemy in wave.enemyList_)
			{
				++tempId;
				// Local data always takes the running count. Server ids are kept unless they are
				// zero or negative, so server ids 7, 0, 9 become 7, 2, 9.
				if (!_isServer || enemy.temp_id_ <= 0)
				{
					enemy.temp_id_ = tempId;
				}
			}
		}
	}

	#endregion

	#region Class

	/// <summary>
	/// マス座標
	/// </summary>
	public class Position
	{
		public int x_;
		public int y_;

		public Position()
		{
		}

		public Position(int _x, int _y)
		{
			x_ = _x;
			y_ = _y;
		}

		/// <summary>
		/// { "x" : 0, "y" : 0 } を読む (無ければ 0,0)
		/// </summary>
		public static Position Parse(JsonData _json)
		{
			// Missing JSON gives (0,0), and a missing x or y alone also reads as 0 through GetInt.
			Position pos = new Position();
			if (_json != null)
			{
				pos.x_ = _json.GetInt("x");
				pos.y_ = _json.GetInt("y");
			}
			return pos;
		}
	}

	/// <summary>
	/// マップのマスの数
	/// </summary>
	public class Squares
	{
		public int width_;
		public int height_;

		public Squares()
		{
			// Set here so that both a null JSON and a JSON missing one key keep the default for
			// that dimension.
			width_ = DefaultSquareWidth;
			height_ = DefaultSquareHeight;
		}

		public Squares(JsonData _json) : this()
		{
			if (_json == null)
			{
				return;
			}
			// IsKey is checked because GetInt would turn a missing key into 0 instead of keeping
			// the default.
			if (_json.IsKey("width"))
			{
				width_ = _json.GetInt("width");
			}
			if (_json.IsKey("height"))
			{
				height_ = _json.GetInt("height");
			}
		}
	}

	/// <summary>
	/// ステージのメイン情報
	/// </summary>
	public class MainInfo
	{
		/// <summary>背景画像</summary>
		public string background_;
		/// <summary>通常時のBGM</summary>
		public string bgmNormal_;
		/// <summary>ボス戦のBGM</summary>
		public string bgmBoss_;
		/// <summary>ウェーブの制限時間(秒)</summary>
		public int time_;
		/// <summary>マスの数</summary>
		public Squares squares_;

		public MainInfo()
		{
			background_ = string.Empty;
			bgmNormal_ = string.Empty;
			bgmBoss_ = string.Empty;
			time_ = DefaultTime;
			squares_ = new Squares();
		}

		public MainInfo(JsonData _json) : this()
		{
			if (_json == null)
			{
				return;
			}
			// GetString returns null for missing keys, and ?? keeps these fields non-null. A
			// numeric value such as 3 comes back as the text "3".
			background_ = _json.GetString("background") ?? string.Empty;
			bgmNormal_ = _json.GetString("bgm_normal") ?? string.Empty;
			bgmBoss_ = _json.GetString("bgm_boss") ?? string.Empty;
			// Without the IsKey check, a missing time would read as 0 instead of keeping 180.
			if (_json.IsKey("time"))
			{
				time_ = _json.GetInt("time");
			}
			// A missing "squares" passes null, which yields the 12×9 defaults.
			squares_ = new Squares(_json.GetJson("squares"));
		}
	}

	/// <summary>
	/// ウェーブ情報
	/// </summary>
	public class WaveInfo
	{
		/// <summary>ウェーブのリスト</summary>
		public Wave[] wave_;

		public WaveInfo()
		{
			wave_ = new Wave[0];
		}

		public WaveInfo(JsonData _json) : this()
		{
			if (_json == null)
			{
				return;
			}
			// A missing or non-array "waves" keeps the empty array set by the default constructor.
			JsonData[] waves = _json.GetJsonArray("waves");
			if (waves == null)
			{
				return;
			}
			wave_ = new Wave[waves.Length];
			for (int i = 0; i < waves.Length; ++i)
			{
				// A non-object element arrives as null and becomes a default Wave, which keeps
				// wave indexes aligned with the JSON.
				wave_[i] = new Wave(waves[i]);
			}
		}
	}

	/// <summary>
	/// ウェーブ
	/// </summary>
	public class Wave
	{
		/// <summary>パーティーエリアの中心</summary>
		public Position partyArea_;
		/// <summary>パーティーエリアの向き (PartyAreaDirection の値)</summary>
		public int partyAreaTypeNo_;
		/// <summary>カメラの中心</summary>
		public Position cameraCenter_;
		/// <summary>敵のリスト</summary>
		public Enemy[] enemyList_;
		/// <summary>無限迷宮の地形 (無限迷宮のみ)</summary>
		public EndlessDungeonFloor floorData_;

		public Wave()
		{
			partyArea_ = new Position();
			cameraCenter_ = new Position();
			enemyList_ = new Enemy[0];
		}

		public Wave(JsonData _json) : this()
		{
			if (_json == null)
			{
				return;
			}
			partyArea_ = Position.Parse(_json.GetJson("party_area"));
			// A missing key reads as 0.
			partyAreaTypeNo_ = _json.GetInt("party_area_type");
			cameraCenter_ = Position.Parse(_json.GetJson("camera_center"));

			JsonData[] enemies = _json.GetJsonArray("enemies");
			if (enemies != null)
			{
				List<Enemy> list = new List<Enemy>();
				foreach (JsonData enemyJson in enemies)
				{
					// Unlike waves, non-object enemy entries are skipped, so enemyList_ can be
					// shorter than the JSON array and its indexes need not match it.
					if (enemyJson == null)
					{
						continue;
					}
					Enemy enemy = new Enemy();
					enemy.SetValues(enemyJson);
					list.Add(enemy);
				}
				enemyList_ = list.ToArray();
			}
		}
	}

	/// <summary>
	/// 敵の配置
	/// </summary>
	public class Enemy
	{
		/// <summary>ステージ内の一時ID</summary>
		public int temp_id_;
		/// <summary>敵ID (マスター)</summary>
		public int id_;
		/// <summary>ランク (無限迷宮: MasterGroupRank の値)</summary>
		public int rank_;
		/// <summary>HP (0未満はマスターの最大HPのまま)</summary>
		public int hp_;
		/// <summary>出現位置</summary>
		public Position pos_;
		/// <summary>出現タイマー(ウェーブ開始からの秒。0は最初から)</summary>
		public int timer_;
		/// <summary>敵マスター</summary>
		public MasterEnemyData master_;
		/// <summary>無限迷宮の敵データID (MasterEnemyData.CreateEndlessDungeonDataID)</summary>
		public string endlessDataId_;

		public Enemy()
		{
			// -1 means no HP override, so an enemy never given a value through SetValues keeps the
			// master's HP.
			hp_ = -1;
		}

		/// <summary>
		/// 敵の配置を読む
		/// { "temp_id", "id", "rank", "hp", "x", "y", "timer" } (位置は"x"があれば)
		/// </summary>
		public void SetValues(JsonData _json)
		{
			if (_json == null)
			{
				return;
			}
			temp_id_ = _json.GetInt("temp_id");
			id_ = _json.GetInt("id");
			rank_ = _json.GetInt("rank");
			// IsKey separates a missing hp, which stays -1, from an explicit 0, which GetInt alone
			// could not tell apart.
			hp_ = _json.IsKey("hp") ? _json.GetInt("hp") : -1;
			timer_ = _json.GetInt("timer");
			// pos_ stays null unless "x" exists. A present "x" with no "y" gives y = 0.
			if (_json.IsKey("x"))
			{
				pos_ = new Position(_json.GetInt("x"), _json.GetInt("y"));
			}
		}

		/// <summary>
		/// 無限迷宮の中断データ用の値 (SetValuesで読める形)
		/// </summary>
		public Dictionary<string, int> GetValues_forEndlessDungeon()
		{
			// The keys match what SetValues reads, so serializing this map with
			// JsonData.CreateJson and parsing it back restores the same values. master_ and
			// endlessDataId_ are not included.
			Dictionary<string, int> values = new Dictionary<string, int>();
			values["temp_id"] = temp_id_;
			values["id"] = id_;
			values["rank"] = rank_;
			values["hp"] = hp_;
			values["timer"] = timer_;
			// x and y are written only when pos_ exists, mirroring the "x" check in SetValues.
			if (pos_ != null)
			{
				values["x"] = pos_.x_;
				values["y"] = pos_.y_;
			}
			return values;
		}
	}

	#endregion
}
