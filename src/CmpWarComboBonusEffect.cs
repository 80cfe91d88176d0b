/*
 * Shows a bonus-time value as a row of digit sprites that rises into place and hides itself one
 * second later. Load is a coroutine that waits one frame, builds the fixed "plus", "dot" and
 * "second" children, and only then sets the flag that lets Update run. RunEffect restarts the
 * timer, drops the object one unit below its resting point, and lays out one reused child per
 * non-dot character of the value, with the "second" sprite after the last. MakeChild and
 * UpdateChild create and refresh those children, taking sprites from the loader's "moji2_blue"
 * set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;


public class CmpWarComboBonusEffect : MonoBehaviour
{
    GameObject          text_dot_;
    GameObject          text_second_;

    Dictionary<string, Dictionary<string, Sprite>> spr_damage_number_;
    /// <summary>
    /// Digit children keyed by their slot in the row. RunEffect creates them on demand and reuses
    /// them, so a shorter value only deactivates the extra ones.
    /// </summary>
    private Dictionary<int, GameObject> currentChild_;

    // 表示時間
    TimeKeeper          timer_;

    // 初期位置
    Vector3             pos_default_;

    // 開始位置
    Vector3             pos_start_;


    SpriteAsset         spriteAsset_;
    bool isLoad_ = false;


    public IEnumerator Load()
    {
        yield return 0;

        // The plus child sits at the origin and is never stored or moved, so it stays at the left
        // edge while digits start at x 0.5.
        UpdateChild( MakeChild(), Vector3.zero, "plus");
        text_dot_    = UpdateChild( MakeChild(), Vector3.zero, "dot" );
        text_second_ = UpdateChild( MakeChild(), Vector3.zero, "second");

        this.isLoad_ = true;
    }
    // Use this for initialization
    void Start()
    {
        this.isLoad_ = false;
        gameObject.SetActive(false);

        timer_ = new TimeKeeper();

        pos_default_ = transform.localPosition;
        pos_start_   = new Vector3(0.0f, 0.0f, 0.0f);


        // The start point is one unit below the resting position. Update raises it at 5 units per
        // second, so the rise takes 0.2 s.
        pos_start_.x = pos_default_.x;
        pos_start_.y = pos_default_.y - 1.0f;
    }

    // Update is called once per frame
    void Update()
    {
        if( this.isLoad_ == false )
        {
            return;
        }

        if (gameObject.activeSelf)
        {
            // This exact comparison works because the clamp below sets y to exactly
            // pos_default_.y, which stops further movement.
            if (transform.localPosition.y != pos_default_.y)
            {
                Vector3 pos = transform.localPosition;
                pos.y += (Time.deltaTime * 5.0f);
                if (pos.y > pos_default_.y)
                {
                    pos.y = pos_default_.y;
                }
                transform.localPosition = pos;
            }

            // RunEffect restarts timer_ through SetTime, so this hides the effect 1000 ms after
            // the latest RunEffect.
            if (timer_.CheckPassageMillis(1000))
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void RunEffect(float _bonus)
    {
        timer_.SetTime();
        gameObject.SetActive(true);
        transform.localPosition = pos_start_;

        if( this.currentChild_ == null )
        {
            this.currentChild_ = new Dictionary<int, GameObject>();
        }

        // Keys are always 0..Count-1 because RunEffect adds them in order from 0, so indexing by
        // position reaches every child.
        for (int by = 0; by < this.currentChild_.Count; by ++)
        {
            if (this.currentChild_[by] != null)
            {
                this.currentChild_[by].SetActive(false);
            }
        }

        text_dot_.SetActive(false);

        // Each digit advances x by 0.5. The dot sits 0.25 left of the current x and takes no
        // width. Example: 1.5 puts digit 1 at 0.5, the dot at 0.75, digit 5 at 1.0 and the second
        // sprite at 1.5.
        float x = 0.5f;
        int childIndex = 0;

        // Invariant culture keeps '.' as the decimal separator whatever the device locale, so the
        // dot branch below matches.
        string targetBonusTime = string.Empty + _bonus.ToString(CultureInfo.InvariantCulture);

        TraceLogUtility.Log( "# RunEffect: " + targetBonusTime );

        for (int bz = 0; bz < targetBonusTime.Length; bz++)
        {
            string oneStr = targetBonusTime.Substring(bz, 1);

            if (".".Equals(oneStr))
            {
                // 小数点の場合
                x -= 0.25f;

                Vector3 pos = Vector3.zero;
                pos.x = x;
                x += 0.25f;

                text_dot_.transform.localPosition = pos;
                text_dot_.SetActive(true);
            }
            else
            {
                // 小数点以外の場合
                Vector3 pos = Vector3.zero;
                pos.x = x;
                x += 0.5f;

                GameObject tmpChild;
                if (this.currentChild_.ContainsKey(childIndex))
                {
                    tmpChild = this.currentChild_[childIndex];
                    childIndex ++;
                }
                else
                {
                    tmpChild = MakeChild();
                    this.currentChild_[childIndex] = tmpChild;
                    childIndex ++;
                }

                // Each character is looked up as a sprite name in the set. The dictionary indexer
                // throws if that name is absent.
                UpdateChild( tmpChild, pos, oneStr);
            }
        }

        Vector3 secondPos = Vector3.zero;
        secondPos.x = x;
        text_second_.transform.localPosition = secondPos;

        return;
    }

    /**
     * 子要素を作成する
     */
    private GameObject MakeChild()
    {
        GameObject instObject = new GameObject();
        instObject.AddComponent<SpriteRenderer>();
        instObject.transform.parent = this.transform;

        return instObject;
    }

    /**
     * 子要素を更新する。
     */
    private GameObject UpdateChild(GameObject _child, Vector3 _pos, string _imgLabel)
    {
        _child.SetActive(true);
        _child.transform.localPosition = _pos;

        TraceLogUtility.Log( "UpdateChild: " + _imgLabel );

        Singleton<LayerManager>.instance.ChangeSprite(
            _child,
            WarResourceLoader.GetInstance ().spr_damage_number_ ["moji2_blue"] [_imgLabel],
            RCATEGORY.War,
            LayerAnchor.WarNumComboBonus
        );

        return _child;
    }
}
