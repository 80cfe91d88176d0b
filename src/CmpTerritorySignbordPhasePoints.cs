using UnityEngine;

//	フェーズの領地拡張ポイントサインボードコンポーネント
public class CmpTerritorySignbordPhasePoints : CmpBaseSignbord
{
	public UILabel	labelPhasePoints_ = null;	// 拡張ポイント表示用ラベル

	static private readonly uint	DEFAULT_LABEL_COLOR		= 0x00F0FF00;	// 拡張ポイント表示に用いるラベルの初期色

	// Use this for initialization
	void Awake()
	{
	}
	void Start()
	{
		// Only an empty label falls back to TEXT_NON_PARAM, so text set in the inspector or by
		// SetPhasePoints before Start is kept.
		if (labelPhasePoints_.text.Equals(string.Empty)) {
			labelPhasePoints_.text = TEXT_NON_PARAM;
		}
		SetUiLabelColor(labelPhasePoints_, DEFAULT_LABEL_COLOR);
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// 拡張ポイントをセットする
	/// </summary>
	/// <param name="_points">拡張ポイント</param>
	public void	SetPhasePoints(string _points)
	{
		labelPhasePoints_.text = _points;
	}

	/// <summary>
	/// 拡張ポイントをセットする
	/// </summary>
	/// <param name="_points">拡張ポイント</param>
	public void	SetPhasePoints(int _points)
	{
		// Default int formatting with no unit, e.g. 1500 shows as "1500".
		labelPhasePoints_.text = string.Empty + _points;
	}
}
