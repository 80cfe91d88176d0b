/*
 * Shows target markers over a set of stage squares. The static Load coroutine loads the prefab and
 * registers sprites 6 and 7 of the square option sheet under derived names, which Awake then
 * fetches as the party and enemy marker sprites. SetTarget places one pooled marker per square,
 * creating more as needed. Call, the CmpAADDelegate entry point, notifies the recycle callback and
 * hides all markers while keeping them for the next SetTarget.
 */
using System.Collections;
using Battle;
using UnityEngine;

/// <summary>
/// ターゲットの矢印表示用コンポネント.
/// </summary>
public class CmpSquareTarget : MonoBehaviour, CmpAADDelegate
{
    private static readonly RCATEGORY CategoryName = RCATEGORY.Hunting;
    private static readonly string MyPrefabPath = "Prefabs/Hunting/Parts/SquareTarget";

    private static readonly string SquareOptionPath = "Image/Sprite/BattleParts/Map/square_option";

    /// <summary>対象のマスのプレハブ.</summary>
    public GameObject itemPrefab_;
    /// <summary>パーティーに対する対象のマス用のスプライト.</summary>
    private Sprite partyTargetSprite_;
    /// <summary>敵/当たり判定用ターゲットの対象のマス用のスプライト.</summary>
    private Sprite enemyTargetSprite_;

    /// <summary>対象のマス格納配列.</summary>
    private ArrayList targetItems_;

    /// <summary>回収時のコールバック.</summary>
    private TargetRecycleInterface recycleCallback_;

    /// <summary>ロードコルーチン.</summary>
    public static System.Collections.IEnumerator Load()
    {
        // Yields a frame before each load to spread the work over frames.
        yield return 0;

        // プレハブのロード.
        Singleton<ResourceLoader>.instance.LoadPrefab(CategoryName, MyPrefabPath);

        yield return 0;

        Sprite[] loadSprites = Singleton<ResourceLoader>.instance.LoadSpriteAll(RCATEGORY.Hunting, SquareOptionPath);

        // The sheet positions of the party and enemy target sprites; Awake uses the same two
        // numbers, so the two places must stay in step.
        const int indexParty = 6;
	    const int indexEnemy = 7;

        // Registered under names built from the path, an underscore and the index, which GetSprite
        // in Awake looks up.
        Singleton<ResourceLoader>.instance.AddSprite(RCATEGORY.Hunting, SquareOptionPath + "_" + indexParty, loadSprites[indexParty]);
        Singleton<ResourceLoader>.instance.AddSprite(RCATEGORY.Hunting, SquareOptionPath + "_" + indexEnemy, loadSprites[indexEnemy]);

        if (loadSprites == null || loadSprites[indexParty] == null)
	    {
            TraceLogUtility.WarningLog(SquareOptionPath + "_" + indexParty);
	    }
        if (loadSprites == null || loadSprites[indexEnemy] == null)
	    {
            TraceLogUtility.WarningLog(SquareOptionPath + "_" + indexEnemy);
        }
    }

    /// <summary>プレハブの取得.</summary>
    public static GameObject GetPrefab()
    {
        // Uses the same ResourceLoader call as Load.
        return Singleton<ResourceLoader>.instance.LoadPrefab(CategoryName, MyPrefabPath);
    }

    /// <summary>
    /// 破棄時の処理.
    /// </summary>
    void OnDestroy()
    {
        // アイテム削除.
        if (targetItems_ != null)
        {
            // Only the list is emptied; markers created by SetTarget are children of this object.
            targetItems_.Clear();
            targetItems_ = null;
        }

        itemPrefab_ = null;
        recycleCallback_ = null;
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    void Awake()
    {
        // Relies on Load having registered both sprites; a null result is logged as a warning.
        targetItems_ = new ArrayList();

        const int indexParty = 6;
        partyTargetSprite_ = Singleton<ResourceLoader>.instance.GetSprite(RCATEGORY.Hunting, SquareOptionPath + "_" + indexParty);
        const int indexEnemy = 7;
        enemyTargetSprite_ = Singleton<ResourceLoader>.instance.GetSprite(RCATEGORY.Hunting, SquareOptionPath + "_" + indexEnemy);

        if (partyTargetSprite_ == null)
	    {
            TraceLogUtility.WarningLog(SquareOptionPath + "_" + indexParty);
	    }
        if (enemyTargetSprite_ == null)
	    {
            TraceLogUtility.WarningLog(SquareOptionPath + "_" + indexEnemy);
        }
    }

    /// <summary>
    /// 準備処理.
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
    /// 回収時に呼ばれるコールバック.
    /// </summary>
    /// <param name="_callback">コールバック.</param>
    public void SetRecycleCallback(
        Battle.TargetRecycleInterface _callback)
    {
        // Stored for Call, which passes this component to it before hiding the markers.
        recycleCallback_ = _callback;
    }

    /// <summary>
    /// ターゲットをオンにする.
    /// </summary>
    /// <param name="_unit">ユニット.</param>
    /// <param name="_squareInfoList">ターゲットの座標全部.</param>
    public void SetTarget(Battle.CmpBattleUnitBase _unit, ArrayList _squareInfoList)
    {
        // 1枚につき一回だけアニメーションを再生したいのでフラグを設定.
        bool bFirst = false;

        // まず対象場所に移動する
        for (int i = 0; i < _squareInfoList.Count; ++i)
        {
            // A null entry is skipped but still uses up its index, so the marker at that index is
            // left as it was.
            SquareStayInfo info = (SquareStayInfo)_squareInfoList[i];
            if (info == null)
            {
                continue;
            }
            GameObject stageSquare = info.square_;

            GameObject item = null;
            // Markers are matched to squares by index: existing ones are reactivated, and a new
            // one is created only when the list has fewer than i + 1 entries. Markers beyond the
            // given count are not touched here.
            if (targetItems_.Count <= i)
            {
                item = GameObject.Instantiate(itemPrefab_) as GameObject;
                item.transform.parent = this.transform;
                targetItems_.Add(item);
            }
            else
            {
                item = (GameObject)targetItems_[i];
                item.SetActive(true);
            }

            // 表示座標.
            Vector3 setPos = CommonUtility.Vector3Copy(stageSquare.transform.position);
            // The marker sits at the square's world position with z lowered by 1, which separates
            // it from the square in depth.
            setPos.z += -1.0f;
            item.transform.position = setPos;

            // 再生初期化.
            if (bFirst == false)
            {
                // Automatic destruction is turned off, and this component becomes the delegate;
                // its Call method hides the markers.
                CmpAnimatorAutoDestroy cmpAAD = item.GetComponent<CmpAnimatorAutoDestroy>();
                cmpAAD.isAuto = false;

                cmpAAD.delegate_ = this;

                Animator animator = item.GetComponent<Animator>();
                if (animator)
                {
                    animator.Play(0);
                }
            }

            // スプライトをセット
            SpriteRenderer spriteRenderer = item.GetComponent<SpriteRenderer>();
            Sprite sp = null;
            // Party units get the party sprite; any other unit type gets the enemy sprite.
            if (_unit.unitType_ == CmpBattleUnitBase.UnitType.Party)
            {
                sp = partyTargetSprite_;
            }
            else
            {
                sp = enemyTargetSprite_;
            }

            spriteRenderer.sprite = sp;
        }
    }

    /// <summary>
    /// ターゲットをオフにする.
    /// </summary>
    public void Call()
    {
        // The callback runs before the markers are hidden.
        if (recycleCallback_ != null)
        {
            recycleCallback_.TargetRecycling(this);
        }

        // Markers are only deactivated, not destroyed, so SetTarget can reuse them by index.
        for (int i = 0; i < targetItems_.Count; ++i)
        {
            GameObject item = (GameObject)targetItems_[i];
            if (item == null)
            {
                continue;
            }
            item.SetActive(false);
        }
    }
}
