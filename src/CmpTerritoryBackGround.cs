/*
 * Plays a one-shot zoom-out on a territory background sprite and reports when it ends.
 * StartScaleAnimation resets the scale to 1 and enters SCALE_ANIMATION. Update waits on the timer,
 * shrinks the scale each frame down to SCALE_MIN, then waits again in SCALE_END_WAIT before
 * calling the callback and returning to NON.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class CmpTerritoryBackGround : MonoBehaviour 
{

    public delegate void BackgroundScaleFinied();

    private BackgroundScaleFinied backgroundScaleFinied_;

    private enum STATE
    {
        NON,                    // 待機中
        SCALE_ANIMATION,        // 拡大アニメーション中
        SCALE_END_WAIT,         // 拡大中アニメーション終わり後のウエイト。
    }

    private SpriteRenderer spriteRenderer_;

    private static readonly float SCALE_MIN = 0.67f;
    /// <summary>
    /// Subtracted from x and y once per frame, so the speed follows the frame rate: going from 1.0
    /// to 0.67 takes 110 frames.
    /// </summary>
    private static readonly float SCALE_SPEED = 0.003f; 
    private STATE state_;

    private Vector3 localScale_;

    private static readonly int ANIMATON_WAIT_MILITS = 500;

    private TimeKeeper timeKeeper_ = new TimeKeeper();

	// Use this for initialization
	void Awake ()
    {
        state_ = STATE.NON;
        spriteRenderer_ = gameObject.GetComponent<SpriteRenderer>();
	}

	void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {

        switch (state_)
        {
            case STATE.SCALE_ANIMATION:
                {
                    // SetState resets timeKeeper_ on entering this state, and shrinking waits
                    // until CheckPassageMillis(ANIMATON_WAIT_MILITS) reports true.
                    if (timeKeeper_.CheckPassageMillis(ANIMATON_WAIT_MILITS))
                    {
                        localScale_.x -= SCALE_SPEED;
                        localScale_.y -= SCALE_SPEED;
                        bool isScaleX = false;
                        bool isScaleY = false;

                        // Each axis is clamped at SCALE_MIN, and the state moves on only when both
                        // have reached it; z stays at 1.
                        if (localScale_.x <= SCALE_MIN)
                        {
                            localScale_.x = SCALE_MIN;
                            isScaleX = true;
                        }

                        if (localScale_.y <= SCALE_MIN)
                        {
                            localScale_.y = SCALE_MIN;
                            isScaleY = true;
                        }

                        SetLocalScale(localScale_);

                        if (isScaleX && isScaleY)
                        {
                            SetState(STATE.SCALE_END_WAIT);
                        }
                    }
                    break;
                }

            case STATE.SCALE_END_WAIT:
                {
                    if (timeKeeper_.CheckPassageMillis(ANIMATON_WAIT_MILITS))
                    {
                        // The callback runs once and the state returns to NON, so Update does
                        // nothing more until the next StartScaleAnimation.
                        if (backgroundScaleFinied_ != null)
                        {
                            backgroundScaleFinied_();
                        }
                        SetState(STATE.NON);
                    }
                    break;
                }
        }
	}


    public void StartScaleAnimation (BackgroundScaleFinied _callback = null)
    {
        backgroundScaleFinied_ = _callback;
        // Each start begins again from full size and replaces any earlier callback, even
        // mid-animation.
        localScale_ = new Vector3(1, 1, 1);
        SetState(STATE.SCALE_ANIMATION);
    }


    private void SetState(STATE _state)
    {
        switch (_state)
        {
            case STATE.SCALE_ANIMATION:
            {
                timeKeeper_.SetTime();
                break;
            }
            case STATE.SCALE_END_WAIT:
            {
                timeKeeper_.SetTime();
                break;
            }
        }
        
        state_ = _state;

    }


    private void SetLocalScale(Vector3 _scale)
    {
        this.gameObject.transform.localScale = _scale;

    }


    public void SetBackgroundImage(string _backgroundImageName )
    {
        // Replaces the sprite with one loaded from the Territory resource category;
        // spriteRenderer_ is fetched in Awake.
        spriteRenderer_.sprite = Singleton<ResourceLoader>.instance.GetSprite(RCATEGORY.Territory, _backgroundImageName);
    }
}
