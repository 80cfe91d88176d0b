/*
 * Drives the scenario background. SetBackGround picks the image for a name, prepares one of six
 * actions and resets the timer, then Update runs Move each frame until the action ends. Every
 * action measures progress with actionStartTime_ against second_. When it is done, it sets the
 * pattern back to Keep and calls cmpMain_.NextExe so the script continues. During an action
 * oldBackGround_ shows behind the new image and is hidden afterward, and spriteFade_ is a colored
 * cover used for fades. mainPath must be called first, since both setup and finishing use
 * cmpMain_.
 */
using UnityEngine;


/**
 * 背景画像を管理するクラス
 */
public class CmpAdventureBackGround : MonoBehaviour
{
		//背景動作
	public enum BGEXEPAT
	{
		/// <summary>
		/// SetBackGround keeps only values 0 to 5 and turns anything above 5 into Keep; the int
		/// overload casts script numbers straight onto these values.
		/// </summary>
		Keep =0,
		Slide,
		FadeIn_Alpha,
		Shake,
		FadeOut_White,
		FadeOut_Black
	};
	
	/// <summary>
	/// For these names SetBackGround shows a plain white or black image instead of looking up a
	/// sprite.
	/// </summary>
	public static readonly string SPECIAL_TEXT_WHITE		= "white";	//!< 特殊文字(白フェードイン)
	public static readonly string SPECIAL_TEXT_BLACK	= "black";	//!< 特殊文字(黒フェードイン)
	/// <summary>
	/// Both "0" and the empty string mean no background: SetBackGround clears the sprite and forces
	/// Keep.
	/// </summary>
	public static readonly string[] SPECIAL_TEXT_NONE	= {"0", string.Empty};	//!< 特殊文字(背景無し)
	
	private BGEXEPAT bgActtionPat_;					//!< 背景動作
	private Vector2 bgPosition_;						//!< 背景座標
	/// <summary>
	/// Stage counter inside a multi-stage action; SetBackGround resets it to 0 and it advances as
	/// each stage finishes.
	/// </summary>
	private int bgNowExe_;							//!< 現在の実行順
	private float actionStartTime_;					//!< アクションスタート時間
	/// <summary>
	/// The Slide pan range is derived from this scale, so 1.0 on a 1280-wide sprite would give
	/// (1280 - 1280) / 2 = 0, leaving no room to pan.
	/// </summary>
	private float slideScale_ = 1.3f;				//!< 滑り ビューのサイズ

	private int numShake_ = 1;						//!< 揺れ 揺れる回数
	private float shakeDistance_ =10;				//!< 揺れ 揺れる大きさ(ｘ座標のみ)
	private float shakeSpeed_ = 0.1f;				//!< 揺れ 揺れる速さ
	private float second_;							//!< 動作ビューの時間

	public UI2DSprite now2DSprite_;					//!< 描画中背景画像
	public UI2DSprite oldBackGround_;				//!< 古い背景画像
	public UI2DSprite spriteFade_;					//!< フェードアウト用
	
	private readonly string bgPath_ = "Image/Sprite/";
		
	private CmpAdventureMain cmpMain_;				//!< メインのメソッド
	
	//!@name コール等
	//@{
	/** 開始 */
	void Start ()
	{
		bgActtionPat_ =	BGEXEPAT.Keep;
		bgPosition_	= Vector2.zero;

	}
	
	/** 毎フレーム更新 */
	void Update ()
	{
		// Keep means idle, so no per-frame work runs until SetBackGround starts another action.
		if(0 != bgActtionPat_)
		{
			Move();				//動作
		}
	}

	/** 背景の動き*/
	void Move()
	{
		switch(bgActtionPat_ )
		{
			case BGEXEPAT.Slide:
				Vector3 pos = transform.localPosition;

				// Stage 0 pans across the enlarged image. With a 1280-wide sprite and scale 1.3,
				// max is (1664 - 1280) / 2 = 192, so x goes from -192 to 192.
				if(0==bgNowExe_)
				{
					float max = (now2DSprite_.localSize.x * slideScale_ - 1280f)/2;

					bgPosition_.x =  Mathf.Lerp(- max , max , actionStartTime_/second_);
				}

				// Stages 1 and 2 fade a black cover in and then back out, over 0.5 seconds each.
				if(1==bgNowExe_)
				{
					spriteFade_.color = new Color(0,0,0,Mathf.Lerp(0.0f,1.0f,actionStartTime_/second_));
				}

				if(2==bgNowExe_)
				{
					spriteFade_.color = new Color(0,0,0,Mathf.Lerp (1.0f,0.0f,actionStartTime_/second_));
				}

				actionStartTime_ += Time.deltaTime;
				if(actionStartTime_ >= second_)
				{
					switch(bgNowExe_)
					{
						case 0:
							spriteFade_.gameObject.SetActive(true);
							spriteFade_.color = new Color(0,0,0,0);
							second_ = 0.5f;
							break;
						// The jump back to position 0 and scale 1 happens while the cover is fully
						// black, so it cannot be seen before stage 2 fades the cover away.
						case 1:
							bgPosition_	=  new Vector2(0, 0);
							transform.localScale = new Vector3(1, 1,1);
							spriteFade_.color = new Color(0,0,0,1);
							second_ = 0.5f;
							break;
						// Only after the last stage does the script continue and the old
						// background hide.
						case 2:
							cmpMain_.NextExe();
							bgActtionPat_ =	BGEXEPAT.Keep;
							oldBackGround_.gameObject.SetActive(false);
							break;
					}
					// Advancing the stage and zeroing the timer makes the next frame start the
					// following stage from its beginning.
					bgNowExe_++;
					actionStartTime_ = 0.0f;
				}

				pos.x = bgPosition_.x;

				transform.localPosition = pos;

				break;
			case BGEXEPAT.FadeIn_Alpha:
				// Only alpha changes here; EndBGAction advances the timer and finishes the action.
				now2DSprite_.color = new Color(now2DSprite_.color.r,now2DSprite_.color.g, now2DSprite_.color.b,Mathf.Lerp(0.0f,1.0f,actionStartTime_/second_));

				EndBGAction();
			
				break;
			case BGEXEPAT.Shake:
				// Leg 0 moves from rest to one side in half the time, middle legs swing side to
				// side, and the last leg returns to rest in half the time. Vec2 moves x and y in
				// opposite directions. With numShake_ 1 and distance 10 the path is (0,0) to
				// (10,-10), then (-10,10), then back to (0,0).
				if(0 == bgNowExe_)
				{
					ExeShake(Vector2.zero , Vec2(-shakeDistance_) , shakeSpeed_/2 );
				}
				else if (bgNowExe_ >= numShake_+1)
				{
					// The return leg starts where the last swing ended, which depends on whether
					// numShake_ is odd or even.
					if(ExeShake(Vec2((numShake_%2==0||numShake_==0) ? -shakeDistance_ : shakeDistance_) , Vector2.zero , shakeSpeed_/2))
					{
						cmpMain_.NextExe();
						bgActtionPat_ =	BGEXEPAT.Keep;
						oldBackGround_.gameObject.SetActive(false);
					}
				}
				else if(bgNowExe_ % 2 == 0)
				{
					ExeShake(Vec2(shakeDistance_) , Vec2(-shakeDistance_) , shakeSpeed_);
				}
				else
				{
					ExeShake(Vec2(-shakeDistance_) , Vec2(shakeDistance_) , shakeSpeed_);
				}
		
				break;

			case BGEXEPAT.FadeOut_White:
				// The cover fades to opaque white or black over second_, on top of the new image
				// already set by SetBackGround.
				spriteFade_.color = new Color(1,1,1,Mathf.Lerp(0.0f,1.0f,actionStartTime_/second_));

				EndBGAction();
				break;
			
			case BGEXEPAT.FadeOut_Black:
				spriteFade_.color = new Color(0,0,0,Mathf.Lerp(0.0f,1.0f,actionStartTime_/second_));

				EndBGAction();
				break;
		}

	}

	/// <summary>
	/// Runs one shake leg from _startPos to _endPos over _second and writes both x and y to the
	/// transform. It returns true on the frame the leg finishes, after snapping to _endPos and
	/// advancing bgNowExe_, so Move picks the next leg.
	/// </summary>
	private bool ExeShake(Vector2 _startPos , Vector2 _endPos , float _second)
	{
		bool flg = false;

		bgPosition_.x =  Mathf.Lerp(_startPos.x , _endPos.x , actionStartTime_/ _second);
		bgPosition_.y =  Mathf.Lerp(_startPos.y , _endPos.y , actionStartTime_/ _second);
		
		actionStartTime_ += Time.deltaTime;
		
		if(actionStartTime_ >=  _second)
		{
			bgPosition_ = _endPos;
			
			bgNowExe_++;
			actionStartTime_ = 0.0f;
			flg = true;
		}

		Vector3 pos = transform.localPosition;
		
		pos.x = bgPosition_.x;
		pos.y = bgPosition_.y;
		
		transform.localPosition = pos;

		return flg;

	}
	
	/** 背景の動作終了 */
	void EndBGAction(){
		// Shared finish for the single-stage actions: once second_ is reached, reset the timer,
		// return to Keep and let the script continue.
		actionStartTime_ += Time.deltaTime;
		if(actionStartTime_ >= second_)
		{
			bgPosition_.x = 0;
			actionStartTime_ = 0.0f;
			
			cmpMain_.NextExe(); 
			bgActtionPat_ =	BGEXEPAT.Keep;
		}
	}

	/** メソッドから数字指定で実行時*/
	public void  SetBackGround(string _bgName ,int _bgPat , float _exeTime)
	{
		// Script numbers map onto BGEXEPAT by value; for example, 3 is Shake.
		SetBackGround(_bgName , (BGEXEPAT)_bgPat , _exeTime);
	}
	
	/** メソッドから実行時 
	 * @param _bgName masterdata.指定の背景名
	 * @param _bgPat背景動作
	 * @param _exeTime背景動作の時間
	 */
	public void  SetBackGround(string _bgName ,BGEXEPAT _bgPat , float _exeTime)
	{
		//バックグランドのGameObjectをアクティブにする
		oldBackGround_.gameObject.SetActive(true);

		//バックグランドに数字以外の大きい数値が入っていた場合
		if((int)_bgPat > 5)
		{
			_bgPat = BGEXEPAT.Keep;	//!< Planデータ設定が失敗の場合Keepにする
		}
		
		bgActtionPat_ = _bgPat;					//!< 背景動作
		
		// The old background takes the cover's tone: white if the cover's red is above 0.5,
		// otherwise black. After a white fade, the next background therefore sits on white.
		oldBackGround_.color = spriteFade_.color.r>0.5 ? new Color(1,1,1,1) : new Color(0,0,0,1);
		
		if(_bgName == SPECIAL_TEXT_WHITE ||
			_bgName == SPECIAL_TEXT_BLACK)
		{
		    // White and black reuse the same white sprite and get their color only from the tint.
		    now2DSprite_.sprite2D = ResourceLoader.instance.LoadSprite(RCATEGORY.Adventure, bgPath_ + "white");
			now2DSprite_.color = (_bgName == "white") ? new Color(1,1,1,1) : new Color(0,0,0,1);
		}
		else if(_bgName == "0" ||
				_bgName == string.Empty)
		{
			now2DSprite_.sprite2D = null;					//!< 初めの背景
			bgActtionPat_ = BGEXEPAT.Keep;					//!< 背景動作
			_bgPat = BGEXEPAT.Keep;	
		}
		else
		{
			TraceLogUtility.Log("Get BG Sprite :" + _bgName);
			
			// Named backgrounds come from the main component and are shown at full opacity.
			now2DSprite_.sprite2D = cmpMain_.GetBGSprite(_bgName);
			now2DSprite_.color = new Color(1,1,1,1);
		}
		
		//フェードアウト用カバー
		spriteFade_.gameObject.SetActive(false);
		
		bgNowExe_ 		= 0;					//!< 現在の実行順

		// Setup for each action. Keep and any unlisted value finish at once by calling NextExe and
		// hiding the old background.
		switch(bgActtionPat_)
		{
			case BGEXEPAT.Slide:		//背景のスライド
				transform.localScale = new Vector3(slideScale_ , slideScale_ , 1.0f);
				// Slide starts at the left end of the range that stage 0 of Move pans across.
				bgPosition_.x = -((now2DSprite_.localSize.x * slideScale_ - 1280f)/2);
				break;
			case BGEXEPAT.FadeIn_Alpha:
				oldBackGround_.gameObject.SetActive(false);
				// FadeIn_Alpha hides the old background and starts the new image fully
				// transparent.
				now2DSprite_.color = new Color(now2DSprite_.color.r,now2DSprite_.color.g, now2DSprite_.color.b,0);

				break;
			case BGEXEPAT.Shake:
				spriteFade_.gameObject.SetActive(false);
				break;
			case BGEXEPAT.FadeOut_White:
			case BGEXEPAT.FadeOut_Black:
				spriteFade_.gameObject.SetActive(true);
				// The cover starts transparent in the chosen color, and Move fades it in.
				spriteFade_.color = (_bgPat == BGEXEPAT.FadeOut_White) ? new Color(1,1,1,0) : new Color(0,0,0,0);

				break;
			default:
				cmpMain_.NextExe();
				oldBackGround_.gameObject.SetActive(false);
				break;

		}

		Vector3 pos = transform.localPosition;
		pos.x = bgPosition_.x;

		transform.localPosition =pos;
		
		actionStartTime_ 	= 0;					//!< アクションスタート時間
		// This is set after the switch, so Move reads the new duration from its first frame.
		second_				= _exeTime;				//!< 動作ビューの時間
	}

	/** 指定特殊文字かチェックする */
	public static bool CheckSpecialText(string _text)
	{
		//削除用はNGにはしない
		if(_text == null)return true;
		// Null and empty count as special, so clearing a background is not rejected.
		if(_text.Length == 0)return true;

		if(_text == SPECIAL_TEXT_WHITE)
		{
			return true;
		}
		else if(_text == SPECIAL_TEXT_BLACK)
		{
			return true;
		}
		else
		{
			// Other text counts only if it matches a no-background name; all other names are
			// treated as sprite names.
			foreach(string str in SPECIAL_TEXT_NONE)
			{
				if(str == _text)
				{
					return true;
				}
			}
		}

		return false;
	}

	//縦横プラスマイナス
	private Vector2 Vec2(float value)
	{
		// Returns (-value, value), so one number gives opposite x and y offsets for the shake.
		return new Vector2(-value ,value);
	}

	/**
	 * メインのメソッドを使えるように使うメソッド
	 * @param _cmpMain cmpメインクラス
	 * @see CmpAdventureMain
	 */
	public void mainPath(CmpAdventureMain _cmpMain)
	{
		// Must run before any SetBackGround call; it also hides the old background until an action
		// shows it.
		cmpMain_ = _cmpMain;
		
		oldBackGround_.gameObject.SetActive(false);
	}
	//@}

}
