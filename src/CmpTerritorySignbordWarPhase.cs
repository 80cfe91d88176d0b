/*
 * Phase countdown signboard. SetPhaseTimeLeft stores the remaining time and restarts the
 * TimeKeeper. Update then redraws the mm:ss label whenever the whole-second value changes.
 */
using UnityEngine;

//	フェーズ残り時間サインボードコンポーネント
public class CmpTerritorySignbordWarPhase : CmpBaseSignbord
{
	static public readonly string	BASE_PHASE_TEXT	= "{0}フェーズ目";

	public UILabel	labelTitle_		= null;
	public UILabel	labelTimeCount_	= null;

	int	phaseTimeLeft_	= 0;
	int	prevTimeSecond	= 0;

	TimeKeeper	timeKeeper_	= new TimeKeeper();


	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (phaseTimeLeft_ > 0) {
			int	timeLeftSecond	= (int)timeKeeper_.GetTimeLeftSeconds(phaseTimeLeft_);
			// The label is redrawn only when the second value changes, so its text is not set
			// again on every frame.
			if (prevTimeSecond != timeLeftSecond)  {
				UpDataTimeLabel(timeLeftSecond);
			}
		}
	}


		
	public void	SetPhase(int _phase)
	{
		string	text	= BASE_PHASE_TEXT;
		text	= text.Replace("{0}", string.Empty + _phase);
		labelTitle_.text	= text;
	}

	public void	SetPhaseTimeLeft(int _timeLeft)
	{
		phaseTimeLeft_	= _timeLeft;
		
		// 時間計算系初期化
		timeKeeper_.SetTime();
		UpDataTimeLabel((int)timeKeeper_.GetTimeLeftSeconds(phaseTimeLeft_));
	}

	private void UpDataTimeLabel(int second)
	{
		if(second < 0){
			return;
		}
		
		// Minutes are not rolled over into hours, and each part is padded to two digits. So 125
		// shows "02:05" and 6000 shows "100:00".
		int minute = second / 60;
		int sec = second % 60;

		string minuteStr = "" + minute;
		string secondStr = "" + sec;
		if (minuteStr.Length == 1)
		{
			minuteStr = "0" + minuteStr;
		}
		if (secondStr.Length == 1)
		{
			secondStr = "0" + secondStr;
		}

		labelTimeCount_.text = minuteStr + ":" + secondStr;

		prevTimeSecond	= second;
	}
}
