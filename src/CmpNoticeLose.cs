/*
 * Drives a lose-style notice made of a three-part banner (top, middle, bottom) and a text image.
 * During loading it picks the banner sprite sheet by notice type and the text sprite by scene and
 * type. Each frame, a state machine moves through Begin, Open, View and Close. rateCounter_ sets
 * the banner's height and edge offsets, and alphaCounter_ sets the text opacity. state_, counter_,
 * Open, Close, SetVisible, SetColor and the text sprite names are inherited from
 * CmpNoticeEffectBase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ハンティング敗北のやつの制御。
/// </summary>
public class CmpNoticeLose : CmpNoticeEffectBase {
	public enum NoticeType {
		Lose,
		Escape,
		Timeup,
	}


	//! ノーティスリソース名
	public static readonly string LoseSpriteName = "hunt_lose";
	public static readonly string escapeSpriteName = "hunt_escape";
	public static readonly string timeoverSpriteName = "hunt_timeover";

	/// <summary>
	/// Returns the index into the text sprite array. The Hunt scene maps Lose/Escape/Timeup to
	/// 7/14/15, and every other scene maps them to 4/12/5. A value outside the three enum members
	/// leaves the result at 0.
	/// </summary>
	private int GetMojiIndex(Scene _scene, NoticeType _type)
	{
		int ret = 0;

		if(_scene == Scene.Hunt)
		{
			switch(_type)
			{
				case NoticeType.Lose:
					ret = 7;
					break;
				case NoticeType.Escape:
					ret = 14;
					break;
				case NoticeType.Timeup:
					ret = 15;
					break;
			}
		}
		else
		{
			switch(_type)
			{
				case NoticeType.Lose:
					ret = 4;
					break;
				case NoticeType.Escape:
					ret = 12;
					break;
				case NoticeType.Timeup:
					ret = 5;
					break;
			}
		}
	

		return ret; 
	}


	/// <summary>
	/// Selects which banner sheet is loaded, whether the text moves or scales, and whether the
	/// notice closes by itself.
	/// </summary>
	public NoticeType noticeType_;
	public SpriteRenderer topRenderer_;
	public SpriteRenderer inRenderer_;
	public SpriteRenderer bottomRenderer_;
	//! テキスト画像
	public SpriteRenderer textImageRenderer_;
	/// <summary>
	/// Start and end points for the text. Their localPosition is used for Lose and Escape, and
	/// their localScale for Timeup.
	/// </summary>
	public Transform transform_from_;
    public Transform transform_to_;

    //! レート用カウンター
    private float rateCounter_;
	//! アルファ用カウンター
	private float alphaCounter_;
    //! シーンタイプ
    private Scene sceneType_;




	// -------------------------------------------------------------------------
	// protected
	// -------------------------------------------------------------------------

	/// <summary>
	/// OnDestroy
	/// </summary>
	protected override void _OnDestroy()
	{
		// Drops the serialized references when the component is destroyed.
		topRenderer_ = null;
		inRenderer_ = null;
		bottomRenderer_ = null;
		textImageRenderer_ = null;
        transform_from_ = null;
        transform_to_ = null;

    }

	/// <summary>
	/// ロード
	/// </summary>
	protected override IEnumerator _Load(SpriteAsset _spriteAsset, Scene _scene = Scene.Hunt)
	{
        // Stored so _Update can limit the sound effect to the Hunt scene.
        sceneType_ = _scene;
        yield return 0;

		// 文字画像
		Sprite[] textSpriteArray = null;
		// Hunt reads the text sheet from the Hunting category, and any other scene reads it from
		// War.
		if(_scene == Scene.Hunt)
		{
			textSpriteArray = Singleton<ResourceLoader>.instance.GetSpriteArray(RCATEGORY.Hunting, TextSpriteName);
		}
		else
		{
			textSpriteArray = Singleton<ResourceLoader>.instance.GetSpriteArray(RCATEGORY.War, WarTextSpriteName);
		}
		int textIndex = GetMojiIndex(_scene, noticeType_);



		// Exactly one banner loader runs, and this coroutine waits for it to finish before the
		// text sprite is set.
		switch(noticeType_)
		{
			case NoticeType.Lose:
				yield return StartCoroutine(_Load_noticeLose(_spriteAsset));
				break;

		case NoticeType.Escape:
			yield return StartCoroutine(_Load_noticeEscape(_spriteAsset));
			break;

		case NoticeType.Timeup:
			yield return StartCoroutine(_Load_noticeTimeup(_spriteAsset));
			break;

		}


		// 文字スプライト
		if(textImageRenderer_ && textSpriteArray != null){
			textImageRenderer_.sprite = textSpriteArray[textIndex];
		}

	}
	
	/// <summary>
	/// ロード:ロース
	/// </summary>
	private IEnumerator _Load_noticeLose(SpriteAsset _spriteAsset)
	{
		// Waits one frame, starts reading the sheet, and waits another frame before fetching it.
		// The keys suffixed _0, _1 and _2 fill the top, middle and bottom renderers. A missing key
		// makes the Dictionary indexer throw KeyNotFoundException.
		yield return 0;


		// マルチスプライト読み込み開始
		_spriteAsset.ReadMultipleSprite(LoseSpriteName);


		yield return 0;



		// 背景
		Dictionary<string, Sprite> list = _spriteAsset.GetMultipleSprite(LoseSpriteName);
		if(list != null){
			if((bool)topRenderer_){
				topRenderer_.sprite = list[LoseSpriteName + "_0"];
			}
			if((bool)inRenderer_){
				inRenderer_.sprite = list[LoseSpriteName + "_1"];
			}
			if((bool)bottomRenderer_){
				bottomRenderer_.sprite = list[LoseSpriteName + "_2"];
			}
		}

    }

	/// <summary>
	/// ロード：エスケープ
	/// </summary>
	private IEnumerator _Load_noticeEscape(SpriteAsset _spriteAsset)
	{
		// Same sequence as the Lose loader, using the escape sheet.
		yield return 0;

		// マルチスプライト読み込み開始
		_spriteAsset.ReadMultipleSprite(escapeSpriteName);


		yield return 0;



		// 背景
		Dictionary<string, Sprite> list = _spriteAsset.GetMultipleSprite(escapeSpriteName);
		if(list != null){
			if((bool)topRenderer_){
				topRenderer_.sprite = list[escapeSpriteName + "_0"];
			}
			if((bool)inRenderer_){
				inRenderer_.sprite = list[escapeSpriteName + "_1"];
			}
			if((bool)bottomRenderer_){
				bottomRenderer_.sprite = list[escapeSpriteName + "_2"];
			}
		}

    }

	/// <summary>
	/// ロード：タイムアップ
	/// </summary>
	private IEnumerator _Load_noticeTimeup(SpriteAsset _spriteAsset)
	{
		// Same sequence as the Lose loader, using the time-over sheet.
		yield return 0;

		// マルチスプライト読み込み開始
		_spriteAsset.ReadMultipleSprite(timeoverSpriteName);


		yield return 0;



		// 背景
		Dictionary<string, Sprite> list = _spriteAsset.GetMultipleSprite(timeoverSpriteName);
		if(list != null){
			if((bool)topRenderer_){
				topRenderer_.sprite = list[timeoverSpriteName + "_0"];
			}
			if((bool)inRenderer_){
				inRenderer_.sprite = list[timeoverSpriteName + "_1"];
			}
			if((bool)bottomRenderer_){
				bottomRenderer_.sprite = list[timeoverSpriteName + "_2"];
			}
		}

    }


	/// <summary>
	/// スタート
	/// </summary>
	protected override void _Start() 
	{
		// 非表示にしておく（起動時に見えてしまうため）
		SetVisible(false);
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	protected override void _Update()
	{
		// Begin runs for one frame. It zeroes both counters, shows the renderers, makes the text
		// transparent at its start position, and switches to Open. The banner layout it sets from
		// counter_ is overwritten below by rateCounter_, which is now 0.
		switch (state_) 
		{
		case State.Begin:
			rateCounter_ = 0;
			alphaCounter_ = 0;
			SetVisible(true);
			if((bool)inRenderer_){
				Vector3 scale = inRenderer_.transform.localScale;
				scale.y = counter_;
				inRenderer_.transform.localScale = scale;
			}
			if((bool)topRenderer_){
				Vector3 pos = topRenderer_.transform.localPosition;
				pos.y = 0.24f * counter_;
				topRenderer_.transform.localPosition = pos;
			}
			if((bool)bottomRenderer_){
				Vector3 pos = bottomRenderer_.transform.localPosition;
				pos.y = -0.24f * counter_;
				bottomRenderer_.transform.localPosition = pos;
			}
			if(textImageRenderer_ && transform_from_ != null){
				SetColor(ref textImageRenderer_, 0);
				textImageRenderer_.transform.localPosition = transform_from_.localPosition;

			}

			state_ = State.Open;

            if (sceneType_ == Scene.Hunt)
            {
                // The sound only plays in the Hunt scene, and only for Escape and Timeup.
                if (noticeType_ != NoticeType.Lose)
                {
                    Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.HuntSE(SoundResource.SE_HUNT_TYPE.LOSE), 1.0f);
                }
            }

            break;

		case State.Open:
			// At 5 per second the banner opens in about 0.2 s. At 60 fps that is about 0.083 per
			// frame, so it takes roughly 12 frames.
			rateCounter_ += Time.deltaTime * 5.0f;
			if(1.0f < rateCounter_){
				rateCounter_ = 1.0f;
				// counter_ is reused as the View timer, so it must restart from 0 here.
				counter_ = 0.0f;
				state_ = State.View;

				Open();
			}

			// The text fades in twice as fast as the banner opens, reaching full opacity after
			// about 0.1 s.
			alphaCounter_ += Time.deltaTime * 10.0f;
			if(1.0f < alphaCounter_){
				alphaCounter_ = 1.0f;
			}

			if(textImageRenderer_ && transform_from_ != null && transform_to_ !=null){
				// Timeup grows the text from the start scale to the end scale, while the other
				// types slide it between positions.
				if(noticeType_ == NoticeType.Timeup)
                {
					Vector3 pos = Vector3.Lerp(transform_from_.localScale, transform_to_.localScale, rateCounter_);
					textImageRenderer_.transform.localScale = pos;
				}
				else
                {
					Vector3 pos = Vector3.Lerp(transform_from_.localPosition, transform_to_.localPosition, rateCounter_);
					textImageRenderer_.transform.localPosition = pos;
				}


			}

			break;

		case State.View:
			// リザルトは出しっぱなしに
			if(noticeType_ == NoticeType.Lose || noticeType_ == NoticeType.Timeup)
            {
				counter_ += Time.deltaTime;
				if(1.0f < counter_ )
				{
					Close();
				}
			}

			break;

		case State.Close:
			// The banner collapses in about 0.2 s, then hides everything and reaches Finish.
			rateCounter_ -= Time.deltaTime * 5.0f;
			if(rateCounter_ < 0){
				rateCounter_ = 0;
				SetVisible(false);	
				state_ = State.Finish;
			}


			// At 15 per second the text fades out in about 0.067 s, before the banner has closed.
			alphaCounter_ -= Time.deltaTime * 15.0f;
			if(alphaCounter_ < 0){
				alphaCounter_ = 0;
			}

			break;
		}


		// This runs in every state, Finish included. For example, rateCounter_ 0.5 gives the
		// middle a y scale of 0.5, the top y 0.12 and the bottom y -0.12, so the edges follow the
		// middle's height.
		if((bool)inRenderer_){
			Vector3 scale = inRenderer_.transform.localScale;
			scale.y = rateCounter_;
			inRenderer_.transform.localScale = scale;
		}
		if((bool)topRenderer_){
			Vector3 pos = topRenderer_.transform.localPosition;
			pos.y = 0.24f * rateCounter_;
			topRenderer_.transform.localPosition = pos;
		}
		if((bool)bottomRenderer_){
			Vector3 pos = bottomRenderer_.transform.localPosition;
			pos.y = -0.24f * rateCounter_;
			bottomRenderer_.transform.localPosition = pos;
		}


		// 文字
		if(textImageRenderer_){
			// Text alpha is reapplied every frame from alphaCounter_.
			SetColor(ref textImageRenderer_, alphaCounter_);
		}
	}

	/// <summary>
	/// 終了
	/// </summary>
	protected override void _Finish() 
	{
	}

	/// <summary>
	/// 再生
	/// </summary>
	protected override void _Play() 
	{
	}

	/// <summary>
	/// 表示、非表示
	/// </summary>
	protected override void _SetVisible(bool _visible) 
	{
		// Each renderer is toggled only if it is assigned, so missing parts are skipped.
		if(topRenderer_){
			topRenderer_.enabled = _visible;
		}
		if(inRenderer_){
			inRenderer_.enabled = _visible;
		}
		if(bottomRenderer_){
			bottomRenderer_.enabled = _visible;
		}
		if(textImageRenderer_){
			textImageRenderer_.enabled = _visible;
		}
	}
}
