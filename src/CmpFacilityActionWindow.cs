/*
 * Popup for a facility whose construction or level-up is in progress. SetData records the window
 * type and the running item, and finds CmpFacilitySceneMain under RootObject/Script. It then fills
 * the title, body and button texts for that type and opens the window. For Upgrade windows, Update
 * redraws the remaining time every frame. Button taps either close and destroy the window or ask
 * the scene main to open a finished, completion or discontinuation window for the stored item.
 */
using UnityEngine;

public class CmpFacilityActionWindow : CmpUIWindow 
{
	/// <summary>
	/// 小文字ラベル
	/// </summary>
	public UILabel label_smallText_;

	/// <summary>
	/// 大文字ラベル
	/// </summary>
	public UILabel label_bigText_;

	/// <summary>
	/// 表示ボタンオブジェクト
	/// </summary>
	public GameObject objPositiveButton_;

	/// <summary>
	/// 非表示ボタンオブジェクト
	/// </summary>
	public GameObject objNegativeButton_;

	/// <summary>
	/// ポジティブボタンテキスト
	/// </summary>
	public UILabel label_positiveButton_;

	/// <summary>
	/// ネガティブボタンテキスト
	/// </summary>
	public UILabel label_negativeButton_;

	/// <summary>
	/// タイトルラベル
	/// </summary>
	public UILabel label_title_;

	/// <summary>
	/// シーンマネージャー
	/// </summary>
	CmpFacilitySceneMain cmpSceneMain_;

	/// <summary>
	/// 表示する施設情報
	/// </summary>
	CmpFacilityItem facilityItem_;

	/// <summary>
	/// ウィンドウタイプ
	/// </summary>
	WindowType windowType_;

	/// <summary>
	/// Chooses the texts in SetData and how the positive button is routed; only Upgrade gets the
	/// live countdown.
	/// </summary>
	public enum WindowType
	{
		Upgrade,	// 強化
		Other,		// 強化中の施設をタップ
		Error,		// 強化すでに終了してた
	};
	
	public static readonly string PrefabPath = "Prefabs/Facility/FacilityActionWindow";

	/// <summary>
	/// 更新
	/// </summary>
	void Update ()
	{
		// A level_ of 0 means the facility is being built rather than levelled, which picks the
		// verb.
		if (windowType_ == WindowType.Upgrade) {
			// 自分のウィンドウの場合
			bool isConstruction = facilityItem_.facilityData.level_ == 0;
			string actionName = isConstruction ? "建設" : "レベルアップ";
			System.TimeSpan timeLeft = facilityItem_.facilityData.timeLimit_ - System.DateTime.Now;
			// TimeSpan.Minutes is only the minutes part, from -59 to 59. So the countdown is
			// redrawn for any positive span and also for negative spans whose minutes part is 0.
			if( timeLeft.Minutes > -1 )
			{
				// 残り時間を取得
				System.TimeSpan totalTimeLeft = CommonUtility.GetFacilityTimeLeft( timeLeft );
				
				// 残り時間を表示
				if( totalTimeLeft.Hours <= 0 && totalTimeLeft.Days <= 0 )
				{
					label_bigText_.text = string.Format("{0}中\nあと{1}分", actionName, totalTimeLeft.Minutes);
				}
				else
				{
					// Days fold into hours: 1 day 3 h 15 m shows 27 hours 15 minutes, and 2 h 0 m
					// shows 2 hours with no minutes part.
					int hour = totalTimeLeft.Days * 24 + totalTimeLeft.Hours;
	
					// The minutes part is at most 59, so this only tests for a nonzero minute
					// count.
					if( totalTimeLeft.Minutes <= 59 && totalTimeLeft.Minutes > 0  )
					{
						label_bigText_.text = string.Format("{0}中\nあと{1}時間{2}分", actionName, hour, totalTimeLeft.Minutes);
					}
					else
					{
						label_bigText_.text = string.Format("{0}中\nあと{1}時間", actionName, hour);
					}
				}
			}
		}
	}

	/// <summary>
	/// ウィンドウ情報を設定
	/// </summary>
	public void SetData(WindowType _windowType, CmpFacilityItem _exeItem, CmpFacilityItem _tapItem)
	{
		// _exeItem is the facility in progress and the one the buttons act on; _tapItem is read
		// only for Other windows.
		windowType_ = _windowType;
		this.facilityItem_ = _exeItem;

		this.cmpSceneMain_ = GameObject.Find ("RootObject/Script").GetComponent<CmpFacilitySceneMain> ();

		bool isConstruction = _exeItem.facilityData.level_ == 0;
		string actionName = isConstruction ? "建設" : "レベルアップ";

		switch (windowType_)
		{
			case WindowType.Upgrade:
				label_title_.text = "現在" + CmpFacilitySceneMain.GetFacilityName(facilityItem_.facilityType) + "の" + actionName + "中です";
				// Placeholder time until Update overwrites it.
				label_bigText_.text = actionName + "中\nあと-時間-分";
				SetButtonText("今すぐ完成", "中止する");
			break;
			case WindowType.Other:

				// For Other, the tapped facility's level picks the verb in the cannot-do clause,
				// while the running facility's level picks the other verb.
				bool isExeConstruction = _tapItem.facilityData.level_ == 0;
				string exeActionName = isExeConstruction ? "建設" : "レベルアップ";

				label_title_.text = actionName + "中の施設があります";
				label_bigText_.text = CmpFacilitySceneMain.GetFacilityName(facilityItem_.facilityType) + "が" + actionName + "中なので\n他の施設は" + exeActionName + "できません。";
				label_smallText_.text = exeActionName + "するには今すぐ完成させるか\n中止をしてください。";
				SetButtonText("今すぐ完成", "中止する");
			break;
			case WindowType.Error:
				label_title_.text = "すでに完了しています";
				label_bigText_.text = "その施設は既に\n" + actionName + "しています。";
				// Error windows have a single centered OK button, which TapPositiveButton answers
				// by closing.
				SetPositiveOnlyButton("OK");
			break;
		}
	
		this.Open ();
	}

	/// <summary>
	/// 拠点ウィンドウのボタンテキスト変更
	/// </summary>
	public void SetBase()
	{
		SetButtonText("中止する", "やっぱりやめる");
	}

	/// <summary>
	/// ポジティブボタンのみ表示.
	/// </summary>
	/// <param name="_buttonText">ボタンテキスト.</param>
	public void SetPositiveOnlyButton(string _buttonText)
	{
		// ネガティブボタンを非表示にして
		this.windowUISprite_.transform.FindChild("NegativeButton").gameObject.SetActive (false);
		// ポジティブボタンを中央に配置
		Transform posBTransform = this.windowUISprite_.transform.FindChild("PositiveButton");
		// Sets x to 0 and keeps the height, centering the button once the negative one is hidden.
		posBTransform.localPosition = new Vector3 (0, posBTransform.localPosition.y, 0);
	}
	
	/// <summary>
	/// ポジティブボタンを押したときのイベント
	/// </summary>
	public void TapPositiveButton()
	{
		// Set before branching, so that whatever closes the window afterwards also destroys its
		// GameObject.
		closeFinishDelegate_ = () => {	// 閉じ終わったとき
			Destroy (this.gameObject);
		};

		// CheckBaseWindow returns false in the code here, so a non-Error positive tap runs
		// ExeCompletion and the negative button runs ExeDiscontinuation.
		if (windowType_ == WindowType.Error) {
			// エラーウィンドウの場合
			Close ();
		} else if (CheckBaseWindow ()) {
			// 拠点ウィンドウの場合
			ExeDiscontinuation ();	// 中止
		} else {
			// 自分のウィンドウの場合
			ExeCompletion();
		}
	}

	/// <summary>
	/// ネガティブボタンを押したときのイベント
	/// </summary>
	public void TapNegativeButton()
	{
		if (CheckBaseWindow ()) {
			// 拠点ウィンドウの場合
			TapCloseButton();
		} else {
			// 自分のウィンドウの場合
			ExeDiscontinuation();
		}
	}

	/// <summary>
	/// 必要資金チェック後（すでに終了していた場合は完成させる）
	/// </summary>
	void ExeCompletion()
	{
		// If the work has already ended, the finished window opens and this one closes without a
		// funds check. Otherwise the scene main opens a window confirming instant completion.
		if (cmpSceneMain_.CheckFinishedUpGrade (facilityItem_)) {
			// 強化が終了している場合
			cmpSceneMain_.CreateEndUpGradeWindow(facilityItem_);	// なかったら資金チェックをせずに完了させる
			TapCloseButton();
		} else {
			// まだ終了していない場合
			cmpSceneMain_.CreateConfimationCompletionWindow(facilityItem_);
		}
	}

	/// <summary>
	/// 確認中止ウインドウを表示
	/// </summary>
	void ExeDiscontinuation()
	{
		cmpSceneMain_.CreateConfimationDiscontinuationWindow (facilityItem_);
	}

	/// <summary>
	/// 閉じるボタンをタップしたとき
	/// </summary>
	public void TapCloseButton()
	{
		Close ();
		// Destroys the window once the close has finished.
		closeFinishDelegate_ = () => {	// 閉じ終わったとき
			Destroy (this.gameObject);
		};
	}

	/// <summary>
	/// 拠点ウィンドウかチェック
	/// </summary>
	/// <returns><c>true</c>, if base window was checked, <c>false</c> otherwise.</returns>
	bool CheckBaseWindow()
	{
		return false;
	}

	/// <summary>
	/// ボタンにラベルを設定
	/// </summary>
	/// <param name="_positiveText">Positive text.</param>
	/// <param name="_negativeText">Negative text.</param>
	public void SetButtonText(string _positiveText, string _negativeText)
	{
		label_positiveButton_.text = _positiveText;
		label_negativeButton_.text = _negativeText;
	}
}
