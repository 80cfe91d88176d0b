/*
 * Drives a full-screen filter sprite's alpha through a small per-frame state machine and also
 * shows or hides loading and connection indicators. StartFade records the direction and sets
 * Start; the next Update sets the opening alpha, Fade then steps alpha each frame until it reaches
 * its limit, End fires the matching finish delegate, and the state returns to Idle.
 * SetImmediateFade skips the animation and lands on the final alpha at once. The filter color is
 * cached in Awake and only its alpha is rewritten afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/**
 * @class CmpFadeManager
 * @brief 画面フィルター
 */
public class CmpFadeManager : MonoBehaviour
{
	// -----------------------------------
	// Property
	// -----------------------------------
	public FadeManager.Type type_ { get; private set; }	// フィルタータイプ
	public State state_ { get; private set; }			// ステート

	/** ステート */
	public enum State
	{
		Idle = 0,
		Start,
		Fade,
		End,
	}

	// -----------------------------------
	// Delegate
	// -----------------------------------
	public delegate void OnFadeInFinish();
	public delegate void OnFadeOutFinish();
	
	// -----------------------------------
	// Public Function
	// -----------------------------------
	/**
	 * @brief オブジェクトを生成
	 */
	public static CmpFadeManager CreateObject()
	{
		// The prefab must carry this component on its root object; otherwise GetComponent returns
		// null and so does this method.
		var objPrefab = Resources.Load<GameObject>("Prefabs/FadeManager");
		GameObject unityObject = (GameObject)Instantiate(objPrefab);
		CmpFadeManager fade = unityObject.GetComponent<CmpFadeManager>();
		
		// return
		return fade;
	}

	/**
	 * @brief デストローイ
	 */
	private void OnDestroy()
	{
		cmpScreenConnect_ = null;
		filiterRenderer_ = null;
		cmpScreenLoading_ = null;
		fadeInFinishDelegate_ = null;
		fadeOutFinishDelegate_ = null;
	}

	/**
	 * @brief スタート
	 */
	private void Awake()
	{
		// Setting
		if(!filiterRenderer_)
		{
			// References assigned in the inspector are kept, and only missing ones are searched
			// for among this object and its children. cmpScreenConnect_ has no such lookup, so
			// StartConnect and EndConnect act only when it is assigned.
			filiterRenderer_ = transform.GetComponentInChildren<SpriteRenderer>();
		}
		if(!cmpScreenLoading_)
		{
			cmpScreenLoading_ = transform.GetComponentInChildren<CmpScreenLoading>();
		}
		
		color_ = filiterRenderer_.color;
		
		// The filter starts fully transparent until a fade is requested.
		currentAlpha_ = 0.0f;
		
		SetAlphaUpdate();
	}
	private void Start()
	{
		// ローディングサークル非表示
		if(cmpScreenLoading_)
		{
			// Passing true hides the loading circle at once instead of animating it.
			cmpScreenLoading_.Invisible(true);
		}
	}

	/**
	 * @brief 更新処理
	 */
	private void Update()
	{
		switch(state_)
		{
		case State.Idle:	break;
		case State.Start:	UpdateStart();	break;
		case State.Fade:	UpdateFade();	break;
		case State.End:		UpdateEnd();	break;
		}
	}

	/**
	 * @brief アルファ値の更新
	 */
	public void SetAlphaUpdate()
	{
		color_.a = currentAlpha_;
		filiterRenderer_.color = color_;
	}
	
	public void StartFade(FadeManager.Type _type)
	{
		type_ = _type;

		// Nothing changes visually this frame; UpdateStart sets the opening alpha on the next
		// Update.
		state_ = State.Start;
	}
	
	public void SetImmediateFade(FadeManager.Type _type)
	{
		type_ = _type;

		// Setting Idle cancels any fade in progress, and no finish delegate is called on this
		// path.
		state_ = State.Idle;
		if(type_ == FadeManager.Type.FadeIn)
		{
			currentAlpha_ = 1.0f;
		}
		else
		{
			currentAlpha_ = 0.0f;
		}
		
		SetAlphaUpdate();
	}
	
	// -----------------------------------
	// Private Function
	// -----------------------------------
	private void UpdateStart()
	{
		// FadeIn runs alpha from 0 up to 1, making the filter opaque; any other type runs from 1
		// down to 0.
		if(type_ == FadeManager.Type.FadeIn)
		{
			currentAlpha_ = 0.0f;
		}
		else
		{
			currentAlpha_ = 1.0f;
		}
		
		state_ = State.Fade;
	}
	
	private void UpdateFade()
	{
		float _fadeDir = 1.0f;
		if(type_ == FadeManager.Type.FadeOut)
		{
			_fadeDir = -1.0f;
		}
		// Unscaled time keeps the fade running while Time.timeScale is 0. With fadeSpeed_ 2, alpha
		// moves 2 per second, so a full fade takes about 0.5 s at any frame rate.
		currentAlpha_ += _fadeDir * (fadeSpeed_ * Time.unscaledDeltaTime);
		
		if(type_ == FadeManager.Type.FadeIn)
		{
			if(1.0f <= currentAlpha_)
			{
				currentAlpha_ = 1.0f;
				// Alpha is clamped at the limit, and the finish delegate runs on the following
				// frame in UpdateEnd.
				state_ = State.End;
			}
		}
		else
		{
			if(currentAlpha_ <= 0.0f)
			{
				currentAlpha_ = 0.0f;
				state_ = State.End;
			}
		}
		
		SetAlphaUpdate();
	}
	
	private void UpdateEnd()
	{
		if(type_ == FadeManager.Type.FadeIn)
		{
			if(null != fadeInFinishDelegate_)
			{
				fadeInFinishDelegate_();
			}
		}
		else
		{
			if(null != fadeOutFinishDelegate_)
			{
				fadeOutFinishDelegate_();
			}
		}
		
		state_ = State.Idle;
	}
	
	/**
	 * @brief 処理中アイコンフィルター設定(表示)
	 */
	public void VisibleLoading(bool _immediate)
	{
		if(cmpScreenLoading_)
		{
			cmpScreenLoading_.Visible(_immediate);
		}
	}
	
	/**
	 * @brief 処理中アイコンフィルター設定(非表示)
	 */
	public void InvisibleLoading(bool _immediate)
	{
		if(cmpScreenLoading_)
		{
			cmpScreenLoading_.Invisible(_immediate);
		}
	}

	/**
	 * @brief 通信コネクト開始
	 */
	public void StartConnect()
	{
		if(cmpScreenConnect_)
		{
			cmpScreenConnect_.SetVisible(true);
		}
	}

	/**
	 * @brief 通信コネクト終了
	 */
	public void EndConnect()
	{
		if(cmpScreenConnect_)
		{
			cmpScreenConnect_.SetVisible(false);
		}
	}

	// -----------------------------------
	// Field
	// -----------------------------------
	public SpriteRenderer filiterRenderer_;	/**< フィルター */
	public CmpScreenLoading cmpScreenLoading_;	/**< 処理中アイコン */
	public CmpScreenConnect cmpScreenConnect_;	/**< 通信接続中アイコン */

	private Color color_;					/**< カラー */
	private float currentAlpha_;			/**< 現在のアルファ値 */
	public float fadeSpeed_;				/**< フェード速度 */

	public OnFadeInFinish fadeInFinishDelegate_;	/**< FadeIn終了後のデリゲート */
	public OnFadeOutFinish fadeOutFinishDelegate_;	/**< FadeOut終了後のデリゲート */
}
/**
 * EOF
 */
