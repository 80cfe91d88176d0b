/*
 * Drives a shader value on this object's sprite to animate an inner cut-off. Awake swaps in a
 * loaded material and turns the object 180 degrees about Z. While isAnim_ is set, Update sweeps an
 * angle from 0 to 360 at 36 degrees per second and writes the derived value and color_ to the
 * material.
 */
using UnityEngine;

// ================================================>
/**
* @brief    内ゲージComponent.
* @date     2014.7.23
*/
// ================================================<
public class CmpInnerGauge : MonoBehaviour
{
    static readonly string SpriteMaterialPath = "Image/Texture/SpriteProgress";
    //-----------------------------.
    // 公開変数.
    //-----------------------------.
    SpriteRenderer   spriteRenederer_;
    /// <summary>
    /// Looked up once on the first Update and not otherwise used here.
    /// </summary>
    MeshRenderer     renderer_;
    Material         material_;

    bool             isComponentCheck_;
    public bool      isAnim_;
    public Color     color_;
    float            value_;
    float            counter_;

    // ================================================>
    /**
     * @brief   破棄時処理.
     */
    // ================================================<
    void OnDestroy()
    {
        spriteRenederer_ = null;
        renderer_ = null;
    }

    // ================================================>
    /**
    * @brief   初期化前処理.
    */
    // ================================================<
    void Awake()
    {
        //----------.
        // マテリアル.
        //----------.
        material_ = Singleton<ResourceLoader>.instance.LoadMaterial(RCATEGORY.Default, SpriteMaterialPath);

        //----------.
        // Component識別.
        //----------.
        spriteRenederer_ = GetComponent<SpriteRenderer>();
        if (spriteRenederer_ != null) {
            // The rotation and material are applied only when a SpriteRenderer is present.
            gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
            spriteRenederer_.material = material_;
        }

    }

    // ================================================>
    /**
    * @brief   初期化処理.
    */
    // ================================================<
    void Start()
    {
        isComponentCheck_ = false;
    }

    // ================================================>
    /**
    * @brief   更新処理.
    */
    // ================================================<
    void Update()
    {
        if (!renderer_ && !isComponentCheck_) {
            renderer_ = gameObject.GetComponent<MeshRenderer>();
            isComponentCheck_ = true;
        }

        if (!isAnim_) { return; }

        // At 36 degrees per second the angle wraps back to 0 just after 360, so one cycle takes
        // about 10 seconds.
        counter_ += 36.0f * Time.deltaTime;
        if (360.0f < counter_) {
            counter_ = 0.0f;
        }
        SetInnerCutOff(counter_);
    }

    // ================================================>
    /**
    * @brief   内側の切り抜き値を設定する.
    * @param[in] _angle 角度.
    */
    // ================================================<
    void SetInnerCutOff(float _angle)
    {
        // The angle passes through CommonUtility.Ragian and CommonUtility.MyCos and is scaled by
        // PI. The result goes to the material's _Value, with color_ as _Color.
        value_ = Mathf.PI * CommonUtility.MyCos(CommonUtility.Ragian(_angle));
        if (spriteRenederer_) {
            spriteRenederer_.material.SetFloat("_Value", value_);
            spriteRenederer_.material.SetColor("_Color", color_);

        }
    }
}
