/*
 * A guest skill icon on the war screen that can be dragged. Pressing it shows its guide caption.
 * While it is dragged, it is drawn at full brightness once it is more than 1 unit left of its
 * default position and at half brightness otherwise. On release it snaps back. Start marks the
 * skill unused through the shared WarAbilityData, so SetData has to run before Start.
 */
using UnityEngine;

/// <summary>
/// War画面でゲストスキルをドラッグしている時の
/// アイコン
/// </summary>
public class CmpWarAbilityIcon : CmpTouchManager.CmpTargetDraggable
{
    public GameObject mark_used_;   // 使用済みマーク

    private bool used_ = false; // ゲストスキル使用済みフラグ
    private WarAbilityData data_;

    /// <summary>
    /// 使用するゲストスキルをセットする
    /// </summary>
    public void SetData(WarAbilityData _data)
    {
        Singleton<LayerManager>.instance.ChangeSprite(gameObject, WarResourceLoader.GetInstance().GetAbilitySprite(_data.sprite_), RCATEGORY.War);
        SetGuideText(_data.caption_);
        data_ = _data;
    }

	// Use this for initialization
	void Start ()
    {
        Use(false);

        SetDefaultPos();
	}

	// Update is called once per frame
	void Update ()
    {

	}

    public void OnDestroy()
    {
        CmpTouchManager.Detach(this);
    }

    public override void OnTouchDown(Vector3 _touchPos)
    {
        base.OnTouchDown(_touchPos);

        GetGuide().SetActive(true);

        // The guide is shown even when the icon is fixed. Only the drag and the snap back are
        // blocked.
        if (IsFixed())
        {
            return;
        }
    }

    public override void OnTouchDrag(Vector3 _touchPos)
    {
        if (IsFixed())
        {
            return;
        }

        base.OnTouchDrag(_touchPos);

        UpdateUsable();
    }

    public override void OnTouchUp(Vector3 _touchPos)
    {
        GetGuide().SetActive(false);

        if (IsFixed())
        {
            return;
        }

        // The icon goes back to its default position before the base class handles the release.
        transform.localPosition = GetDefaultPos();

        base.OnTouchUp(_touchPos);
    }

    bool CheckUsable()
    {
        // Only moving to the left counts. For example, with a default x of 3, an x of 1.9 is
        // usable and an x of 2.5 is not.
        return (transform.localPosition.x < GetDefaultPos().x - 1.0f);
    }

    void UpdateUsable()
    {
        UpdateUsable(CheckUsable());
    }

    void UpdateUsable(bool _usable)
    {
        Color c = GetComponent<SpriteRenderer>().color;

        float rgb = _usable ? 1.0f : 0.5f;
        c.r = rgb;
        c.g = rgb;
        c.b = rgb;

        GetComponent<SpriteRenderer>().color = c;
    }

    void Use(bool _use)
    {
        used_ = _use;
        // The flag is stored on the shared data as well, so other objects holding the same
        // WarAbilityData see that it has been used.
        data_.used_ = _use;  // CmpWarAbilityIcon2用
        mark_used_.SetActive(_use);
    }

    /// <summary>
    /// 一時固定状態を解除する
    /// </summary>
    public void Reset()
    {
        // A used skill stays fixed. Only an unused one is unfixed and made bright again.
        if (used_)
            return;

        SetFixed(false);

        UpdateUsable(true);
    }

    GameObject GetGuide()
    {
        // The guide belongs to the parent's CmpWarAbilityPos, so the icon has to be placed under
        // one.
        return transform.parent.GetComponent<CmpWarAbilityPos>().guide_;
    }

    void SetGuideText(string _text)
    {
        GetGuide().transform.Find("Label").GetComponent<UILabel>().text = _text;
    }

    public static GameObject[] GetObjectList()
    {
        // Looks up the objects named WarAbilityIcon0 to WarAbilityIcon4. An entry is null when its
        // object is not found.
        GameObject[] objs = new GameObject[5];

        for (int i = 0; i < objs.Length; ++i)
            objs[i] = GameObject.Find("WarAbilityIcon" + i);

        return objs;
    }

}
