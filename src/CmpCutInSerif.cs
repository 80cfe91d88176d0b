/*
 * Animates a cut-in speech line by sliding serifLabel_ from transformFrom_ to transformTo_ while
 * fading it in, then calling finishDelegate_ once. Unity's own Start parks the label hidden at the
 * start point. The public Start(float, float) overload arms the animation, and Update advances it
 * through Wait, Anim and Fin. Close hides and resets the label, and UpdateFadeOut lets a caller
 * set the alpha directly. Every label access is guarded, so without a label the timing and
 * callback still run.
 */
using UnityEngine;


/// <summary>
/// カットインにいれるセリフを表示するやつの動き担当
/// </summary>
public class CmpCutInSerif : MonoBehaviour {

    public delegate void OnFinishAnimation();

    public UILabel serifLabel_;
    public Transform transformTo_;
    public Transform transformFrom_;

    /// <summary>
    /// Rates per second, so the move takes 1 / moveSpeed_ seconds; a value of 2.0 finishes in 0.5
    /// s.
    /// </summary>
    private float moveSpeed_;
    private float alphaSpeed_;

    enum State
    {
        Wait,
        Anim,
        Fin,
    }

    private State state_;

    /// <summary>
    /// Both are kept within 0..1. moveRate_ is the Lerp factor, and alphaRate_ is written straight
    /// into the label colour's alpha.
    /// </summary>
    private float moveRate_;
    private float alphaRate_;

    public OnFinishAnimation finishDelegate_;

    void OnDestroy()
    {
        serifLabel_ = null;
        transformTo_ = null;
        transformFrom_ = null;

        finishDelegate_ = null;
    }

	void Awake () {
        state_ = State.Wait;
	}
	
	/// <summary>
	/// Unity's parameterless Start puts the label at the start point with an Outline8 effect and
	/// disables it until the public Start overload is called.
	/// </summary>
	void Start () {

        if (serifLabel_)
        {
            serifLabel_.transform.localPosition = transformFrom_.localPosition;

            serifLabel_.effectStyle = UILabel.Effect.Outline8;

            serifLabel_.enabled = false;
        }
	}
	
	void Update () {

        switch (state_)
        {
            case State.Wait:
                break;

            case State.Anim:

                //移動
                moveRate_ += Time.deltaTime * moveSpeed_;
                // Only the move rate ends the animation, and alpha stops advancing once the state
                // leaves Anim. With moveSpeed 2 and alphaSpeed 1, the move ends after 0.5 s and
                // the alpha stays near 0.5.
                if(1.0f < moveRate_)
                {
                    moveRate_ = 1.0f;

                    state_ = State.Fin;
                }

                //透明度
                alphaRate_ += Time.deltaTime * alphaSpeed_;
                if(1.0f < alphaRate_)
                {
                    alphaRate_ = 1.0f;
                }

                //表示位置更新
                Vector3 position = Vector3.Lerp(transformFrom_.localPosition, transformTo_.localPosition, moveRate_);

                //表示に反映
                if (serifLabel_)
                {
                    serifLabel_.transform.localPosition = position;
                    SetColor(serifLabel_, alphaRate_);
                }
                    
                break;

            // This is reached on the frame after moveRate_ reaches 1. The callback fires once and
            // the state returns to Wait, so Update idles until Start is called again.
            case State.Fin:
                if (finishDelegate_ != null)
                {
                    finishDelegate_();
                }
                state_ = State.Wait;
                break;

        }

	}

    //セリフのセット
    public void SetSerif(string _text)
    {
        if (serifLabel_)
        {
            serifLabel_.text = _text;
        }
    }
    
    //スタート
    public void Start(float _moveSpeed, float _alphaSpeed)
    {
        moveSpeed_ = _moveSpeed;
        alphaSpeed_ = _alphaSpeed;

        moveRate_ = 0.0f;
        alphaRate_ = 0.0f;

        if (serifLabel_)
        {
            serifLabel_.transform.localPosition = transformFrom_.localPosition;
            SetColor(serifLabel_, 0.0f);
            serifLabel_.enabled = true;
        }

        state_ = State.Anim;
    }

    //停止
    public void Close()
    {
        if (serifLabel_)
        {
            serifLabel_.transform.localPosition = transformFrom_.localPosition;
            SetColor(serifLabel_, 0.0f);
            serifLabel_.enabled = false;
        }
    }

    //フェードアウト更新
    public void UpdateFadeOut(float _alpha)
    {
        if (serifLabel_)
        {
            SetColor(serifLabel_, _alpha);
        }
    }

    //色設定
    private void SetColor(UILabel _label, float _alpha)
    {
        Color dest = _label.color;
        dest.a = _alpha;

        _label.color = dest;
    }

    
}
