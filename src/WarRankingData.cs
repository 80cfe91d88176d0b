/*
 * Turns a ranking response into objects. WarRankingData reads the page header fields and builds
 * one WarRankingUserData for each entry of the "ranking" array, keeping the array's order. Neither
 * constructor catches parse errors, so one malformed entry stops the whole page from being built.
 */
using LitJson;
using System.Collections.Generic;
using System.Text;

// 領地戦ランキング お知らせ詳細データ
public class WarRankingData
{
	// ランキングタイプ
	public enum RANK_TYPE
	{
		POINT,	// ポイント
		THROW,  // スローイング勝利数
		COMOBO, // 2択コンボ成功数
	};

	// ランキングカテゴリ
	public enum RANK_CATEGORY
	{
		TOTAL,	// 通算ランキング
		PHASE,	// フェーズ単位ランキング
	};

	// 1ページあたりの順位数
	public static readonly int PER_PAGE = 100;

	public int updateTime_;								// 更新時間
	public int lastUpdateTime_;							// 前回の更新時間
	public int maxPage_;								// 最大ページ
	public int currentPage_;							// 取得したページ
	public List<WarRankingUserData> rankingUserList_;	// 取得したランキング情報

	/// <summary>
	/// 領地戦のランキング情報を解析する
	/// </summary>
	/// <param name="_jsonData">ランキング情報JSONデータ</param>
	/// <param name="_type">ランキングタイプ</param>
	/// <param name="_category">ランキングカテゴリー</param>
	public WarRankingData(JsonData _jsonData, RANK_TYPE _type, RANK_CATEGORY _category)
	{
		// ベースのランキング情報を登録する
		updateTime_ = _jsonData.GetInt("update_time");
		lastUpdateTime_	= _jsonData.GetInt("last_update_time");
		maxPage_ = _jsonData.GetInt("max_page");
		currentPage_ = _jsonData.GetInt("current_page");
		// The list is created before parsing, so it exists, and is simply empty, when the ranking
		// array has no entries.
		rankingUserList_ = new List<WarRankingUserData>();
		
		// 取得したいランキングタイプを決定する
		string rank_type	= string.Empty;
		string rank_category= string.Empty;
		switch (_type) {
		case RANK_TYPE.POINT:
			rank_type	= "point_rank";
			break;
		case RANK_TYPE.THROW:
			rank_type	= "throw_rank";
			break;
		case RANK_TYPE.COMOBO:
			rank_type	= "combo_rank";
			break;
		}

		// 取得したいランキングカテゴリを決定する
		switch (_category) {
		case RANK_CATEGORY.TOTAL:
			rank_category	= "total";
			break;
		case RANK_CATEGORY.PHASE:
			rank_category	= "phase";
			break;
		}

		JsonData[]	rankingUser = _jsonData.GetJsonArray("ranking");
		// Entries are appended in array order, so a user's list position follows the server's
		// ordering rather than the rank_ values.
		foreach(JsonData user in rankingUser)
		{
			WarRankingUserData userData = new WarRankingUserData(user);
			rankingUserList_.Add(userData);
		}
	}

}

// ランキングユーザーデータ
public class WarRankingUserData
{
	public int rank_;			// 順位
	public int userId_;			// ユーザーID
	public string userName_;	// ユーザー名
	public int unitLevel_;		// 傭兵Lv
	public int unitId_;			// 傭兵ID（マスタアセット傭兵データと照合必須）
	public int value_;			// 説明文中{VALUE}で反映するパラメータ値

	/// <summary>
	/// ユーザーのランキング情報を登録する
	/// </summary>
	/// <param name="_data">ランキングユーザーデータ</param>
	public WarRankingUserData(JsonData _data)
	{
		rank_		= _data.GetInt("rank");						// 順位
		userId_		= _data.GetInt("user_id");					// ユーザーID
		userName_	= _data.GetString("user_name");				// ユーザー名
		// Rank and user id are read as numbers. Level, unit id and value arrive as strings and go
		// through int.Parse, which throws FormatException on non-numeric text and
		// OverflowException for values outside the int range.
		unitLevel_	= int.Parse(_data.GetString("unit_level"));	// 傭兵Lv
		unitId_		= int.Parse(_data.GetString("unit_id"));	// 傭兵ID（マスタアセット傭兵データと照合必須）
		value_		= int.Parse(_data.GetString("value"));		// 説明文中{VALUE}で反映するパラメータ値
	}
}
