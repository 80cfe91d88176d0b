/*
 * Cycles the game speed through its states on each press and shows a matching button sprite. A
 * press advances state_ to the next enum value, wrapping to the first. SetSpeed then pushes the
 * speed for that state to the hunting game manager's time scale and to TimeKeeper. GetCurrentSpeed
 * both reports the speed and updates the sprite. Each frame the button is disabled while the game
 * is paused.
 */
using UnityEngine;

// ================================================>
/**
* @brief    ゲーム倍速ボタンComponent.
* @date     2014.7.4
*/
// ================================================<
public class CmpGameSpeedButton : MonoBehaviour
{
    //-----------------------------.
    // 公開変数.
    //-----------------------------.
    public static float DoubleSpeed = 2f;

    //-----------------------------.
    // リソース文字列定数定義.
    //-----------------------------.
    static readonly private string BtnName_n_   = "speed_btn_n";
    /// <summary>
    /// Sprite names in the atlas loaded in Start, one per button state.
    /// </summary>
    static readonly private string BtnName_1_5_ = "speed_btn_1_5";
    static readonly private string BtnName_3_   = "speed_btn_3";

    //-----------------------------.
    // ボタン状態.
    //-----------------------------.
    public enum BtnType {
        Normal,
        Active1_5,
        Active3,
    };

    //-----------------------------.
    // 非公開メンバ変数.
    //-----------------------------.
    private UISprite uiSprite_;
    private UIButton uiButton_;
    private Battle.GameSpeedState state_;

    private UIAtlas atlas_;

    // ================================================>
    /**
    * @brief   破棄時処理.
    */
    // ================================================<
    void OnDestroy()
    {
        uiSprite_ = null;
        uiButton_ = null;
        atlas_    = null;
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
        uiButton_ = gameObject.GetComponent<UIButton>();

        // Each new button starts at normal speed and applies it in Awake, which resets any speed
        // left over from before.
        state_ = Battle.GameSpeedState.Normal;

        SetSpeed();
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
        // The atlas is assigned in Start, after Awake has already chosen a sprite name.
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
        //----------.
        // ポーズ中.
        //----------.
        if (HuntingGameManager.instance.isPause) {
            // Re-evaluated every frame, so the button follows pause changes made elsewhere.
            if (uiButton_) { uiButton_.isEnabled = false; }
        }
        //----------.
        // ポーズ中じゃない.
        //----------.
        else {
            if (uiButton_) { uiButton_.isEnabled = true; }
        }
    }

    // ================================================>
    /**
    * @brief   ゲームスピードボタンが押されたとき.
    */
    // ================================================<
    public void OnGameSpeedButton()
    {
        // ゲームスピードステートの最大数を取得する.
        int maxCount = System.Enum.GetValues(typeof(Battle.GameSpeedState)).Length;
        // 次のゲームスピードステートを取得する.
        int next = ((int)state_ + 1) % maxCount;

        // ゲームスピードステートに現在のゲームスピードをキャスト.
        Battle.GameSpeedState nextState = (Battle.GameSpeedState)System.Enum.ToObject(typeof(System.DayOfWeek), next);
        // The next index is (state_ + 1) modulo the number of state values, so the last state
        // wraps to the first.
        state_ = nextState;

        // ゲームスピードの設定.
        SetSpeed();
    }

    // ================================================>
    /**
    * @brief   ゲームスピードを設定する.
    */
    // ================================================<
    void SetSpeed()
    {
        // 現在のゲームスピードを取得する.
        float currentSpeed = GetCurrentSpeed();

        // ゲームスピードの設定を適用する.
        HuntingGameManager.instance.SetTimeScale(currentSpeed);
        // ゲーム実行速度の設定.
        TimeKeeper.Speed(currentSpeed);
    }

    // ================================================>
    /**
    * @brief   現在のゲームスピードを取得する.
    * @return  現在のゲームスピード.
    */
    // ================================================<
    public float GetCurrentSpeed()
    {
        // Stays 0 when state_ matches none of the cases.
        float speed = 0f;
        BtnType type = BtnType.Normal;

        // Normal gives 1x, Speed1_5 gives 1.5x and Speed3 gives 3x, each with its own sprite.
        switch (state_)
        {
            case Battle.GameSpeedState.Normal:
                speed = 1f;
                type  = BtnType.Normal;
                break;
            case Battle.GameSpeedState.Speed1_5:
                speed = 1.5f;
                type  = BtnType.Active1_5;
                break;
            case Battle.GameSpeedState.Speed3:
                speed = 3f;
                type  = BtnType.Active3;
                break;
        }

        // Side effect: every call, including the one from Awake, changes the button's sprite.
        SetBtnState(type);

        return speed;
    }

    // ================================================>
    /**
    * @brief   ボタンの表示を設定する.
    */
    // ================================================<
    private void SetBtnState(BtnType _type)
    {
        // Defaults to the normal sprite for unlisted types.
        string spriteName = BtnName_n_;

        switch (_type)
        {
            case BtnType.Normal:  spriteName = BtnName_n_;   break;
            case BtnType.Active1_5: spriteName = BtnName_1_5_; break;
            case BtnType.Active3: spriteName = BtnName_3_;   break;
        }

        if (uiSprite_) { uiSprite_.spriteName  = spriteName; }
        // Also set as normalSprite, so the button's resting sprite matches the chosen state.
        if (uiButton_) { uiButton_.normalSprite = spriteName; }
    }
}
