using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

// 領地戦領地の敵データのベースクラス
public abstract class TerritoryBaseEnemyData
{
	public string name_;			// 名前
	public int totalHp_;			// 敵のトータルHP
	public int totalDef_;			// 敵のトータル防御
	public int costGold_;			// 必要ゴールド
	public int costFood_;			// 必要兵糧
	public int rewordGold_;			// 獲得ゴールド
	public int rewordFood_;			// 獲得兵糧
	public int rewordMaterial_;		// 獲得傭兵素材
	public int rewordExp_;			// 獲得経験値
	public string imageName_;			// 画像名
	public int status_;			// 攻略状態（WarData.CLEAR_STATUSを参照）
	public Sprite clearSprite_;		// 攻略済みアイコン
	public Sprite attackSprite_;	// 攻撃アイコン
	public Sprite defenseSprite_;	// 防御アイコン
	public Sprite hpSprite_;		// HPアイコン
}

// 野良敵データ
public class TerritoryBossEnemyData : TerritoryBaseEnemyData
{
}


/// <summary>
///	領地戦のデータ
/// </summary>
public class TerritoryData
{
	public int id_;									// id
	public TerritoryBaseEnemyData enemyData_;		// 敵データ
	public WarData.CLEAR_STATUS clearStatus_;		// 攻略状態
	public Vector3 pos_;							// 表示位置
	public bool isBoss_;							// 野良の場合はtrue
	
	public TerritoryData()
	{
		clearStatus_ = WarData.CLEAR_STATUS.NOT_CLEAR;
		pos_ = Vector3.zero;
		isBoss_ = false;
	}

	/// <summary>
	/// 表示位置を設定する
	/// </summary>
	/// <param name="_pos">表示位置</param>
	public void SetPos(Vector3 _pos)
	{
		pos_ = _pos;
	}

	/// <summary>
	/// 表示位置を設定する
	/// </summary>
	/// <param name="_pos">文字列表示位置</param>
	public void SetPos(string _pos)
	{
		pos_ = StringToVector3(_pos);
	}

	/// <summary>
	/// 文字列の表示位置をVector3に変換する
	/// </summary>
	/// <param name="_pos">文字列表示位置</param>
	/// <returns>表示位置</returns>
	private Vector3 StringToVector3(string _pos)
	{
		// Accepts "x,y" or "x,y,z", and z is never read. For example, "1.5,2,9" gives (1.5, 2, 0).
		// A field that fails to parse stays 0. Any other count logs and gives Vector3.zero. A null
		// _pos throws at Split.
		Vector3 ret = Vector3.zero;
		string[] vec2 = _pos.Split(',');
		if(vec2.Length >= 2 && vec2.Length <= 3)
		{
			float x = 0.0f;
			if( float.TryParse( vec2[0], out x ) )
			{
				ret.x = x;
			}
			
			float y = 0.0f;
			if( float.TryParse( vec2[1], out y ) )
			{
				ret.y = y;
			}
		}
		else
		{
			TraceLogUtility.Log("#TerritoryData StringToVector3 parse error _pos : " + _pos);
		}

		return ret;
	}
}

// プレイヤー敵データ
public class TerritoryRivalEnemyData : TerritoryBaseEnemyData
{
	public int userId_;				// ユーザーID
	public int unitId_;				// 傭兵ID
	public int unitLevel_;			// 傭兵レベル
	public int mercenaryLevel_;		// 副将レベル
	public int phaseRank_;			// 競合フェーズランキング
}

// 領地戦情報のマイデータ
public class WarMyData
{
	public int userId_;				// ユーザーID
	public int rankingGroup_;		// ランク階級. E, D, C, B, A
	public int rankingGroupRank_;	// ランク階級内順位
	public int totalRank_;			// 総合ランキング
	public int totalPoint_;			// 総合ポイント
	public string title_;			// 称号ID
	public int phaseRank_;			// 現フェーズランキング
	public int phasePoint_;			// フェーズポイント

	/// <summary>
	/// マイデータを登録する
	/// </summary>
	/// <param name="_myResult">マイデータ</param>
	public WarMyData(JsonData _myResult)
	{
		userId_				= _myResult.GetInt("user_id");			// ユーザーID
		rankingGroup_		= _myResult.GetInt("ranking_group");		// ランク階級. E, D, C, B, A
		rankingGroupRank_	= _myResult.GetInt("group_class");		// ランク階級内順位
		totalRank_			= _myResult.GetInt("total_rank");		// 総合ランキング
		totalPoint_			= _myResult.GetInt("total_point");		// 総合ポイント
		
		phaseRank_			= _myResult.GetInt("phase_rank");		// 現フェーズランキング
		// A current_phase_point of 0 falls back to phase_point, so a real zero also reads
		// phase_point.
		phasePoint_			= _myResult.GetInt("current_phase_point");			// 現フェーズポイント
		if( phasePoint_ == 0 ){
			phasePoint_			= _myResult.GetInt("phase_point");			// 現フェーズポイント
		}

		// title_ ends up holding the title's name, not its id. An id missing from MasterTitleData
		// gives "---".
		int titleId	= _myResult.GetInt("title_id");		// 称号ID
		System.Collections.Generic.Dictionary<int, MasterTitleData> titleList_ = MasterTitleData.Load();
		if( titleList_.ContainsKey( titleId ) )
		{
			title_		= titleList_[ titleId ].name_;			// 称号名
		}
		else
		{
			title_		= "---";							// 称号名
		}

	}
}
