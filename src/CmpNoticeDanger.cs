/*
 * Plays a danger notice made of a red filter, a background, a text image that swaps between two
 * frames, and two horizontal lines sweeping in opposite directions. _Load assigns the filter
 * sprite and material and takes frames from one multi-sprite sheet by suffix. After Play, _Update
 * fades the parts in during Open, fires the open callback after 2 s, then waits in View until
 * RequestFinish has been called and at least 1.5 s has passed, and finally fades out to Finish.
 * The frame swap, filter tint and line sweep all run on rateCounter_ every frame that the state is
 * not Idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Battle;

public class CmpNoticeDanger : CmpNoticeEffectBase
{
    public static readonly string ImageName = "hunt_bosspop";
    public static readonly string FilterImageName = "filtter_red";
    public static readonly string FilterMaterialName = "FlareMaterial";

    /// <summary>
    /// Two tints picked by the same 0/1 value as the text frames, so the filter alternates between
    /// full and 60% brightness in step with them; filled in _Start.
    /// </summary>
    private Color[] filtterColorList_;

    // パーツ
    public SpriteRenderer filtterRedRenderer_ = null;
    public SpriteRenderer backgroundRenderer_ = null;
    public SpriteRenderer textImageRenderer_ = null;
    public SpriteRenderer lineTopRenderer_ = null;
    public SpriteRenderer lineBottomRenderer_ = null;

    public Transform lineTransform_from_ = null;
    public Transform lineTransform_to_ = null;

    private Sprite[] animSpriteList_ = null;

    // 動作値
    private float rateCounter_;
    private float alphaCounter_;

    /// <summary>
    /// Set by RequestFinish and cleared by _Play and _Finish, so a request counts only if it is
    /// made after Play.
    /// </summary>
    private bool requestFinish_;

    protected override IEnumerator _Load(SpriteAsset _spriteAsset, Scene _scene = Scene.Hunt)
    {
        yield return 0;

        _spriteAsset.ReadSprite(FilterImageName);

        yield return 0;

        // 赤い光
        Sprite filterSprite = _spriteAsset.GetSprite(FilterImageName);
        if (filterSprite != null && filtterRedRenderer_)
        {
            filtterRedRenderer_.sprite = filterSprite;
        }

        yield return 0;

        // マテリアル
        string path = "Image/Texture/BattleParts/" + FilterMaterialName;
        // Loaded by Resources path; if it is absent the error is logged and the renderer keeps its
        // existing material.
        Material filterMaterial = Resources.Load<Material>(path);
        if (filterMaterial != null)
        {
            if (filtterRedRenderer_)
            {
                filtterRedRenderer_.material = filterMaterial;
            }
        }
        else
        {
            TraceLogUtility.ErrorLog("CmpNoticeDanger#_Load " + path + " Not Found!");
        }

        yield return 0;

        _spriteAsset.ReadMultipleSprite(ImageName);

        yield return 0;

        var spriteList = _spriteAsset.GetMultipleSprite(ImageName);

        // Suffixes used on the sheet are _0 for the background, _1 for both lines and _2 for the
        // text. A missing key leaves that renderer's sprite unchanged, and a null list leaves
        // animSpriteList_ null.
        if (spriteList != null)
        {
            if (backgroundRenderer_)
            {
                var name = ImageName + "_0";
                if (spriteList.ContainsKey(name))
                {
                    backgroundRenderer_.sprite = spriteList[name];
                }
            }

            if (textImageRenderer_)
            {
                var name = ImageName + "_2";
                if (spriteList.ContainsKey(name))
                {
                    textImageRenderer_.sprite = spriteList[name];
                }
            }

            if (lineTopRenderer_)
            {
                var name = ImageName + "_1";
                if (spriteList.ContainsKey(name))
                {
                    lineTopRenderer_.sprite = spriteList[name];
                }
            }

            if (lineBottomRenderer_)
            {
                var name = ImageName + "_1";
                if (spriteList.ContainsKey(name))
                {
                    lineBottomRenderer_.sprite = spriteList[name];
                }
            }

            // The text animation uses frames _2 and _3, so frame 0 matches the static text sprite
            // assigned above.
            int[] table = {
                2,
                3,
            };

            animSpriteList_ = new Sprite[table.Length];
            for (int i = 0; i < table.Length; i++)
            {
                var name = ImageName + "_" + table[i];
                if (spriteList.ContainsKey(name))
                {
                    animSpriteList_[i] = spriteList[name];
                }
            }
        }
    }

    protected override void _OnDestroy()
    {
        filtterRedRenderer_ = null;
        backgroundRenderer_ = null;
        textImageRenderer_ = null;

        lineTopRenderer_ = null;
        lineBottomRenderer_ = null;

        lineTransform_from_ = null;
        lineTransform_to_ = null;

        if (animSpriteList_ != null)
        {
            for (int i = 0; i < animSpriteList_.Length; i++)
            {
                animSpriteList_[i] = null;
            }
            animSpriteList_ = null;
        }
    }

    protected override void _Start()
    {
        SetVisible(false);

        // Two entries, matching the two values num can take in _Update.
        filtterColorList_ = new Color[] {
			new Color(1f, 1f, 1f, 1f),
			new Color(0.6f, 0.6f, 0.6f, 1f)
		};
    }

    protected override void _Update()
    {
        switch (state_)
        {
            case State.Begin:

                alphaCounter_ = 0f;
                rateCounter_ = 0f;

                SetVisible(true);

                state_ = State.Open;
                break;

            case State.Open:
                // Open lasts 2 s by counter_. At the switch counter_ is reset so View is timed
                // from 0, and Open() fires openDelegate_ one frame later. The fade-in at 5 per
                // second is complete after about 0.2 s.
                counter_ += Time.deltaTime;
                if (2f < counter_)
                {
                    counter_ = 0f;

                    state_ = State.View;
                    Open();
                }
                alphaCounter_ += Time.deltaTime * 5f;
                if (1.0f < alphaCounter_)
                {
                    alphaCounter_ = 1f;
                }

                break;

            case State.View:

                counter_ += Time.deltaTime;
                // Both conditions must hold; until RequestFinish is called the effect stays in
                // View.
                if (1.5f < counter_ && requestFinish_)
                {
                    Close();
                }
                break;

            case State.Close:

                // Fades out at 2 per second, about 0.5 s from full alpha, then hides the parts and
                // sets Finish for the base Update.
                alphaCounter_ -= Time.deltaTime * 2f;
                if (alphaCounter_ < 0f)
                {
                    alphaCounter_ = 0f;

                    SetVisible(false);
                    state_ = State.Finish;
                }
                break;
        }

        // 動作
        rateCounter_ += Time.deltaTime * 2.0f;
        // rateCounter_ rises by 2 per second, and floor(rate mod 2) flips every 0.5 s: 2.7 gives
        // 0.7, so 0, and 3.2 gives 1.2, so 1. That value picks both the text frame and the filter
        // tint.
        int num = Mathf.FloorToInt(rateCounter_ % 2.0f);

        SetChangeAnimation(num);

        // 色
        SetImageAlpha(alphaCounter_);
        // The filter's whole color is replaced, alpha 1 included, so alphaCounter_ does not fade
        // it.
        if (filtterRedRenderer_)
        {
            filtterRedRenderer_.color = filtterColorList_[num];
        }

        // 横ライン
        float linerate = rateCounter_ % 1.0f;
        // linerate = rate mod 1 restarts every 0.5 s. Only x is copied, so each line keeps its own
        // y and z, and the bottom line lerps from "to" toward "from", opposite to the top line.
        if (lineTransform_from_ != null && lineTransform_to_ != null)
        {
            if (lineTopRenderer_)
            {
                Vector3 npos = Vector3.Lerp(lineTransform_from_.localPosition, lineTransform_to_.localPosition, linerate);
                Vector3 pos = lineTopRenderer_.transform.localPosition;
                pos.x = npos.x;
                lineTopRenderer_.transform.localPosition = pos;
            }

            if (lineBottomRenderer_)
            {
                Vector3 npos = Vector3.Lerp(lineTransform_to_.localPosition, lineTransform_from_.localPosition, linerate);
                Vector3 pos = lineBottomRenderer_.transform.localPosition;
                pos.x = npos.x;
                lineBottomRenderer_.transform.localPosition = pos;
            }
        }
    }

    /// <summary>
    /// Clears any pending request so the next play waits for a new RequestFinish.
    /// </summary>
    protected override void _Finish()
    {
        requestFinish_ = false;
    }

    protected override void _Play()
    {
        requestFinish_ = false;
    }

    protected override void _SetVisible(bool _visible)
    {
        if (filtterRedRenderer_)
        {
            filtterRedRenderer_.enabled = _visible;
        }

        if (backgroundRenderer_)
        {
            backgroundRenderer_.enabled = _visible;
        }

        if (textImageRenderer_)
        {
            textImageRenderer_.enabled = _visible;
        }

        if (lineTopRenderer_)
        {
            lineTopRenderer_.enabled = _visible;
        }

        if (lineBottomRenderer_)
        {
            lineBottomRenderer_.enabled = _visible;
        }
    }

    /// <summary>
    /// Fades every part except the red filter, whose color is set separately in _Update.
    /// </summary>
    private void SetImageAlpha(float _alpha)
    {
        SetColor(ref backgroundRenderer_, _alpha);
        SetColor(ref textImageRenderer_, _alpha);
        SetColor(ref lineTopRenderer_, _alpha);
        SetColor(ref lineBottomRenderer_, _alpha);
    }

    /// <summary>
    /// A _count outside the frame array is ignored, as is a null text renderer.
    /// </summary>
    private void SetChangeAnimation(int _count)
    {
        if (animSpriteList_ == null)
        {
            return;
        }

        if (0 <= _count && _count < animSpriteList_.Length && textImageRenderer_)
        {
            textImageRenderer_.sprite = animSpriteList_[_count];
        }
    }

    /// <summary>
    /// Lets View close once 1.5 s have passed; a call made before Play has no effect because _Play
    /// clears the flag.
    /// </summary>
    public void RequestFinish()
    {
        requestFinish_ = true;
    }
}
