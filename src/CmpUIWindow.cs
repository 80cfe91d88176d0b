/*
 * Provides the base for windows that animate open and closed. Open and Close start the tween from
 * windowUISprite_'s CmpUITweenControl and set state_. When the tween finishes, OnAnimationFinish
 * moves an opening window to View or finishes a closing one. Without a tween, the finish step runs
 * immediately. Subclasses hook in through OpenSetup, ViewSetup and CloseSetup, and callers through
 * the two finish delegates.
 */
using UnityEngine;
using System.Collections;

// ===================================================================================
/// <summary>
/// コモンウィンドウのベース
/// </summary>
public class CmpUIWindow : MonoBehaviour {

	public enum State {
		None,
		Open,
		View,
		Close
	}

    /// <summary>
    /// オープン時デリゲート
    /// </summary>
	public OnOpenFinish openFinishDelegate_;
	public delegate void OnOpenFinish();

    /// <summary>
    /// クローズ直前デリゲート
    /// </summary>
	public OnCloseFinish closeFinishDelegate_;
	public delegate void OnCloseFinish();

    /// <summary>
    /// UISprite
    /// </summary>
    public UISprite windowUISprite_;

    /// <summary>
    /// UISprite
    /// </summary>
    protected UISprite headerUISprite_;

    /// <summary>
    /// UILabel
    /// </summary>
    protected UILabel headerUILabel_;

    /// <summary>
    /// CmpUITweenControl
    /// </summary>
    protected CmpUITweenControl tweenControl_;

    /// <summary>
    /// 機能固定
    /// false: Delteオンリー, true: Delete後に再利用可能。
    /// </summary>
    public bool isFixing_ = true;

    /// <summary>
    /// true:サウンドあり, false:サウンドなし
    /// </summary>
    public bool isSEOpen = true;

	/// <summary>
	/// 状態プロパティ
	/// </summary>
    public State state_
    {
        get; protected set;
    }

    /// <summary>
    /// 破棄時処理
    /// </summary>
    protected virtual void OnDestroy()
    {
        windowUISprite_ = null;
        headerUISprite_ = null;
        headerUILabel_ = null;
        tweenControl_ = null;
        openFinishDelegate_ = null;
        closeFinishDelegate_ = null;
    }

	/// <summary>
	/// 初期化
	/// </summary>
	protected virtual void Awake()
    {
        // Unity's bool conversion also treats a destroyed sprite as missing; the exception stops
        // the rest of Awake.
        if(windowUISprite_ == false)
        {
            throw new UnityException("CmpUIWindow#Awake Error! \"windowUISprite\" Not Found.");
        }

        Transform foundTransform;
        // The header is optional: HeaderTitle is looked up only under HeaderBg, and SetTitle does
        // nothing when the title is missing.
        foundTransform = windowUISprite_.transform.FindChild("HeaderBg");
        if(foundTransform != null)
        {
            headerUISprite_ = foundTransform.GetComponent<UISprite>();

            foundTransform = foundTransform.transform.FindChild("HeaderTitle");
            if(foundTransform != null)
            {
                headerUILabel_ = foundTransform.GetComponent<UILabel>();
            }
        }

		tweenControl_ = windowUISprite_.GetComponent<CmpUITweenControl>();
		if(tweenControl_) {
			// Tween completion is routed to OnAnimationFinish, which advances state_.
			tweenControl_.finishDelegate_ = OnAnimationFinish;
		}
	}

    /// <summary>
    /// ウィンドウのタイトルを変更する
    /// </summary>
    /// <param name="_title"> タイトル </param>
    public void SetTitle(string _title)
    {
        if(headerUILabel_)
        {
            headerUILabel_.text = _title;
        }
    }

	/// <summary>
	/// ウィンドウの表示
	/// </summary>
    public void Open()
    {
		this.gameObject.SetActive (true);

		// OpenSetup runs after activation but before the tween starts.
		OpenSetup ();

		if(tweenControl_) {
			tweenControl_.Play();
		}

        if(isSEOpen)
        {
            StartCoroutine(OpenSE());
        }

        state_ = State.Open;

		// Without a tween, the window reaches View at once.
		if(!tweenControl_) {
			OnAnimationFinish(null);
		}
    }

	/// <summary>
	/// ウィンドウの非表示
	/// </summary>
	public void Close() {
		CloseSetup ();
		if (tweenControl_) {
			tweenControl_.Play (false);
		}

		state_ = State.Close;

		if (!tweenControl_) {
			OnAnimationFinish (null);
		}
	}
	
	/// <summary>
	/// オープン前のセットアップ
	/// </summary>
	protected virtual void OpenSetup() {
	}
	
	/// <summary>
	/// 画面表示後のセットアップ
	/// </summary>
	protected virtual void ViewSetup() {
	}
	
	/// <summary>
	/// クローズ前のセットアップ
	/// </summary>
	protected virtual void CloseSetup() {
	}

	/// <summary>
	/// ウィンドウアニメーション終了時の処理
	/// </summary>
	public virtual void OnAnimationFinish(CmpUITweenControl _uiControl)
    {
        if(state_ == State.Close)
        {
			// When isFixing_ is false the window is destroyed; otherwise it is only deactivated,
			// so Open can show it again.
			if(!isFixing_) {
				this.DestroyObject();
			} else {
				this.gameObject.SetActive(false);
			}

            // The close handler runs after the window has been deactivated or destroyed.
            if(closeFinishDelegate_ != null)
            {
                closeFinishDelegate_();
            }
        }
        else if(state_ == State.Open)
        {
            // Scale is reset to one before ViewSetup and openFinishDelegate_ run; a finish
            // callback in the View or None state changes nothing.
            state_ = State.View;

            if(windowUISprite_)
            {
                windowUISprite_.transform.localScale = Vector3.one;
            }

            ViewSetup();

            if(openFinishDelegate_ != null)
            {
                openFinishDelegate_();
            }
        }
	}

    /// <summary>
    /// サウンド処理コルーチン
    /// </summary>
    IEnumerator OpenSE(){
        // The window-open sound plays one frame after Open, at full volume.
        yield return 0;
        // 制限を書く場合、(type != SoundResource.SE_COMMON_TYPE.BACK)とする
        SoundResource.SE_COMMON_TYPE type = SoundResource.SE_COMMON_TYPE.WINDOW_OPEN;
        Singleton< SoundManager >.instance.Play( SoundType.SE, SoundResource.CommonSE( type ), 1.0f );
    }
}
