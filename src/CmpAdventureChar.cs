/*
 * Moves one of two character slots on and off the screen and fades, jumps or shakes it.
 * SetCharacter loads the body and face sprites, chooses a movement and sets its start state.
 * Update then runs the timed movement each frame and, when it ends, returns to Keep and calls
 * cmpMain_.NextExe. Horizontal placement is characterNormalPos_.x plus the offset
 * characterPlusPos_.x: an offset of 0 is on screen, and screenHalfSize_ + characterNormalPos_.x is
 * off screen. Pattern values above 8 go to CmpAdventureEmotion instead.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * キャラクターを操作するクラス
 */
public class CmpAdventureChar : MonoBehaviour
{
	//キャラクターの動作
	public enum CHAREXEPAT
	{
		/// <summary>
		/// Update animates values 3 to 8; SetCharacter applies In and Out at once.
		/// </summary>
		Keep =0,
		In,
		Out,
		SlideIn,
		FadeIn,
		SlideOut,
		FadeOut,
		Jamp,
		Shake
	};
	
	//キャラクターを識別する為に使う
	public enum CHARTYPE
	{
		charA,
		charB
	}
	
	//表情
	public enum FACE
	{
		None,
		Happy,
		Sad
	};
	
	//キャラクターの動作用
	private CHAREXEPAT characterMovePat_;							//!< キャラクターの動作
	/// <summary>
	/// Offset added to characterNormalPos_.x; 0 places the character at its home position.
	/// </summary>
	private Vector2 characterPlusPos_;								//!< 加算されるキャラクター座標
	private CHARTYPE myCharType_;									//!< キャラクターの種類
	
	//プロパティから取得されるグローバル変数
	private Vector2 characterNormalPos_;							//!< キャラクターの座標
	
	//キャラクターの動作の時間用
	private int shakeNowExe_;										//!< 現在の実行順
	private float actionStartTime_;									//!< アクションスタート時間
	private float second_;											//!< 時間

	//キャラクターの画像を入れる用
	public UI2DSprite sprite_face_;									//!< キャラクターの顔の画像
	public UI2DSprite now2DSprite_;									//!< キャラクターのベースの画像

	public Rigidbody2D rigidbody2D_;								//!< キャラクターの物理的な替わり(今のうちはジャンプのみ実装)
	public CmpAdventureEmotion cmpEmotion_;							//!< キャラクターの顔

	private CmpAdventureMain cmpMain_;								//!< メインのメソッド

	//アニメーションに変えた時の画面外に出る数値
	private float screenHalfSize_ = 360;							//!< スクリーン幅の半分
	
	//揺れ
	private int numShake_ = 1;										//!< 揺れる回数
	private float shakeDistance_ = 25; 											//!< 揺れる大きさ(ｘ座標のみ)
	private float shakeSpeed_ = 0.1f;									//!< 揺れる速さ
	
	private readonly string charPath_ = "Image/Sprite/AdventureParts/Character/";
	
	//=================================
	//コール　等

	/** 開始 */
	void Start ()
	{
		characterMovePat_ 		= CHAREXEPAT.Keep;							//!< 動作
		characterPlusPos_		= new Vector2(0,0);							//!< 加算される座標

		// Any object not named CharA is treated as charB.
		myCharType_				= (CHARTYPE)(name=="CharA" ? 0 : 1);		//!< キャラクタータイプ(A か B 二つしか無い)

		// charA gets -360 and charB gets 360, so each slot leaves the screen toward its own side.
		screenHalfSize_			*= (myCharType_ == CHARTYPE.charA ? -1 : 1);	 //!< 画面半分の大きさに分かれて居て-のエリアは右端,- は左端
		//座標のセット
		characterNormalPos_		= new Vector2(
		                                      transform.localPosition.x,
		                                      transform.localPosition.y);

		Vector3 pos = transform.localPosition;

		// Start off screen. For charA at x -300 the offset is -360 + -300 = -660, so x becomes
		// -960.
		characterPlusPos_.x = screenHalfSize_ + characterNormalPos_.x;
		pos.x = characterNormalPos_.x + characterPlusPos_.x;

		transform.localPosition = pos;

		shakeNowExe_	= 0;												//!< 現在の実行順

	}
	
	/** 毎フレーム更新 */
	void Update ()
	{
		// Keep, In and Out need no per-frame work.
		if(characterMovePat_ >= CHAREXEPAT.SlideIn)
		{
			switch(characterMovePat_ )
			{
				case CHAREXEPAT.SlideIn:
					ExePosition(screenHalfSize_+characterNormalPos_.x, 0);
					break;

				case CHAREXEPAT.FadeIn:
					ExeAlpha(0,1);
					break;

				case CHAREXEPAT.SlideOut:
					ExePosition(0,screenHalfSize_+characterNormalPos_.x);
					break;

				case CHAREXEPAT.FadeOut:
					ExeAlpha(1,0);
					break;

				case CHAREXEPAT.Jamp:
					// The jump ends once gravity brings the character below its home height: it
					// snaps back, freezes vertical movement and lets the script continue.
					if(transform.localPosition.y < characterNormalPos_.y)
					{
						transform.localPosition =  new Vector3(transform.localPosition.x, characterNormalPos_.y , 0);

						rigidbody2D_.constraints = RigidbodyConstraints2D.FreezePositionY;
						characterMovePat_ = CHAREXEPAT.Keep;
						cmpMain_.NextExe();   
					}
					break;

				case CHAREXEPAT.Shake:
					// Same leg pattern as the background shake, but on x only. With distance 25
					// and numShake_ 1: 0 to -25 in 0.05 s, -25 to 25 in 0.1 s, then 25 back to 0
					// in 0.05 s.
					if(0 == shakeNowExe_)
					{
						ExeShake(0 , -shakeDistance_ , shakeSpeed_/2 );
					}
					else if (shakeNowExe_ >= numShake_+1)
					{
						
						if(ExeShake((numShake_%2==0||numShake_==0) ? -shakeDistance_ : shakeDistance_ , 0 , shakeSpeed_/2))
						{
							characterMovePat_ = CHAREXEPAT.Keep; 
							cmpMain_.NextExe();
							// The leg counter is cleared here because SetCharacter does not reset
							// it.
							shakeNowExe_ = 0;

						}

					}
					else if(shakeNowExe_ % 2 == 0)
					{
						ExeShake(shakeDistance_ , -shakeDistance_ , shakeSpeed_);
					}
					else
					{
						ExeShake(-shakeDistance_ , shakeDistance_ , shakeSpeed_);
					}

					break;
			}
		}
	}

	/// <summary>
	/// Runs one shake leg on the x offset. It returns true on the frame it completes, after
	/// snapping to _endPos and advancing shakeNowExe_.
	/// </summary>
	private bool ExeShake(float _startPos , float _endPos , float _second)
	{
		bool flg = false;

		characterPlusPos_.x =  Mathf.Lerp(_startPos , _endPos , actionStartTime_/ _second);

		actionStartTime_ += Time.deltaTime;
		
		if(actionStartTime_ >=  _second)
		{
			characterPlusPos_.x = _endPos ;
			shakeNowExe_++;
			actionStartTime_ = 0.0f;

			flg = true;
		}
		
		Vector3 pos = transform.localPosition;
		
		pos.x = characterNormalPos_.x + characterPlusPos_.x;
		transform.localPosition = pos;

		return flg;
	}
	//=================================

	/** キャラクターのスライド */
	void ExePosition(float _startPos , float _endPos)
	{
		// Lerps the offset over second_, then snaps to _endPos, returns to Keep and continues the
		// script.
		characterPlusPos_.x =  Mathf.Lerp(_startPos , _endPos , actionStartTime_/second_);

		actionStartTime_ += Time.deltaTime;

		if(actionStartTime_ >= second_)
		{
			characterPlusPos_.x = _endPos ;
			
			characterMovePat_ = CHAREXEPAT.Keep; 
			cmpMain_.NextExe();  
			actionStartTime_ = 0.0f;
		}

		Vector3 pos = transform.localPosition;

		pos.x = characterNormalPos_.x + characterPlusPos_.x;
		transform.localPosition = pos;
	}

	/** キャラクターのフェード */
	void ExeAlpha(float _startAlpha , float _endAlpha)
	{
		// The tint is forced to white so that only alpha changes; the position is also rewritten
		// each frame.
		now2DSprite_.color = new Color(1,1,1,Mathf.Lerp(_startAlpha , _endAlpha , actionStartTime_/second_));
		
		actionStartTime_ += Time.deltaTime;
		
		if(actionStartTime_ >= second_)
		{
			now2DSprite_.color = new Color(1,1,1,_endAlpha);
			characterMovePat_ = CHAREXEPAT.Keep;

			cmpMain_.NextExe();   
			actionStartTime_ = 0.0f;
		}

		Vector3 pos = transform.localPosition;

		pos.x = characterNormalPos_.x + characterPlusPos_.x;
		transform.localPosition = pos;
	}

	/** キャラクターをセットする */
	public void SetCharacter(string _charName ,int _charPat, int _faceIndex , float _exeTime){
		// Values above 8 only change the emotion (9 is passed as 1) and leave the movement and
		// images untouched.
		if (_charPat > 8)
		{
			cmpEmotion_.SetEmotion(_charPat - 8);
		}
		else
		{
			// Clears any emotion before a new movement.
			cmpEmotion_.CleanScreen();

			characterMovePat_ = (CHAREXEPAT)_charPat;
			SetCharImage(_charName , _faceIndex);
			
			switch(characterMovePat_)
			{
				// In and Out move straight on screen or off screen and continue the script within
				// this call.
				case CHAREXEPAT.In:
				case CHAREXEPAT.Out:
					now2DSprite_.color = new Color(1,1,1,1);

					Vector3 pos = transform.localPosition;

					if(characterMovePat_ == CHAREXEPAT.In)
					{
						characterPlusPos_.x = 0;
					}
					if(characterMovePat_ == CHAREXEPAT.Out)
					{
						characterPlusPos_.x = screenHalfSize_+characterNormalPos_.x;
					}


					pos.x = characterNormalPos_.x + characterPlusPos_.x;

					transform.localPosition = pos;

					cmpMain_.NextExe();   
					break;
				case CHAREXEPAT.SlideIn:
				case CHAREXEPAT.SlideOut:	//スライド
					now2DSprite_.color = new Color(1,1,1,1);

					// SlideIn starts off screen and SlideOut starts on screen, opposite to where
					// Update moves them.
					characterPlusPos_.x = characterMovePat_ == CHAREXEPAT.SlideIn ? screenHalfSize_+characterNormalPos_.x : 0;	   

					break;

				case CHAREXEPAT.FadeIn:
				case CHAREXEPAT.FadeOut:		//フェード
					characterPlusPos_.x = 0;
					now2DSprite_.color = new Color(1,1,1,characterMovePat_ == CHAREXEPAT.FadeIn ? 0:1);


					break;

				case CHAREXEPAT.Jamp:		//ジャンプ(ｙ軸のみ)

					now2DSprite_.color = new Color(1,1,1,1);

					// A fixed upward force; Update ends the jump when the character falls back
					// below characterNormalPos_.y.
					rigidbody2D_.AddForce(Vector2.up * 600.0f);

					rigidbody2D_.constraints = RigidbodyConstraints2D.None;
					break;
				case CHAREXEPAT.Shake:
					now2DSprite_.color = new Color(1,1,1,1);
					characterPlusPos_.x = 0;
					break;
				// Keep, and any value Update does not handle, continue the script at once.
				default:
					cmpMain_.NextExe();   
					break;
			}

			// The timer is reset after the switch, so Update starts each movement from zero with
			// the new duration.
			actionStartTime_ 	= 0;					//!< アクションスタート時間
			second_				= _exeTime;				//!< 動作ビューの時間
		}
	}
	//キャラクターをセットする
	void SetCharImage(string _charName, int _faceIndex)
	{
		// Stage height used to place the body sprite vertically.
		Vector2 stageSize = new Vector2(1280f , 720f);

		now2DSprite_.sprite2D = cmpMain_.GetUnitSprite(_charName);
		sprite_face_.sprite2D = cmpMain_.GetUnitFaceSprite(_charName,_faceIndex);

		now2DSprite_.MakePixelPerfect();
		sprite_face_.MakePixelPerfect();

		Vector2 charPos = now2DSprite_.transform.localPosition;
		//図の大きさがゲーム画面外だったら図の位置をゲーム画面内にする処理
		if(now2DSprite_.localSize.y > stageSize.y)
		{
			// For a tall sprite of height 900, y = 450 - 360 = 90; for a shorter sprite of height
			// 600, the else branch gives y = 360 - 300 = 60. The result also becomes the jump's
			// landing height.
			charPos.y = now2DSprite_.localSize.y/2 - stageSize.y/2;
		}
		else
		{
			charPos.y = stageSize.y/2 - now2DSprite_.localSize.y/2;
		}

		now2DSprite_.transform.localPosition =  charPos;

		//基本座標を下にを多めに
		characterNormalPos_.y = charPos.y;

		//顔の位置を取得する
		Dictionary<string,MasterScenarioFace> faceDic = MasterScenarioFace.Load();
		
		Vector2 faceAjustPos  = new Vector2(0,0);
		// Characters without a face entry keep a face offset of (0,0).
		if(faceDic.ContainsKey(_charName))
		{
			Vector2 getFacePoint = new Vector2(faceDic[_charName].faceX_, faceDic[_charName].faceY_);
			faceAjustPos = getFacePoint;
		}
		
		//キャラチップ中心点を求める
		Vector2 chipPos = new Vector2(-now2DSprite_.width/2,now2DSprite_.height/2);
		//それをBGの基準点分ずらして現在の座標を出す
		chipPos.x += faceAjustPos.x;
		// The face position is (-width/2 + faceX, height/2 - faceY); a 400 by 800 sprite with face
		// (150, 120) gives (-50, 280).
		chipPos.y -= faceAjustPos.y;
		
		//キャラクター顔表示
		sprite_face_.transform.localPosition = chipPos;

	}

	/** 画面をキレイにする */
	public void CleanScreen(){
		// Restores full opacity, moves the character off screen and clears any emotion.
		now2DSprite_.color = new Color(1,1,1,1);	//画像を引いて明るくする
		
		Vector3 pos = transform.localPosition;
		
		characterPlusPos_.x = screenHalfSize_ + characterNormalPos_.x;
		pos.x = characterNormalPos_.x + characterPlusPos_.x;
		
		transform.localPosition = pos; 
		
		cmpEmotion_.CleanScreen();
	}

	//=================
	//コールバック ここから
	public void mainPath(CmpAdventureMain _cmpMain)
	{
		// Must be called before SetCharacter; it also passes the main component on to the emotion
		// display.
		cmpMain_ = _cmpMain;
		cmpEmotion_.mainPath(cmpMain_);
	}
	//コールバック ここまで
	//=================
}
