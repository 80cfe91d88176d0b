/*
 * Drives a one-shot wave-clear notice banner in the war scene. _Load builds a two-frame text
 * flip-book from the shared war text sheet and waits for _Load_WaveClear, which fills a line
 * animation of up to six frames and the backdrop sprites. A per-frame state machine then walks
 * Begin, Open, View and Close before hiding everything and reaching Finish. The state_, counter_,
 * SetColor, SetVisible, Open and Close members come from CmpNoticeEffectBase, and this class only
 * reacts to the state it finds each frame. _Update indexes the flip-book every frame, so it
 * depends on _Load having allocated it.
 */
using UnityEngine;
using System.Collections;  

public class CmpWarNoticeFever : CmpNoticeEffectBase
{
    public enum NoticeType
    {
        Fever,
    }
    public NoticeType noticeType_;

    public SpriteRenderer	backgroundRenderer_;
    public SpriteRenderer	baseLineRenderer_;
    public SpriteRenderer	animLineRenderer_;
        
	public Transform	textAnchor_;
    public Transform    transform_from_;
    public Transform    transform_to_;
    public SpriteRenderer textImageRenderer_;
    /// <summary>
    /// Two text frames taken from the war text sheet; they alternate in every state, not only while
    /// the banner is opening.
    /// </summary>
    private Sprite[]    textAnimationSpriteList_;
    /// <summary>
    /// Grows 5 per second and is read modulo 2, so each text frame stays up for 0.2 s.
    /// </summary>
    private float       textAnimCounter_ = 0;

    /// <summary>
    /// Frames of the sweeping line, in table order; an entry stays null when its key is missing
    /// from the sheet.
    /// </summary>
    private Sprite[]    animationSpriteList_;
    /// <summary>
    /// Number of line frames, or 0 when no sheet was found; with 0, SetChangeAnimation keeps the
    /// line transparent at every index.
    /// </summary>
    private int animMax_;
    /// <summary>
    /// Line frame index derived from counter_ during Open; later states keep the last value.
    /// </summary>
    private int animCount_;
    public static readonly string WaveClearSpriteName = "hunt_waveclear";

    protected override IEnumerator _Load(SpriteAsset _spriteAsset,Scene _scene = Scene.Hunt)
    {
		yield return 0;  
        // Indices 6 and 7 of this sheet become flip-book frames 0 and 1.
        Sprite[] textSpriteArray = Singleton < ResourceLoader >.instance.GetSpriteArray(RCATEGORY.War, CmpNoticeEffectBase.WarTextSpriteName);
        int[] mojiIndexList = new int[] { 6, 7 };
        textAnimationSpriteList_ = new Sprite[mojiIndexList.Length];
        Sprite textSprite = null;
        // Waits for the line frames to be filled so animMax_ below is derived from the loaded
        // list.
        yield return StartCoroutine(_Load_WaveClear(_spriteAsset)); 
        if (textSpriteArray != null && textSpriteArray != null) {
            for (int i = 0; i < mojiIndexList.Length; ++i) {
                textAnimationSpriteList_ [i] = textSpriteArray [mojiIndexList [i]];
            }
            // Frame 0 is set right away so the text renderer is not blank before the first update.
            textSprite = textAnimationSpriteList_ [0];
        }
        if (textImageRenderer_) {
            textImageRenderer_.sprite = textSprite;
        }

        if ( animationSpriteList_ != null ){
            animMax_ = animationSpriteList_.Length;
        }else{
            animMax_ = 0;
        }
    }

    /// <summary>
    /// Reads the multi-sprite sheet and picks six keyed frames for the line animation, then keys _1
    /// and _0 for the background and base line. A null sheet leaves every target untouched. The
    /// single-frame yields spread the work across frames.
    /// </summary>
    private IEnumerator _Load_WaveClear( SpriteAsset _spriteAsset )
    {
		yield return 0;  
		_spriteAsset.ReadMultipleSprite(WaveClearSpriteName);

		yield return 0;  
		System.Collections.Generic.Dictionary<string, Sprite> list = _spriteAsset.GetMultipleSprite(WaveClearSpriteName);

		if ( list != null )
		{
			int[] table = {  78,79,80,81,82,83 };
			animationSpriteList_ = new Sprite[table.Length];
			for (int i = 0; i < table.Length; i++)
			{
				// A key is the sheet name, an underscore and the table number, e.g.
				// hunt_waveclear_78 for the first entry.
				string key = WaveClearSpriteName + "_" + table[i];
				if (list.ContainsKey (key)) {
					animationSpriteList_ [i] = list [key];
				}
			}

			yield return 0;  
			if ((backgroundRenderer_ != null))
			{
				string key = WaveClearSpriteName + "_1";
				if (list.ContainsKey(key)){
					backgroundRenderer_.sprite = list[key];
				}
			}
			if ((baseLineRenderer_ != null))
			{
				string key = WaveClearSpriteName + "_0";
				if (list.ContainsKey(key)){
					baseLineRenderer_.sprite = list[key];
				}
			}
		}
	}

    /// <summary>
    /// Drops references to renderers and transforms and empties the line frame array before
    /// dropping it.
    /// </summary>
    protected override void _OnDestroy()
    {
		backgroundRenderer_ = null;
		baseLineRenderer_ = null;
		animLineRenderer_ = null;
		textAnchor_ = null;
        transform_from_ = null;
        transform_to_ = null;
        textImageRenderer_ = null;

        if( animationSpriteList_ != null ){
            for( int i = 0; i < animationSpriteList_.Length; ++i ){
                animationSpriteList_[i] = null;
            }
            animationSpriteList_ = null;
        }
    }
    
    void Awake()
    {
    }
    
    protected override void _Start()
    {
        // Starts hidden; the Begin state makes the banner visible again.
        SetVisible( false );
    }

    /// <summary>
    /// Shared fade level for the text, and during Close also for the background and base line; kept
    /// within 0..1.
    /// </summary>
    private float alphaCounter_ = 0.0f;
    /// <summary>
    /// Progress from 0 to 1 of the text slide between transform_from_ and transform_to_.
    /// </summary>
    private float rateCounter_ = 0.0f;
    /// <summary>
    /// Seconds spent in View.
    /// </summary>
    private float waitCounter_ = 0.0f;
    protected override void _Update()
    {
        switch( state_ )
        {
            case State.Begin:
                // Resets every counter, shows the banner at full background and base-line alpha,
                // and moves to Open on the same frame.
                textAnimCounter_ = 0.0f;
                waitCounter_ = 0;
                
                rateCounter_ = 0.0f;
                alphaCounter_ = 0.0f;
                // Starting below zero keeps the line hidden at first: with 6 frames, -0.09 × 7 =
                // -0.63 floors to -1, an index SetChangeAnimation treats as transparent.
                counter_ = -0.09f;// 秒..
                animCount_ = 0;
                SetVisible( true );
                SetColor(ref backgroundRenderer_, 1.0f);
                SetColor(ref baseLineRenderer_, 1.0f);

                state_ = State.Open;

                // The block below always replaces the start effect with WAVE_CLEAR before playing.
                SoundResource.SE_HUNT_TYPE se = SoundResource.SE_HUNT_TYPE.WAVE_START;
                {// ウェーブクリア
                    se = SoundResource.SE_HUNT_TYPE.WAVE_CLEAR;
                }
                Singleton<SoundManager>.instance.Play( SoundType.SE, SoundResource.HuntSE( se ), 1.0f );
                break;

            case State.Open:
                {
                    // The slide fills at 4 per second and completes in 0.25 s; alpha fills at 10
                    // per second and completes in 0.1 s.
                    rateCounter_ += Time.deltaTime * 4;
                    if( 1.0f < rateCounter_ ){
                        rateCounter_ = 1.0f;
                    }
                    
                    alphaCounter_ += Time.deltaTime * 10;
                    if( 1.0f < alphaCounter_ ){
                        alphaCounter_ = 1.0f;
                    }

                    // 色の変更が終わってから動かすようにする！
                    if( 1.0f <= rateCounter_ ){
                        // After the slide, counter_ climbs at 2 per second from -0.09, about 0.545
                        // s to pass 1; it is then pinned to 1, state_ moves to View and the base
                        // Open() runs.
                        counter_ += Time.deltaTime * 2;
                        if( 1.0f < counter_ ){
                            counter_ = 1.0f;
                            state_ = State.View;
                            Open();
                        }
                    }

                    int count = animMax_ + 1;
                    // Splits counter_ into animMax_ + 1 slices. With 6 frames, counter_ = 0.5
                    // gives floor(3.5) = 3; counter_ = 1 gives 7, beyond the last frame, so the
                    // line vanishes as Open ends.
                    animCount_ = Mathf.FloorToInt( counter_ / (( 1.0f / count )) );// 1.0f=0.15f
                    
                    // 位置をいい感じに変更させる。
                    if( textAnchor_ != null && (transform_from_ != null) && (transform_to_ != null) ){
                        // The text anchor follows the slide progress, not counter_, so it arrives
                        // before the line animation starts.
                        Vector3 pos = Vector3.Lerp( transform_from_.localPosition, transform_to_.localPosition, rateCounter_ );
                        textAnchor_.localPosition = pos;
                    }
                }
                break;

            case State.View:
                {
                    // counter_ goes back to 0 so Close times its own 0..1 run. animCount_ is not
                    // recomputed here and keeps its last value from Open.
                    counter_ = 0.0f;
                    waitCounter_ += Time.deltaTime;
                    // Close() on the base is requested once View has lasted over 0.5 s.
                    if( 0.50f < waitCounter_ ){
                        Close();
                    }
                }
                break;

            case State.Close:
                {
                    // counter_ rises 5 per second, so hiding and Finish follow after about 0.2 s.
                    // Alpha drops 10 per second and reaches 0 after 0.1 s.
                    counter_ += Time.deltaTime * 5;
                    if( 1.0f < counter_ ){
                        SetVisible( false );
                        state_ = State.Finish;
                    }
                    alphaCounter_ -= Time.deltaTime * 10;
                    if( alphaCounter_ < 0.0f ){
                        alphaCounter_ = 0.0f;
                    }
                    SetColor(ref backgroundRenderer_, alphaCounter_);
                    SetColor(ref baseLineRenderer_, alphaCounter_);
                }
                break;
        }


        {
            textAnimCounter_ += Time.deltaTime * 5.0f;
            // Frame index is 0 or 1. For example, after 0.3 s the counter is 1.5, and 1.5 % 2
            // floors to 1.
            int animNumber = Mathf.FloorToInt( textAnimCounter_ % 2.0f );
            if (textImageRenderer_){
                textImageRenderer_.sprite = textAnimationSpriteList_[animNumber];
            }
        }

        // Text alpha and the line frame are reapplied every frame, whatever the state.
        SetTextImageColor(alphaCounter_);  
        SetChangeAnimation(animCount_);
    }
    
    protected override void _Finish()
    {
        
    }

    protected override void _Play()
    {
        
    }
    
    /// <summary>
    /// Only enables or disables renderers and the anchor object; colours and positions are left as
    /// they are.
    /// </summary>
    protected override void _SetVisible( bool _visible )
    {
        if( backgroundRenderer_ )
            backgroundRenderer_.enabled = _visible;

        if( baseLineRenderer_ )
			baseLineRenderer_.enabled = _visible;

        if( animLineRenderer_ )
            animLineRenderer_.enabled = _visible;
        
        
        if( textAnchor_ != null )
        {
            textAnchor_.gameObject.SetActive( _visible );
        }
    }
    
    
    
    private void SetTextImageColor(float _alpha)
    {
        SetColor(ref textImageRenderer_, _alpha);  
    }

    /// <summary>
    /// Shows the frame at _count at full alpha when 0 &lt;= _count &lt; animMax_; any other index,
    /// such as -1 early in Open or 7 at its end, makes the line transparent.
    /// </summary>
    private void SetChangeAnimation(int _count)
    {
        if( 0 <= _count ){
            if( _count < animMax_ ){
                if( animLineRenderer_ ){
                    animLineRenderer_.sprite = animationSpriteList_[_count];
                    SetColor(ref animLineRenderer_, 1.0f);
                }
            }else{
                SetColor(ref animLineRenderer_, 0.0f);
            }
        }else{
            SetColor(ref animLineRenderer_, 0.0f);
        }
    }
}
