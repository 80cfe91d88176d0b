using UnityEngine;

// ===================================================================================
/// <summary>
/// TweenControl
/// </summary>
public class CmpUITweenControl : MonoBehaviour {

    /// <summary>
    /// 指定動作終了デリゲート
    /// </summary>
    public OnFinished finishDelegate_;
    public delegate void OnFinished(CmpUITweenControl _component);

	// Tween
	public UITweener uiTweener_;

    /// <summary>
    /// 破棄時処理
    /// </summary>
    void OnDestroy()
    {
        uiTweener_ = null;
        finishDelegate_ = null;
    }

	void Awake() {
		if(uiTweener_) {
			// Forwards the tweener's finish event to finishDelegate_.
			EventDelegate.Add(uiTweener_.onFinished, AnimationFinished);
		}
        // Disables the tweener so it does not auto-play when the object becomes active.
        Stop();
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Tween変更
    /// </summary>
    /// <param name="_tweener"> Tweenコンポーネント </param>
	public void SetTween(UITweener _tweener) {
		uiTweener_ = _tweener;
		if(uiTweener_) {
			EventDelegate.Add(uiTweener_.onFinished, AnimationFinished);
		}
	}

    /// <summary>
    /// Tweenの実行時間を設定
    /// </summary>
    /// <param name="_duration"> 実行時間 </param>
	public void SetDuration(float _duration) {
		if(uiTweener_) {
			uiTweener_.duration = _duration;
		}
	}

    /// <summary>
    /// Tweenの実行時間を取得
    /// </summary>
	public float GetDuration() {
        if (uiTweener_)
        {
            return uiTweener_.duration;
        }

        // Returns 0 when there is no tweener, so callers can wait on the duration without a null
        // check.
        return 0;
	}

    /// <summary>
    /// Tweenの実行
    /// </summary>
	public void Play() {
		Play(true);
	}
	/// <summary>
	/// Tweenの実行
	/// </summary>
	/// <param name="_isForword"> true:順再生, false: 逆再生 </param>
	public void Play(bool _isForword) {
		_Play(_isForword);
	}

    /// <summary>
    /// Tweenの停止
    /// </summary>
    public void Stop() {
		if(uiTweener_) {
			uiTweener_.enabled = false;
		}
	}

	/// <summary>
	/// Plays in the given direction, then forces the factor to the end (1) or the start (0).
	/// </summary>
	public void Skip(bool _isForword) {
		if(uiTweener_) {
			_Play(_isForword);
			if(_isForword) {
				uiTweener_.tweenFactor = 1.0f;
			}
			else {
				uiTweener_.tweenFactor = 0.0f;
			}
		}
	}

	private void _Play(bool _isForword) {
        if (uiTweener_)
        {
			uiTweener_.enabled = true;
			uiTweener_.ResetToBeginning();
			if(_isForword) {
				uiTweener_.PlayForward();
			}
			else {
				uiTweener_.PlayReverse();
			}
	        // Resets again now that the direction is set, so the tween starts from the beginning
	        // of the chosen direction, not from where it stopped.
	        uiTweener_.ResetToBeginning();
        }
	}

    /// <summary>
    /// デリゲートを実行させるだけ
    /// </summary>
    public void AnimationFinished()
    {
        if(finishDelegate_ != null)
        {
            finishDelegate_(this);
        }
    }
}
