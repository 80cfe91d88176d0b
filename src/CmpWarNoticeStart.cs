/*
 * Plays the round-start notice: a ready image slides in, sounds mark the countdown, a go image
 * slides in, and a line animation sweeps before the banner fades. _Load fills the round, ready and
 * go images and three numbered frames from the shared war text sheet. It also takes up to six line
 * frames and the backdrop from the hunt_start multi-sprite sheet. Play with a round number starts
 * the base-class state machine and sets the round image. _Update then walks Begin, Open, View and
 * Close using the inherited state_ and counter_.
 */
using UnityEngine;
using System.Collections;  


public class CmpWarNoticeStart : CmpNoticeEffectBase
{
    public enum NoticeType
    {
        Start,
    }
    public NoticeType noticeType_;

    public SpriteRenderer	backgroundRenderer_;
    public SpriteRenderer	baseLineRenderer_;
    public SpriteRenderer	animLineRenderer_;
        
	/// <summary>
	/// Object toggled as a whole by _SetVisible.
	/// </summary>
	public GameObject		textAnchor_;
    /// <summary>
    /// Start and end markers for the ready and go slides; only their localPosition is read.
    /// </summary>
    public Transform        ready_transform_from_;
    public Transform        ready_transform_to_;
    public Transform        go_transform_from_;
    public Transform        go_transform_to_;
    public SpriteRenderer   readyImageRenderer_;
    public SpriteRenderer   goImageRenderer_;
    public SpriteRenderer   roundImgaeRenderer_;
    public SpriteRenderer   roundCountRenderer_;
    /// <summary>
    /// Three frames taken from indices 9, 10 and 11 of the war text sheet, picked by round number
    /// in Play.
    /// </summary>
    private Sprite[]        numberSpriteList_;

    /// <summary>
    /// Line frames in table order; an entry stays null when its key is missing.
    /// </summary>
    private Sprite[]    animationSpriteList_;
    /// <summary>
    /// Line frame count, or 0 without a sheet, which keeps the line transparent.
    /// </summary>
    private int animMax_;
    private int animCount_;
    public static readonly string WaveStartSpriteName = "hunt_start";

    protected override IEnumerator _Load(SpriteAsset _spriteAsset, Scene _scene = Scene.Hunt )
    {
        Sprite[] textSpriteArray = Singleton<ResourceLoader>.instance.GetSpriteArray(RCATEGORY.War, CmpNoticeEffectBase.WarTextSpriteName);
        // Indices 9 to 11 fill numberSpriteList_; indices 8, 1 and 2 go to the round, ready and go
        // renderers.
        int[] numberTable = new int[] { 9, 10, 11 };
        numberSpriteList_ = new Sprite[numberTable.Length];
        {
            for (int i = 0; i < numberTable.Length; ++i ){
                numberSpriteList_[i] = textSpriteArray[numberTable[i]];
            }
        }
        if(textSpriteArray != null){
            if (roundImgaeRenderer_){
                roundImgaeRenderer_.sprite = textSpriteArray[8];
            }
            if (readyImageRenderer_){
                readyImageRenderer_.sprite = textSpriteArray[1];
            }
            if (goImageRenderer_){
                goImageRenderer_.sprite = textSpriteArray[2];
            }
        }

		// Single-frame yields spread sheet reading and lookups over several frames.
		yield return 0;  
		_spriteAsset.ReadMultipleSprite(WaveStartSpriteName);

		yield return 0;  
		System.Collections.Generic.Dictionary<string, Sprite> list = _spriteAsset.GetMultipleSprite(WaveStartSpriteName);

		if ( list != null )
		{
			int[] table = {  78,79,80,81,82,83 };
			animationSpriteList_ = new Sprite[table.Length];
			for (int i = 0; i < table.Length; i++)
			{
				// Keys follow the sheet name plus an underscore and number, e.g. hunt_start_78 for
				// the first entry.
				string key = WaveStartSpriteName + "_" + table[i];
				if (list.ContainsKey (key)) {
					animationSpriteList_ [i] = list [key];
				}
			}

			yield return 0;  
			if ((backgroundRenderer_ != null))
			{
				// Key _1 is the background and key _0 is the base line.
				string key = WaveStartSpriteName + "_1";
				if (list.ContainsKey(key)){
					backgroundRenderer_.sprite = list[key];
				}
			}
			if ((baseLineRenderer_ != null))
			{
				string key = WaveStartSpriteName + "_0";
				if (list.ContainsKey(key)){
					baseLineRenderer_.sprite = list[key];
				}
			}
		}
	
		yield return 0;  
        // animMax_ is set only after the line frames are loaded, so the animation index range
        // matches the list.
        if ( animationSpriteList_ != null ){
            animMax_ = animationSpriteList_.Length;
        }else{
            animMax_ = 0;
        }    
		yield return 0;  
	}

    /// <summary>
    /// Drops held references and empties both sprite arrays element by element before dropping
    /// them.
    /// </summary>
    protected override void _OnDestroy()
    {
		backgroundRenderer_ = null;
		baseLineRenderer_ = null;
		animLineRenderer_ = null;
        textAnchor_ = null;
        ready_transform_from_ = null;
        ready_transform_to_ = null;
        go_transform_from_ = null;
        go_transform_to_ = null;
        roundImgaeRenderer_ = null;
        roundCountRenderer_ = null;

        if( numberSpriteList_ != null ){
            for( int i = 0; i < numberSpriteList_.Length; ++i ){
                numberSpriteList_[i] = null;
            }
            numberSpriteList_ = null;
        }

        if( animationSpriteList_ != null ){
            for( int i = 0; i < animationSpriteList_.Length; ++i ){
                animationSpriteList_[i] = null;
            }
            animationSpriteList_ = null;
        }
    }
    
    protected override void _Start()
    {
        // Starts hidden; the Begin state shows the banner.
        SetVisible( false );
    }

    protected override void _Play()
    {
        
    }
    
    public void Play( Battle.NoticeEffectType _type, int _roundNo )
    {
        // _type is ignored and the Start notice is always played through the base Play. The round
        // image then uses frame _roundNo % 10, e.g. round 12 selects index 2, the last of three
        // entries.
        Play( Battle.NoticeEffectType.Start );
        if ( roundCountRenderer_ ){
            roundCountRenderer_.sprite = numberSpriteList_[ _roundNo % 10 ];
        }
	}

    /// <summary>
    /// Seconds spent in Open; the ready slide waits until this passes 0.5.
    /// </summary>
    private float initCount_ = 0.0f;
    /// <summary>
    /// Progress 0..1 of the ready slide, filling at 2 per second once the initial pause is over.
    /// </summary>
    private float readyCounter_ = 0.0f;
    /// <summary>
    /// Interval timer between countdown sounds; it resets after each 0.8 s.
    /// </summary>
    private float goCounter_ = 0.0f;
    private float alphaCounter_ = 0.0f;
    private float rateCounter_ = 0.0f;
    private float waitCounter_ = 0.0f;
    /// <summary>
    /// Counts sounds played during Open; the go slide waits until it reaches 3.
    /// </summary>
    private int seCount_ = 0;
    protected override void _Update()
    {
        switch( state_ )
        {
            case State.Begin:
                // Resets every counter, shows the banner with full background and base line, and
                // moves to Open on the same frame.
                seCount_ = 0;
                goCounter_ = 0;
                waitCounter_ = 0;
                initCount_ = 0.0f;
                readyCounter_ = 0.0f;
                rateCounter_ = 0.0f;
                alphaCounter_ = 0.0f;
                // Below zero so the first line index is -1 (-0.09 × 7 floors to -1) and the line
                // stays hidden until the animation starts.
                counter_ = -0.09f;// 秒..
                animCount_ = 0;
                SetVisible( true );
                SetColor(ref backgroundRenderer_, 1.0f);
                SetColor(ref baseLineRenderer_, 1.0f);
                state_ = State.Open;
                
                break;
            case State.Open:
                {
                    // はじめは1秒ぐらい静止
                    initCount_ += Time.deltaTime;
                    // The ready image waits 0.5 s, then needs another 0.5 s to arrive, about 1 s
                    // into Open.
                    if ( 0.5f < initCount_ ){
                        readyCounter_ += Time.deltaTime * 2;
                    }

                    // The first ROUND_START plays on the frame the ready slide overshoots 1. The
                    // clamp below then keeps this test false.
                    if ( 1.0f <  readyCounter_ && seCount_ == 0 ){
						Singleton<WarSound>.instance.Play(SoundResource.SE_WAR_TYPE.ROUND_START);
                        seCount_ ++;
                    }

                    if( 1.0f <= readyCounter_ ){
                        readyCounter_ = 1.0f;
                        
                        // はじめは1秒ぐらい静止
                        goCounter_ += Time.deltaTime;
                        // Every 0.8 s after the ready image arrives another sound plays:
                        // ROUND_START again while seCount_ is 1, then ROUND_GO. This puts the
                        // three sounds at about 1.0, 1.8 and 2.6 s into Open.
                        if ( 0.8f < goCounter_ ){
                            if( seCount_ == 1 ){
                                Singleton<WarSound>.instance.Play(SoundResource.SE_WAR_TYPE.ROUND_START);
                                seCount_++;
                            }else{
                                Singleton<WarSound>.instance.Play(SoundResource.SE_WAR_TYPE.ROUND_GO);
                                seCount_++;
                            }
                            goCounter_ = 0;
                        }
                    }

                    // The go slide starts only after the third sound and completes in 0.25 s. Only
                    // then does counter_ climb from -0.09 at 2 per second, passing 1 after about
                    // 0.545 s, which moves to View and calls the base Open().
                    if( seCount_ == 3 ){
                        rateCounter_ += Time.deltaTime * 4;
                        if( 1.0f < rateCounter_ ){
                            rateCounter_ = 1.0f;
                        }
                    }
                    
                    // Text alpha reaches full after 0.1 s and is applied to all four text
                    // renderers below.
                    alphaCounter_ += Time.deltaTime * 10;
                    if( 1.0f < alphaCounter_ ){
                        alphaCounter_ = 1.0f;
                    }

                    // 色の変更が終わってから動かすようにする！
                    if( 1.0f <= rateCounter_ ){
                        counter_ += Time.deltaTime * 2;
                        if( 1.0f < counter_ ){
                            counter_ = 1.0f;
                            state_ = State.View;
                            Open();
                        }
                    }

                    int count = animMax_ + 1;
                    // animMax_ + 1 slices of counter_: with 6 frames, counter_ 0.5 gives index 3
                    // and counter_ 1 gives 7, which hides the line.
                    animCount_ = Mathf.FloorToInt( counter_ / (( 1.0f / count )) );// 1.0f=0.15f
                    
					// READY
                    if( readyImageRenderer_ != null && (ready_transform_from_ != null) && (ready_transform_to_ != null) ){
                        // The ready image itself moves, following readyCounter_ and not the go
                        // progress.
                        Vector3 pos = Vector3.Lerp( ready_transform_from_.localPosition, ready_transform_to_.localPosition, readyCounter_ );
                        readyImageRenderer_.transform.localPosition = pos;
                    }

                    //GO！
                    if( goImageRenderer_ != null && (go_transform_from_ != null) && (go_transform_to_ != null) ){
                        // The go image follows rateCounter_, so it holds at its start marker until
                        // the third sound.
                        Vector3 pos = Vector3.Lerp( go_transform_from_.localPosition, go_transform_to_.localPosition, rateCounter_ );
                        goImageRenderer_.transform.localPosition = pos;
                    }
                }
                break;
            case State.View:
                {
                    // After 0.5 s in View, Close() is requested from the base.
                    waitCounter_ += Time.deltaTime;
                    if( 0.50f < waitCounter_ ){
                        Close();
                    }
                }
                break;
            case State.Close:
                {
                    // counter_ rises 5 per second toward hiding and Finish. Alpha falls 10 per
                    // second and fades the background and base line together with the text.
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
                    SetColor(ref  baseLineRenderer_, alphaCounter_);
                }
                break;
        }

        // Both calls run every frame, whatever the state.
        SetTextImageColor( alphaCounter_ );
        SetChangeAnimation(animCount_);
    }
    
    protected override void _Finish()
    {
        
    }
    
    
    protected override void _SetVisible( bool _visible )
    {
        if( backgroundRenderer_ ){
            backgroundRenderer_.enabled = _visible;
        }
        if( baseLineRenderer_ ){
            baseLineRenderer_.enabled = _visible;
        }
        if( animLineRenderer_ ){
            animLineRenderer_.enabled = _visible;
        }

        if( textAnchor_ != null ){
            textAnchor_.SetActive( _visible );
        }
    }
    
    
    
    /// <summary>
    /// One fade level drives the ready, go, round and number renderers so they appear and fade
    /// together.
    /// </summary>
    private void SetTextImageColor(float _alpha)
    {
        SetColor(ref readyImageRenderer_, _alpha);  
        SetColor(ref goImageRenderer_, _alpha);  
        SetColor(ref roundImgaeRenderer_, _alpha);  
        SetColor(ref roundCountRenderer_, _alpha);  
    }

    
    /// <summary>
    /// Shows the frame at _count at full alpha when 0 &lt;= _count &lt; animMax_; any other index
    /// leaves the line transparent.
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
