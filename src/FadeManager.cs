/*
 * Drives screen fades and faded scene changes through a child CmpFadeManager component, which
 * plays each fade and reports its end through the two finish hooks set in Awake. In this class a
 * FadeIn runs from Original to the covered Fade state, and a FadeOut runs back to Original, as
 * OnFadeInFinish and OnFadeOutFinish show. LoadLevel starts a coroutine that fades in and loads
 * the scene with activation held back. It waits for both the load and OnFadeInFinish, then
 * activates the scene and fades out, unless sceneFadeOutOptional_ defers that to
 * SceneFadeOutStart. type_ decides whether finish events go to the scene delegates or the simple
 * delegates.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// フェードマネージャ
/// </summary>
public class FadeManager : Singleton<FadeManager>
{
    //--------------------------------------------------------//
    #region 各種宣言.

    public static readonly float DefaultFadeSpeed = 4.0f;   // ※ 1.0f / 0.25f(sec)
    
    /// <summary>
    /// When true, a scene load stays covered after activation until SceneFadeOutStart is called.
    /// Start and each finished scene fade-out set it back to false, so it must be set again for
    /// every load that needs it.
    /// </summary>
    public bool sceneFadeOutOptional_
    {
        get;
        set;
    }

    /// <summary>
    /// Each delegate slot holds a single callback: the setters below replace rather than add, and a
    /// null slot is skipped when the fade ends.
    /// </summary>
    public delegate void OnSceneFadeIn();
    public delegate void OnSceneFadeOut();
    public delegate void OnSimpleFadeIn();
    public delegate void OnSimpleFadeOut();

    /// <summary>
    /// Set by LoadLevel, FadeStart and ImmediateFade. Scene routes finish events to the scene
    /// delegates, and any other value routes them to the simple ones. Its default is Non.
    /// </summary>
    public Type type_ { get; private set; }
    /// <summary>
    /// Original and Fade are resting states. FadeIn and FadeOut mean a transition is running, which
    /// is what _NextFadeStart waits out.
    /// </summary>
    public State state_ { get; private set; }

    /// <summary>
    /// Recorded when StartSceneLoad begins, before the load has completed.
    /// </summary>
    public string toSceneName_ { get; private set; }

    #endregion
    //--------------------------------------------------------//
    #region 定数／列挙型.

    /// <summary> フェード種別 </summary>
    public enum Type
    {
        Non,
        Scene, 
        FadeIn, 
        FadeOut
    };

    /// <summary> 状態 </summary>
    public enum State
    {
        Original,
        FadeIn,
        Fade,
        FadeOut
    };

    #endregion
    //--------------------------------------------------------//
    #region メンバ変数.

    private CmpFadeManager cmpFadeManager_;
    /// <summary>
    /// Set true when a scene load starts and cleared by OnFadeInFinish for a Scene fade.
    /// StartSceneLoad holds scene activation while it is true.
    /// </summary>
    private bool isFadeIn_;

    /// <summary>
    /// Copied into the component before every fade this class starts.
    /// </summary>
    public float fadeSpeed_;
    
    private OnSceneFadeIn sceneFadeInDelegate_;
    private OnSceneFadeOut sceneFadeOutDelegate_;
    private OnSimpleFadeIn simpleFadeInDelegate_;
    private OnSimpleFadeOut simpleFadeOutDelegate_;

    #endregion
    //--------------------------------------------------------//
    #region 一連の流れ.

    /// <summary>
    /// インスタンス生成後の初期化.
    /// </summary>
    protected FadeManager() { }

    /// <summary>
    /// delegate登録(SceneFadeIn)
    /// </summary>
    /// <param name="_delegate"></param>
    public void SetDelegateSceneFadeIn(OnSceneFadeIn _delegate)
    {
        sceneFadeInDelegate_ = _delegate;
    }

    /// <summary>
    /// delegate登録(SceneFadeOut)
    /// </summary>
    /// <param name="_delegate"></param>
    public void SetDelegateSceneFadeOut(OnSceneFadeOut _delegate)
    {
        sceneFadeOutDelegate_ = _delegate;
    }

    /// <summary>
    /// delegate登録(SimpleFadeIn)
    /// </summary>
    /// <param name="_delegate"></param>
    public void SetDelegateSimpleFadeIn(OnSimpleFadeIn _delegate)
    {
        simpleFadeInDelegate_ = _delegate;
    }

    /// <summary>
    /// delegate登録(SimpleFadeOut)
    /// </summary>
    /// <param name="_delegate"></param>
    public void SetDelegateSimpleFadeOut(OnSimpleFadeOut _delegate)
    {
        simpleFadeOutDelegate_ = _delegate;
    }

    /// <summary>
    /// インスタンス生成直後の初期化.
    /// </summary>
    void Awake()
    {
		// Starts the component in the finished FadeOut look, with InvisibleLoading(true). This
		// matches state_'s default of Original.
		cmpFadeManager_ = CmpFadeManager.CreateObject();
        cmpFadeManager_.SetImmediateFade(Type.FadeOut);
        cmpFadeManager_.InvisibleLoading(true);

        var obj = cmpFadeManager_.gameObject;
        // Making the fade object a child means it is destroyed together with this manager's
        // object.
        obj.transform.parent = transform;

        // OnFadeInFinish is the only place isFadeIn_ is cleared, so a pending scene load depends
        // on this hook being set before any fade starts.
        cmpFadeManager_.fadeInFinishDelegate_ = OnFadeInFinish;
        cmpFadeManager_.fadeOutFinishDelegate_ = OnFadeOutFinish;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
    {
        sceneFadeOutOptional_ = false;
    }

    /// <summary>
    /// 更新.
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// フェード中かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsFade()
    {
        // Returns true for the resting Fade state too, not only while a transition runs.
        if (state_ == State.Original)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// フェードIN終了時.
    /// </summary>
    public void OnFadeInFinish()
    {
        state_ = State.Fade;

        // For a scene fade, the scene callback runs and VisibleLoading(false) is sent. Clearing
        // isFadeIn_ then releases the wait in StartSceneLoad, which goes on to activate the loaded
        // scene.
        if (type_ == Type.Scene)
        {
            if (sceneFadeInDelegate_ != null)
            {
                sceneFadeInDelegate_();
            }

            if(cmpFadeManager_)
            {
                cmpFadeManager_.VisibleLoading(false);
            }

            isFadeIn_ = false;
        }
        else
        {
            if (simpleFadeInDelegate_ != null)
            {
                simpleFadeInDelegate_();
            }
        }
    }

    /// <summary>
    /// フェードアウト終了時.
    /// </summary>
    public void OnFadeOutFinish()
    {
        // Returning to Original ends the fade, so IsFade becomes false before any callback runs.
        state_ = State.Original;

        if (type_ == Type.Scene)
        {
            if (sceneFadeOutDelegate_ != null)
            {
                sceneFadeOutDelegate_();
            }

            // フェードアウトオプショナル(false)へ戻す.
            sceneFadeOutOptional_ = false;
        }
        else
        {
            if (simpleFadeOutDelegate_ != null)
            {
                simpleFadeOutDelegate_();
            }
        }
    }

    /// <summary>
    /// パラメータ号丸めのロードレベルコール.
    /// </summary>
    /// <param name="_scene"></param>
    public void LoadLevel(string _scene)
    {
        LoadLevel(_scene, DefaultFadeSpeed);
    }

    /// <summary>
    /// シーン指定でのロードレベルコール.
    /// </summary>
    /// <param name="_scene"></param>
    /// <param name="_fadeSpeed"></param>
    public void LoadLevel(string _scene, float _fadeSpeed)
    {
        fadeSpeed_ = _fadeSpeed;

        type_ = Type.Scene;
        // The coroutine runs up to its first yield inside this call, so the fade-in and state_ =
        // FadeIn are already in place on return. The fade-out delegate is cleared afterwards, so a
        // scene fade-out callback must be registered after LoadLevel.
        StartCoroutine(StartSceneLoad(_scene));

        // シーン切り替えはOut,Inの順。
        sceneFadeOutDelegate_ = null;
    }

    /// <summary>
    /// フェードアウト開始
    /// </summary>
    /// <returns></returns>
    public bool SceneFadeOutStart()
    {
        // Acts only for a scene fade with sceneFadeOutOptional_ set, repeating the automatic
        // fade-out of StartSceneLoad. Otherwise it returns false and changes nothing.
        if(type_ == Type.Scene && sceneFadeOutOptional_)
        {
            if (cmpFadeManager_)
            {
                cmpFadeManager_.fadeSpeed_ = fadeSpeed_;
                cmpFadeManager_.StartFade(Type.FadeOut);
                cmpFadeManager_.InvisibleLoading(false);
                cmpFadeManager_.EndConnect();
            }

            state_ = State.FadeOut;

            return true;
        }

        return false;
    }
    #endregion

    //--------------------------------------------------------//
    #region コルーチン.

    /// <summary>
    /// 非同期でシーンロードを行う.
    /// </summary>
    /// <param name="_sceneName"></param>
    /// <returns></returns>
    private IEnumerator StartSceneLoad(string _sceneName)
    {
        // ※ シーン切り替えはOut,Inの順。
        // ※ 非同期でシーンを切り替えながら、ＩＮを進行させて、
        // ※ ＩＮが終わってから、切り替えを完了する。
        
        // ※ 今回のシーン
        // ※　FadeIn中にシーンを呼んで、呼び終わったら切り替え。
        // ※　それまではIn中。

        isFadeIn_ = true;

        // フェードスピードの設定.
        if (cmpFadeManager_)
        {
            cmpFadeManager_.fadeSpeed_ = fadeSpeed_;
            cmpFadeManager_.StartFade(Type.FadeIn);
        }

        // フェードイン.
        state_ = State.FadeIn;

        toSceneName_ = _sceneName;

        // With allowSceneActivation false, Unity holds the reported progress at 0.9 and does not
        // switch scenes, so the loop below treats 0.9 as loaded.
        AsyncOperation async = Application.LoadLevelAsync(_sceneName);
        async.allowSceneActivation = false;

        // ロードが終わるまで、無限ループ.
        do
        {
            TraceLogUtility.Log("progress: " + async.progress * 100 + "% isDone: " + async.isDone);
            yield return new WaitForEndOfFrame();
        }
        while (async.progress < 0.9f);

        TraceLogUtility.Log("Loading complete");

        // Holds the loaded scene back until OnFadeInFinish clears isFadeIn_, so the switch happens
        // behind a fully covered screen.
        while (isFadeIn_)
        {
            yield return new WaitForEndOfFrame();
        }

        // ロードが終わったらシーン切り替え.
        async.allowSceneActivation = true;

        // Without the optional flag, the fade-out starts in the same frame as activation. With it,
        // the screen stays covered until SceneFadeOutStart.
        if (!sceneFadeOutOptional_)
        {
            // フェードスピードの設定.
            if (cmpFadeManager_)
            {
                cmpFadeManager_.fadeSpeed_ = fadeSpeed_;
                cmpFadeManager_.StartFade(Type.FadeOut);
                cmpFadeManager_.InvisibleLoading(false);

                // ※ 接続完了
                cmpFadeManager_.EndConnect();
            }

            // フェードアウト.
            state_ = State.FadeOut;
        }

        // Waits for the activation itself to finish before the coroutine ends.
        yield return async;
    }
    #endregion
    //--------------------------------------------------------//

    /// <summary>
    /// フェードイン開始 + ローディング表示.
    /// </summary>
    public void FadeInStart_Loading()
    {
        // Sends VisibleLoading(false) right after the fade starts.
        FadeStart(Type.FadeIn);
        cmpFadeManager_.VisibleLoading(false);
    }

    /// <summary>
    /// フェードスタート.
    /// </summary>
    public void FadeStart(Type _type)
    {
        FadeStart(_type, DefaultFadeSpeed);
    }

    /// <summary>
    /// フェードスタート.
    /// </summary>
    public void FadeStart(Type _type, float _fadeSpeed)
    {
        // Unlike LoadLevel, this does not touch state_; it changes only when a finish hook fires.
        type_ = _type;
        fadeSpeed_ = _fadeSpeed;

        // フェードスピードの設定.
        if (cmpFadeManager_)
        {
            cmpFadeManager_.fadeSpeed_ = fadeSpeed_;
            cmpFadeManager_.StartFade(type_);

            // フェードアウト開始ならローディングをビジブル.
            if (_type == Type.FadeOut && cmpFadeManager_ != null)
            {
                // Starting a FadeOut also sends InvisibleLoading(true).
                cmpFadeManager_.InvisibleLoading(true);
            }
        }
    }

    /// <summary>
    /// シーン遷移なしフェード.
    /// </summary>
    public void ImmediateFade(Type _type)
    {
        // Jumps straight to the end look and sets state_ to match: FadeIn gives Fade and FadeOut
        // gives Original. Scene or Non leave state_ as it was.
        type_ = _type;

        if (cmpFadeManager_)
            cmpFadeManager_.SetImmediateFade(type_);

        // フェードアウト開始ならローディングをビジブル.
        if (_type == Type.FadeOut && cmpFadeManager_ != null)
        {
            cmpFadeManager_.InvisibleLoading(true);
        }

        if (type_ == Type.FadeIn)
        {
            state_ = State.Fade;
        }
        else if (type_ == Type.FadeOut)
        {
            state_ = State.Original;
        }
    }

    /// <summary>
    /// 次のフェード開始(現在のフェードＩＮ/Ｏｕｔの次のＯｕｔ/ＩＮを実行).
    /// </summary>
    public void NextFadeStart()
    {
        NextFadeStart(DefaultFadeSpeed);
    }

    /// <summary>
    /// 次のフェード開始(現在のフェードＩＮ/Ｏｕｔの次のＯｕｔ/ＩＮを実行)
    /// </summary>
    public void NextFadeStart(float _fadeSpeed)
    {
        StartCoroutine(_NextFadeStart(_fadeSpeed));
    }

    /// <summary>
    /// (コルーチン)次のフェード開始(現在のフェードＩＮ/Ｏｕｔの次のＯｕｔ/ＩＮを実行)
    /// </summary>
    /// <param name="_fadeSpeed"></param>
    /// <returns></returns>
    private IEnumerator _NextFadeStart(float _fadeSpeed)
    {
        // Picks the opposite of the last type_: FadeIn after FadeOut, and FadeOut after FadeIn.
        // After Scene or Non it defaults to FadeIn.
        Type nextType = Type.FadeIn;

        if (type_ == Type.FadeIn)
        {
            nextType = Type.FadeOut;
        }
        else if (type_ == Type.FadeOut)
        {
            nextType = Type.FadeIn;
        }

        //　フェード停止監視ループ.
        while (state_ == State.FadeIn || state_ == State.FadeOut)
        {
            // The next fade starts only once state_ has left FadeIn and FadeOut.
            yield return new WaitForEndOfFrame();
        }

        FadeStart(nextType, _fadeSpeed);
    }
}
