/*
 * Plays a cut-in notice made of a background that slides in while stepping through three frames, a
 * unit image, a text image with a link mark, and a CmpCutInSerif panel spawned under "UI Root".
 * _Load picks the background frames for cutinType_, sets the link sprite from the shared text
 * sprite array, creates the panel and hooks its finish callback. Play supplies the unit sprite and
 * text, and the base state machine then drives _Update through Begin, Open, View and Close. The
 * panel's finish callback is what moves the effect from Open to View, and Close fades every part
 * out and closes the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Battle;

public class CmpNoticeCutin : CmpNoticeEffectBase
{
    /// <summary>
    /// Base names of the multi-sprite sheets used as the background; _Load_background appends "_0"
    /// to "_2" to pick the frames.
    /// </summary>
    public static readonly string PartyImageName = "hunt_link";
    public static readonly string EnemyImageName = "hunt_bossface";

    private static readonly string CutInSerif_Boss_PrefabPath = "Prefabs/Hunting/Parts/CutInEffect_Boss_SerifePanel";

    // パーツ
    public SpriteRenderer backgroundRenderer_ = null;
    public SpriteRenderer unitImageRenderer_ = null;
    public SpriteRenderer textImageRenderer_ = null;
    /// <summary>
    /// Set in Awake from the "LinkImage" child of the text renderer's parent, not from the
    /// inspector; every use checks it first.
    /// </summary>
    private SpriteRenderer linkRenderer_;

    /// <summary>
    /// Each from/to pair gives the local positions that a part is lerped between by its rate
    /// counter in _Update.
    /// </summary>
    public Transform backTransform_from_ = null;
    public Transform backTransform_to_ = null;
    public Transform unitTransform_from_ = null;
    public Transform unitTransform_to_ = null;
    public Transform textTransform_from_ = null;
    public Transform textTransform_to_ = null;

    /// <summary>
    /// Background frames in the order built by _Load_background; a slot whose sprite was missing
    /// stays null.
    /// </summary>
    private Sprite[] backSpriteList_ = null;

    // 動作値
    private float bgRateCounter_;
    /// <summary>
    /// Rate counters are lerp factors and alpha counters are renderer alphas; each is kept within 0
    /// to 1.
    /// </summary>
    private float unitRateCounter_;
    private float textRateCounter_;
    private float bgAlphaCounter_;
    private float unitAlphaCounter_;
    private float textAlphaCounter_;
    /// <summary>
    /// Makes the cutInSerif_.Start call happen once per play, until the next Begin resets it.
    /// </summary>
    private bool comeText_;

    private GameObject serifPrefab_ = null;
    /// <summary>
    /// Component on the panel created in _Load; it stays null if "UI Root" or the component is
    /// absent, and every use checks it.
    /// </summary>
    private CmpCutInSerif cutInSerif_ = null;

    public enum CutinType
    {
        Party,
        Enemy,
    }

    public CutinType cutinType_;

    protected override IEnumerator _Load(SpriteAsset _spriteAsset, Scene _scene = Scene.Hunt)
    {
        yield return 0;

        // LoadPrefab reports only through this callback; the loop further down polls serifPrefab_
        // each frame, so the panel is created only after it has arrived.
        Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Hunting, CutInSerif_Boss_PrefabPath, (GameObject _prefab) =>
        {
            serifPrefab_ = _prefab;
        });

        yield return 0;

        // テキスト
        Sprite[] textSpriteArray = Singleton<ResourceLoader>.instance.GetSpriteArray(RCATEGORY.Hunting, TextSpriteName);
        // Takes the last element of the array that the base Load cached under RCATEGORY.Hunting,
        // which matches the last entry of TextTable.
        if (linkRenderer_)
        {
            linkRenderer_.sprite = textSpriteArray[textSpriteArray.Length - 1];
        }

        yield return 0;

        // タイプ別
        switch (cutinType_)
        {
            case CutinType.Party:
                // Waits for the background frames so backSpriteList_ is filled before the panel is
                // created.
                yield return StartCoroutine(_Load_background(_spriteAsset, PartyImageName));
                break;

            case CutinType.Enemy:
                yield return StartCoroutine(_Load_background(_spriteAsset, EnemyImageName));
                break;
        }

        while (serifPrefab_ == null)
        {
            yield return 0;
        }

        // The panel is parented with NGUITools.AddChild under the scene's "UI Root"; without that
        // object no panel exists and cutInSerif_ stays null.
        GameObject uiRootObject = GameObject.Find("UI Root");
        if (uiRootObject != null)
        {
            GameObject panelObj = NGUITools.AddChild(uiRootObject, serifPrefab_);
            cutInSerif_ = panelObj.GetComponentInChildren<CmpCutInSerif>();
            if (cutInSerif_ != null)
            {
                // This callback is the only path from State.Open to State.View for this effect.
                cutInSerif_.finishDelegate_ = new CmpCutInSerif.OnFinishAnimation(OnCutInSerifAnimationFinish);
            }
        }
    }

    private IEnumerator _Load_background(SpriteAsset _spriteAsset, string _name)
    {
        yield return 0;

        _spriteAsset.ReadMultipleSprite(_name);

        yield return 0;

        // Frame suffixes: with _name "hunt_link" the keys are "hunt_link_0", "hunt_link_1" and
        // "hunt_link_2", stored in that order.
        int[] table = {
            0,
            1,
            2,
        };

        backSpriteList_ = new Sprite[table.Length];
        var list = _spriteAsset.GetMultipleSprite(_name);

        for (int i = 0; i < table.Length; i++)
        {
            var name = _name + "_" + table[i];
            if (list.ContainsKey(name))
            {
                backSpriteList_[i] = list[name];
            }
        }

        // 最初の1枚
        if (backgroundRenderer_)
        {
            // Shows frame 0 before playback; _Update replaces it as bgRateCounter_ grows.
            backgroundRenderer_.sprite = backSpriteList_[0];
        }
    }

    /// <summary>
    /// Drops references to scene objects and sprites; the base OnDestroy calls this after clearing
    /// its delegates.
    /// </summary>
    protected override void _OnDestroy()
    {
        backgroundRenderer_ = null;
        unitImageRenderer_ = null;
        textImageRenderer_ = null;

        backTransform_from_ = null;
        backTransform_to_ = null;
        unitTransform_from_ = null;
        unitTransform_to_ = null;
        textTransform_from_ = null;
        textTransform_to_ = null;

        linkRenderer_ = null;

        if (backSpriteList_ != null)
        {
            for (int i = 0; i < backSpriteList_.Length; i++)
            {
                backSpriteList_[i] = null;
            }
            backSpriteList_ = null;
        }

        serifPrefab_ = null;
        cutInSerif_ = null;
    }

    private void Awake()
    {
        if (textImageRenderer_)
        {
            var parentTrans = textImageRenderer_.transform.parent;
            if (parentTrans != null)
            {
                // Looks for a sibling of the text image named "LinkImage"; if there is none,
                // linkRenderer_ stays null and the link mark is skipped everywhere.
                var linkTrans = parentTrans.FindChild("LinkImage");
                if (linkTrans != null)
                {
                    linkRenderer_ = linkTrans.GetComponent<SpriteRenderer>();
                }
            }
        }
    }

    protected override void _Start()
    {
        // Kept hidden until Play moves the state to Begin.
        SetVisible(false);
    }

    protected override void _Update()
    {
        switch (state_)
        {
            case State.Begin:

                // Begin resets a run: background fully opaque at its start position, unit and text
                // transparent.
                bgRateCounter_ = 0f;
                unitRateCounter_ = 0f;
                textRateCounter_ = 0f;
                bgAlphaCounter_ = 1f;
                unitAlphaCounter_ = 0f;
                textAlphaCounter_ = 0f;
                comeText_ = false;

                SetVisible(true);

                state_ = State.Open;
                break;

            case State.Open:

                // The background slides at 7 per second and reaches its end position after about
                // 0.14 s. On that frame the panel is started once, and comeText_ blocks repeats
                // while the counter stays clamped at 1.
                bgRateCounter_ += Time.deltaTime * 7f;
                if (1.0f < bgRateCounter_)
                {
                    bgRateCounter_ = 1.0f;
                    if (!comeText_ && cutInSerif_)
                    {
                        cutInSerif_.Start(5.0f, 8.0f);
                    }
                    comeText_ = true;
                }

                // The unit slides at 4 per second (about 0.25 s) and fades in at 12 per second
                // (about 0.08 s). Open has no exit of its own; OnCutInSerifAnimationFinish sets
                // View.
                unitRateCounter_ += Time.deltaTime * 4f;
                if (1.0f < unitRateCounter_)
                {
                    unitRateCounter_ = 1.0f;
                }

                unitAlphaCounter_ += Time.deltaTime * 12f;
                if (1.0f < unitAlphaCounter_)
                {
                    unitAlphaCounter_ = 1.0f;
                }

                break;

            case State.View:

                // Play reset counter_ to 0, so View lasts about 0.5 s after the panel's callback
                // before Close is set.
                counter_ += Time.deltaTime;
                if (0.5f < counter_)
                {
                    unitAlphaCounter_ = 1.0f;

                    Close();
                }
                break;

            case State.Close:

                // Fades at 5 per second, about 0.2 s from full alpha. At 0 the parts are hidden,
                // the panel is closed, and Finish lets the base Update fire closeDelegate_ on the
                // next frame.
                bgAlphaCounter_ -= Time.deltaTime * 5f;
                if (bgAlphaCounter_ < 0f)
                {
                    bgAlphaCounter_ = 0f;

                    SetVisible(false);
                    state_ = State.Finish;

                    if (cutInSerif_)
                    {
                        cutInSerif_.Close();
                    }
                }

                // During Close the unit and text alphas follow the background alpha, and the panel
                // is given the same value so it fades along with them.
                unitAlphaCounter_ = bgAlphaCounter_;
                textAlphaCounter_ = bgAlphaCounter_;
                if (cutInSerif_)
                {
                    cutInSerif_.UpdateFadeOut(textAlphaCounter_);
                }
                break;
        }

        //背景
        if (backgroundRenderer_ && backTransform_from_ != null && backTransform_to_ != null)
        {
            Vector3 pos = Vector3.Lerp(backTransform_from_.localPosition, backTransform_to_.localPosition, bgRateCounter_);

            backgroundRenderer_.transform.localPosition = pos;

            if (backSpriteList_ != null)
            {
                // Maps the 0 to 1 rate onto frames. With 3 frames each step spans 0.5, so a rate
                // of 0.6 gives 0.6 / 0.5 = 1.2, which is frame 1, and exactly 1.0 gives frame 2.
                // The bounds check stops any result outside the array from being used.
                int index = Mathf.FloorToInt(bgRateCounter_ / (1f / (backSpriteList_.Length - 1)));
                if (0 <= index && index < backSpriteList_.Length)
                {
                    backgroundRenderer_.sprite = backSpriteList_[index];
                }
            }

            SetColor(ref backgroundRenderer_, bgAlphaCounter_);
        }

        //ユニット
        if (unitImageRenderer_ && unitTransform_from_ != null && unitTransform_to_ != null)
        {
            Vector3 pos = Vector3.Lerp(unitTransform_from_.localPosition, unitTransform_to_.localPosition, unitRateCounter_);
            unitImageRenderer_.transform.localPosition = pos;

            SetColor(ref unitImageRenderer_, unitAlphaCounter_);
        }

        //テキスト
        if (textImageRenderer_ && textTransform_from_ != null && textTransform_to_ != null)
        {
            Vector3 pos = Vector3.Lerp(textTransform_from_.localPosition, textTransform_to_.localPosition, textRateCounter_);
            textImageRenderer_.transform.localPosition = pos;

            SetColor(ref textImageRenderer_, textAlphaCounter_);
        }

        // リンクマーク
        if (linkRenderer_)
        {
            // The link mark shares the text alpha, so it stays transparent until Close copies the
            // background alpha into textAlphaCounter_.
            SetColor(ref linkRenderer_, textAlphaCounter_);
        }
    }

    /// <summary>
    /// Runs from the base Update after closeDelegate_ and clears the per-play sprites set in Play.
    /// </summary>
    protected override void _Finish()
    {
        //破棄
        if (unitImageRenderer_)
        {
            unitImageRenderer_.sprite = null;
        }

        //破棄
        if (textImageRenderer_)
        {
            textImageRenderer_.sprite = null;
        }
    }

    /// <summary>
    /// Sets the per-play content before base.Play switches to Begin, so the first _Update already
    /// sees the new unit sprite. The text image is cleared here, not set.
    /// </summary>
    public void Play(NoticeEffectType _type, Sprite _unitSprite, string _text)
    {
        if (unitImageRenderer_)
        {
            unitImageRenderer_.sprite = _unitSprite;
        }

        if (textImageRenderer_)
        {
            textImageRenderer_.sprite = null;
        }

        // The text reaches the panel only if _Load created it; otherwise _text is dropped.
        if (cutInSerif_)
        {
            cutInSerif_.SetSerif(_text);
        }

        base.Play(_type);
    }

    /// <summary>
    /// Nothing to reset here, because the Begin branch of _Update resets the counters.
    /// </summary>
    protected override void _Play()
    {

    }

    /// <summary>
    /// Toggles only the renderers' enabled flags and leaves alpha to _Update.
    /// </summary>
    protected override void _SetVisible(bool _visible)
    {
        if (backgroundRenderer_ != null)
        {
            backgroundRenderer_.enabled = _visible;
        }

        if (textImageRenderer_ != null)
        {
            textImageRenderer_.enabled = _visible;
        }

        if (unitImageRenderer_ != null)
        {
            unitImageRenderer_.enabled = _visible;
        }

        // リンクマーク
        if (linkRenderer_ != null)
        {
            linkRenderer_.enabled = _visible;
        }
    }

    /// <summary>
    /// Registered as the panel's finishDelegate_ in _Load; moving to View starts the 0.5 s hold
    /// before Close.
    /// </summary>
    public void OnCutInSerifAnimationFinish()
    {
        state_ = State.View;
    }
}
