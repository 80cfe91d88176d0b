/*
 * Moves a single hand sprite from a start object to a target object, without end markers. Either
 * SetMoveObject overload enters WAIT, which hides the hand and caches the endpoints. Play starts
 * the motion. Update then steps through PLAY, END, and back to PLAY or WAIT. Every state change
 * passes through SetStatus, which applies the side effects before storing the state.
 */
using UnityEngine;

public class CmpMoveCursorOnlyEffect : MonoBehaviour
{
    /// <summary>
	/// ステータス
	/// </summary>
	private enum STATUS
    {
        NON,
        WAIT, // 待機
        PLAY, // 移動
        END,  // 終了
    }

    /// <summary>
    /// One world unit per second, so a 3-unit journey takes 3 seconds per pass.
    /// </summary>
    private static readonly float DEFAULT_SPEED = 1.0f;

    /// <summary>
    /// These are public so they can be assigned in the Inspector; the parameterless SetMoveObject
    /// uses whatever is stored here.
    /// </summary>
    public GameObject objStart_;
    public GameObject objTarget_;
    public UI2DSprite spriteHand_;

    // ステータス
    private STATUS status_;
    private bool isLoop_;
    private float speed_;
    private float startTime_;
    private float journeyLength_;
    private Vector3 startPos_;
    private Vector3 endPos_;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        switch (this.status_)
        {
            // Progress is measured from startTime_, not from frame deltas. Example: 1.5 s into a
            // 3-unit journey gives a fraction of 0.5. Vector3.Lerp clamps the fraction, so the
            // final frame lands exactly on the target.
            case STATUS.PLAY:

                // Distance moved = time * speed.
                float distCovered = (Time.time - startTime_) * this.speed_;

                // Fraction of journey completed = current distance divided by total distance.
                float fracJourney = distCovered / this.journeyLength_;

                // update pos.
                this.spriteHand_.gameObject.transform.position = Vector3.Lerp(startPos_, endPos_, fracJourney);

                if (fracJourney >= 1.0f)
                {
                    SetStatus(STATUS.END);
                }
                break;
            case STATUS.END:
                // END lasts one frame. Looping re-enters PLAY with a fresh startTime_; otherwise
                // WAIT recomputes the endpoints.
                if (this.isLoop_)
                {
                    SetStatus(STATUS.PLAY);
                }
                else
                {
                    SetStatus(STATUS.WAIT);
                }
                break;
        }
    }

    /// <summary>
    /// 開始
    /// </summary>
    public void Play(bool _isLoop = true)
    {
        // status_ starts as NON, the enum's default, because Start does nothing. Play therefore
        // needs a prior SetMoveObject.
        if (this.status_ != STATUS.WAIT)
        {
            TraceLogUtility.Log("not play");
            return;
        }

        this.isLoop_ = _isLoop;
        SetStatus(STATUS.PLAY);

    }

    /// <summary>
    /// 停止
    /// </summary>
    public void Stop()
    {

        SetStatus(STATUS.WAIT);
    }

    /// <summary>
    /// 表示オブジェセット
    /// </summary>
    /// <param name="_startObj"></param>
    /// <param name="_targetObj"></param>
    public void SetMoveObject(GameObject _startObj, GameObject _targetObj)
    {
        this.objStart_ = _startObj;
        this.objTarget_ = _targetObj;

        SetStatus(STATUS.WAIT);
    }

    /// <summary>
    /// 表示オブジェセット
    /// </summary>
    public void SetMoveObject()
    {
        // Enters WAIT only when both objects are set, because WAIT reads both transforms;
        // otherwise nothing changes and Play stays refused.
        if (this.objStart_ != null && this.objTarget_ != null)
        {
            SetStatus(STATUS.WAIT);
        }

    }

    /// <summary>
    /// ステータスセット
    /// </summary>
    /// <param name="_status"></param>
    private void SetStatus(STATUS _status)
    {
        switch (_status)
        {
            case STATUS.WAIT:
                this.spriteHand_.enabled = false;

                // x and y come from world positions, and z from this object's local z.
                this.startPos_ = new Vector3(this.objStart_.transform.position.x, this.objStart_.transform.position.y, gameObject.transform.localPosition.z);
                this.endPos_ = new Vector3(this.objTarget_.transform.position.x, this.objTarget_.transform.position.y, gameObject.transform.localPosition.z);
                this.journeyLength_ = Vector3.Distance(startPos_, endPos_);

                this.speed_ = DEFAULT_SPEED;

                break;
            case STATUS.PLAY:
                this.spriteHand_.enabled = true;

                this.startTime_ = Time.time;
                this.spriteHand_.gameObject.transform.position = Vector3.Lerp(startPos_, endPos_, gameObject.transform.localPosition.z);

                break;
            case STATUS.END:
                this.spriteHand_.enabled = false;
                break;
            default:
                break;
        }

        this.status_ = _status;
    }
}
