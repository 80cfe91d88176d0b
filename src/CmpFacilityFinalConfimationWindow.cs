/*
 * Confirms either finishing a facility upgrade at once with spirit stones or cancelling it, and
 * picks its texts and visible bottom section from WindowType. SetData must be called first: it
 * stores the type and item, finds the value label and the facility scene script, opens the window
 * and shows the shortcut cost. For cancellation, Update then replaces that label every frame with
 * the remaining build time. The positive button closes any open action window and hands the work
 * to the scene script's coroutines, closing this window when they report completion.
 */
using UnityEngine;
using System;

public class CmpFacilityFinalConfimationWindow : CmpUIWindow
{
    // Prefab Path
    public static readonly string PrefabPath = "Prefabs/Facility/FacilityFinalConfimation";
    public UILabel label_text_;
    public UILabel label_positiveButton_;
    public UILabel label_negativeButton_;
    /// <summary>
    /// Resolved in SetData from the bottom section named after windowType_.
    /// </summary>
    UILabel label_value_;

    // Main Script が呼び出せないので紐つける
    CmpFacilitySceneMain cmpSceneMain_;
    // とりあえず登録
    CmpFacilityItem facilityItem_;
    // 完成か、中止か
    WindowType windowType_;

    public enum WindowType
    {
        Completion,
        Discontinuation,
    }

	void Update () {
        // 中止だけ制作時間
        if (windowType_ == WindowType.Discontinuation)
        {
            // Recomputed every frame against the clock; TimeSpan.Minutes is only the minutes
            // component, so the check tests that part for being non-negative.
            TimeSpan timeSpan = facilityItem_.facilityData.timeLimit_ - DateTime.Now;
            if (timeSpan.Minutes > -1)
            {
                TimeSpan timeSpanTextView = CommonUtility.GetFacilityTimeLeft(timeSpan);
                // Under one hour only the minutes are shown.
                if (timeSpanTextView.Hours <= 0 && timeSpanTextView.Days <= 0)
                {
                    label_value_.text = string.Format("あと{0}分で完成", timeSpanTextView.Minutes);
                }
                else
                {
                    // Days fold into hours, so 1 day 3 hours 20 minutes reads as 27 hours 20
                    // minutes; a zero minute part shows hours only.
                    int time = timeSpanTextView.Days * 24 + timeSpanTextView.Hours;
                    if (timeSpanTextView.Minutes <= 59 && timeSpanTextView.Minutes > 0)
                    {
                        label_value_.text = string.Format("あと{0}時間{1}分で完成", time, timeSpanTextView.Minutes);
                    }
                    else
                    {
                        label_value_.text = string.Format("あと{0}時間で完成", time);
                    }
                }
            }
        }
        
	}

    public void SetData(WindowType _windowType, CmpFacilityItem _Item)
    {
        windowType_ = _windowType;
        facilityItem_ = _Item;
        // The enum name doubles as the child object name, so "Completion" and "Discontinuation"
        // must match children under Bottom.
        label_value_ = windowUISprite_.transform.FindChild("Bottom/" + windowType_ + "/Value").GetComponent<UILabel>();
        cmpSceneMain_ = GameObject.Find("RootObject/Script").GetComponent<CmpFacilitySceneMain>();

        switch (windowType_)
        {
            case WindowType.Completion:
                // 個数：●個
                windowUISprite_.transform.FindChild("Bottom/Discontinuation").gameObject.SetActive(false);

                SetTitle("今すぐ完成させますか？");
                label_text_.text = "精霊石を使って\n今すぐ完成させますか？";
                SetButtonText("完成させる", "やっぱりやめる");

                break;

            case WindowType.Discontinuation:
                // 残り時間表示
                windowUISprite_.transform.FindChild("Bottom/Completion").gameObject.SetActive(false);

                SetTitle("今すぐ中止しますか？");
                label_text_.text = "中止をしても使用した資源の半分しか\n戻ってきませんがよろしいですか？";
                SetButtonText("中止する", "やっぱりやめる");

                break;
        }

        Open();

        // The cost uses the next level's master entry; for cancellation this text is overwritten
        // by Update on the following frames.
        MasterFacilityData masterData = MasterFacilityData.GetFacilityData(CmpFacilitySceneMain.GetFacilityType(_Item.facilityType), _Item.facilityData.level_ + 1);
        label_value_.text = string.Empty + GetShortCutCost(_Item.facilityData.timeLimit_, masterData.shortcutCost_);
    }

    public void TapPositiveButton()
    {
        // Any facility action window still open is closed first.
        CmpFacilityActionWindow window = GameObject.Find("UI Root").GetComponentInChildren<CmpFacilityActionWindow>();
        if (window != null)
        {
            window.Close();
        }

        // If the upgrade has already finished by tap time, either choice just plays a sound, shows
        // the end window and closes this one.
        if (cmpSceneMain_.CheckFinishedUpGrade(facilityItem_))
        {
            // 完成
            switch (windowType_)
            {
                case WindowType.Completion:
                    Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BASE_GRADE_UP), 1f);
                    break;

                case WindowType.Discontinuation:
                    Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.CLOSE), 1f);
                    break;
            }
            cmpSceneMain_.CreateEndUpGradeWindow(facilityItem_);
            TapNegativeButton();
        }
        else
        {
            // 完了していない
            if (windowType_ == WindowType.Completion)
            {
                // 完成
                MasterFacilityData masterData = MasterFacilityData.GetFacilityData(CmpFacilitySceneMain.GetFacilityType(facilityItem_.facilityType), facilityItem_.facilityData.level_ + 1);
                // Recomputed at tap time, so the cost can be lower than the figure shown when the
                // window opened.
                int totalCost = GetShortCutCost(facilityItem_.facilityData.timeLimit_, masterData.shortcutCost_);
                if (totalCost <= Singleton<UserDataManager>.instance.SpiritStone)
                {
                    // 購入可能
                    Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BASE_GRADE_UP), 1f);
                    StartCoroutine(cmpSceneMain_._Completion(new CmpFacilitySceneMain.LoadEnd(() => {
                        TapNegativeButton();
                    }), facilityItem_));
                }
                else
                {
                    // 魔法石が足りない
                    Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1f);
                    // Without enough stones, this window closes and a stone purchase confirmation
                    // opens for the full cost.
                    TapNegativeButton();
                    cmpSceneMain_.CreateConfimationBuyStone(totalCost);
                }
            }
            else
            { 
                // 中止
                Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.CLOSE), 1f);
                StartCoroutine(cmpSceneMain_._Discontinuation(new CmpFacilitySceneMain.LoadEnd(() => {
                    TapNegativeButton();
                }), facilityItem_));
            }
        }
    }

    public void TapNegativeButton()
    {
        Close();
        // The window is destroyed once the close finishes.
        closeFinishDelegate_ = delegate()
        {
            Destroy(gameObject);
        };
    }

    /// <summary>
    /// ボタンテキスト変更
    /// </summary>
    /// <param name="_positiveText"></param>
    /// <param name="_negativeText"></param>
    public void SetButtonText(string _positiveText, string _negativeText)
    {
        label_positiveButton_.text = _positiveText;
        label_negativeButton_.text = _negativeText;
    }

    /// <summary>
    /// Returns remaining minutes divided by _totalCost, rounded up, with a minimum of 1. The end
    /// time is first moved 90 seconds earlier: with 30 minutes left and _totalCost 10, 28.5 / 10 =
    /// 2.85 gives 3. An end time 90 seconds away or less gives 1.
    /// </summary>
    private int GetShortCutCost(DateTime _endTime, int _totalCost)
    {
        int shortCutCost = 0;
        _endTime = _endTime.AddSeconds(-90.0); // 1.5分ごまかす
        TimeSpan timeSpan = _endTime - DateTime.Now;
        double totalMinutes = timeSpan.TotalMinutes;
        TraceLogUtility.Log("totalMinutes->" + totalMinutes);
        if (totalMinutes > 0)
        {
            double result = totalMinutes / System.Convert.ToDouble(_totalCost);
            TraceLogUtility.Log("result->" + result);
            shortCutCost = Mathf.CeilToInt((float)result);
            TraceLogUtility.Log("shortCutCost->" + shortCutCost);
        }
        if (shortCutCost <= 0)
        {
            shortCutCost = 1;
        }
        return shortCutCost;
    }
}
