/*
 * Shows an on-screen notice banner for a wave start, wave clear, win or floor start. Awake first
 * finds the text child renderers that _Load and Play later write to. _Load picks a text sprite
 * sheet by scene, builds a digit sprite table for Start and Floor in the Hunt scene, then runs one
 * of four loaders that fill the background, base line and animation frames from a SpriteAsset.
 * _Update steps the base class state_ through Begin, Open, View and Close, sharing the counters to
 * slide or scale the text anchor, fade renderers and choose animation frames. The Play overloads
 * call the base Play and then write wave or floor digits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CmpNoticeWave : CmpNoticeEffectBase
{
	/// <summary>
	/// Chooses the loader, text sprite index, sound and View behaviour; Win scales the text anchor
	/// instead of sliding it, and loops its animation while in View.
	/// </summary>
	public enum NoticeType{
		Start = 0,
		Clear,
		Win,
		Floor
	}
	
	public static readonly string WaveStartSpriteName = "hunt_start";
	public static readonly string WaveClearSpriteName = "hunt_waveclear";
	public static readonly string WaveWinSpriteName = "hunt_win";
	/// <summary>
	/// Names the same sheet as WaveStartSpriteName, so Floor loads the same background, line and
	/// frame sprites as Start.
	/// </summary>
	public static readonly string FloorSpriteName = "hunt_start";
	
	/// <summary>
	/// Must be set before _Load runs, since _Load and most _Update branches read it.
	/// </summary>
	public NoticeType noticeType_;
	public SpriteRenderer backgroundRenderer_ = null;
	public SpriteRenderer baseLineRenderer_   = null;
	public SpriteRenderer animLineRenderer_   = null;
	public Transform textAnchor_              = null;
	/// <summary>
	/// End points for the Open phase: their localPosition, or localScale for Win, is lerped by
	/// rateCounter_ onto textAnchor_. All three must be set or the anchor is left where it is.
	/// </summary>
	public Transform transform_from_          = null;
	public Transform transform_to_            = null;
	
	SpriteRenderer textImageRenderer_         = null;
	SpriteRenderer waveNoRenderer_            = null;
	SpriteRenderer waveDotRenderer_           = null;
	SpriteRenderer waveMaxRenderer_           = null;
	/// <summary>
	/// One renderer per floor digit, filled by Awake from Floor_no0 upward, at most six.
	/// </summary>
	SpriteRenderer[] floorNoRenderers_        = null;
	SpriteRenderer floorDotRenderer_          = null;
	
	/// <summary>
	/// Built only for Start and Floor in the Hunt scene; entries 0 to 9 are read by digit value
	/// through % 10 in Play, and the last entry is the dot sprite.
	/// </summary>
	Sprite[] numberSpriteList_ = null;
	Sprite[] animationSpriteList_ = null;
	/// <summary>
	/// Frame count of animationSpriteList_, or 0 when no loader filled it; SetChangeAnimation shows
	/// a frame only for counts in [0, animMax_).
	/// </summary>
	int animMax_ = 0;
	int animCount_ = 0;
	
	Scene sceneType_ = Scene.Hunt;
	
	/// <summary>
	/// Opacity of the text and lines, ramped from 0 to 1 during Open and back to 0 during Close.
	/// </summary>
	float alphaCounter_ = 0.0f;
	/// <summary>
	/// Open progress from 0 to 1 at four units per second, used as the lerp factor for the text
	/// anchor.
	/// </summary>
	float rateCounter_ = 0.0f;
	/// <summary>
	/// Seconds spent in View: it loops through 0..1 for Win frames and closes Start and Floor after
	/// 0.5.
	/// </summary>
	float waitCounter_ = 0.0f;
	
	/// <summary>
	/// Maps scene and type to an index in the text sprite array loaded by _Load. Hunt and other
	/// scenes use different sheets, so the tables differ. A pair not listed, such as Floor outside
	/// Hunt, returns 0.
	/// </summary>
	int GetMojiIndex(Scene _scene, NoticeType _type){
		int i = 0;
		if( _scene == Scene.Hunt ){
			switch( _type ){
			case NoticeType.Start: i= 0;	break;
			case NoticeType.Clear: i= 10;	break;
			case NoticeType.Win:   i= 11;	break;
			case NoticeType.Floor: i= 17;	break;
			}
		}else{
			switch( _type ){
			case NoticeType.Start: i= 1;	break;
			case NoticeType.Clear: i= 3;	break;
			case NoticeType.Win:   i= 0;	break;
			}
		}
		return i;
	}
	
	protected override IEnumerator _Load( SpriteAsset _spriteAsset, Scene _scene=Scene.Hunt){
		
		// Stored so _Update can choose the Hunt or war sound when the notice begins.
		sceneType_ = _scene;
		
		yield return null;
		Sprite[] textSpriteArray = null;
		if( _scene == Scene.Hunt ){
			textSpriteArray = ResourceLoader.instance.GetSpriteArray(RCATEGORY.Hunting,CmpNoticeEffectBase.TextSpriteName);
		}else{
			textSpriteArray = ResourceLoader.instance.GetSpriteArray(RCATEGORY.War,CmpNoticeEffectBase.WarTextSpriteName);
		}
		// Computed before the switch but applied after the loaders finish, so the text sprite is
		// set last.
		int mojiIndex = GetMojiIndex(_scene, noticeType_);
		Sprite textSprite = null;
		
		switch( noticeType_ ){
		case NoticeType.Start:
			if( _scene == Scene.Hunt ){
				// Picks eleven entries of the text sheet: positions 0 to 9 are read by digit
				// value, and position 10 becomes the dot on waveDotRenderer_ right away.
				int[] numberTable = new int[]{
					1,2,3,4,5,6,
					8,9,
					12,13,
					16
				};
				
				numberSpriteList_ = new Sprite[ numberTable.Length ];
				for( int i=0; i<numberTable.Length; i++){
					numberSpriteList_[i] = textSpriteArray[numberTable[i]];
				}
				if( waveDotRenderer_ ){
					waveDotRenderer_.sprite = numberSpriteList_[ numberSpriteList_.Length-1];
				}
				
				yield return StartCoroutine(_Load_WaveStart(_spriteAsset));
			}
			break;
		case NoticeType.Clear:
			yield return StartCoroutine(_Load_WaveClear(_spriteAsset));
			break;
		case NoticeType.Win:
			yield return StartCoroutine(_Load_WaveWin(_spriteAsset));
			break;
		case NoticeType.Floor:
			if( _scene == Scene.Hunt ){
				// Same as the Start table except the last entry, which becomes the floor dot
				// sprite.
				int[] floorNumberTable = new int[]{
					1,2,3,4,5,6,
					8,9,
					12,13,
					18
				};
				
				numberSpriteList_ = new Sprite[ floorNumberTable.Length ];
				for( int i=0; i<floorNumberTable.Length; i++){
					numberSpriteList_[i] = textSpriteArray[floorNumberTable[i]];
				}
				if( floorDotRenderer_ ){
					floorDotRenderer_.sprite = numberSpriteList_[ numberSpriteList_.Length-1];
				}
				
				yield return StartCoroutine(_Load_FloorStart(_spriteAsset));
			}
			break;
		}
		
		// When the array is null, textSprite stays null, and the text image is cleared below.
		if( textSpriteArray != null && textSpriteArray != null ){
			textSprite = textSpriteArray[mojiIndex];
		}
		if( textImageRenderer_ ){
			textImageRenderer_.sprite = textSprite;
		}
		
		if( animationSpriteList_ != null ){
			animMax_ = animationSpriteList_.Length;
		}else{
			animMax_ = 0;
		}
	}
	
	/// <summary>
	/// Reads the sheet into the asset, then on a later frame looks sprites up by name. Frames with
	/// suffixes _78 to _83 fill animationSpriteList_ in order, e.g. "hunt_start_78" becomes frame
	/// 0; _1 goes to the background and _0 to the base line. A missing name leaves a null frame or
	/// an unchanged renderer, and a null dictionary leaves animationSpriteList_ as it was.
	/// </summary>
	IEnumerator _Load_WaveStart(SpriteAsset _spriteAsset){
		yield return null;
		_spriteAsset.ReadMultipleSprite(WaveStartSpriteName);
		
		yield return null;
		Dictionary<string,Sprite> list = _spriteAsset.GetMultipleSprite( WaveStartSpriteName );
		if( null != list ){
			int[] table = new int[]{78,79,80,81,82,83};
			animationSpriteList_ = new Sprite[ table.Length ];
			for( int i=0; i<table.Length; i++){
				string name = WaveStartSpriteName+"_"+table[i];
				if( list.ContainsKey(name) ){
					animationSpriteList_[i] = list[name];
				}
			}
			
			yield return null;
			if( backgroundRenderer_ ){
				string name = WaveStartSpriteName+"_1";
				if( list.ContainsKey(name) ){
					backgroundRenderer_.sprite = list[name];
				}
			}
			if( baseLineRenderer_ ){
				string name = WaveStartSpriteName+"_0";
				if( list.ContainsKey(name) ){
					baseLineRenderer_.sprite = list[name];
				}
			}
		}
	}
	
	/// <summary>
	/// Same steps as _Load_WaveStart, on the wave clear sheet.
	/// </summary>
	IEnumerator _Load_WaveClear(SpriteAsset _spriteAsset){
		yield return null;
		_spriteAsset.ReadMultipleSprite(WaveClearSpriteName);
		
		yield return null;
		Dictionary<string,Sprite> list = _spriteAsset.GetMultipleSprite( WaveClearSpriteName );
		if( null != list ){
			int[] table = new int[]{78,79,80,81,82,83};
			animationSpriteList_ = new Sprite[ table.Length ];
			for( int i=0; i<table.Length; i++){
				string name = WaveClearSpriteName+"_"+table[i];
				if( list.ContainsKey(name) ){
					animationSpriteList_[i] = list[name];
				}
			}
		
			yield return null;
			if( backgroundRenderer_ ){
				string name = WaveClearSpriteName+"_1";
				if( list.ContainsKey(name) ){
					backgroundRenderer_.sprite = list[name];
				}
			}
			if( baseLineRenderer_ ){
				string name = WaveClearSpriteName+"_0";
				if( list.ContainsKey(name) ){
					baseLineRenderer_.sprite = list[name];
				}
			}
		}
	}
	
	/// <summary>
	/// Same steps as _Load_WaveStart, on the win sheet.
	/// </summary>
	IEnumerator _Load_WaveWin(SpriteAsset _spriteAsset){
		yield return null;
		_spriteAsset.ReadMultipleSprite(WaveWinSpriteName);
		
		yield return null;
		Dictionary<string,Sprite> list = _spriteAsset.GetMultipleSprite( WaveWinSpriteName );
		if( null != list ){
			int[] table = new int[]{78,79,80,81,82,83};
			animationSpriteList_ = new Sprite[ table.Length ];
			for( int i=0; i<table.Length; i++){
				string name = WaveWinSpriteName+"_"+table[i];
				if( list.ContainsKey(name) ){
					animationSpriteList_[i] = list[name];
				}
			}
			
			yield return null;
			if( backgroundRenderer_ ){
				string name = WaveWinSpriteName+"_1";
				if( list.ContainsKey(name) ){
					backgroundRenderer_.sprite = list[name];
				}
			}
			if( baseLineRenderer_ ){
				string name = WaveWinSpriteName+"_0";
				if( list.ContainsKey(name) ){
					baseLineRenderer_.sprite = list[name];
				}
			}
		}
	}

	/// <summary>
	/// Same steps as _Load_WaveStart; FloorSpriteName names the same sheet, so the results match.
	/// </summary>
	IEnumerator _Load_FloorStart(SpriteAsset _spriteAsset){
		yield return null;
		_spriteAsset.ReadMultipleSprite(FloorSpriteName);
		
		yield return null;
		Dictionary<string,Sprite> list = _spriteAsset.GetMultipleSprite( FloorSpriteName );
		if( null != list ){
			int[] table = new int[]{78,79,80,81,82,83};
			animationSpriteList_ = new Sprite[ table.Length ];
			for( int i=0; i<table.Length; i++){
				string name = FloorSpriteName+"_"+table[i];
				if( list.ContainsKey(name) ){
					animationSpriteList_[i] = list[name];
				}
			}
			
			yield return null;
			if( backgroundRenderer_ ){
				string name = FloorSpriteName+"_1";
				if( list.ContainsKey(name) ){
					backgroundRenderer_.sprite = list[name];
				}
			}
			if( baseLineRenderer_ ){
				string name = FloorSpriteName+"_0";
				if( list.ContainsKey(name) ){
					baseLineRenderer_.sprite = list[name];
				}
			}
		}
	}
	
	/// <summary>
	/// Drops the references to renderers, transforms and sprite arrays; each array is emptied entry
	/// by entry before being released.
	/// </summary>
	protected override void _OnDestroy(){
		
		backgroundRenderer_ = null;
		baseLineRenderer_   = null;
		animLineRenderer_   = null;
		textAnchor_         = null;
		transform_from_     = null;
		transform_to_       = null;
		textImageRenderer_  = null;
		waveNoRenderer_     = null;
		waveDotRenderer_    = null;
		waveMaxRenderer_    = null;
		floorDotRenderer_   = null;
		
		if( floorNoRenderers_ != null ){
			for(int i=0; i<floorNoRenderers_.Length; i++){
				floorNoRenderers_[i] = null;
			}
			floorNoRenderers_ = null;
		}
		
		if( animationSpriteList_ != null ){
			for( int i=0; i<animationSpriteList_.Length; i++){
				animationSpriteList_[i] = null;
			}
			animationSpriteList_ = null;
		}
		if( numberSpriteList_ != null ){
			for( int i=0; i<numberSpriteList_.Length; i++){
				numberSpriteList_[i] = null;
			}
			numberSpriteList_ = null;
		}
	}
	
	/// <summary>
	/// Looks children up by name under textAnchor_/TextImage; any missing child leaves its field
	/// null.
	/// </summary>
	void Awake ()
	{
		if( textAnchor_ != null ){
			Transform obj_text = textAnchor_.FindChild("TextImage");
			if( obj_text != null ){
				textImageRenderer_= obj_text.GetComponent<SpriteRenderer>();
				
				Transform obj_no = obj_text.FindChild("Wave_no");
				if( obj_no != null ){
					waveNoRenderer_ = obj_no.GetComponent<SpriteRenderer>();
				}
				Transform obj_dot = obj_text.FindChild("Wave_dot");
				if( obj_dot != null ){
					waveDotRenderer_ = obj_dot.GetComponent<SpriteRenderer>();
				}
				Transform obj_max = obj_text.FindChild("Wave_max");
				if( obj_max != null ){
					waveMaxRenderer_ = obj_max.GetComponent<SpriteRenderer>();
				}
				Transform obj_floor_dot = obj_text.FindChild("Floor_dot");
				if( obj_floor_dot != null ){
					floorDotRenderer_ = obj_floor_dot.GetComponent<SpriteRenderer>();
				}
				
				System.Collections.ArrayList floorNoRenderersList = new ArrayList();
				// Collects Floor_no0 to Floor_no5 in order and stops at the first gap: if
				// Floor_no2 is missing, only two digits are kept even when Floor_no3 exists.
				for( int i=0; i<6; i++ ){
					Transform obj_floor_no = obj_text.FindChild("Floor_no"+i);
					if( obj_floor_no != null ){
						floorNoRenderersList.Add(obj_floor_no.GetComponent<SpriteRenderer>());
					}else{
						break;
					}
				}
				floorNoRenderers_ = CommonUtility.ListToArray<SpriteRenderer>(floorNoRenderersList);
			}
		}
	}

	// Use this for Start effect (Most first time)
	protected override void _Start (){
		// Everything stays hidden until the Begin state shows it.
		SetVisible( false );
	}
	
    // Update is called once per frame
    protected override void _Update ()
    {
		// After the switch, the text opacity and the animation frame are applied from whatever the
		// branch left in alphaCounter_ and animCount_.
		switch( state_ ){
		case State.Begin:
			waitCounter_ = 0.0f;
			rateCounter_ = 0.0f;
			alphaCounter_ = 0.0f;
			// Starts below zero, so the frame index in Open is negative and hidden until counter_
			// moves up. With six frames, floor(-0.09 * 7) = -1.
			counter_ = -0.09f;
			animCount_ = 0;
			
			SetVisible( true );
			SetColor( ref backgroundRenderer_, 1.0f );
			SetColor( ref baseLineRenderer_, 1.0f );
			
			state_ = State.Open;
			
			// Hunt plays one of three sounds by type, with the wave start sound as the default;
			// every other scene plays the war win sound whatever the type.
			SoundResource.SE_HUNT_TYPE wave_type = SoundResource.SE_HUNT_TYPE.WAVE_START;
			if (this.sceneType_ == Scene.Hunt) {
				if(( noticeType_ == NoticeType.Start )||( noticeType_ == NoticeType.Floor )){
					wave_type = SoundResource.SE_HUNT_TYPE.WAVE_START;
				}else if( noticeType_ == NoticeType.Win ){
					wave_type = SoundResource.SE_HUNT_TYPE.AREA_CLEAR;
				}else if( noticeType_ == NoticeType.Clear ){
					wave_type = SoundResource.SE_HUNT_TYPE.WAVE_CLEAR;
				}
				SoundManager.instance.Play (SoundType.SE, SoundResource.HuntSE (wave_type), 1.0f);
			} else {
				WarSound.instance.Play( SoundResource.SE_WAR_TYPE.WIN );
			}
			break;
		case State.Open:
			{
				// rateCounter_ reaches 1 after 0.25 s and alpha after 0.1 s. Only then does
				// counter_ climb at 2 per second from -0.09, so Open lasts about 0.25 + 0.545 s
				// before switching to View.
				rateCounter_ += Time.deltaTime * 4.0f;
				if(1.0f < rateCounter_ ){
					rateCounter_ = 1.0f;
				}
				
				alphaCounter_ += Time.deltaTime * 10.0f;
				if(1.0f < alphaCounter_ ){
					alphaCounter_ = 1.0f;
				}
				
				if( 1.0f <= rateCounter_ ){
					counter_ += Time.deltaTime * 2.0f;
					if( 1.0f < counter_ ){
						counter_ = 1.0f;
						
						state_ = State.View;
						Open ();
					}
				}
				
				// Splits counter_'s 0..1 range into animMax_+1 slices. With six frames, counter_ =
				// 0.5 gives floor(3.5) = 3; the last slice gives 6, which equals animMax_ and
				// hides the line.
				int frameMax = animMax_+1;
				animCount_ = Mathf.FloorToInt((counter_ / (1.0f / frameMax)));
			}
			// Win grows the anchor from the from-scale to the to-scale; the other types slide it
			// between the two local positions.
			if( textAnchor_ != null && transform_from_ != null && transform_to_ != null ){
				if( noticeType_ == NoticeType.Win ){
					Vector3 scale = Vector3.Lerp(transform_from_.localScale,transform_to_.localScale,rateCounter_);
					textAnchor_.localScale = scale;
				}else{
					Vector3 position = Vector3.Lerp(transform_from_.localPosition,transform_to_.localPosition,rateCounter_);
					textAnchor_.localPosition = position;
				}
			}
			break;
		case State.View:
			// Reset so Close can count up from zero.
			counter_ = 0.0f;
			
			// This branch never calls Close for Win or Clear: Win's waitCounter_ wraps to 0 after
			// passing 1 s, replaying the frames each second.
			if( noticeType_ == NoticeType.Win ){
				waitCounter_ += Time.deltaTime;
				if( 1.0f < waitCounter_ ){
					waitCounter_ = 0f;
				}
				int frameMax = animMax_+1;
				animCount_ = Mathf.FloorToInt((waitCounter_ / (1.0f / frameMax)));
			}else if(( noticeType_ == NoticeType.Start )||( noticeType_ == NoticeType.Floor )){
				waitCounter_ += Time.deltaTime;
				// Start and Floor close themselves after half a second in View, counted from the 0
				// set in Begin.
				if( 0.5f < waitCounter_ ){
					Close ();
				}
			}
			
			break;
		case State.Close:
			// At 5 per second, Close ends after 0.2 s and hides everything; alpha falls at 10 per
			// second and reaches 0 after 0.1 s.
			counter_ += Time.deltaTime * 5.0f;
			if( 1.0f < counter_ ){
				
				SetVisible( false );
				
				state_ = State.Finish;
			}
			
			alphaCounter_ -= Time.deltaTime * 10.0f;
			if( alphaCounter_ < 0.0f ){
				alphaCounter_ = 0.0f;
			}
			
			if( noticeType_ == NoticeType.Win ){
				// Forces a negative frame index, floor(-0.09 * 7) = -1 with six frames, so the
				// animated line is hidden while closing.
				waitCounter_ = -0.09f;
				
				int frameMax = animMax_+1;
				animCount_ = Mathf.FloorToInt((waitCounter_ / (1.0f / frameMax)));
			}
			
			SetColor( ref backgroundRenderer_, alphaCounter_ );
			SetColor( ref baseLineRenderer_, alphaCounter_ );
			break;
		}
		
		SetTextImageColor( alphaCounter_ );
		SetChangeAnimation( animCount_ );
    }
	
	protected override void _Finish (){
	}
	
	/// <summary>
	/// Shows only the last decimal digit of each number: wave 12 of 15 shows 2 and 5. Relies on
	/// numberSpriteList_, which _Load builds only for Start and Floor in the Hunt scene.
	/// </summary>
	public void Play( Battle.NoticeEffectType _type,int _waveNo,int _waveMax){
		Play(_type);
		
		if( waveNoRenderer_ ){
			waveNoRenderer_.sprite = numberSpriteList_[ _waveNo %10];
		}
		if( waveMaxRenderer_ ){
			waveMaxRenderer_.sprite = numberSpriteList_[ _waveMax %10];
		}
	}
	
	/// <summary>
	/// Writes each decimal digit of _floorNo, left to right, into floorNoRenderers_ and clears the
	/// renderers past the digit count: floor 23 sets renderer 0 to 2, renderer 1 to 3 and the rest
	/// to null.
	/// </summary>
	public void Play( Battle.NoticeEffectType _type, int _floorNo){
		Play(_type);
		
		if( floorNoRenderers_ != null ){
			string fnoStr = _floorNo.ToString();
			for( int i=0; i<floorNoRenderers_.Length; i++){
				if( floorNoRenderers_[i] == null ){
					continue;
				}
				if( i< _floorNo.ToString().Length ){
					int num = int.Parse(fnoStr.Substring(i,1));
					floorNoRenderers_[i].sprite =numberSpriteList_[ num %10];
				}else{
					floorNoRenderers_[i].sprite = null;
				}
			}
			
			// Spaces the digits 0.5 apart from renderer 0, stopping at the first cleared one, then
			// puts the dot after the digits plus 0.2: for floor 23 the dot lands at x + 1.2.
			float interval = 0.5f;
			Vector3 org = floorNoRenderers_[0].transform.localPosition;
			for( int i=1; i<floorNoRenderers_.Length;i++){
				Vector3 pos = org;
				pos.x += interval * i;
				if( floorNoRenderers_[i] == null ){
					continue;
				}
				if( floorNoRenderers_[i].sprite == null ){
					break;
				}
				floorNoRenderers_[i].transform.localPosition = pos;
			}
			if( floorDotRenderer_ != null ){
				Vector3 pos = org;
				pos.x += interval*_floorNo.ToString().Length;
				pos.x += 0.2f;
				floorDotRenderer_.transform.localPosition = pos;
			}
		}
	}
	
	protected override void _Play(){
	}
	
	/// <summary>
	/// Text children follow textAnchor_'s active state rather than having their renderers enabled
	/// one by one.
	/// </summary>
	protected override void _SetVisible(bool _visible){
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
			textAnchor_.gameObject.SetActive(_visible);
		}
	}
	
	/// <summary>
	/// Applies one alpha to every text renderer, whether or not the current type uses it.
	/// </summary>
	void SetTextImageColor(float _alpha){
		SetColor( ref textImageRenderer_, _alpha );
		SetColor( ref waveNoRenderer_, _alpha );
		SetColor( ref waveDotRenderer_, _alpha );
		SetColor( ref waveMaxRenderer_, _alpha );
		
		SetColor( ref floorDotRenderer_, _alpha );
		if( floorNoRenderers_ != null ){
			for( int i=0; i<floorNoRenderers_.Length; i++){
				SetColor( ref floorNoRenderers_[i], _alpha );
			}
		}
	}
	
	/// <summary>
	/// Shows frame _count at full opacity when it indexes a loaded frame; any other count,
	/// negatives and animMax_ included, makes the line transparent.
	/// </summary>
	void SetChangeAnimation ( int _count )
	{
		if( 0<=_count && _count < animMax_ ){
			if( animLineRenderer_ ){
				animLineRenderer_.sprite = animationSpriteList_[_count];
				SetColor( ref animLineRenderer_, 1.0f );
			}
		}else{
			SetColor( ref animLineRenderer_, 0.0f );
		}
	}
}
