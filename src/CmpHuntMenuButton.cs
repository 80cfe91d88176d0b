/*
 * Opens the hunt menu window and pauses the game, then restores the earlier pause state when the
 * window closes. OnMenuButton records whether the game was already paused, pauses through the
 * pause button, opens the window and marks the menu as open. The window calls back on close and on
 * escape. Closing lifts the pause only if it was off before the menu opened. SetMenuWindow and
 * SetPauseButton must be called before the first press for these steps to take effect.
 */
using UnityEngine;

// ================================================>
/**
* @brief    狩りゲームメニューボタンComponent.
* @date     2014.7.7
*/
// ================================================<
public class CmpHuntMenuButton : MonoBehaviour
{
    //-----------------------------.
    // リソース文字列定数定義.
    //-----------------------------.
    static readonly private string BtnName_n_   = "menu_btn_n";
    static readonly private string BtnName_a_   = "menu_btn_o";

    //-----------------------------.
    // ボタン状態.
    //-----------------------------.
    public enum BtnType {
        Normal,
        Active,
    };

    //-----------------------------.
    // 非公開メンバ変数.
    //-----------------------------.
    private UISprite uiSprite_;
    private UIButton uiButton_;

    private UIAtlas atlas_;

    private CmpPauseButton pauseButton_;

    private CmpHuntMenuWindow menuWindow_;

    /// <summary>
    /// Pause state at the moment the menu was opened, read when the window closes.
    /// </summary>
    private bool isPrecedePause_;

    // ================================================>
    /**
    * @brief   破棄時処理.
    */
    // ================================================<
    void OnDestroy()
    {
        uiSprite_    = null;
        uiButton_    = null;
        atlas_       = null;
        pauseButton_ = null;
        menuWindow_  = null;
    }

    // ================================================>
    /**
    * @brief   初期化前処理.
    */
    // ================================================<
    void Awake()
    {
        // Componentを取得.
        uiSprite_ = gameObject.GetComponent<UISprite>();
        // SetDisable and SetEnable use uiButton_, and Start uses uiSprite_, without a null check.
        uiButton_ = gameObject.GetComponent<UIButton>();
    }

    // ================================================>
    /**
    * @brief   初期化処理.
    */
    // ================================================<
    void Start()
    {
        // リソース読み込み.
        GameObject resource = Singleton<ResourceLoader>.instance.LoadPrefab("Image/Atlas/UI_1_Atlas");
        atlas_              = resource.GetComponent<UIAtlas>();
        uiSprite_.atlas     = atlas_;

        // ボタン状態の設定.
        SetBtnState(BtnType.Normal);
    }

    // ================================================>
    /**
    * @brief   更新処理.
    */
    // ================================================<
    void Update()
    {
    }

    // ================================================>
    /**
     * @brief   メニューウィンドウの設定を行う.
     */
    // ================================================<
    public void SetMenuWindow(CmpHuntMenuWindow _window)
    {
        menuWindow_ = _window;

        if (menuWindow_) {
            // Assignment replaces any close callback already on the window.
            menuWindow_.closeFinishDelegate_ = new CmpUIWindow.OnCloseFinish(OnMenuWindowClose);
            // The window keeps these only once its Awake has created its lists, so this must run
            // after that Awake. Each call adds another entry, so calling twice runs the handlers
            // twice.
            menuWindow_.AddDelegateOption(new CmpHuntMenuWindow.OnMenuOptionClick(OnMenuOptionButtonClick));
            menuWindow_.AddDelegateEscape(new CmpHuntMenuWindow.OnMenuEscapeClick(OnMenuEscapeButtonClick));
        }
    }

    public void SetPauseButton(CmpPauseButton _button)
    {
        pauseButton_ = _button;
    }

    public void SetDisable()
    {
        uiButton_.isEnabled = false;
    }

    public void SetEnable()
    {
        uiButton_.isEnabled = true;
    }

    // ================================================>
    /**
    * @brief   メニューボタンが押されたとき.
    */
    // ================================================<
    public void OnMenuButton()
    {
        // Read before pausing, so it reflects whether the pause was already on.
        isPrecedePause_ = HuntingGameManager.instance.isPause;

        //----------.
        // 先行コール.
        //----------.
        // ポーズ.
        if (pauseButton_) { pauseButton_.ExternalPause(); }

        // メニューウィンドウを開く.
        if (menuWindow_ != null) {
            // The menu flag is raised only when a window is set; the sprite changes in both cases.
            menuWindow_.OpenMenuWindow();
            HuntingGameManager.instance.isMenu_ = true;
        }
        // ボタン状態の設定.
        SetBtnState(BtnType.Active);
    }

    // ================================================>
    /**
    * @brief   メニューオプションボタンが押されたとき.
    */
    // ================================================<
    public void OnMenuOptionButtonClick()
    {
    }

    // ================================================>
    /**
    * @brief   メニューエスケープボタンが押されたとき.
    */
    // ================================================<
    public void OnMenuEscapeButtonClick()
    {
        // ポーズ処理解除
        if (pauseButton_) { pauseButton_.ExternalPauseCancel(); }
    }

    // ================================================>
    /**
     * @brief   メニューウィンドウが閉じられたとき.
     */
    // ================================================<
    public void OnMenuWindowClose()
    {
        // 先行時ポーズをしていなかったら.
        if (!isPrecedePause_) {
            // ポーズ処理解除
            if (pauseButton_) { pauseButton_.ExternalPauseCancel(); }
        }

        // Here the pause is lifted only when it was off before the menu opened, so a game paused
        // beforehand stays paused.
        SetBtnState(BtnType.Normal);
        // Cleared on every close, matching the flag raised in OnMenuButton.
        HuntingGameManager.instance.isMenu_ = false;
    }

    // ================================================>
    /**
    * @brief   ボタンの表示を設定する.
    */
    // ================================================<
    private void SetBtnState(BtnType _type)
    {
        // Unlisted types fall back to the normal sprite.
        string spriteName = BtnName_n_;

        switch (_type)
        {
            case BtnType.Normal:  spriteName = BtnName_n_;   break;
            case BtnType.Active:  spriteName = BtnName_a_;   break;
        }

        if (uiSprite_) { uiSprite_.spriteName  = spriteName; }
        if (uiButton_) { uiButton_.normalSprite = spriteName; }
    }

}
