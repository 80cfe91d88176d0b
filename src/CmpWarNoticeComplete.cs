/*
 * Plays a complete notice built from a top bar, a stretching middle band, a bottom bar and a text
 * image, stepping through the Begin, Open, View, Close and Finish values of the base class's
 * state_. _Load fetches the text sprite, then waits for _Load_noticeComplete to fill the three
 * frame renderers from a multi-sprite sheet. Each _Update advances the counters of the current
 * state. Then, whatever the state, it applies rateCounter_ to the band's height and the bars'
 * offsets and alphaCounter_ to the text, so the band opens from its centre and closes back into
 * it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CmpWarNoticeComplete : CmpNoticeEffectBase
{
    /// <summary>表示タイプ</summary>
    public enum NoticeType
    {
        Complete,
    }
    public NoticeType noticeType_;

    public SpriteRenderer topRenderer_;
    public SpriteRenderer inRenderer_;
    public SpriteRenderer bottomRenderer_;
    public SpriteRenderer textImageRenderer_;

    public Transform transform_from_;
    public Transform transform_to_;

    /// <summary>
    /// Open amount from 0 to 1, used as the band's y-scale and as the bars' offset factor. It rises
    /// in Open and falls in Close.
    /// </summary>
    private float rateCounter_;
    /// <summary>
    /// Text alpha from 0 to 1. It rises faster than rateCounter_ in Open and falls faster in Close.
    /// </summary>
    private float alphaCounter_;

    public static readonly string CompleteSpriteName = "war_nextturn";

    /// <summary>
    /// Clears the renderer and transform references on teardown.
    /// </summary>
    protected override void _OnDestroy()
    {
        topRenderer_ = null;
        inRenderer_ = null;
        bottomRenderer_ = null;
        textImageRenderer_ = null;

        transform_from_ = null;
        transform_to_ = null;
    }

    protected override IEnumerator _Load(SpriteAsset _spriteAsset, Scene _scene = Scene.Hunt)
    {
        yield return 0;

        // Fetched before the frame sprites load. Only its first element is used, and only when
        // both the array and textImageRenderer_ exist.
        var textSpriteArray = Singleton<ResourceLoader>.instance.GetSpriteArray(RCATEGORY.War, WarTextSpriteName);

        yield return StartCoroutine(_Load_noticeComplete(_spriteAsset));

        if (textImageRenderer_ && (textSpriteArray != null))
        {
            textImageRenderer_.sprite = textSpriteArray[0];
        }
    }

    private IEnumerator _Load_noticeComplete(SpriteAsset _spriteAsset)
    {
        yield return 0;
        
        // The sheet is read, one frame passes, and then the sprites are looked up by name. Keys
        // are the sheet name plus an index, for example war_nextturn_1 for the middle band.
        _spriteAsset.ReadMultipleSprite(CompleteSpriteName);
        yield return 0;

        var list = _spriteAsset.GetMultipleSprite(CompleteSpriteName);
        // A null list leaves all three frame renderers with their current sprites.
        if (list != null)
        {
            if (topRenderer_)
            {
                topRenderer_.sprite = list[CompleteSpriteName + "_" + 0];
            }
            if (inRenderer_)
            {
                inRenderer_.sprite = list[CompleteSpriteName + "_" + 1];
            }
            if (bottomRenderer_)
            {
                bottomRenderer_.sprite = list[CompleteSpriteName + "_" + 2];
            }
        }
    }

    protected override void _Start()
    {
        SetVisible(false);
    }

    protected override void _Update()
    {
        switch (state_)
        {
            case State.Begin:
                {
                    // Begin runs for a single frame. It resets both counters, shows everything,
                    // places the text fully transparent at transform_from_'s position and moves
                    // straight to Open.
                    rateCounter_ = 0.0f;
                    alphaCounter_ = 0.0f;
                    SetVisible(true);
                    if (inRenderer_)
                    {
                        var scale = inRenderer_.transform.localScale;
                        scale.y = counter_;
                        inRenderer_.transform.localScale = scale;
                    }
                    if (topRenderer_)
                    {
                        var pos = topRenderer_.transform.localPosition;
                        pos.y = 0.24f * counter_;
                        topRenderer_.transform.localPosition = pos;
                    }
                    if (bottomRenderer_)
                    {
                        var pos = bottomRenderer_.transform.localPosition;
                        pos.y = -0.24f * counter_;
                        bottomRenderer_.transform.localPosition = pos;
                    }

                    if (textImageRenderer_ && transform_from_ != null)
                    {
                        SetColor(ref textImageRenderer_, 0.0f);
                        textImageRenderer_.transform.localPosition = transform_from_.localPosition;
                    }
                    
                    state_ = State.Open;

                    SoundResource.SE_HUNT_TYPE type = SoundResource.SE_HUNT_TYPE.LOSE;
                    Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.HuntSE(type));
                }
                break;
            case State.Open:
                {
                    // At 5 per second the band takes about 0.2 s to open fully, while the text
                    // alpha, at 10 per second, reaches 1 in about 0.1 s.
                    rateCounter_ += (Time.deltaTime * 5.0f);
                    if (1.0f < rateCounter_)
                    {
                        rateCounter_ = 1.0f;
                        // counter_ is zeroed here so that View can reuse it as its own timer.
                        counter_ = 0.0f;
                        state_ = State.View;

                        Open();
                    }

                    alphaCounter_ += (Time.deltaTime * 10.0f);
                    if (1.0f < alphaCounter_)
                    {
                        alphaCounter_ = 1.0f;
                    }

                    if (textImageRenderer_ && transform_from_ != null && transform_to_ != null)
                    {
                        // The text grows from transform_from_'s scale to transform_to_'s scale in
                        // step with the band, for example halfway when rateCounter_ is 0.5.
                        var scale = Vector3.Lerp(transform_from_.localScale, transform_to_.localScale, rateCounter_);
                        textImageRenderer_.transform.localScale = scale;
                    }
                }
                break;
            case State.View:
                {
                    // Holds the fully open notice for about 1 second before Close is called.
                    counter_ += Time.deltaTime;
                    if (1.0f < counter_)
                    {
                        Close();
                    }
                }
                break;
            case State.Close:
                {
                    // The band closes at the same 5 per second it opened at, but the text fades at
                    // 15 per second, so the text is gone in about 0.07 s.
                    rateCounter_ -= (Time.deltaTime * 5.0f);
                    if (rateCounter_ < 0.0f)
                    {
                        rateCounter_ = 0.0f;
                        // Hidden only once the band has fully shut, after which Finish ends the
                        // state machine.
                        SetVisible(false);
                        state_ = State.Finish;
                    }

                    alphaCounter_ -= (Time.deltaTime * 15.0f);
                    if (alphaCounter_ < 0.0f)
                    {
                        alphaCounter_ = 0.0f;
                    }
                    break;
                }
        }

        // Shared tail for every state. On the frame that reaches Finish, rateCounter_ is 0, so the
        // band and bars stay collapsed.
        if (inRenderer_)
        {
            var scale = inRenderer_.transform.localScale;
            scale.y = rateCounter_;
            inRenderer_.transform.localScale = scale;
        }
        if (topRenderer_)
        {
            var pos = topRenderer_.transform.localPosition;
            pos.y = 0.24f * rateCounter_;
            topRenderer_.transform.localPosition = pos;
        }
        if (bottomRenderer_)
        {
            var pos = bottomRenderer_.transform.localPosition;
            pos.y = -0.24f * rateCounter_;
            bottomRenderer_.transform.localPosition = pos;
        }

        if (textImageRenderer_)
        {
            SetColor(ref textImageRenderer_, alphaCounter_);
        }
    }

    protected override void _Finish()
    {

    }

    protected override void _Play()
    {

    }

    /// <summary>
    /// Each renderer is toggled only if it is assigned, so missing parts are skipped instead of
    /// failing.
    /// </summary>
    protected override void _SetVisible(bool _visible)
    {
        if (topRenderer_)
        {
            topRenderer_.enabled = _visible;
        }
        if (inRenderer_)
        {
            inRenderer_.enabled = _visible;
        }
        if (bottomRenderer_)
        {
            bottomRenderer_.enabled = _visible;
        }

        if (textImageRenderer_)
        {
            textImageRenderer_.enabled = _visible;
        }
    }
}
