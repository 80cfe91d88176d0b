/*
 * Plays a dice-gamble notice effect. _Load fetches the background and dice sprite arrays one after
 * the other. _Update then runs a two-level state machine: it flips the background through three
 * frames, cycles three dice faces and slides the dice along an arced path. The base state_ walks
 * Begin, Open, View, Close and Finish, and animState_ inside View walks Idle, Open, Wait, DiceMove
 * and End. Wait holds until RequestShakeThePlay moves it on, so the dice keep spinning in place
 * until that call. Every frame ends by pushing the current indices and move rate to the renderers.
 */
using UnityEngine;
using System.Collections;

public class CmpGambleDice : CmpNoticeEffectBase {
	public SpriteRenderer backgroundRenderer_;
	public SpriteRenderer[] diceRendererList_;
	public Transform[] diceFromList_;
	public Transform[] diceToList_;

	/// <summary>
	/// Slide progress from 0 to 1, derived from moveCounter_ (elapsed seconds) divided by the 0.4 s
	/// slide length.
	/// </summary>
	float moveRate_;
	float moveCounter_;
	
	Sprite[] backSpriteList_;
	Sprite[] diceSpriteList_;

	int backIndex_;
	float backAnimCounter_;


	/// <summary>
	/// Current face of each die, each kept in 0..2 by the mod-3 wrap in _Update; it is sized to
	/// three in _Start.
	/// </summary>
	int[] diceIndex_;
	float diceAnimCounter_;

	AnimState animState_;

	/// <summary>
	/// Starting face offsets, so the three dice never show the same face at once: at time zero they
	/// show faces 0, 2 and 1.
	/// </summary>
	static readonly int[] DiceIndexBase = { 0, 2, 1 };

	enum AnimState
	{
		Idle,
		Open,
		Wait,
		DiceMove,
		End,
	}

    protected override void _OnDestroy()
	{
		// Drops the renderer and transform references and empties the sprite arrays' entries.
		backgroundRenderer_ = null;
		if(diceRendererList_ != null)
		{
			for(int i = 0; i < diceRendererList_.Length; i++)
			{
				diceRendererList_[i] = null;
			}
			diceRendererList_ = null;
		}

		if(diceFromList_ != null)
		{
			for(int i = 0; i < diceFromList_.Length; i++)
			{
				diceFromList_[i] = null;
			}
			diceFromList_ = null;
		}

		if(diceToList_ != null)
		{
			for(int i = 0; i < diceToList_.Length; i++)
			{
				diceToList_[i] = null;
			}
			diceToList_ = null;
		}

		if(backSpriteList_ != null)
		{
			for(int i = 0; i < backSpriteList_.Length; i++)
			{
				backSpriteList_[i] = null;
			}
		}

		if(diceSpriteList_ != null)
		{
			for(int i = 0; i < diceSpriteList_.Length; i++)
			{
				diceSpriteList_[i] = null;
			}
		}
	}

    public IEnumerator LoadAsset()
    {
        // Runs _Load with no sprite asset and the Hunt scene, and finishes once both sprite arrays
        // have arrived.
        yield return StartCoroutine(_Load(null, Scene.Hunt));
    }

	protected override IEnumerator _Load(SpriteAsset _spriteAsset, CmpNoticeEffectBase.Scene _scene = default(CmpNoticeEffectBase.Scene))
	{
		yield return 0;

		GambleDiceAsset asset = null;
		GambleDiceAsset.Load(_data =>
		{
			asset = _data;
		});

		// Polls every frame until the load callback delivers the asset; the background and dice
		// reads that follow poll the same way, and asset.Clear runs only after both arrays are
		// filled.
		while(asset == null)
		{
			yield return 0;
		}

		StartCoroutine(asset.ReadBackground(_data =>
		{
			backSpriteList_ = _data;
			TraceLogUtility.Log("OK1");
		}));

		TraceLogUtility.Log("OK2");

		while(backSpriteList_ == null)
		{
			yield return 0;
		}

		StartCoroutine(asset.ReadDice(_data =>
		{
			diceSpriteList_ = _data;
			TraceLogUtility.Log("OK3");
		}));

		while(diceSpriteList_ == null)
		{
			yield return 0;
		}

		asset.Clear();
	}

	protected override void _Start()
	{
		AnimVisible(false);

		diceIndex_ = new int[3];
	}

	void Test()
	{
		StartCoroutine(_Test());
	}

	IEnumerator _Test()
	{
		yield return 0;
		yield return StartCoroutine(Load(null));
		yield return 0;
		StartCoroutine(_DebugPlay());
	}

	protected override void _Update()
	{
		switch(state_)
		{
			case State.Begin:
				{
					// Resets every index so a replay starts from the first background frame with
					// the dice at their start position.
					moveRate_ = 0.0f;

					backIndex_ = 0;
					for(int i = 0; i < diceIndex_.Length; i++)
					{
						diceIndex_[i] = 0;
					}

					animState_ = AnimState.Idle;

					state_ = State.Open;
				}
				break;
			case State.Open:
				{
					AnimVisible(true);
					// The dice start dimmed to 0.1 brightness until RequestShakeThePlay lights
					// them.
					DiceColor(false);
					state_ = State.View;
				}
				break;
			case State.View:
				{
					switch(animState_)
					{
						case AnimState.Idle:
							{
								backAnimCounter_ = 0.0f;
								diceAnimCounter_ = 0.0f;
								moveCounter_ = 0.0f;

								animState_ = AnimState.Open;
							}
							break;
						case AnimState.Open:
							{
								backAnimCounter_ += Time.deltaTime;
								// The background opens in just over 0.18 s. Its frame is
								// floor(counter / 0.06) capped at 2, so 0.05 s shows frame 0, 0.07
								// s frame 1 and 0.13 s frame 2.
								if(0.18f < backAnimCounter_)
								{
									animState_ = AnimState.Wait;

									// Schedules the base Open after one frame plus 0.5 s. The Wait
									// case itself does nothing; here only RequestShakeThePlay
									// moves it on.
									StartCoroutine(RequestAnimWait());
								}

								backIndex_ = Mathf.FloorToInt(backAnimCounter_ / 0.06f);
								if(backIndex_ > 2)
								{
									backIndex_ = 2;
								}
							}
							break;
						case AnimState.Wait:
							{

							}
							break;
						case AnimState.DiceMove:
							{
								moveCounter_ += Time.deltaTime;
								// The slide lasts 0.4 s, so after 0.2 s moveRate_ is 0.5. Once it
								// passes 1, it is clamped and the state moves to End.
								moveRate_ = moveCounter_ / 0.4f;
								if(1.0f < moveRate_)
								{
									moveRate_ = 1.0f;
									animState_ = AnimState.End;
								}
							}
							break;
						case AnimState.End:
							{
								// counter_ is reused by Close to hold the final pose for 0.5 s
								// before Finish.
								counter_ = 0.0f;
								state_ = State.Close;
							}
							break;
					}

					// Faces spin only during Wait and DiceMove and freeze at End. Each die
					// advances one face per 0.06 s from its DiceIndexBase offset, wrapped mod 3.
					// At 0.07 s the offsets 0, 2 and 1 plus 1.17 give faces 1, 0 and 2.
					if(animState_ == AnimState.Wait ||
						animState_ == AnimState.DiceMove)
					{
						diceAnimCounter_ += Time.deltaTime;
						for(int i = 0; i < diceIndex_.Length; i++)
						{
							var offset = DiceIndexBase[i] + (diceAnimCounter_ / 0.06f);
							diceIndex_[i] = Mathf.FloorToInt(offset % diceIndex_.Length);
						}
					}
				}
				break;
			case State.Close:
				{
					counter_ += Time.deltaTime;
					if(0.5f < counter_)
					{
						state_ = State.Finish;
					}
				}
				break;
			case State.Finish:
				{
				}
				break;
		}

		// Sprites are applied every frame in every state. backIndex_ reaches 2, so the background
		// array needs three entries, and diceRendererList_ must be at least as long as
		// diceSpriteList_.
		if(backSpriteList_ != null)
		{
			backgroundRenderer_.sprite = backSpriteList_[backIndex_];
		}

		if(diceSpriteList_ != null)
		{
			for(int i = 0; i < diceSpriteList_.Length; i++)
			{
				diceRendererList_[i].sprite = diceSpriteList_[diceIndex_[i]];
			}
		}

		// Runs every frame, so the dice sit at their start position while moveRate_ is still 0.
		TransformDice(moveRate_);
	}


	IEnumerator RequestAnimWait()
	{
		yield return 0;

		yield return new WaitForSeconds(0.5f);
		
		Open();
	}

	/// <summary>
	/// Places each die between its from and to local positions. X and z are interpolated linearly
	/// by _rate. Y becomes to.y plus the span (from.y + 2 - to.y) scaled by MySin of an angle that
	/// falls from 140 to 0 as _rate goes from 0 to 1. The lists are read in parallel by index, so
	/// the from and to lists must be at least as long as the renderer list.
	/// </summary>
	void TransformDice(float _rate)
	{
		if(_rate < 0.0f)
		{
			_rate = 0.0f;
		}
		else if(_rate > 1.0f)
		{
			_rate = 1.0f;
		}

		var basePlus = 140.0f - 140.0f * _rate;
		var sinY = CommonUtility.MySin(CommonUtility.Ragian(basePlus));


		var count = diceRendererList_.Length;
		for(int i = 0; i < count; i++)
		{
			var renderer = diceRendererList_[i];
			var from = diceFromList_[i];
			var to = diceToList_[i];
			Vector3 pos = Vector3.zero;
			pos = Vector3.Lerp(from.localPosition, to.localPosition, _rate);

			var height = from.localPosition.y + 2.0f - to.localPosition.y;
			pos.y = to.localPosition.y + height * sinY;

			renderer.transform.localPosition = pos;
		}
	}

	void DiceColor(bool _on)
	{
		var count = diceRendererList_.Length;
		for(int i = 0; i < count; i++)
		{
			var renderer = diceRendererList_[i];
			// Only red, green and blue change; alpha keeps the renderer's current value.
			var color = renderer.color;
			var value = _on ? 1.0f : 0.1f;
			color.r = value;
			color.g = value;
			color.b = value;

			renderer.color = color;
		}
	}

	protected override void _Play()
	{
		TraceLogUtility.Log("_Play");
	}

	public void RequestShakeThePlay()
	{
		DiceColor(true);

		// The colour and sound apply on every call, but the slide starts only when the dice are in
		// Wait; in any other state animState_ is left as it is.
		if(animState_ == AnimState.Wait)
		{
			animState_ = AnimState.DiceMove;
		}
        var se = SoundResource.SE_HUNT_RESULT_TYPE.GAMBLE_DICE;
        Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.HuntResultSE(se), 1.0f);
	}

	protected override void _SetVisible(bool _visible)
	{
		
	}



	void AnimVisible(bool _visible)
	{
		// The null checks let this run before the fields are assigned or after _OnDestroy has
		// cleared them.
		if(backgroundRenderer_ != null)
		{
			backgroundRenderer_.enabled = _visible;
		}

		if(diceRendererList_ != null)
		{
			for(int i = 0; i < diceRendererList_.Length; i++)
			{
				diceRendererList_[i].enabled = _visible;
			}
		}
	}

	protected override void _Finish()
	{
		AnimVisible(false);
    }
}
