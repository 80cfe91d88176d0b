/*
 * A level-up window. Open also starts a coroutine that plays the level-up sound one frame later.
 * The setters fill the two labels by plain replacement of {0} and {1} in fixed templates.
 */
using UnityEngine;
using System.Collections;

public class CmpWarLvupWindow : CmpUIWindow
{
	private static readonly string TEXT_LEVEL_UP = "傭兵団Lv{0}";
	private static readonly string TEXT_STAMINA_UP = "スタミナ上限{0}→{1}";

	public UILabel labelMercenaryLevel_;
	public UILabel labelStamina_;

    public void Open()
    {
        base.Open();
        StartCoroutine(OpenSE());
    }

    IEnumerator OpenSE()
    {
        yield return 0;

        SoundResource.SE_COMMON_TYPE type = SoundResource.SE_COMMON_TYPE.LV_UP1;
        Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(type), 1.0f);
    }

	public void SetMercenaryLevel( int _level) {
		// Replace substitutes only the literal {0}: level 12 gives the template with {0} replaced
		// by 12.
		labelMercenaryLevel_.text = TEXT_LEVEL_UP.Replace("{0}", "" + _level);
	}
	
	public void SetStamina( int _prevStamina, int _nowStamina ) {

		// The stamina label is written only when the cap changed. Otherwise it keeps its previous
		// text and the values are only logged.
		if (_prevStamina != _nowStamina)
		{
			string tmpStr = TEXT_STAMINA_UP;
			tmpStr = tmpStr.Replace("{0}", "" + _prevStamina);
			tmpStr = tmpStr.Replace("{1}", "" + _nowStamina);
			labelStamina_.text = tmpStr;
		}
		else
		{
			TraceLogUtility.Log("_prevStamina : " + _prevStamina);
			TraceLogUtility.Log("_nowStamina : " + _nowStamina);
		}
	}

	public void OnTapBtnOK() {
		Close();
	}
}
