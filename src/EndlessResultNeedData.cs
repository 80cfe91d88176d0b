/*
 * Holds the values for the endless result screen, either all zero from the default constructor or
 * read from a JSON result. Missing old-record keys default to the current values, so the result
 * window shows no "new" mark for them. areaId_ is set by neither constructor.
 */
using UnityEngine;

public class EndlessResultNeedData
{
	public	EndlessResultNeedData ()
	{
		exp_ = 0;
		gold_ = 0;
		reachingFloorCount_ = 0;
		enemyKillCount_ = 0;
		otherUserCount_ = 0;
		maxFloorOld_ = 0;
		maxEnemyScoreOld_ = 0;
	}
	public EndlessResultNeedData ( JsonData _json )
	{
		exp_ = _json.GetInt("exp");
		gold_ = _json.GetInt("gold");
		// Floor and enemy counts are read before the old-record fallbacks below, which copy them.
		reachingFloorCount_ = _json.GetInt("current_floor");
		enemyKillCount_ = _json.GetInt("enemy_score");
		otherUserCount_ = _json.GetInt("floor_user_count");

		// 最大記録
		if ( _json.IsKey ( "max_floor_old" ) )
		{
			// Old floor record; compared with the current floor to decide the "new" mark.
			maxFloorOld_ = _json.GetInt ( "max_floor_old" );
		}
		else
		{
			maxFloorOld_ = reachingFloorCount_;
		}

		if ( _json.IsKey ( "max_enemy_score_old" ) )
		{
			maxEnemyScoreOld_ = _json.GetInt ( "max_enemy_score_old" );
		}
		else
		{
			maxEnemyScoreOld_ = enemyKillCount_;
		}
	}

	/// <summary>
	/// 経験値
	/// </summary>
	public int exp_
	{
		get ; set ;
	}

	/// <summary>
	/// 所持金
	/// </summary>
	public int gold_
	{
		get ; set ;
	}

	/// <summary>
	/// 到達階
	/// </summary>
	public int reachingFloorCount_
	{
		get ; set ;
	}

	/// <summary>
	/// 撃破数
	/// </summary>
	public int enemyKillCount_
	{
		get ; set ;
	}

	/// <summary>
	/// 他傭兵団到達数
	/// </summary>
	public int otherUserCount_
	{
		get ; set ;
	}

	/// <summary>
	/// 最大記録(階)
	/// </summary>
	public int maxFloorOld_
	{
		get ; set ;
	}

	/// <summary>
	/// 最大記録(スコア)
	/// </summary>
	public int maxEnemyScoreOld_
	{
		get ; set ;
	}

	/// <summary>
	/// エリアID
	/// </summary>
	public int areaId_
	{
		get ; set ;
	}
}
