/*
 * Result window for a war battle that shows a bonus line and, when a stage unlocks, a message
 * naming it. The static builders fill fixed Japanese templates by replacing {0} and {1}, and the
 * setters write the built text into the labels.
 */
using UnityEngine;

public class CmpWarResultWindow : CmpUIWindow
{
	public delegate void OnTapBtnOK_();

	private static readonly string TEXT_BOUNAS_MESSAGE = "{0}ボーナス ×{1}";

	public static readonly string TEXT_NARROW_VICTORY = "辛勝";

	public static readonly string TEXT_VICTORY = "勝利";

	public static readonly string TEXT_GREAT_VICTORY = "大勝";

	private static readonly string TEXT_NEW_STAGE_MESSAGE = "{0}が開放されました";

	public OnTapBtnOK_ onTapBtnOKDelegte_;

	public GameObject objMessage_;

	public UILabel textNewStage_;

	public UILabel labelBouns_;

	public UILabel textExp_;

	public UILabel textFood_;

	public UILabel textGold_;

	public UILabel textMaterial_;

	/// <summary>
	/// Tapping OK only closes the window.
	/// </summary>
	public void OnTapBtnOK()
	{
		Close();
	}

	public void SetBounsMessae(string _message)
	{
		labelBouns_.text = string.Empty + _message;
	}

	/// <summary>
	/// An empty message leaves objMessage_ in whatever active state it already has.
	/// </summary>
	public void SetNewStageMessage(string _message)
	{
		if (!(_message == string.Empty))
		{
			objMessage_.SetActive(true);
			textNewStage_.text = string.Empty + _message;
		}
	}

	/// <summary>
	/// Builds the message with string Replace rather than Format. VICTORY with 1.5 gives "勝利ボーナス
	/// ×1.5". A victory type without a case leaves the name part empty.
	/// </summary>
	public static string CreateBounsMessage(CmpWarScene.VICTORY_TYPE _type, float _magnification)
	{
		string text = TEXT_BOUNAS_MESSAGE;
		string text2 = string.Empty;
		string text3 = string.Empty + _magnification;
		switch (_type)
		{
		case CmpWarScene.VICTORY_TYPE.NARROW_VICTORY:
			text2 = TEXT_NARROW_VICTORY;
			break;
		case CmpWarScene.VICTORY_TYPE.VICTORY:
			text2 = TEXT_VICTORY;
			break;
		case CmpWarScene.VICTORY_TYPE.GREAT_VICTORY:
			text2 = TEXT_GREAT_VICTORY;
			break;
		}
		text = text.Replace("{0}", text2);
		text = text.Replace("{1}", text3);
		return text;
	}

	/// <summary>
	/// An empty stage name returns empty, which SetNewStageMessage then skips.
	/// </summary>
	public static string CreateNewStageMessage(string _stageName)
	{
		if (_stageName == string.Empty)
		{
			return string.Empty;
		}
		string text = TEXT_NEW_STAGE_MESSAGE;
		return text.Replace("{0}", _stageName);
	}
}
