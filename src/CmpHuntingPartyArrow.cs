///<summary>
/// ハンティング 編成画面の矢印.
///</summary>
using UnityEngine;

public class CmpHuntingPartyArrow : MonoBehaviour
{

    #region ArrowTouchDelegate

    /// <summary>
    /// Parameterless tap callback; a null delegate makes the tap do nothing.
    /// </summary>
    public delegate void ArrowTouchDelegate();

    #endregion

    #region 変数

	/// <summary>
	/// 右に出る矢印.
	/// </summary>
    public GameObject rightArrow_;
	/// <summary>
	/// 左に出る矢印.
	/// </summary>
    public GameObject leftArrow_;

	/// <summary>
	/// 右矢印タップ時のデリゲート.
	/// </summary>
    public ArrowTouchDelegate	rightArrowTouchDelegate_;
	/// <summary>
	/// 左矢印タップ時のデリゲート.
	/// </summary>
    public ArrowTouchDelegate	leftArrowTouchDelegate_;

	/// <summary>
	/// オンマウスかデフォルト状態.
	/// </summary>
    private bool outSide_;

    /// <summary>
    /// Base position of the right arrow; the left arrow is drawn at its mirror image, with x
    /// negated.
    /// </summary>
    private Vector2 defaultPos_;

    /// <summary>
    /// Seconds elapsed in the current half of the swing, reset to zero each time the direction
    /// flips.
    /// </summary>
    private float actionStartTime_;
    private float second_;

    private float shakingWidth_ = 25f;	// 矢印が動く幅.
    private float defaultSecond_ = 1f;

    /// <summary>
    /// Party index at which only the left arrow is shown; SetMaxIndex replaces it.
    /// </summary>
    private int maxIndex_ = 4;

    #endregion

    #region MonoBehaviour
    void OnDestroy()
    {
        rightArrow_ = null;

        leftArrow_ = null;

        rightArrowTouchDelegate_ = null;
        leftArrowTouchDelegate_ = null;
    }

    void Start()
    {
        // Fallback base when neither arrow is assigned. Otherwise the right arrow's start position
        // is used, or the left arrow's with x negated, so that the mirroring in Update puts the
        // left arrow back where it started.
        defaultPos_ = new Vector2( 500f, 0f );

        if( rightArrow_ )
        {
            defaultPos_ = rightArrow_.transform.localPosition;
        }
        else if( leftArrow_ )
        {
            defaultPos_ = leftArrow_.transform.localPosition;
            defaultPos_.x *= -1f;
        }

        actionStartTime_ = 0f;
        second_ = defaultSecond_;

        outSide_ = true;
    }

    // Update is called once per frame
    void Update()
    {
        float z = 0f;

        if( outSide_ )
        {
            // Mathf.Lerp clamps its fraction to 0..1, so z goes from 0 to 25 over one second
            // outward and from 25 to 0 back. Half a second into the outward move, z is 12.5.
            z = Mathf.Lerp( 0f, shakingWidth_, actionStartTime_ / second_ );
        }
        else
        {
            z = Mathf.Lerp( shakingWidth_, 0f, actionStartTime_ / second_ );
        }

        actionStartTime_ += Time.deltaTime;

        if( actionStartTime_ >= second_ )
        {
            // The direction flips every defaultSecond_, giving a two-second back-and-forth cycle.
            outSide_ = outSide_ ? false : true;

            actionStartTime_ = 0f;
            second_ = defaultSecond_;
        }

        if( rightArrow_ && rightArrow_.activeInHierarchy )
        {
            rightArrow_.transform.localPosition = new Vector3( defaultPos_.x + z, defaultPos_.y, 0f );
        }
        if( leftArrow_ && leftArrow_.activeInHierarchy )
        {
            // The left arrow takes the negated offset, so both arrows move outward together. With
            // a base x of 400 and z of 25, the right arrow sits at 425 and the left at -425.
            leftArrow_.transform.localPosition = new Vector3( -( defaultPos_.x + z ), defaultPos_.y, 0f );
        }
    }

    #endregion

    #region public

    /// <summary>
    /// パーティーに合わせた矢印の設定.
    /// </summary>
    /// <param name="_nowParty">Now party.</param>
    public void SetArrow( int _nowParty )
    {
        // Party 0 shows only the right arrow and the maxIndex_ party only the left. Any other
        // value, including out-of-range ones, shows both. If maxIndex_ is 0, this first branch
        // wins.
        if( _nowParty == 0 )
        {
            if( rightArrow_ )
            {
                rightArrow_.SetActive( true );
            }
            if( leftArrow_ )
            {
                leftArrow_.SetActive( false );
            }
        }
        else if( _nowParty == maxIndex_ )
        {
            if( rightArrow_ )
            {
                rightArrow_.SetActive( false );
            }
            if( leftArrow_ )
            {
                leftArrow_.SetActive( true );
            }
        }
        else
        {
            if( rightArrow_ )
            {
                rightArrow_.SetActive( true );
            }
            if( leftArrow_ )
            {
                leftArrow_.SetActive( true );
            }
        }
    }

    /// <summary>
    /// パーティーの数のMaxを増やす.
    /// </summary>
    public void SetMaxIndex( int _maxIndex )
    {
        TraceLogUtility.Log( "max:" + _maxIndex );
        maxIndex_ = _maxIndex;
    }

    /// <summary>
    /// Sets the touch delegate.
    /// </summary>
    /// <param name="_rightDelegate">Right delegate.</param>
    /// <param name="_leftDelegate">Left delegate.</param>
    public void SetTouchDelegate( ArrowTouchDelegate _rightDelegate, ArrowTouchDelegate _leftDelegate )
    {
        rightArrowTouchDelegate_ = _rightDelegate;
        leftArrowTouchDelegate_ = _leftDelegate;
    }

    /// <summary>
    /// 右タップ.
    /// </summary>
    public void Touch_RightArrow()
    {
        if( rightArrowTouchDelegate_ != null )
        {
            rightArrowTouchDelegate_();
        }
    }

    /// <summary>
    /// 左タップ.
    /// </summary>
    public void Touch_LeftArrow()
    {
        if( leftArrowTouchDelegate_ != null )
        {
            leftArrowTouchDelegate_();
        }
    }

    /// <summary>
    /// アローのタッチを許可する.
    /// </summary>
    /// <param name="_enabled">If set to <c>true</c> enabled.</param>
    public void SetEnabledArrowTouch( bool _enabled )
    {
        // Null arrows are skipped. For the rest, the BoxCollider is enabled or disabled and the
        // sprite is tinted gray when disabled.
        GameObject[] arrowObj = new GameObject[2]{
			rightArrow_,
			leftArrow_
		};

        foreach( var obj in arrowObj )
        {
            if( obj == null )
            {
                continue;
            }

            BoxCollider collider = obj.GetComponent<BoxCollider>();

            if( collider )
            {
                collider.enabled = _enabled;
            }

            UISprite sprite = obj.GetComponent<UISprite>();

            if( sprite )
            {
                sprite.color = ( _enabled ) ? Color.white : Color.gray;
            }

        }
    }

    #endregion
}
