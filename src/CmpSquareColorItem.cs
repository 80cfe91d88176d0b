/*
 * A pooled square highlight whose scale can pulse. CmpSquareColorManager creates or reuses it,
 * calls SetSize to fix its full scale and its sorting layer from id_, then calls Pop to show it.
 * StartAnim begins the pulse that Update runs, and Clear hides the item and marks it reusable
 * through isClear_. SetVisibility resets the pulse each time, so every showing starts at full size
 * and shrinking.
 */
using UnityEngine;


/// <summary>
/// スクエアの色.
/// </summary>
public class CmpSquareColorItem : MonoBehaviour
{
    /// <summary>縮小時の倍率.</summary>
    private static readonly float ScaleMultiply = 0.9f;

    /// <summary>裏に表示される用の画像リソース.</summary>
    public SpriteRenderer spriteRenderer_;

    /// <summary>表示スプライト.</summary>
    public UnityEngine.Sprite sprite_;

    /// <summary>スクエアのサイズタイプ.</summary>
    public CmpSquareColorManager.Size size_;

    /// <summary>スクエアのタイプ.</summary>
    public CmpSquareColorManager.SquareOption type_;

    /// <summary>アニメ中かどうか.</summary>
    public bool isActive_;

    /// <summary>掃除されているかどうか.</summary>
    public bool isClear_ { get; private set; }

    /// <summary>ID番号.</summary>
    public long id_;

    /// <summary>最大サイズ.</summary>
    private float maxScale_;
    /// <summary>現在のサイズ.</summary>
    private float currentScale_;

    /// <summary>変動用カウンター.</summary>
    private float scaleCounter_;
    /// <summary>変動用乗数.</summary>
    private float multiply_;


    /// <summary>
    /// 終了処理.
    /// </summary>
    void OnDestroy()
    {
        // Drops the sprite references and stops the pulse.
        spriteRenderer_ = null;
        sprite_ = null;

        isActive_ = false;
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    void Awake()
    {
    }

    /// <summary>
    /// 準備.
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// 毎フレーム処理.
    /// </summary>
    void Update()
    {
        // Nothing moves until StartAnim is called; hiding through SetVisibility(false) stops the
        // pulse again.
        if (isActive_ == false)
        {
            return;
        }

        // MoveCheck squares advance on HuntingGameManager.nsDeltaTime; all others advance on
        // Time.deltaTime.
        if (id_ == (long)CmpSquareColorManager.Code.MoveCheck)
        {
            // The speed is half of multiply_ per second. With maxScale_ 1.0, multiply_ is 0.9, so
            // the scale changes by 0.45 per second and sweeps the 0.9 to 1.0 band in about 0.22 s.
            currentScale_ += scaleCounter_ * (multiply_ / 2.0f) * HuntingGameManager.nsDeltaTime;
        }
        else
        {
            currentScale_ += scaleCounter_ * (multiply_ / 2.0f) * Time.deltaTime;
        }

        // The direction flips at the band edges: below multiply_ the item grows, and at or above
        // maxScale_ it shrinks, so the scale pulses between about 90% and 100% of full size.
        if (currentScale_ < multiply_)
        {
            scaleCounter_ = 1.0f;
        }
        else if (maxScale_ <= currentScale_)
        {
            scaleCounter_ = -1.0f;
        }

        // サイズ変更.
        Vector3 scale = transform.localScale;
        // Only x and y change; z keeps its value.
        scale.x = currentScale_;
        scale.y = currentScale_;
        transform.localScale = scale;
    }

    /// <summary>
    /// サイズをセット.
    /// </summary>
    /// <param name="_size">サイズ.</param>
    public void SetSize(CmpSquareColorManager.Size _size)
    {
        // The enum value indexes ScaleList; for example, Normal is index 2, giving 0.8.
        float scale = CmpSquareColorManager.ScaleList[(int)_size];
        this.size_ = _size;
        this.maxScale_ = scale;
        // Starts at full size; SetVisibility sets the pulse band later.
        this.currentScale_ = this.maxScale_;

        // サイズ反映.
        Vector3 setScale = transform.localScale;
        setScale.x = currentScale_;
        setScale.y = currentScale_;
        transform.localScale = setScale;

        // 見やすくするためにスプライト画像の表示順調整しながら表示順位設定する
        if (id_ == (long)CmpSquareColorManager.Code.MoveCheck)
        {
            // MoveCheck draws highest, at order 18 on SpriteUI, then MoveDirection at 17 and
            // ActionRange at 16; every other id goes to the BackGround layer at order 10.
            var spriteOrderName = "SpriteUI";
            if (spriteRenderer_)
            {
                spriteRenderer_.sortingLayerName = spriteOrderName;
                spriteRenderer_.sortingOrder = 18;
            }
        } else if (id_ == (long)CmpSquareColorManager.Code.ActionRange)
        {
            var spriteOrderName = "SpriteUI";
            if (spriteRenderer_)
            {
                spriteRenderer_.sortingLayerName = spriteOrderName;
                spriteRenderer_.sortingOrder = 16;
            }
        }else if (id_ == (long)CmpSquareColorManager.Code.MoveDirection)
        {
            var spriteOrderName = "SpriteUI";
            if (spriteRenderer_)
            {
                spriteRenderer_.sortingLayerName = spriteOrderName;
                spriteRenderer_.sortingOrder = 17;
            }
        }else
        {
            var spriteOrderName = "BackGround";
            if (spriteRenderer_)
            {
                spriteRenderer_.sortingLayerName = spriteOrderName;
                spriteRenderer_.sortingOrder = 10;
            }
        }
    }

    /// <summary>
    /// スクエアの色の可視化をセットする.
    /// </summary>
    /// <param name="_visible">可視化.</param>
    public void SetVisibility(bool _visible)
    {
        // Showing does not start the pulse; StartAnim is still needed.
        if (_visible)
        {
            gameObject.SetActive(true);
        }
        else
        {
            isActive_ = false;
            gameObject.SetActive(false);
        }
        // Resets the pulse on both paths: full size, shrinking first, lower bound at 90% of full
        // size. The band depends on maxScale_, so SetSize must run before this call for it to be
        // right.
        this.currentScale_ = this.maxScale_;
        this.scaleCounter_ = -1.0f;
        this.multiply_ = this.maxScale_ * ScaleMultiply;
    }

    /// <summary>
    /// 利用されるようにセット.
    /// </summary>
    public void Pop()
    {
        // Setting isClear_ false keeps CmpSquareColorManager from handing this item out again
        // while it is shown.
        isClear_ = false;
        SetVisibility(true);
    }

    /// <summary>
    /// 利用されてないようにセット.
    /// </summary>
    public void Clear()
    {
        // Marks this item as available to the manager's next CreateItem of the same type.
        isClear_ = true;
        SetVisibility(false);
    }

    /// <summary>
    /// アニメ開始要請.
    /// </summary>
    public void StartAnim()
    {
        isActive_ = true;
    }
}
