/*
 * Runs a loading screen. The character and text sprites fade in together, then the text sprites
 * hop one at a time, then the dot sprites fade in one at a time. After a one-second pause the
 * hop-and-fade sequence repeats. Visible resets positions, sets the starting alpha and activates
 * the object, and Update then drives the fade and the animation with unscaled time. Invisible sets
 * the sprites' alpha, disables them and deactivates the object at once. The text and dot counters
 * walk srTextList_ and srDotList_ in array order.
 */
using UnityEngine;

public class CmpScreenLoading : MonoBehaviour {
	
	public enum State
	{
		Visible = 0,		// 表示.
		Invisible			// 非表示.
	}
	
	public SpriteRenderer		character_ = null;
	public SpriteRenderer[]		srTextList_ = null;
	public SpriteRenderer[]		srDotList_ = null;

	/// <summary>
	/// At 4 per second, a fade from 0 to 1 takes about 0.25 s.
	/// </summary>
	public static float AlphaSpeed = 4f;	// アルファ加算値

	private bool			isTextAnim_ = false;
	private int				textCountMax_;		// テキスト最大要素数.
	private int				textCount_;			// textカウント.
	private int				dotCountMax_;		// ドット最大要素数.
	private int				dotCount_;			// ドットカウント.
	private float			animCounter_;		// アニメーションカウンタ.
	private float			alphaCounter_;		// アルファカウンタ.
	
	private State			state_;				// 状態.

	/// <summary>
	/// 破棄された時.
	/// </summary>
	private void OnDestroy()
	{
		character_ = null;

		if (srTextList_ != null)
		{
			for (int i = 0; i < srTextList_.Length; ++i)
			{
				srTextList_[i] = null;
			}
			srTextList_ = null;
		}

		if (srDotList_ != null)
		{
			for (int i = 0; i < srDotList_.Length; ++i)
			{
				srDotList_[i] = null;
			}
			srDotList_ = null;
		}
	}

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		state_ = State.Visible;
	}
	
	// Use this for initialization
	private void Start () 
	{
		// The lengths are read once here, so they fix how many elements the animation visits.
		textCountMax_ = srTextList_.Length;
		dotCountMax_ = srDotList_.Length;
	}

	// Update is called once per frame
	private void Update () 
	{
		switch (state_)
		{
			// 表示状態へ.
		case State.Visible:
			// Once alpha passes 1, it is clamped and the counters reset, and the text animation
			// starts. Until then the dots are held at alpha 0.
			if (alphaCounter_ < 1.0f)
			{
				alphaCounter_ += Time.unscaledDeltaTime * AlphaSpeed;	// アルファ加算値変更

				if (1.0f < alphaCounter_)
				{
					alphaCounter_ = 1.0f;
					animCounter_ = 0.0f;
					textCount_ = 0;
					dotCount_ = 0;

					// アニメーション開始.
					isTextAnim_ = true;
				}
				SetAlpha(alphaCounter_);
				SetDotAlpha(0.0f);
			}

			break;

			// 非表示状態へ.
		case State.Invisible:
			// Runs only while the object is active and alpha is above 0.
			if (0.0f < alphaCounter_)
			{
				alphaCounter_ += Time.unscaledDeltaTime * AlphaSpeed;	// アルファ加算値変更
				if (alphaCounter_ < 0.0f)
				{
					alphaCounter_ = 0.0f;

					// アニメーション終了.
					isTextAnim_ = false;
				}
				SetAlpha(alphaCounter_);
				SetDotAlpha(alphaCounter_);
			}

			break;
		}

		if( isTextAnim_ == true )
		{
			if( textCount_ < textCountMax_ )
			{
				// テキストアニメーションカウンタ
				animCounter_ += Time.unscaledDeltaTime * 500f;	// 速度変更　355 -> 500
				if( 180f < animCounter_ )
				{
					animCounter_ = 180f;
				}

				if( srTextList_ != null && textCount_ < srTextList_.Length )
				{
					Vector3 pos = srTextList_[ textCount_ ].transform.localPosition;
					pos.y = 0.2f * CommonUtility.MySin( CommonUtility.Ragian( animCounter_ ) );
					srTextList_[ textCount_ ].transform.localPosition = pos;
				}

				if( animCounter_ == 180 )
				{
					// 次のテキストへ
					textCount_ ++;
					animCounter_ = 0f;
				}
			}
			else if( dotCount_ < dotCountMax_ )
			{
				// ドットアニメーションカウンタ
				animCounter_ += Time.unscaledDeltaTime * 250f;	// 速度変更　355 -> 250
				if( 90f < animCounter_ )
				{
					animCounter_ = 90f;
				}

				if( srDotList_ != null && dotCount_ < srDotList_.Length )
				{
					Color col = srDotList_[ dotCount_ ].color;
					col.a = 1f * CommonUtility.MySin( CommonUtility.Ragian( animCounter_ ) );
					srDotList_[ dotCount_ ].color = col;
				}

				if( animCounter_ == 90 )
				{
					// 次のドットへ
					dotCount_ ++;
					animCounter_ = 0f;
				}
			}
			else
			{
				// After the last dot, the loop waits one second of unscaled time, then hides the
				// dots and restarts from the first text sprite.
				animCounter_ += Time.unscaledDeltaTime;
				if( 1f < animCounter_ )
				{
					// リセット
					animCounter_ = 0f;
					textCount_ = 0;
					dotCount_ = 0;

					SetDotAlpha( 0f );
				}
			}
		}
	}
	
	// ウィンドウを表示.
	public void Visible(bool _immediate)
	{
		isTextAnim_ = false;

		// With _immediate, the counter starts at 1, so the fade branch in Update does nothing.
		alphaCounter_ = _immediate ? 1.0f : 0.0f;

		SetPositionReset();
		SetVisiableAndAlpha(true, alphaCounter_);
		
		state_ = State.Visible;
		gameObject.SetActive(true);
	}
	
	// ウィンドウを非表示.
	public void Invisible(bool _immediate)
	{
		// Invisible hides everything in this call; the object is deactivated immediately.
		alphaCounter_ = _immediate ? 0.0f : 1.0f;

		SetVisiableAndAlpha(false, alphaCounter_);
		
		state_ = State.Invisible;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// テキスト要素の位置をリセットする.
	/// </summary>
	private void SetPositionReset()
	{
		if (srTextList_ != null)
		{
			for (int i = 0; i < srTextList_.Length; ++i)
			{
				SpriteRenderer srText = srTextList_[i];
				if (srText == null)
				{
					continue;
				}

				Vector3 textVec = srText.transform.localPosition;
				textVec.y = 0.0f;
				srText.transform.localPosition = textVec;
			}
		}
	}

	/// <summary>
	/// 表示状態及び、アルファ値をセットする.
	/// </summary>
	/// <param name="_ennable">表示状態.</param>
	/// <param name="_alpha">アルファ値.</param>
	private void SetVisiableAndAlpha(bool _ennable, float _alpha)
	{
		if (character_ != null)
		{
			// Only the character also toggles its GameObject; the text and dot sprites just toggle
			// their renderers.
			SetSpriteAlpha( ref character_, _alpha);
			character_.enabled = _ennable;
			character_.gameObject.SetActive(_ennable);
		}

		if (srTextList_ != null)
		{
			for (int i = 0; i < srTextList_.Length; ++i)
			{
				SpriteRenderer srText = srTextList_[i];
				if (srText == null)
				{
					continue;
				}
				SetSpriteAlpha(ref srText, _alpha);
				srText.enabled = _ennable;
			}
		}

		if (srDotList_ != null)
		{
			for (int i = 0; i < srDotList_.Length; ++i)
			{
				SpriteRenderer srText = srDotList_[i];
				if (srText == null)
				{
					continue;
				}
				SetSpriteAlpha(ref srText, _alpha);
				srText.enabled = _ennable;
			}
		}
	}

	private void SetAlpha(float _alpha)
	{
		if (character_ != null)
		{
			SetSpriteAlpha( ref character_, _alpha);
		}

		if (srTextList_ != null)
		{
			for (int i = 0; i < srTextList_.Length; ++i)
			{
				SpriteRenderer srText = srTextList_[i];
				if (srText == null)
				{
					continue;
				}
				SetSpriteAlpha(ref srText, _alpha);
			}
		}
	}

	/// <summary>
	/// The dots get their own alpha setter because the animation fades them one at a time, apart
	/// from the rest.
	/// </summary>
	private void SetDotAlpha( float _alpha )
	{
		if( srDotList_ != null )
		{
			for (int i = 0; i < srDotList_.Length; ++i)
			{
				SpriteRenderer srText = srDotList_[i];
				if (srText == null)
				{
					continue;
				}
				SetSpriteAlpha(ref srText, _alpha);
			}
		}
	}
	
	/// <summary>
	/// Color is a struct, so the alpha is changed on a copy that is then written back to the
	/// renderer.
	/// </summary>
	private void SetSpriteAlpha(ref SpriteRenderer _sr, float _alpha)
	{
		if (_sr == null)
		{
			return;
		}

		Color col = _sr.color;
		col.a = _alpha;
		_sr.color = col;
	}
}
