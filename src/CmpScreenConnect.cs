/*
 * Shows a spinning connection indicator that fades in and out. SetVisible(true) activates the
 * object and starts the fade in; SetVisible(false) starts a fade out, after which Update
 * deactivates the object and returns to Idle. Update also spins the sprite at 360 degrees per
 * second of unscaled time, whatever the state.
 */
using UnityEngine; // need for MonoBehaviour
using System.Collections; // need for Coroutines

/// <summary>
/// Companion - 接続中演出スクリプト
/// </summary>
public class CmpScreenConnect : MonoBehaviour
{
	public SpriteRenderer spriteRenderer_ = null;

	private State			state_			= State.Idle;
	private float			counter_		= 0.0f;
	private float			alphaCounter_	= 0.0f;
	private Color			color_;

	private enum State
	{
		Idle = 0,
		Visible,
		View,
		Invisible,
		End
	}

	/// <summary>
	/// 破棄された時.
	/// </summary>
	private void OnDestroy()
	{
		spriteRenderer_ = null;
	}

	/// <summary>
	/// 初期化メソッド.
	/// </summary>
	private void Start()
	{
		// Start sets the sprite fully transparent and deactivates the object until StartConnect is
		// called.
		color_ = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		state_ = State.Idle;
		counter_ = 0.0f;
		alphaCounter_ = 0.0f;

		SetAlpha(0.0f);

		// オブジェクトを認識しなくする.
		gameObject.SetActive(false);
	}

	// Update is called once per frame
	private void Update () 
	{
		switch (state_)
		{
			// アイドル状態.
		case State.Idle:
			break;

			// 表示開始状態.
		case State.Visible:
			// Alpha is the sine of a counter rising at 140 degrees per second up to 90, so a full
			// fade in takes about 90/140 ≈ 0.64 s, even while the game is paused.
			alphaCounter_ += Time.unscaledDeltaTime * 140.0f;
			if (90.0f < alphaCounter_)
			{
				alphaCounter_ = 90.0f;
				state_ = State.View;
			}
			float visAlpha = CommonUtility.MySin(CommonUtility.Ragian(alphaCounter_));
			SetAlpha(visAlpha);
			break;

			// 表示中状態.
		case State.View:
			break;

			// 表示終了状態.
		case State.Invisible:
			// The fade out runs the same curve backward from the current counter, so it starts
			// from whatever alpha the fade in reached.
			alphaCounter_ -= Time.unscaledDeltaTime * 140.0f;
			if (alphaCounter_ < 0.0f)
			{
				alphaCounter_ = 0.0f;
				state_ = State.End;
			}
			float invisAlpha = CommonUtility.MySin(CommonUtility.Ragian(alphaCounter_));
			SetAlpha(invisAlpha);
			break;

			// 表示終了した状態.
		case State.End:
			// オブジェクトを認識しなくする.
			gameObject.SetActive(false);
			alphaCounter_ = 0.0f;
			state_ = State.Idle;
			break;
		}

		// 回転カウンタ加算.
		counter_ += Time.unscaledDeltaTime * 360.0f;
		// The counter is reset to 0 rather than wrapped, which leaves at most one frame's angle
		// lost per turn.
		if (360.0f < counter_)
		{
			counter_ = 0.0f;
		}
		SetRote(counter_);
	}

	public void SetVisible(bool _isVisible)
	{
		if (_isVisible)
		{
			// 開始
			StartConnect();
		}
		else
		{
			// 終了
			EndConnect();
		}
	}

	//! StartConnect
	private void StartConnect()
	{
		// オブジェクトを認識する.
		gameObject.SetActive(true);

		state_ = State.Visible;
	}

	//! EndConnect
	private void EndConnect()
	{
		// アイドル状態の場合は処理しない.
		if (state_ != State.Idle)
		{
			state_ = State.Invisible;
		}
	}

	private void SetAlpha(float _alpha)
	{
		color_.a = _alpha;
		if (spriteRenderer_)
		{
			spriteRenderer_.color = color_;
		}
	}

	//! SetRote
	private void SetRote(float _rote)
	{
		transform.rotation = Quaternion.Euler(0, 0, _rote);
	}
}
