using UnityEngine;

//	フェーズの領地拡張ランキングサインボードコンポーネント
public class CmpTerritorySignbordPhaseRanking : CmpBaseSignbord
{
	public UILabel	labelPhaseRanking_ = null;	// 拡張ランキング表示用ラベル

	static private readonly uint	DEFAULT_LABEL_COLOR		= 0x00F0FF00;	// 拡張ランキング表示に用いるラベルの初期色


	// Use this for initialization
	void Awake()
	{
	}
	void Start()
	{
		// Only an empty label falls back to TEXT_NON_PARAM, so a ranking set before Start is kept.
		if (labelPhaseRanking_.text.Equals(string.Empty)) {
			labelPhaseRanking_.text = TEXT_NON_PARAM;
		}
		SetUiLabelColor(labelPhaseRanking_, DEFAULT_LABEL_COLOR);
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// 拡張ランキングをセットする
	/// </summary>
	/// <param name="_ranking">拡張ランキング(文字列)</param>
	public void	SetPhaseRanking(string _ranking)
	{
		labelPhaseRanking_.text = _ranking;
	}

	/// <summary>
	/// 拡張ランキングをセットする
	/// </summary>
	/// <param name="_ranking">拡張ランキング(数値)</param>
	public void	SetPhaseRanking(int _ranking)
	{
		// Rank digits followed by the suffix GetRankingUnit returns for that rank, e.g. 3 becomes
		// "3" plus its unit.
		labelPhaseRanking_.text = string.Empty + _ranking + CommonUtility.GetRankingUnit(_ranking, false);
	}
}
