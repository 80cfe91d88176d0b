/*
 * Pools square highlight items by SquareOption. Awake loads the item prefab if none is assigned,
 * builds one list per SquareOption and a table mapping each option to a sprite from a sheet, and
 * creates a RecycleBox child object. CreateItem hands out the first cleared item of the requested
 * type or instantiates a new one, then sets its id, size, parent and depth and shows it.
 * ClearItem, ClearAll and DestroyAll hide items and park them under RecycleBox. Parked items stay
 * in their type's list, which is how they are found again for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// マスのカラー化をマネージメント.
/// </summary>
public class CmpSquareColorManager : MonoBehaviour
{
    /// <summary>
    /// スクエアサイズのタイプ.
    /// </summary>
    public enum Size
    {
        /// <summary>
        /// Each value indexes ScaleList, so the order here must match that array.
        /// </summary>
        Large = 0,      // 大.
        L_Middle,       // 大＞中.
        Normal,         // 中.
        S_Middle,       // 中＜小.
        Small,           // 小.
        Half            // 小＜微.
    }

    /// <summary>
    /// スクエアのサイズ情報.
    /// </summary>
    public static readonly float[] ScaleList =
    {
        1.0f,
        0.9f,
        0.8f,
        0.7f,
        0.6f,
        0.5f,
    };

    /// <summary>マスカラー化の識別コード.</summary>
    public enum Code
    {
        /// <summary>パーティーエリアの識別コード.</summary>
        PartyArea = 1,
        PartyArea_V = 2,
        PartyArea_M = 3,
        PartyArea_R = 4,
        /// <summary>スキルアクション識別コード.</summary>
        ActionRange = 97,
        /// <summary>移動確認識別コード.</summary>
        MoveCheck = 98,
        /// <summary>通常攻撃識別コード.</summary>
        PlayerAbility = 99,
        /// <summary>停留確認識別コード.</summary>
        StayArea = 100,
        /// <summary>移動確認識別コード.</summary>
        MoveArea = 101,
        /// <summary>移動方向識別コード.</summary>
        MoveDirection = 102
    }

    /// <summary>スプライトオプション.</summary>
    public enum SquareOption
    {
        /// <summary>
        /// These values double as list indexes in useObjectList_ and as sprite sheet positions in
        /// Awake, so reordering them changes both.
        /// </summary>
        Party = 0,
        Move,
        Enemy,
        PartyArea_V,
        PartyArea_M,
        PartyArea_R,
        PartyAction,
        EnemyAction,
        MoveEnt,
        MoveDir,
        None
    }

    /// <summary>プレハブ.</summary>
    public GameObject prefab_;

    /// <summary>スクエアスプライトオプションテーブル.</summary>
    [HideInInspector]
    public Dictionary<SquareOption, Sprite> optionSprites_;

    /// <summary>プレハブへのパス.</summary>
    private static readonly string PrefabPath = "Prefabs/Hunting/SquareColorItem";

    /// <summary>スクエアのスプライト情報.</summary>
    private static readonly string SquareOptionPath = "Image/Sprite/BattleParts/Map/square_option";

    /// <summary>使用中のスクエア情報.</summary>
    private ArrayList[] useObjectList_;

    /// <summary>パーティ.</summary>
    private Color[] colorList_;

    /// <summary>パーティエリア.</summary>
    private Color[] areaColorList_;

    /// <summary>リサイクルボックスゲームオブジェクト.</summary>
    private GameObject recycleBox_;


    /// <summary>
    /// 破棄時に呼ばれます.
    /// </summary>
    void OnDestroy()
    {
        // DestroyAll runs first, so the lists are emptied before they are dropped.
        DestroyAll();

        if (useObjectList_ != null)
        {
            foreach (ArrayList list in useObjectList_)
            {
                if (list != null)
                {
                    list.Clear();
                }
            }
            useObjectList_ = null;
        }

        this.prefab_ = null;

        if (optionSprites_ != null)
        {
            optionSprites_.Clear();
            optionSprites_ = null;
        }

        if (colorList_ != null)
        {
            colorList_ = null;
        }
        if (areaColorList_ != null)
        {
            areaColorList_ = null;
        }

        recycleBox_ = null;
    }

    /// <summary>
    /// 準備処理.
    /// </summary>
    void Awake()
    {
        // An unset prefab is logged and then loaded from PrefabPath.
        if (!prefab_)
        {
            TraceLogUtility.ErrorLog("CmpSquareColorItem#Awake Prefab the Not Found.");
            prefab_ = Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Hunting, PrefabPath);
        }

        // スクエア情報移動格納用配列を、列挙タイプ分つくる.
        useObjectList_ = new ArrayList[System.Enum.GetValues(typeof(CmpSquareColorManager.SquareOption)).Length];
        // One list per SquareOption value, 11 in all, indexed by (int)SquareOption.
        for (int i = 0; i < useObjectList_.Length; ++i)
        {
            useObjectList_[i] = new ArrayList();
        }

        // Parked items become children of this object, so they leave their anchor but stay under
        // the manager.
        recycleBox_ = new GameObject();
        recycleBox_.name = "RecycleBox";
        recycleBox_.transform.parent = transform;

        // オプションテーブル設定.
        optionSprites_ = new Dictionary<SquareOption, Sprite>();
        // The sheet must hold at least 11 sprites; positions 0 to 10 map to the options in enum
        // order.
        Sprite[] temp = Singleton<ResourceLoader>.instance.LoadSpriteAll(RCATEGORY.Hunting, SquareOptionPath);
        optionSprites_.Add(SquareOption.Party, temp[(int)SquareOption.Party]);
        optionSprites_.Add(SquareOption.Move, temp[(int)SquareOption.Move]);
        optionSprites_.Add(SquareOption.Enemy, temp[(int)SquareOption.Enemy]);
        optionSprites_.Add(SquareOption.PartyArea_V, temp[3]);
        optionSprites_.Add(SquareOption.PartyArea_M, temp[4]);
        optionSprites_.Add(SquareOption.PartyArea_R, temp[5]);
        optionSprites_.Add(SquareOption.PartyAction, temp[6]);
        optionSprites_.Add(SquareOption.EnemyAction, temp[7]);
        optionSprites_.Add(SquareOption.MoveEnt, temp[8]);
        optionSprites_.Add(SquareOption.MoveDir, temp[9]);
        optionSprites_.Add(SquareOption.None, temp[10]);

        // Eight party colors, followed below by three party-area colors.
        colorList_ = new Color[] {
            new Color(1.0f, 0.6f, 0.0f),
            new Color(1.0f, 0.0f, 0.1647f),
            new Color(1.0f, 0.878f, 0.0f),
            new Color(0.1568f, 0.3098f, 0.847f),
            new Color(0.1137f, 0.831f, 0.78f),
            new Color(0.666f, 0.145f, 0.909f),
            new Color(0.376f, 0.466f, 0.721f),
            new Color(1.0f, 1.0f, 1.0f)
        };

        areaColorList_ = new Color[] {
            // パーティーエリア.
            new Color(0.752f, 0.313f, 0.3019f),
            new Color(0.7647f, 0.839f, 0.6078f),
            new Color(0.3098f, 0.5058f, 0.7411f)
        };

        temp = null;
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
    }

    /// <summary>
    /// オブジェクト生成.
    /// </summary>
    /// <param name="_id">ＩＤ.</param>
    /// <param name="_type">タイプ.</param>
    public CmpSquareColorItem CreateItem(long _id, CmpSquareColorManager.SquareOption _type, GameObject _anchorObj)
    {
        // Defaults to the Large size, scale 1.0.
        return CreateItem(_id, _type, CmpSquareColorManager.Size.Large, _anchorObj);
    }

    /// <summary>
    /// オブジェクト生成.
    /// </summary>
    /// <param name="_id">ＩＤ.</param>
    /// <param name="_type">タイプ.</param>
    /// <param name="_size">スクエアサイズ.</param>
    public CmpSquareColorItem CreateItem(long _id, CmpSquareColorManager.SquareOption _type, CmpSquareColorManager.Size _size, GameObject _anchorObj )
    {
        GameObject obj = null;
        // A cleared item of the same type is reused first, so a new object is instantiated only
        // when every item of that type is in use.
        CmpSquareColorItem item = CheckRecycleItem(_type);

        if (item == null)
        {
            // インスタンシエイト.
            obj = GameObject.Instantiate(prefab_) as GameObject;
            item = obj.GetComponent<CmpSquareColorItem>();

            item.spriteRenderer_ = (SpriteRenderer)obj.GetComponent<SpriteRenderer>();
            // The sprite is set only when the item is created; reused items already carry their
            // type's sprite because each list holds one type.
            item.sprite_ = optionSprites_[_type];
            item.spriteRenderer_.sprite = item.sprite_;
            item.type_ = _type;

            // 格納.
            ArrayList arr = useObjectList_[(int)_type];
            // Registered under its type so that ClearItem and CheckRecycleItem can find it later.
            arr.Add(item);
        }
        else
        {
            obj = item.gameObject;
        }

        // id_ is assigned before SetSize because SetSize picks the sorting layer from it.
        item.id_ = _id;
        item.SetSize(_size);

        // The item is reparented to the anchor each time, which takes it out of RecycleBox when
        // reused.
        obj.transform.parent = _anchorObj.transform;
        // The id also chooses the z depth, through SetLocalPos.
        obj.transform.localPosition = SetLocalPos(_id);

        // Pop comes last: it clears isClear_ and shows the object; the pulse is not started here.
        item.Pop();
        return item;
    }

    /// <summary>
    /// オブジェクト破棄.
    /// </summary>
    /// <param name="_id">孤ＩＤ.</param>
    public void ClearItem(long _id, CmpSquareColorManager.SquareOption _type, GameObject _anchorObject)
    {
        // Only the list for _type is searched, and every match is cleared, not just the first.
        ArrayList arr = useObjectList_[(int)_type];
        // Items match by id and by the parent's name rather than the parent object, so items under
        // any anchor with the same name are cleared.
        for (int i = 0; i < arr.Count; ++i)
        {
            CmpSquareColorItem item = (CmpSquareColorItem)arr[i];
            if (item == null)
            {
                continue;
            }

            // IDが一緒のもの&タイプが一緒&親が一緒は再利用待ち.
            if (item.id_ == _id && item.type_ == _type && item.transform.parent.name.Equals(_anchorObject.name))
            {
                item.Clear();
                // 置き場に親からはずす.
                item.transform.parent = recycleBox_.transform;
            }
        }
    }

    /// <summary>
    /// オブジェクト破棄.
    /// </summary>
    /// <param name="_id">孤ＩＤ.</param>
    public void ClearItem(long _id, CmpSquareColorManager.SquareOption _type)
    {
        // Same as the overload above, but clears matching items under any parent.
        ArrayList arr = useObjectList_[(int)_type];
        for (int i = 0; i < arr.Count; ++i)
        {
            CmpSquareColorItem item = (CmpSquareColorItem)arr[i];
            if (item == null)
            {
                continue;
            }

            // IDが一緒のもの&タイプが一緒は再利用待ち.
            if (item.id_ == _id && item.type_ == _type)
            {
                item.Clear();
                // 置き場に親からはずす.
                item.transform.parent = recycleBox_.transform;
            }
        }
    }

    /// <summary>
    /// すべての利用中のスクエアをクリアする.
    /// </summary>
    public void ClearAll()
    {
        // Hides and parks every item of every type; the items stay in their lists for reuse.
        for (int i = 0; i < useObjectList_.Length; ++i)
        {
            ArrayList arr = useObjectList_[i];
            if (arr == null)
            {
                continue;
            }
            for (int j = 0; j < arr.Count; ++j)
            {
                CmpSquareColorItem item = (CmpSquareColorItem)arr[j];
                if (item == null)
                {
                    continue;
                }
                item.Clear();
                // 置き場に親からはずす.
                item.transform.parent = recycleBox_.transform;
            }
        }
    }

    /// <summary>
    /// 色の種類によってローカル位置を切り替える.
    /// </summary>
    /// <param name="_code">色の種類.</param>
    private Vector3 SetLocalPos(long _code)
    {
        Vector3 localPos = new Vector3(0.0f, 0.0f, 0.0f);
        // The square's code sets its depth. MoveCheck and PlayerAbility use fixed depths near -1,
        // with PlayerAbility slightly more negative; all other codes get a small offset that grows
        // with the code.
        switch (_code)
        {
            #region スキル
            case ((long)Code.MoveCheck):
                localPos.z = -0.98f;
                break;
            #endregion スキル

            #region プレイヤーの消費行動範囲
            case ((long)Code.PlayerAbility):
                localPos.z = -0.99f;
                break;
            #endregion プレイヤーの消費行動範囲

            #region その他
            default:
                // Example: PartyArea (1) gives -0.00031, and MoveDirection (102) gives -0.00132.
                localPos.z = -0.0003f - _code * 0.00001f;
                break;
            #endregion その他
        }

        return localPos;
    }

    /// <summary>
    /// すべてを破棄.
    /// </summary>
    public void DestroyAll()
    {
        // Also called from OnDestroy.
        if (useObjectList_ != null)
        {
            // 使っているものは置き場においてとりあえずサーチ出来ないように.
            for (int i = 0; i < useObjectList_.Length; ++i)
            {
                ArrayList arr = useObjectList_[i];
                if (arr == null)
                {
                    continue;
                }
                for (int j = 0; j < arr.Count; ++j)
                {
                    CmpSquareColorItem item = (CmpSquareColorItem)arr[j];
                    if (item == null)
                    {
                        continue;
                    }
                    item.Clear();
                    // 置き場に親からはずす.
                    item.transform.parent = recycleBox_.transform;

                    // 完全に破棄する時はすべてにおいて破棄.
                    Destroy(item);
                }
                // Once the list is emptied, CheckRecycleItem and ClearItem no longer see earlier
                // items, and later CreateItem calls instantiate new ones.
                arr.Clear();
            }
        }
    }

    /// <summary>
    /// 再利用出来るものをチェック.
    /// </summary>
    /// <param name="_type">タイプ.</param>
    private CmpSquareColorItem CheckRecycleItem(CmpSquareColorManager.SquareOption _type)
    {
        // Returns the first item of _type with isClear_ set, or null when all are in use or the
        // list is empty.
        CmpSquareColorItem item = null;

        // 格納.
        ArrayList arr = useObjectList_[(int)_type];
        for (int i = 0; i < arr.Count; ++i)
        {
            CmpSquareColorItem temp = (CmpSquareColorItem)arr[i];
            if (temp == null)
            {
                continue;
            }
            // 再利用待ちであれば終了.
            if (temp.isClear_ == true)
            {
                item = temp;
                break;
            }
        }

        return item;
    }
}
