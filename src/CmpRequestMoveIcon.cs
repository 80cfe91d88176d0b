/*
 * Fades a sprite marker in after RequestVisible and out after RequestInvisible, while bobbing it
 * around a base position set by SettingPosition. Update advances alpha by FadeSpeed_ in the
 * direction of vec_. isVisible_ stays true during the fade-out and clears only when alpha drops
 * below 0, after which Update does nothing. Awake caches the renderer's colour, so later writes
 * change only its alpha.
 */
using UnityEngine;

/**
 * 移動先要求の丸いやつ.
 */
public class CmpRequestMoveIcon : MonoBehaviour
{
    public float FadeSpeed_;

    //! 表示しているかどうか.激しく消えてるとか、そうゆうのは見ない
    public bool isVisible_{ get; private set; }

    private SpriteRenderer renderer_;
    private Color color_;
    private float fadeCounter_;
    private float vec_;

    private float timeCounter_;
    private float springPos_;

    private Vector3 basePosition_;

    private void OnDestroy()
    {
        this.renderer_ = null;
    }
    private void Awake()
    {
        this.renderer_ = GetComponent<SpriteRenderer>();
        this.color_ = this.renderer_.color;
    }

    void Start()
    {
        this.isVisible_ = false;
        this.fadeCounter_ = 0;
        this.springPos_ = 0;

        this.timeCounter_ = 0;
        this.springPos_ = 0;
        this.color_.a = 0.0f;
        if(this.renderer_ != null)
        {
            this.renderer_.color = this.color_;
        }
    }

    void Update()
    {
        if (this.isVisible_ == false)
        {
            return;
        }

        // vec_ is +1 while fading in, -1 while fading out, and 0 while holding. With FadeSpeed_ 2,
        // a full fade takes half a second.
        this.fadeCounter_ += this.FadeSpeed_ * Time.deltaTime * this.vec_;

        if (0.0f < this.vec_)
        {

            if (1.0f < this.fadeCounter_)
            {
                this.fadeCounter_ = 1.0f;
                this.vec_ = 0.0f;
            }
        }
        else if (this.vec_ < 0.0f)
        {
            // Going below 0 ends visibility, which also stops the bobbing until the next
            // RequestVisible.
            if (this.fadeCounter_ < 0.0f)
            {
                this.fadeCounter_ = 0.0f;
                this.vec_ = 0.0f;
                this.isVisible_ = false;
            }
        }

        if (this.renderer_ != null)
        {
            this.color_.a = this.fadeCounter_;
            this.renderer_.color = this.color_;
        }

        // 浮遊演出
        this.timeCounter_ += 360.0f * Time.deltaTime;
        // timeCounter_ counts degrees at 360 per second, so one bob cycle lasts one second.
        if (360.0f < this.timeCounter_)
        {
            this.timeCounter_ = 0.0f;
        }

        this.springPos_ = CommonUtility.MyCos(CommonUtility.Ragian(this.timeCounter_));

        // The vertical offset is 0.05 units times the helper result, added to basePosition_ each
        // frame.
        Vector3 springPos = Vector3.up * 0.05f * this.springPos_;
        transform.localPosition = this.basePosition_ + springPos;
    }

    /** 位置設定 */
    public void SettingPosition(Vector3 _localPos)
    {
        this.basePosition_ = _localPos;

        transform.localPosition = this.basePosition_;
    }

    /** 表示要求 */
    public void RequestVisible()
    {
        this.vec_ = 1.0f;// 加算
        this.fadeCounter_ = 0;
        this.isVisible_ = true;

        this.timeCounter_ = 0.0f;
    }

    /** 非表示要求 */
    public void RequestInvisible()
    {
        this.vec_ = -1.0f; // 減算
        // The fade-out always restarts from full alpha, whatever the current alpha is.
        this.fadeCounter_ = 1.0f;
    }

    /** フラグも含めて即非表示にする */
    public void ImmediateInvisible()
    {
        isVisible_ = false;
        fadeCounter_ = 0;
        vec_ = 0;

        if (this.renderer_ != null)
        {
            this.color_.a = this.fadeCounter_;
            this.renderer_.color = this.color_;
        }
    }
}
