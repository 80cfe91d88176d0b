/*
 * Builds a horizontally scrolling banner carousel from an array of sprites and advances it
 * automatically. SetBanner creates one UI2DSprite child per non-null sprite under the grid, adds
 * the set twice when exactly two are given, and places the tail sprites to the left of the first
 * so the carousel can wrap in both directions. Update centers the next sprite every five seconds
 * through UICenterOnChild, and the onCenter callback registered in Start reacts whenever a child
 * is centered. onCenter passes the previous and new index to InfiniteLoop, which moves the sprite
 * at the far end across, and then updates nowBannarNumber_ and the page counter.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ガチャスクロールクラス.
/// </summary>
public class CmpGatshaBanner : MonoBehaviour
{
    #region パブリック変数.

    /// <summary>
    /// Page indicator: SetBanner sets its maximum to the number of distinct banners, and
    /// ChangeNumBannar sets the number it draws.
    /// </summary>
    public CmpHuntingPartyNumParty cmpNumParty_;

    /// <summary>
    /// スクロールビュー.
    /// </summary>
    public UIScrollView scrollView_;
    /// <summary>
    /// グリッド.
    /// </summary>
    public UIGrid uiGrid_;
    /// <summary>
    /// 中央のSprite.
    /// </summary>
    public UICenterOnChild uiCenter_;
    /// <summary>
    /// スクロールを有効化.
    /// </summary>
    public UIDragScrollView uiDragScroll_;

    #endregion パブリック変数.

    /// <summary>
    /// アニメーションに必要なSprite配列.
    /// </summary>
    private UI2DSprite[] uiSprites_;
    /// <summary>
    /// 現在のバナー番号.
    /// </summary>
    private int nowBannarNumber_;
    /// <summary>
    /// Timer for automatic advancing. It is reset in SetBanner and whenever a banner is centered,
    /// so a manual drag restarts the five-second wait.
    /// </summary>
    private TimeKeeper time_ = new TimeKeeper();
    /// <summary>
    /// Sprite枚数が2枚の時にtrue.
    /// </summary>
    private bool isCopy_ = false;

    #region メソッド.

    /// <summary>
    /// 初回時の処理.
    /// </summary>
    private void Start()
    {
        uiCenter_.onCenter = new UICenterOnChild.OnCenterCallback(onCenter);
    }

    /// <summary>
    /// 更新.
    /// </summary>
    private void Update()
    {
        // Once five seconds have passed, the next sprite by array index is centered, wrapping from
        // the last back to index 0.
        if (time_.CheckPassageSeconds(5))
        {
            nowBannarNumber_++;
            if (uiSprites_ != null)
            {
                if (nowBannarNumber_ >= uiSprites_.Length)
                {
                    nowBannarNumber_ = 0;
                }
                // uiSprites_ is null when no banners were set, which the check above guards
                // against.
                uiCenter_.CenterOn(uiSprites_[nowBannarNumber_].transform);
            }
            time_.SetTime();
        }
    }

    /// <summary>
    /// バナーのセット.
    /// </summary>
    public void SetBanner(Sprite[] _banner)
    {
        nowBannarNumber_ = 0;
        time_.SetTime();

        // Exactly two banners are added twice, giving four sprites such as A,B,A,B. Three or more
        // are added once.
        if (_banner.Length == 2)
        {
            isCopy_ = true;
        }
        else if (_banner.Length >= 3)
        {
            isCopy_ = false;
        }
        ArrayList arrayList = new ArrayList();

        for (int j = 0; j < (isCopy_ ? 2 : 1); j++)
        {
            foreach (Sprite banner in _banner)
            {
                if (banner == null)
                {
                    continue;
                }
                GameObject obj = NGUITools.AddChild(uiGrid_.gameObject);
                UI2DSprite sprite = obj.AddComponent<UI2DSprite>();
                sprite.sprite2D = banner;
                sprite.MakePixelPerfect();
                // Names follow the array index (img_0, img_1, ...) because onCenter finds the
                // centered sprite's index by comparing names. Skipped null banners leave no gaps,
                // since Count is used.
                obj.name = "img_" + arrayList.Count;
                arrayList.Add(sprite);
            }
        }
        uiSprites_ = CommonUtility.ListToArray<UI2DSprite>(arrayList);
        arrayList.Clear();
        arrayList = null;

        uiGrid_.Reposition();
        // With one or no sprite there is nothing to scroll, so dragging is disabled and the page
        // counter is hidden.
        if (uiSprites_.Length <= 1)
        {
            uiDragScroll_.enabled = false;
            cmpNumParty_.gameObject.SetActive(false);
        }
        else
        {
            uiDragScroll_.enabled = true;
            int count = uiSprites_.Length;
            if (isCopy_)
            {
                // Removes the duplicated copies, so two banners shown as four sprites report 2
                // pages.
                count -= 2;
            }
            cmpNumParty_.SetNumMax(count);
            cmpNumParty_.ChangeMode(true);
        }

        // An empty set is stored as null so that Update and onCenter skip it.
        if (uiSprites_.Length == 0)
        {
            uiSprites_ = null;
            return;
        }
        Vector3 basePos = uiSprites_[0].transform.localPosition;
        // Moves the last i sprites to the left of sprite 0, one cell apart. With 5 sprites, i
        // becomes 6/2-1=2, so sprite 4 goes one cell left and sprite 3 two cells left, giving the
        // order 3,4,0,1,2. With 4 sprites, i=1 and the order is 3,0,1,2.
        if (uiSprites_.Length >= 3)
        {
            int i = uiSprites_.Length;
            if (i % 2 == 1)
            {
                i++;
            }
            i = i / 2 - 1;
            for (int j = 0; j < i; j++)
            {
                basePos.x -= uiGrid_.cellWidth;
                uiSprites_[uiSprites_.Length - (1 + j)].transform.localPosition = basePos;
            }
        }

    }

    /// <summary>
    /// 中央に来たバナーに合わせて番号を更新する.
    /// </summary>
    public void onCenter(GameObject _obj)
    {
        if (uiSprites_ != null)
        {
            for (int i = 0; i < uiSprites_.Length; i++)
            {
                if (_obj.name == uiSprites_[i].gameObject.name)
                {
                    // The previous index must still be in nowBannarNumber_ here, because
                    // InfiniteLoop uses it to tell the scroll direction.
                    time_.SetTime();
                    InfiniteLoop(nowBannarNumber_, i);
                    nowBannarNumber_ = i;
                    ChangeNumBannar(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 無限のアニメーションさせるためにspriteの位置を変更する処理.
    /// </summary>
    public void InfiniteLoop(int _old, int _now)
    {
        // isBigChange stays true for a forward move, including the wrap from the last index to 0.
        // It becomes false for a backward move, where old > now or the wrap is from 0 to the last
        // index. For example, 2→1 is backward, 0→last is backward, and last→0 is forward.
        bool isBigChange = true;
        if ((_old == 0 && _now == uiSprites_.Length - 1) || (_old > _now))
        {
            if (!(_old == (uiSprites_.Length - 1) && _now == 0))
            {
                isBigChange = false;
            }
        }

        // The loop below turns tmp into the rightmost sprite by x and tmp2 into the leftmost.
        GameObject tmp = uiSprites_[0].gameObject;
        GameObject tmp2 = uiSprites_[0].gameObject;

        int changeNumberR = 0;
        int changeNumberL = 0;

        for (int i = 1; i < uiSprites_.Length; i++)
        {
            Vector3 base2Pos = uiSprites_[i].gameObject.transform.localPosition;    //  1枚目と比較用.
            if (tmp.transform.localPosition.x < base2Pos.x)
            {
                tmp = uiSprites_[i].gameObject;
            }
            if (tmp2.transform.localPosition.x > base2Pos.x)
            {
                tmp2 = uiSprites_[i].gameObject;
            }
            // Starting from index 1, every sprite other than the centered one is counted as lying
            // left or right of it.
            if (i == _now)
                continue;

            Vector3 basePos = uiSprites_[_now].transform.localPosition; //  真ん中のspriteが基準.
            if (uiSprites_[i].transform.localPosition.x < basePos.x)    //  真ん中より左の写真が何枚あるか.
            {
                changeNumberL++;
            }
            if (uiSprites_[i].transform.localPosition.x > basePos.x)    //  真ん中より右の写真が何枚あるか.
            {
                changeNumberR++;
            }

        }
        // Forward moves use the rounded-up half and backward moves the rounded-down half. With 5
        // sprites in order 3,4,0,1,2, moving 0→1 leaves only sprite 2 on the right. Since 1 < 2,
        // the leftmost sprite 3 is placed one cell right of sprite 2, giving 4,0,1,2,3.
        int changeNumber = (uiSprites_.Length - 1) / 2;    //  changeNumberの半分以下になったら入れ替える.
        if (isBigChange)
        {
            changeNumber += (uiSprites_.Length - 1) % 2;
            if (changeNumberR < changeNumber)
            {
                Vector3 bTmp = tmp.transform.localPosition;
                bTmp.x += uiGrid_.cellWidth;
                tmp2.transform.localPosition = bTmp;
            }
        }
        else
        {
            if (changeNumberL < changeNumber)
            {
                Vector3 bTmp = tmp2.transform.localPosition;
                bTmp.x -= uiGrid_.cellWidth;
                tmp.transform.localPosition = bTmp;
            }

        }

    }

    /// <summary>
    /// 何枚目のバナーかを数字で出す処理.
    /// </summary>
    public void ChangeNumBannar(int _num)
    {
        
        if (isCopy_)
        {
            // With copied banners, sprites 2 and 3 are the second copy and map back to pages 0 and
            // 1.
            _num = _num >= 2 ? _num - 2 : _num;
        }
        
        cmpNumParty_.ChangeDrawNumParty(_num);
    }

    #endregion メソッド.
}
