/*
 * War info signboard that shows a schedule range. When its info button is tapped, it logs the tap
 * and then forwards it to an optional delegate.
 */
using UnityEngine;

//	大戦情報サインボードコンポーネント
public class CmpTerritorySignbordWarInfo : CmpBaseSignbord
{
	public delegate void	OnTapWarInfo();
	public OnTapWarInfo	tapWatInfoDelegate_ = null;

	static public readonly string	BASE_SCEDULE_TEXT	= "{0}～{1}";

	public UILabel	labelTitle_		= null;
	public UILabel	labelSchedule_	= null;
	public UIButton	buttonInfo_		= null;


	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	public void	OnTapInfo()
	{
		GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面", "詳細ボタン押下", 1);

		if (tapWatInfoDelegate_ != null) {
			tapWatInfoDelegate_();
		}
	}

	public void	SetSchedule(string _startAt, string _endAt)
	{
		// If either end is the "---" placeholder, the whole label becomes "---" instead of a
		// half-filled range.
		if (!_startAt.Equals("---") && !_endAt.Equals("---")) {
			string	text	= BASE_SCEDULE_TEXT;
			text	= text.Replace("{0}", _startAt);
			text	= text.Replace("{1}", _endAt);
			labelSchedule_.text	= text;
		}
		else {
			labelSchedule_.text	= "---";
		}
	}
}
