/*
 * Drives an ability's charge gauge through a small state machine. ChargeSetup plays the show
 * tween, stores the charge time and enters Charge. The owner then calls Charge each frame to fill
 * the bar; once the time is exceeded, the ability is flagged complete and completeDelegate_ fires.
 * ChargeReset drains the bar to zero in Update before charging resumes. FinishCharge or
 * CancelCharge plays the tween backward and ends the gauge, and when that tween finishes the gauge
 * returns to Setup and is moved off screen.
 */
using UnityEngine;

// アビリティのチャージゲージ
public class CmpAbilityCharge : MonoBehaviour {
	#region 定義
	private enum State {
		Setup,
		Idle,
		Charge,
		Reset,
		Complete,
		End
	}

	public delegate void OnChargeComplete( );
	#endregion

	#region メンバ
	public UISprite chargeBarSprite_;
	public UISprite chargeSprite_;
	public UISprite goSprite_;
	public CmpUITweenControl tweenControl_;
	public CmpUITweenControl tweenControl_complete_;
	private UIWidget barWidget_;
	private Vector3 hidePos_;
	private State state_;
	private float abilityChargeTime_;
	private float resetSpeed_;
	private float maxSize_;
	private float timer_;
	private float barScale_;
	private int currentValue_;
	private bool isCompAnim_;
	private const float SE_INTERVAL = 0.55f;
	private Battle.PlayerAbility abilityData_;
	private float chargeSeTimer_;
	/// <summary>
	/// Starts at -1 so the first frame in Charge always plays the sound, because the computed count
	/// is then 0.
	/// </summary>
	private int chargeSeCount_;
	public OnChargeComplete completeDelegate_;

	#endregion

	#region システム
	private void OnDestroy()
	{
		chargeBarSprite_ = null;
		chargeSprite_ = null;
		goSprite_ = null;
		tweenControl_ = null;
        tweenControl_complete_ = null;
        barWidget_ = null;
        abilityData_ = null;
        completeDelegate_ = null;
	}

	private void Awake()
	{
		if(tweenControl_)
		{
			// The main tween's finish moves Idle to Charge and End back to Setup.
			tweenControl_.finishDelegate_ = new CmpUITweenControl.OnFinished( OnTweenAnimFinish );
        }

		if(tweenControl_complete_)
		{
			tweenControl_complete_.finishDelegate_ = new CmpUITweenControl.OnFinished( OnTweenAnimFinish_complete );
        }
	}

	private void Start()
	{
		if( chargeBarSprite_ )
		{
			barWidget_ = chargeBarSprite_.GetComponent<UIWidget>();
			maxSize_ = (float)barWidget_.width;
		}

		hidePos_ = new Vector3 (800, 0, 0);
		state_ = State.Setup;
	}

	private void Update()
	{
		switch( state_ )
		{
			case State.Setup:
				SetHide();
				state_ = State.Idle;
				break;
			case State.Idle:
				break;
			case State.Charge:
				{
					// ジージー音を増減させるために時を計る
					chargeSeTimer_ += Time.unscaledDeltaTime;
		
					// このフレームの再生回数を算出
					int playCount = Mathf.FloorToInt(chargeSeTimer_ / SE_INTERVAL);
					// 最終再生からインターバルを経過しているかチェック
					if ( playCount != chargeSeCount_ )
					{
						// Example: after 1.2 s of unscaled time, playCount is floor(1.2 / 0.55) =
						// 2, so the sound has played at 0, 0.55 and 1.1 s.
						chargeSeCount_ = playCount;

						// SE再生
						SoundResource.SE_HUNT_TYPE seType = SoundResource.SE_HUNT_TYPE.CHARGE;
						Singleton< SoundManager >.instance.Play( SoundType.SE, SoundResource.HuntSE( seType ), 1f );
					}
				}
				break;
			case State.Reset:
				timer_ -= Time.deltaTime * resetSpeed_;
				if( timer_ < 0f )
				{
					timer_ = 0f;

					// ジージー音をリセット
					chargeSeTimer_ = 0f;
					chargeSeCount_ = -1;

					// Once drained, the gauge goes straight back to Charge with the sound timer
					// restarted.
					state_ = State.Charge;
				}

				SetChargeBar( timer_ );
				break;
			case State.Complete:
				break;
			case State.End:
				break;
		}
	}
	#endregion

	#region メソッド
	// 画面外へ隠す
	private void SetHide()
	{
		base.transform.localPosition = hidePos_;
	}

	public void ChargeSetup( CmpPlayerAbility _cmpAbility, Battle.PlayerAbility _abilityData, Vector3 _pos )
	{
        abilityData_ = _abilityData;
		abilityChargeTime_ = abilityData_.data_.charge_time_;
        
        // カットイン起動
        if ( tweenControl_ )
        {
            tweenControl_.Play( true );
        }

		// The world position is set first, and the fixed offset below is then added in local
		// space.
		base.transform.position = _pos;

		// 手動調整
		// 数字描画が動くと位置調整が必要
		base.transform.localPosition += new Vector3( -140f, -20f, 0f );

		timer_ = 0f;
		barScale_ = 0f;
		currentValue_ = 0;
		// A full bar empties in 0.25 s whatever the charge time: with a 2 s charge, resetSpeed_ is
		// 8 and 2 / 8 = 0.25.
		resetSpeed_ = abilityChargeTime_ /0.25f;

		if(chargeSprite_ )
		{
			chargeSprite_.enabled = true;
		}
		if( goSprite_ )
		{
			goSprite_.enabled = false;
		}

		if( chargeBarSprite_ )
		{
			chargeBarSprite_.fillAmount = 0f;
			chargeBarSprite_.spriteName = "gauge_1";
		}

		chargeSeTimer_ = 0f;
		chargeSeCount_ = -1;

		isCompAnim_ = false;
		state_ = State.Charge;
	}

	public void Charge()
	{
		if( state_ != State.Charge )
		{
			return;
		}

		// カウント
		timer_ += Time.deltaTime;
		// The timer must strictly pass the charge time, and it is clamped so the bar shows exactly
		// full. ChargeComplete runs before the state changes, so completeDelegate_ still sees
		// Charge.
		if( abilityChargeTime_ < timer_ )
		{
			timer_ = abilityChargeTime_;
			ChargeComplete();
			state_ = State.Complete;
		}

		SetChargeBar( timer_ );
	}

	private void SetChargeBar( float _counter )
	{
		// 比率の算出
		barScale_ = _counter / abilityChargeTime_;
		// Example: a 200-pixel bar, a 2 s charge and a timer of 0.5 give barScale_ 0.25 and a size
		// of 50. The fill is written only when this whole-pixel size changes.
		int size = (int)( maxSize_ * barScale_ );

		// サイズ変更
		if( chargeBarSprite_ && size != currentValue_ )
		{
			currentValue_ = size;
			chargeBarSprite_.fillAmount = barScale_;
		}
	}

	public void ChargeReset()
	{
		// Ignored in Setup, Idle, Reset and End. While Reset drains the bar, Charge() does
		// nothing, since it needs the Charge state.
		if( IsCompleted() || IsCharge() )
		{
			state_ = State.Reset;

			if( chargeBarSprite_ )
			{
				chargeBarSprite_.spriteName = "gauge_1";
			}

			if(chargeSprite_ )
			{
				chargeSprite_.enabled = true;
			}
			if( goSprite_ )
			{
				goSprite_.enabled = false;
			}
		}
	}

	private void ChargeComplete()
	{
		if(chargeSprite_ )
		{
			chargeSprite_.enabled = false;
		}
		if( goSprite_ )
		{
			goSprite_.enabled = true;
		}

		// チャージ完了アニメ
		if( tweenControl_complete_ )
		{
			tweenControl_complete_.Play();
		}

		isCompAnim_ = true;

		if( abilityData_ != null )
		{
			abilityData_.isChargeComplete_ = true;
		}

		if( chargeBarSprite_ )
		{
			chargeBarSprite_.spriteName = "gauge_2";
		}

		if (completeDelegate_ != null)
		{
			completeDelegate_();
		}

		// SE再生
		SoundResource.SE_HUNT_TYPE seType = SoundResource.SE_HUNT_TYPE.CHARGE_COMPLETE;
		Singleton< SoundManager >.instance.Play( SoundType.SE, SoundResource.HuntSE( seType ), 1f );
	}

	public void FinishCharge()
	{
		// A completed charge keeps isChargeComplete_ set, while any other ending clears it.
		if( abilityData_ != null && state_ != State.Complete )
		{
			abilityData_.isChargeComplete_ = false;
		}

        // カットアウト起動
        if (tweenControl_)
        {
            tweenControl_.Play( false );
        }

        state_ = State.End;
        abilityData_ = null;
	}

	public void CancelCharge()
	{
		if( abilityData_ != null )
		{
			// Clears the flag even after completion, which FinishCharge alone does not.
			abilityData_.isChargeComplete_ = false;
		}

		FinishCharge();
	}

	public bool IsCompleted()
	{
		return state_ == State.Complete;
	}

	public bool IsCharge()
	{
		return state_ == State.Charge;
	}

	public void OnTweenAnimFinish(CmpUITweenControl _conteroller )
	{
		if( state_ ==State.Idle )
		{
			// ジージー音をリセット
			chargeSeTimer_ = 0f;
			chargeSeCount_ = -1;

			state_ = State.Charge;
		}
		else if( state_ == State.End )
		{
			// The next Update in Setup moves the gauge off screen and leaves it Idle.
			state_ = State.Setup;
		}
	}

	public void OnTweenAnimFinish_complete(CmpUITweenControl _controller)
	{
		if( tweenControl_complete_ )
		{
			// The flag means only the end of the forward completion tween starts the backward one.
			// When the backward play finishes, the flag is already false, so nothing repeats.
			if( isCompAnim_ )
			{
				tweenControl_complete_.Play( false );
				isCompAnim_ = false;
			}
		}
	}
	#endregion
}
