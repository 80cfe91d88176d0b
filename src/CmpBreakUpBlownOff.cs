/*
 * Moves one fragment sprite every frame along the direction from startingPoint_ to anchorPoint_,
 * either in a straight line or with an added downward pull that fades the sprite and finally
 * removes it. A spawner fills the public fields and calls Initialize, and Start calls Initialize
 * again when the object first runs. Speed decays each frame but never drops below 40% of speed_.
 */
using UnityEngine;

/// <summary>
/// 状態異常表示実態クラス(吹き飛ぶ系)
/// </summary>
public class CmpBreakUpBlownOff : MonoBehaviour
{
    public enum Type
    {
        Straight=0,
        MockPhysics,
    };
	public SpriteRenderer spriteRenderer_;
    public Type type_;
    public Vector3 targetPos_;
    public Vector3 startingPoint_;
    public Vector3 anchorPoint_;
    public float speed_;
    public float deceleration_;

    /// <summary>
    /// Unit direction from startingPoint_ toward anchorPoint_; Vector3.Normalize returns zero when
    /// both points coincide, and the fragment then stays still apart from the MockPhysics pull.
    /// </summary>
    private Vector3 vec_;

    private Color color_;
    private float gravity_;
    /// <summary>
    /// Highest y reached so far, which is the apex of the arc and the reference point for fading.
    /// </summary>
    private float topPosY_;
    private float currentSpeed_;

    void OnDestroy()
    {
        spriteRenderer_ = null;
    }

    void Awake()
    {
		spriteRenderer_ = gameObject.GetComponent<SpriteRenderer>();
        // The color is cached so that later alpha changes keep the renderer's original RGB.
        color_ = spriteRenderer_.color;
    }

    void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        vec_ = (Vector3.Normalize(anchorPoint_ - startingPoint_));
        currentSpeed_ = speed_;
        // The -999 start sits below any expected position, so the first MockPhysics frame records
        // the current y as the apex.
        topPosY_ = -999;
    }

    private void Update()
    {
        switch ( type_ ){
            case Type.Straight:
                UpdateStraight();
                break;
            case Type.MockPhysics:
                UpdateMockPhysics();
                break;
        }
    }

    /// <summary>
    /// 直線型の動き
    /// </summary>
    void UpdateStraight()
    {
        //目的地で止まる処理(adjustSpeed付
        deceleration_ += deceleration_ * 0.08f;
        // Deceleration grows by 8% per frame, compounding (0.02, 0.0216, 0.0233, …), and is capped
        // at speed_; the growth counts frames, not time.
        if ( speed_ < deceleration_ ){
            deceleration_ = speed_;
        }

        currentSpeed_ -= deceleration_;

        // With speed_ 10 the speed bottoms out at 4, so the fragment keeps drifting instead of
        // stopping.
        if (currentSpeed_ < speed_ * 0.4f )
        {
            currentSpeed_ = speed_ * 0.4f;
        }

        transform.position += (vec_ * currentSpeed_ * Time.deltaTime);
    }
    /// <summary>
    /// 疑似的な物理演算を使った動き
    /// </summary>
    void UpdateMockPhysics()
    {
        //目的地で止まる処理(adjustSpeed付
        deceleration_ += deceleration_ * 0.08f;

        if (speed_ < deceleration_)
        {
            deceleration_ = speed_;
        }

        currentSpeed_ -= deceleration_;

        if( currentSpeed_ < speed_ * 0.4f )
        {
            currentSpeed_ = speed_ * 0.4f;
        }

        //重力を計算
        gravity_ += ((-9.8f) / 10);
        // gravity_ drops by 0.98 every frame and is never reset here, so the downward offset grows
        // with each frame the fragment lives.
        Vector3 mockVector = (Vector3.up * gravity_ * Time.deltaTime) / 2f;

        transform.position += (vec_ * currentSpeed_ * Time.deltaTime) + mockVector;


        //放物線の頂点を見つける
        if (topPosY_ < transform.position.y)
        {
            topPosY_ = transform.position.y;
        }
        else
        {
            // Fade span runs from the apex down to 2 units below targetPos_. With apex 5 and
            // target 0 the span is 7, so at y 1.5 the rate is 0.5 and alpha 0.5.
            float maxTrajectoryRate = (topPosY_ - (targetPos_.y - 2));
            float trajectoryRate = ((topPosY_ - transform.position.y) / maxTrajectoryRate);

            if (1 < trajectoryRate)
            {
                trajectoryRate = 1;
            }

            color_.a = 1f - trajectoryRate;

            if (spriteRenderer_ != null)
            {
                spriteRenderer_.color = color_;
            }

        }
        //目的地で消去の処理
        if (transform.position.y < targetPos_.y - 2){
            // Once the fragment is more than 2 units below targetPos_.y, the fade is complete and
            // the object is handed to DestroyObject.
            this.DestroyObject();
        }
    }
}
