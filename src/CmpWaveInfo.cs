/*
 * Runs the quest HUD: a countdown label driven by a TimeKeeper, three drop-box counters, a wave
 * label and an info plate shown or hidden with tweens. SetEndlessDungeon chooses which plate,
 * tween control and time label are the targets, so until it runs, time text and plate toggles have
 * nothing to act on. Timer flow: SetTimer stores the limit, StartTimer stamps the TimeKeeper, and
 * Update counts down and fires timeoverDelegate_ once. isSealed_ freezes the timer for tutorials
 * or a limit of -1. Drop counts can be saved to and restored from a comma-separated string.
 */
using UnityEngine;
using System;

/// <summary>
/// クエストタイマー、ボックスアイコン制御クラス
/// </summary>
public class CmpWaveInfo : MonoBehaviour
{
    //====================
    // ボックスアイコンの種類
    //====================
    public UILabel timerLabel_;		//残り時間
    public UILabel commonBoxCountLabel_;	//ドロップ数（コモン）
    public UILabel unCommonBoxCountLabel_;	//ドロップ数（アンコモン）
    public UILabel rareBoxCountLabel_;		//ドロップ数（レア）
    public UILabel waveRoundLabel_;			//ウェーブ数表示
    public UISprite menuButtonFrame_;		//メニューボタンの枠線
    public UIButton pauseButton_;			//一時停止ボタン
    public UIButton speedButton_;			//倍速トグルボタン
    public UIButton menuButton_;			//メニューボタン


    //表示ボタン
    public CmpUITweenControl infoPlateTweenControl_;
    public UIButton infoPlateOnOffButton_;
    /// <summary>
    /// Current open/closed state of the info plate, flipped by the toggle button.
    /// </summary>
    bool isInfoOnOff_;
    public UISprite infoPlate_;

    //エンドレスダンジョン
    public UISprite endlessDungeonInfoPlate_;
    public UILabel endlessTimeLabel_;
    public UILabel endlessFloorLabel_;
    public CmpUITweenControl endlessDungeonInfoPlateTweenControl_;
    public Transform endlessDungeonInfoButtonAnchor_;
    bool isEndlessDungeon_;

    //表示対象
    UILabel targetTimeLabel_;
    CmpUITweenControl targetPlateTweenControl_;

    //内部処理
    int[] boxCountList_;
    /// <summary>
    /// Once true, Update returns at once, and nothing here sets it back to false.
    /// </summary>
    bool isSealed_;
	
	int limitTime_;
    /// <summary>
    /// Last shown whole seconds, clamped to at least 0, and exposed as CurrentTime.
    /// </summary>
    int currentTimer_;

    TimeKeeper timeKeeper_;
    /// <summary>
    /// True from StartTimer until time-over, or until SetTimer is called again.
    /// </summary>
    bool isTimer_;

    /// <summary>
    /// 制限時間のタイムオーバー処理用ハンドラ
    /// </summary>
    public delegate void OnTimeOver();
    public OnTimeOver timeoverDelegate_;

    int maxWaveNum_;
    int currentWaveNum_;

    /// <summary>
    /// Minutes, then seconds padded to two digits.
    /// </summary>
    static readonly string TimerLabelFormat = "残り{0}:{1:D2}";
    static readonly string WaveRoundLabelFormat = "Wave {0} / {1}";
	void OnDestroy()
	{
		//UIオブジェクト
		timerLabel_ = null;
        targetTimeLabel_ = null;
        commonBoxCountLabel_ = null;
		unCommonBoxCountLabel_ = null;
		rareBoxCountLabel_ = null;
		waveRoundLabel_ = null;
		menuButtonFrame_ = null;
		pauseButton_ = null;
		speedButton_ = null;
		menuButton_ = null;

        //時間取得管理
        timeKeeper_ = null;

        //オブジェクト参照保持の解除
        timeoverDelegate_ = null;
		
		//カウント系
		boxCountList_ = null;

        infoPlateTweenControl_=null;
        targetPlateTweenControl_ = null;
        infoPlateOnOffButton_ = null;
        infoPlate_=null;

        endlessDungeonInfoPlate_=null;
        endlessTimeLabel_=null;
        endlessFloorLabel_ = null;
        endlessDungeonInfoPlateTweenControl_ = null;

        endlessDungeonInfoButtonAnchor_ = null;
	}

    private void Awake()
    {
        //タイマー用
        currentTimer_ = 0;

        //時間取得管理
        timeKeeper_ = new TimeKeeper();

        isTimer_ = false;
        isSealed_ = false;
    }
    
	void Start()
    {
		//インスペクター制御対応
		boxCountList_ = new int[3];
		SetStageName(string.Empty);
        SetTimeLabel(0);
    }

    void Update()
    {
        //自動更新OFFならリターンする
        if (isSealed_ == true)
        {
            return;
        }

        if (timeKeeper_ != null && isTimer_ == true)
        {

            // The remaining seconds are floored for display, so 59.7 shows as 59.
            float elapsedTime = (float)timeKeeper_.GetTimeLeftSeconds(limitTime_);
            SetTimeLabel(Mathf.FloorToInt(elapsedTime));
            if (timeKeeper_.CheckPassageSeconds(limitTime_))
            {
                // isTimer_ is cleared before the callback so that time-over fires only once.
                isTimer_ = false;
                if (this.timeoverDelegate_ != null)
                {
                    this.timeoverDelegate_();
                }
            }
        }
    }

    /// <summary>
    /// エンドレスダンジョンかどうかの設定
    /// ※Awake後にしか呼べない
    /// </summary>
    /// <param name="_isEndlessDungeon"></param>
    public void SetEndlessDungeon(bool _isEndlessDungeon)
    {
        isEndlessDungeon_ = _isEndlessDungeon;
        
        //通常ダンジョン
        if (infoPlate_ != null)
        {
            // Only one plate stays active: the normal plate for regular dungeons and the endless
            // plate otherwise.
            infoPlate_.gameObject.SetActive(!isEndlessDungeon_);
        }

        //エンドレスダンジョン
        if (endlessDungeonInfoPlate_ != null)
        {
            endlessDungeonInfoPlate_.gameObject.SetActive(isEndlessDungeon_);
        }


        //エンドレスダンジョン
        if (isEndlessDungeon_ == true)
        {
            if (infoPlateOnOffButton_ != null && endlessDungeonInfoButtonAnchor_ != null)
            {
               // The toggle button moves to the endless anchor's local position, which is copied
               // so the anchor is not changed.
               Vector3 localPosition = CommonUtility.Vector3Copy(endlessDungeonInfoButtonAnchor_.localPosition);
               infoPlateOnOffButton_.transform.localPosition = localPosition;
            }
 
            targetPlateTweenControl_ = endlessDungeonInfoPlateTweenControl_;
            targetTimeLabel_ = endlessTimeLabel_;
        }
        //通常ダンジョン
        else
        {
            targetPlateTweenControl_ = infoPlateTweenControl_;
            targetTimeLabel_ = timerLabel_;
        }

    }

    public void Initialize(bool _isFirst = true) {
        // Only the first call forces the plate open, without animation.
        if (_isFirst == true) {
            isInfoOnOff_ = true;
            SetInfoVisible(isInfoOnOff_, true);
        }
    }

    public int CurrentTime {
        get { return this.currentTimer_; }
    }

    /// <summary>
	/// 制限時間を取得
	/// </summary>
	public int LimitTime { get { return limitTime_; } }

	public void SetStageName(string _stageName)
    {
    }

    void SetTimeLabel(int _timer)
    {
        // An unchanged value returns early, so the label string is not rebuilt every frame.
        if (currentTimer_ == _timer)
        {
            return;
        }

        currentTimer_ = _timer;
        if (0 > currentTimer_)
        {
            currentTimer_ = 0;
        }

        if (targetTimeLabel_)
        {
            int minute = currentTimer_ / 60;
            int second = currentTimer_ % 60;
            // For example, 125 seconds gives minute 2 and second 5, shown as 2:05.
            targetTimeLabel_.text = string.Format(TimerLabelFormat, minute, second);
        }
    }

    public void SetWaveRound(int _currentWaveNum,int _maxWaveNum) {
        currentWaveNum_ = _currentWaveNum;
        maxWaveNum_ = _maxWaveNum;
        if (waveRoundLabel_) {
            waveRoundLabel_.text = string.Format(WaveRoundLabelFormat, currentWaveNum_, maxWaveNum_);
        }
    }

    //エンドレスダンジョンの階数設定
    public void SetEndlessFloor(int _floor)
    {
        if (endlessFloorLabel_)
        {
            endlessFloorLabel_.text = _floor.ToString();
        }
    }

    public void SetTimer(int _limitTime)
    {
        // Any running countdown stops until StartTimer is called again.
        isTimer_ = false;
        this.limitTime_ = _limitTime;
        SetTimeLabel(_limitTime);

        //チュートリアルだったらタイマーが動かない
        if (Singleton<UserDataManager>.instance.IsTutorial())
        {
            isSealed_ = true;
			if (targetTimeLabel_) { targetTimeLabel_.text = "∞"; }
        }

        //制限秒数が-1ならタイマーが動かない
        if (_limitTime == -1)
        {
            isSealed_ = true;
			if (targetTimeLabel_) { targetTimeLabel_.text = "∞"; }
        }
    }

    public void StartTimer() {
        // Calls the static TimeKeeper.Start, then stamps this instance so the remaining time is
        // counted from now.
        TimeKeeper.Start();
        timeKeeper_.SetTime();
        isTimer_ = true;
    }

    public void ReStartTimer()
    {
        // Like StopTimer, this only calls the static TimeKeeper method; the stamp and isTimer_
        // stay as they are.
        TimeKeeper.Start();
    }

    public void StopTimer()
    {
        TimeKeeper.Stop();
    }

    /// <summary>
    /// 情報欄を表示する.
    /// ショップから戻ってきた時に使用.
    /// </summary>
    public void ReDisplayInfo() {
        // Reopens the plate with animation, and only when it is closed.
        if (false == isInfoOnOff_) {
            isInfoOnOff_ = true;
            SetInfoVisible(isInfoOnOff_, false);
        }
    }

    public void SetDropBoxCount(int _rankType, int _count)
    {
        SetDropBox(_rankType, _count);
    }

    public void AddDropBoxCount(int _rankType)
    {
        // Ranks outside 1–3 are ignored; in range, the cached count plus one is written back
        // through SetDropBox.
        int index = _rankType - 1;
        if (0 > index || index >= boxCountList_.Length)
        {
            return;
        }
        int count = boxCountList_[index];
        SetDropBox(_rankType, (count + 1));
    }

    void SetDropBox(int _rankType, int _count)
    {
        // The range check runs before the switch, so an out-of-range rank changes neither a label
        // nor the cache.
        int index = _rankType - 1;
        if (0 > index || index >= boxCountList_.Length)
        {
            return;
        }

        switch (_rankType)
        {
            case 1:
                if (commonBoxCountLabel_)
                {
                    commonBoxCountLabel_.text = _count.ToString();
                }
                break;
            case 2:
                if (unCommonBoxCountLabel_)
                {
                    unCommonBoxCountLabel_.text = _count.ToString();
                }
                break;
            case 3:
                if (rareBoxCountLabel_)
                {
                    rareBoxCountLabel_.text = _count.ToString();
                }
                break;
        }
        // The cache is updated even when the matching label is not assigned.
        boxCountList_[index] = _count;
    }

    public string CreateDropCountSaveData()
    {

        string strData = string.Empty;
        if (boxCountList_ != null)
        {

            // Common, uncommon and rare counts in that order, for example "3,0,1"; the result is
            // empty before Start creates the array.
            strData = string.Format(
                "{0},{1},{2}",
                boxCountList_[0],
                boxCountList_[1],
                boxCountList_[2]
            );
        }
        return strData;
    }

    public void SetDropCount(string _saveData)
    {
        if (string.IsNullOrEmpty(_saveData) == false)
        {

            string[] saveSplitData = _saveData.Split(',');
            // Only data with exactly three fields is applied; empty fields keep their current
            // count, and int.Parse throws FormatException on text that is not a number.
            if (saveSplitData != null && saveSplitData.Length == 3)
            {
                for (int index = 0; index < saveSplitData.Length; index++)
                {
                    if (string.IsNullOrEmpty(saveSplitData[index]))
                    {
                        continue;
                    }
                    // Field position plus one gives the rank, matching the order written by
                    // CreateDropCountSaveData.
                    SetDropBox(index + 1, int.Parse(saveSplitData[index]));
                }
            }
        }
    }

	/// <summary>
	/// メニューボタンを押せないようにする
	/// チュートリアル用
	/// </summary>
	public void InvalidMenuButton()
	{
		//リセットボタン周辺を見えなくすることでごまかす
		if( menuButtonFrame_ ){ menuButtonFrame_.gameObject.SetActive(false); }
	}

    public void OnClick_InfoOnOffButton() {
        // User toggles animate, unlike the first show in Initialize.
        isInfoOnOff_ = !isInfoOnOff_;
        SetInfoVisible(isInfoOnOff_);
    }

    public void SetInfoVisible(bool _visible, bool _animSkip = false) {

		TraceLogUtility.Log("////////////////////////////////<<<<<<<<<<<<<<<<<<");

        // The button sprite and the plate are updated together so they always agree.
        ChangeOnOffButton(_visible);
        SetInfoPlateVisible(_visible, _animSkip);
	}
    

    private void ChangeOnOffButton(bool _on) {
        // Sprite name for the open state, swapped for the closed-state name below.
        string spriteName = "kari_on";

        //閉じる
        if (false == _on) {
            spriteName = "kari_off";
        }

        if (infoPlateOnOffButton_) {
            infoPlateOnOffButton_.normalSprite = spriteName;
            infoPlateOnOffButton_.disabledSprite = spriteName;
        }
    }

    private void SetInfoPlateVisible(bool _visible, bool _isSkip = false) {

        // With no target tween control, nothing moves and only the button sprite changes.
        if (targetPlateTweenControl_)
        {
            // Play animates to the new state, while Skip jumps straight to it.
            if (false == _isSkip){
                targetPlateTweenControl_.Play(_visible);
            }else{
                targetPlateTweenControl_.Skip(_visible);
            }
        }
    }

}
