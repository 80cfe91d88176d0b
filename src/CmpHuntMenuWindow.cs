/*
 * Runs the pause menu window: it shows stage and area names and opens and closes with the base
 * window's animation. Close and escape clicks lock further clicks, wait a short delay and then
 * close. An escape request is remembered, so the registered escape listeners run once the close
 * animation reports the Close state. Option clicks run the option listeners at once. The window is
 * hidden by moving it far above its visible position rather than by deactivating it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ================================================>
/**
* @brief    狩りゲームメニューウィンドウComponent.
* @date     2014.7.7
*/
// ================================================<
public class CmpHuntMenuWindow : CmpUIWindow
{
    public delegate void OnMenuOptionClick();
    public delegate void OnMenuEscapeClick();

    //--------------------------------.
    // 定数定義.
    //--------------------------------.
    static private readonly Vector3 InvisibleAnchor = new Vector3(0.0f, 1000.0f, 0f);
    static private readonly Vector3 VisibleAnchor = Vector3.zero;

    //--------------------------------.
    // 公開メンバ変数.
    //--------------------------------.
    public UILabel stageLabel_;
    public UILabel areaLabel_;

    public UIButton debugWaveSkipButton_;
    public OnDebugWaveSkipButtonClick debugWaveSkipButtonDelegate_;

    // このウィンドウを閉じた後、エスケープ処理を行う場合true
    private bool isEscape_ = false;
    // 連打を阻止するためのflag
    private bool isOverlap_ = false;

    //--------------------------------.
    // コールバックリスト.
    //--------------------------------.
    List<OnMenuOptionClick> menuOptionListDelegate_ = null;
    /// <summary>
    /// Created in Awake; delegates added before then are dropped.
    /// </summary>
    List<OnMenuEscapeClick> menuEscapeListDelegate_ = null;

    public void AddDelegateOption(OnMenuOptionClick _delegate)
    {
        // Before Awake the list is null, and the delegate is discarded without error.
        if (menuOptionListDelegate_ != null) {
            menuOptionListDelegate_.Add(_delegate);
        }
    }

    public void AddDelegateEscape(OnMenuEscapeClick _delegate)
    {
        if (menuEscapeListDelegate_ != null) {
            menuEscapeListDelegate_.Add(_delegate);
        }
    }
    // ================================================>
    /**
     * @brief   破棄時処理.
     */
    // ================================================<
    protected override void OnDestroy()
    {
        // Base cleanup runs first, then the labels and listeners are released.
        base.OnDestroy();
		stageLabel_ = null;
		areaLabel_ = null;
        if (menuOptionListDelegate_ != null) { menuOptionListDelegate_.Clear(); }
        menuOptionListDelegate_ = null;
        if (menuEscapeListDelegate_ != null) { menuEscapeListDelegate_.Clear(); }
        menuEscapeListDelegate_ = null;

		debugWaveSkipButton_ = null;
		debugWaveSkipButtonDelegate_ = null;
	}

    // ================================================>
    /**
     * @brief   初期化前処理.
     */
    // ================================================<
    protected override void Awake()
    {
        // The lists exist from here on, so listeners registered after this Awake are kept.
        menuOptionListDelegate_ = new List<OnMenuOptionClick>();
        menuEscapeListDelegate_ = new List<OnMenuEscapeClick>();

		if (debugWaveSkipButton_) {
			// The debug wave-skip button starts hidden, and nothing in this class shows it.
			debugWaveSkipButton_.gameObject.SetActive(false);
		}

        base.Awake();

        isEscape_ = false;
    }

    // ================================================>
    /**
    * @brief   初期化処理.
    */
    // ================================================<
    void Start()
    {
        transform.localPosition = VisibleAnchor;

        if (tweenControl_) {
            tweenControl_.Skip(false);
        }
    }

    // ================================================>
    /**
    * @brief   更新処理.
    */
    // ================================================<
    void Update()
    {
    }

    public void SetData(string _stageName, string _areaName)
    {
        if (stageLabel_) {
            stageLabel_.text = _stageName;
        }
        if (areaLabel_) {
            areaLabel_.text = _areaName;
        }
    }

    // ================================================>
    /**
     * @brief   ウィンドウを開く.
     */
    // ================================================<
    public void OpenMenuWindow()
    {
        // Moves the window back from the hidden anchor before opening, since SetHide only changes
        // its position.
        transform.localPosition = VisibleAnchor;

        this.Open();
    }

    public void SetHide()
    {
        transform.localPosition = InvisibleAnchor;
    }

    protected override void OpenSetup()
    {
        base.OpenSetup();
        // Each open clears the escape request and the click lock, so a new close or escape is
        // accepted.
        isEscape_ = false;

        isOverlap_ = false;
    }

    public override void OnAnimationFinish(CmpUITweenControl _uiControl)
    {
        base.OnAnimationFinish(_uiControl);

        // Escape listeners run only after the close animation ends in the Close state, not at
        // click time.
        if (state_ == State.Close) {
            if (isEscape_) {
                ExecuteEscape();
            }
        }
    }

    public void OnClickClose()
    {
        // isOverlap_ blocks further close and escape clicks until the next OpenSetup.
        if (isOverlap_) {
            return;
        }
        isOverlap_ = true;

        StartCoroutine(_RequestClose());
    }

    public void OnClickOption()
    {
        // Checks the lock but does not set it, so the option can fire repeatedly while the window
        // is open.
        if (isOverlap_) {
            return;
        }

        ExecuteOption();
    }
	
    public void OnClickEscape()
    {
        if (isOverlap_) {
            return;
        }
        isOverlap_ = true;

        // Remembered so that OnAnimationFinish runs the escape listeners after closing.
        isEscape_ = true;

        StartCoroutine(_RequestClose());
    }


	public delegate void OnDebugWaveSkipButtonClick();

	public void OnDebugWaveSkipButton()
	{
		if (debugWaveSkipButtonDelegate_ != null) {
			debugWaveSkipButtonDelegate_();
		}
	}

    private void ExecuteOption()
    {
        if (menuOptionListDelegate_ != null) {
            for (int i = 0; i < menuOptionListDelegate_.Count; i++) {
                // Null entries are skipped, and listeners run in registration order.
                if (menuOptionListDelegate_[i] == null) { continue; }
                menuOptionListDelegate_[i]();
            }
        }
    }

    private void ExecuteEscape()
    {
        if (menuEscapeListDelegate_ != null) {
            for (int i = 0; i < menuEscapeListDelegate_.Count; i++) {
                if (menuEscapeListDelegate_[i] == null) { continue; }
                menuEscapeListDelegate_[i]();
            }
        }
    }

    IEnumerator _RequestClose()
    {
        // Waits one frame, then keeps yielding until more than 0.05 of
        // HuntingGameManager.nsDeltaTime has accumulated, then closes. For example, at 0.02 per
        // frame that takes three more frames.
        yield return 0;
        float timer = 0.0f;
        while (timer <= 0.05f) {
            timer += HuntingGameManager.nsDeltaTime;
            yield return 0;
        }

        Close();
    }

    public void OnDebugButton()
    {
        // Ends the pause directly through the game manager, without closing the menu.
        HuntingGameManager.instance.FinishPause();
    }
}
