// Stand-in for part of the NGUI plug-in: UITweener, the base of the tweens. Each frame (Update) it moves its
// factor by Time.deltaTime / duration (unscaled time when ignoreTimeScale), after the delay, applies the eased
// value to its target (OnUpdate), and when a Once tween reaches its end it disables itself and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	/// <summary>The tween whose onFinished is running.</summary>
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[System.NonSerialized] bool mStarted = false;
	[System.NonSerialized] float mDelayLeft = 0f;
	[System.NonSerialized] float mDuration = 0f;
	[System.NonSerialized] float mAmountPerDelta = 1000f;
	[System.NonSerialized] float mFactor = 0f;

	/// <summary>How much the factor moves per second (negative when playing in reverse).</summary>
	float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * (mAmountPerDelta < 0f ? -1f : 1f);
			}
			return mAmountPerDelta;
		}
	}

	/// <summary>Progress of the tween, 0 (start) .. 1 (end).</summary>
	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	protected virtual void Start()
	{
		DoUpdate();
	}

	void Update()
	{
		DoUpdate();
	}

	void DoUpdate()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		if (!mStarted)
		{
			delta = 0f;
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f)
			{
				return;
			}
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}

		mFactor += (duration == 0f) ? 1f : amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= (float)System.Math.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - (float)System.Math.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= (float)System.Math.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			if (current != this)
			{
				UITweener before = current;
				current = this;
				try
				{
					// Delegates added while these run are kept for the next time; one-shot ones are dropped.
					List<EventDelegate> temp = onFinished;
					onFinished = new List<EventDelegate>();
					EventDelegate.Execute(temp);
					foreach (EventDelegate ed in temp)
					{
						if (ed != null && !ed.oneShot)
						{
							EventDelegate.Add(onFinished, ed, ed.oneShot);
						}
					}
				}
				finally
				{
					current = before;
				}
			}
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>Applies the eased value of the factor to the target.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		const float pi2 = (float)(System.Math.PI * 2.0);
		if (method == Method.EaseIn)
		{
			val = 1f - Mathf.Sin(0.5f * (float)System.Math.PI * (1f - val));
		}
		else if (method == Method.EaseOut)
		{
			val = Mathf.Sin(0.5f * (float)System.Math.PI * val);
		}
		else if (method == Method.EaseInOut)
		{
			val = val - Mathf.Sin(val * pi2) / pi2;
		}
		else if (method == Method.BounceIn)
		{
			val = BounceLogic(val);
		}
		else if (method == Method.BounceOut)
		{
			val = 1f - BounceLogic(1f - val);
		}
		OnUpdate(val, isFinished);
	}

	static float BounceLogic(float val)
	{
		if (val < 0.363636f)
		{
			val = 7.5685f * val * val;
		}
		else if (val < 0.727272f)
		{
			val = 7.5625f * (val -= 0.545454f) * val + 0.75f;
		}
		else if (val < 0.909090f)
		{
			val = 7.5625f * (val -= 0.818181f) * val + 0.9375f;
		}
		else
		{
			val = 7.5625f * (val -= 0.9545454f) * val + 0.984375f;
		}
		return val;
	}

	/// <summary>Plays forward (or reverse) from where the tween is, enabling it.</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward)
		{
			mAmountPerDelta = -mAmountPerDelta;
		}
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		DoUpdate();
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>Goes back to the start of the current direction (the end when reversed) and applies it.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = (amountPerDelta < 0f) ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Applies the value for the eased factor.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Adds (or reuses) the tween on the object and sets it to play once from the start.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}
