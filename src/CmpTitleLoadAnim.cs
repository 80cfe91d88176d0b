/*
 * Drives a looping title loading animation by enabling one sprite of animeList_ at a time. Callers
 * switch its state machine with RequestStart and RequestFinish, and Update advances a timer and
 * draws the selected frame every frame.
 */
using UnityEngine;

public class CmpTitleLoadAnim : MonoBehaviour
{
    public UI2DSprite[] animeList_;

    /// <summary>
    /// Each entry is an index into animeList_, and each entry is shown for ConstantChangeTime
    /// seconds, so the 12 entries make a 6-second cycle.
    /// </summary>
    public static readonly int[] AnimTable = 
    {
        1, 2, 1, 2, 0, 0,
        1, 2, 1, 2, 0, 0,
    };

    private const float ConstantChangeTime = 0.5f;

    private int animIndex_;
    private int lastAnimInex_;
    private float animCounter_;
    private State state_ = State.Idle;

    #region 関数
    private void OnDestroy()
    {
        if(animeList_ != null)
        {
            for(int i = 0; i < animeList_.Length; i++)
            {
                animeList_[i] = null;
            }
            animeList_ = null;
        }
    }

    void Start () 
    {
	    // Even while idle, Update draws AnimTable[0], which is 1, so only the element at index 1
	    // starts enabled.
	    state_   = State.Idle;
	}
	
	void Update () 
    {
        switch (state_)
        {
            case State.Idle:
                break;

            case State.Begin:
                // Setting lastAnimInex_ to -1 forces the next DrowAnim call to redraw even if the
                // frame matches the previous one.
                this.animCounter_ = 0.0f;
                this.animIndex_ = 0;
                this.lastAnimInex_ = -1;
                this.state_ = State.Anim;
                break;

            case State.Anim:
                this.animCounter_ += Time.deltaTime;
                // For example, a counter of 1.3 gives floor(2.6) = 2, and the table entry at
                // position 2 selects sprite 1.
                this.animIndex_ = Mathf.FloorToInt(this.animCounter_ / ConstantChangeTime);

                if (AnimTable.Length <= this.animIndex_)
                {
                    this.animIndex_ = 0;
                    this.animCounter_ = 0.0f;
                }
                break;

            case State.Fin:
                this.animCounter_ += Time.deltaTime;
                this.animIndex_ = Mathf.FloorToInt(this.animCounter_ / ConstantChangeTime);

                // Finishing keeps playing until the timer reaches a position showing sprite 0
                // (position 4 or 5), or the end of the table, then rests on the last entry. That
                // means a finish request at counter 2.1 (position 4) stops immediately, while one
                // at position 7 plays on to 10 or 11.
                if (AnimTable.Length <= this.animIndex_ || ( 4 <= this.animIndex_ && this.animIndex_ <= 5))
                {

                    this.animIndex_ = AnimTable.Length - 1;
                    this.state_ = State.Idle;
                }
                break;

        }
        this.DrowAnim(AnimTable[animIndex_]);
	}

    public void RequestStart()
    {
        this.state_ = State.Begin;
    }

    public void RequestFinish()
    {
        this.state_ = State.Fin;
    }

    /// <summary>
    /// Leaves every sprite alone when the frame is unchanged. Otherwise only the element whose
    /// array position equals _index stays enabled, and null slots are skipped.
    /// </summary>
    private void DrowAnim(int _index)
    {
        if(lastAnimInex_ == _index)
        {
            return;
        }

        if (animeList_ != null)
        {
            for (int i = 0; i < animeList_.Length; i++)
            {
                if (animeList_[i] == null)
                {
                    continue;
                }
                animeList_[i].enabled = _index == i ? true : false;
            }
        }

        lastAnimInex_ = _index;
    }

    private enum State
    {
        Idle,
        Begin,
        Anim,
        Fin,
    }
    #endregion 関数
}
