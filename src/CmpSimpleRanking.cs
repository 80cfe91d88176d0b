/*
 * Shows a ranking panel that opens and closes on a button tap. When opening, OnButton runs a
 * coroutine that asks the server for the war ranking. On success it rebuilds the grid of rows
 * through the JSON SetData overload and then plays the show tween. Closing only plays the tween
 * with disp_ false. The flags isConnection_ and isFinish_ make taps be ignored while a request or
 * a tween is still running. Both SetData overloads show a no-ranking label instead of the grid
 * when the list is empty.
 */
using System;
using System.Collections;
using UnityEngine;

public class CmpSimpleRanking : MonoBehaviour
{
    public CmpSimpleRanking.OnBtnTap onBtnTap_;
    public UILabel TitleTextLabel_;
    public UILabel FooterTextLabel_;
    public UIGrid gridItemParent_;
    public UILabel labelNoRanking_;
    public GameObject simpleRankingItemPlefab_;
    /// <summary>
    /// True from the tap that opens the panel until the tap that closes it; OnButton flips it
    /// before the tween is played.
    /// </summary>
    private bool disp_;
    /// <summary>
    /// Set when a ranking request starts and cleared in its response callback, whether the request
    /// succeeded or failed.
    /// </summary>
    private bool isConnection_;
    /// <summary>
    /// False from a tap until the tween's finishDelegate_ fires; Start sets it true so the first
    /// tap is accepted.
    /// </summary>
    private bool isFinish_;
    /// <summary>
    /// The {0} placeholder is filled with the phase group through string.Replace, not
    /// string.Format.
    /// </summary>
    private static readonly string PHASE_TEXT = "フェーズランキング(グループ{0})";
    /// <summary>
    /// {0} receives the hour and {1} the minute returned by GetLastUpdateTime.
    /// </summary>
    private static readonly string PHASE_LAST_UPDATE_TIME = "※{0}時{1}分更新";

    private void Start()
    {
        this.isFinish_ = true;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Builds rows from the ranking list already held in WarData; an empty list only swaps the grid
    /// for the no-ranking label.
    /// </summary>
    public void SetData(WarData _data)
    {
        System.Collections.Generic.List<SimpleRankingData> simpleRankingList_ = _data.simpleRankingList_;
        if (simpleRankingList_.Count == 0)
        {
            this.gridItemParent_.gameObject.SetActive(false);
            this.labelNoRanking_.gameObject.SetActive(true);
        }
        else
        {
            this.gridItemParent_.gameObject.SetActive(true);
            this.labelNoRanking_.gameObject.SetActive(false);
            // For example, phaseGroup_ 3 puts "3" in place of {0}.
            this.TitleTextLabel_.text = CmpSimpleRanking.PHASE_TEXT.Replace("{0}", string.Empty + _data.phaseGroup_);
            string[] lastUpdateTime = this.GetLastUpdateTime(_data.lastUpDateTime_);
            string text = CmpSimpleRanking.PHASE_LAST_UPDATE_TIME;
            text = text.Replace("{0}", lastUpdateTime[0]);
            text = text.Replace("{1}", lastUpdateTime[1]);
            this.FooterTextLabel_.text = text;
            foreach (SimpleRankingData current in simpleRankingList_)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.simpleRankingItemPlefab_);
                // Assigning transform.parent keeps the world transform, so the local scale is
                // reset to 1 on the next line.
                gameObject.transform.parent = this.gridItemParent_.transform;
                gameObject.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                CmpSimpleRankingItem component = gameObject.GetComponent<CmpSimpleRankingItem>();
                this.gridItemParent_.AddChild(gameObject.transform);
                component.setTexts(current.rank_, current.userName_, current.point_);
            }
        }
    }

    /// <summary>
    /// Called with the server response; existing rows are removed first, so each call shows only
    /// the new data.
    /// </summary>
    public void SetData(JsonData _data)
    {
        System.Collections.Generic.List<Transform> childList = this.gridItemParent_.GetChildList();
        foreach (Transform current in childList)
        {
            // Destroy is deferred to the end of the frame, so the child is detached first;
            // otherwise Reposition would still lay it out.
            current.parent = null;
            UnityEngine.Object.Destroy(current.gameObject);
        }
        this.gridItemParent_.Reposition();
        System.Collections.Generic.List<SimpleRankingData> list = new System.Collections.Generic.List<SimpleRankingData>();
        JsonData[] jsonArray = _data.GetJsonArray("ranking");
        if (jsonArray != null)
        {
            JsonData[] array = jsonArray;
            for (int i = 0; i < array.Length; i++)
            {
                JsonData jsonData = array[i];
                SimpleRankingData simpleRankingData = new SimpleRankingData();
                simpleRankingData.id_ = jsonData.GetInt("user_id");
                simpleRankingData.userName_ = jsonData.GetString("user_name");
                simpleRankingData.rank_ = jsonData.GetInt("rank");
                // The score arrives as a string; int.Parse throws if it is not numeric.
                simpleRankingData.point_ = int.Parse(jsonData.GetString("value"));
                list.Add(simpleRankingData);
            }
        }
        // With no entries the title still shows the group from the WarData singleton, and the
        // footer is hidden because there is no time to report.
        if (list.Count == 0)
        {
            this.gridItemParent_.gameObject.SetActive(false);
            this.labelNoRanking_.gameObject.SetActive(true);
            this.FooterTextLabel_.gameObject.SetActive(false);
            this.TitleTextLabel_.text = CmpSimpleRanking.PHASE_TEXT.Replace("{0}", string.Empty + WarData.GetInstance().phaseGroup_);
        }
        else
        {
            this.gridItemParent_.gameObject.SetActive(true);
            this.labelNoRanking_.gameObject.SetActive(false);
            this.FooterTextLabel_.gameObject.SetActive(true);
            this.TitleTextLabel_.text = CmpSimpleRanking.PHASE_TEXT.Replace("{0}", string.Empty + WarData.GetInstance().phaseGroup_);
            // last_update_time is Unix time, converted by CommonUtility.UnixToDate.
            string[] lastUpdateTime = this.GetLastUpdateTime(_data.GetLong("last_update_time"));
            string text = CmpSimpleRanking.PHASE_LAST_UPDATE_TIME;
            text = text.Replace("{0}", lastUpdateTime[0]);
            text = text.Replace("{1}", lastUpdateTime[1]);
            this.FooterTextLabel_.text = text;
            foreach (SimpleRankingData current2 in list)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.simpleRankingItemPlefab_);
                gameObject.transform.parent = this.gridItemParent_.transform;
                gameObject.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                CmpSimpleRankingItem component = gameObject.GetComponent<CmpSimpleRankingItem>();
                this.gridItemParent_.AddChild(gameObject.transform);
                component.setTexts(current2.rank_, current2.userName_, current2.point_);
            }
        }
    }

    /// <summary>
    /// Returns the hour and minute as unpadded numbers, so 9:05 gives "9" and "5".
    /// </summary>
    private string[] GetLastUpdateTime(long _date)
    {
        string[] array = new string[2];
        DateTime dateTime = CommonUtility.UnixToDate(_date);
        array[0] = string.Empty + dateTime.Hour;
        array[1] = string.Empty + dateTime.Minute;
        return array;
    }

    /// <summary>
    /// Toggles the panel; ignored while a request is pending or a tween has not finished.
    /// </summary>
    public void OnButton(CmpTerritoryScene _scene)
    {
        if (this.isConnection_)
        {
            return;
        }
        if (!this.isFinish_)
        {
            return;
        }
        // The tap callback runs before the state changes, whether the panel is opening or closing.
        if (this.onBtnTap_ != null)
        {
            this.onBtnTap_();
        }
        this.isFinish_ = false;
        if (this.disp_)
        {
            this.disp_ = false;
            CmpUITweenControl component = base.GetComponent<CmpUITweenControl>();
            component.finishDelegate_ = delegate (CmpUITweenControl _componet)
            {
                this.isFinish_ = true;
            };
            // Closing needs no server call; Play receives disp_, which is now false.
            component.Play(this.disp_);
        }
        else
        {
            GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面", "ランキングボタン押下", 1L);
            this.disp_ = true;
            // Rows are filled and the show tween started only from the success callback, so
            // isFinish_ stays false until then.
            base.StartCoroutine(this._ConnectionGetWarRanking(delegate (API.Response _responce)
            {
                this.SetData(_responce.json_);
                CmpUITweenControl component = base.GetComponent<CmpUITweenControl>();
                component.finishDelegate_ = delegate (CmpUITweenControl _componet)
                {
                    this.isFinish_ = true;
                };
                component.Play(this.disp_);
            }, _scene));
        }
        // Touch is enabled only while the panel is closed, set right after the tap rather than
        // after the tween.
        CmpTouchManager.SetTouchable(!this.disp_);
    }

    /// <summary>
    /// Shows the loading dialog, sends the request and yields each frame until a success sets res.
    /// </summary>
    public IEnumerator _ConnectionGetWarRanking(Action<API.Response> _callback, CmpTerritoryScene _scene)
    {
        this.isConnection_ = true;
        _scene.ShowLoadingDialog();
        bool res = false;
        Singleton<API.Connector>.instance.GetWarRanking(delegate (API.Response _res)
        {
            if (_res.isSuccess())
            {
                res = true;
                TraceLogUtility.Log("GetWarRanking : " + _res.json_.ToString());
                _callback(_res);
            }
            else
            {
                res = false;
                // On failure an error dialog is shown; its Positive button starts a fresh copy of
                // this coroutine with the same callback and scene.
                Singleton<API.Connector>.instance.LaunchError(_res, _scene.objUIRoot_, delegate (Dialog.DialogButtonType _type)
                {
                    if (_type == Dialog.DialogButtonType.Positive)
                    {
                        this.StartCoroutine(this._ConnectionGetWarRanking(_callback, _scene));
                    }
                }, false);
            }
            // The dialog is dismissed and the busy flag cleared for both outcomes.
            _scene.DismissLoadingDialgog(null);
            this.isConnection_ = false;
        }, 0, 0, 2);
        while (!res)
        {
            yield return 0;
        }
        yield break;
    }

    /// <summary>
    /// Signature of the optional onBtnTap_ callback invoked on each accepted tap.
    /// </summary>
    public delegate void OnBtnTap();
}
