/*
 * Drives the logo screen as a small state machine: _Start enters Init, whose coroutine enables the
 * logo tween one frame later, and the public EndFadeTitleLogo and EndFadeFilter callbacks move it
 * on to the touch prompt. A touch in the TouchScreen state advances the tutorial and leaves the
 * scene.
 */
using System.Collections;

public class CmpLogoProductionScene : CmpBaseScene
{
	public TweenAlpha titleLogoTween_;
	public UnityEngine.GameObject particle_;
	public UnityEngine.GameObject touchScreen_;

	private enum State
	{
		Wait			= 0x0,
		Init			= 0x1,
		FadeTitleLogo	= 0x2,
		FadeFilter		= 0x3,
		StartParticle	= 0x4,
		TouchScreen		= 0x5,
		ToNextScene		= 0x6,
	};

	/// <summary>
	/// Only Init and StartParticle do work in _Update; the remaining states do nothing there and
	/// change only through the Init coroutine or the public callbacks.
	/// </summary>
	private State state_;
	private FadeManager fadeManager_;

	public CmpLogoProductionScene()
	{
	}

	public override void _OnDestroy()
	{
		titleLogoTween_	= null;
		particle_ = null;
		touchScreen_	= null;
		fadeManager_ = null;
	}

	// Use this for initialization
	public override void _Awake()
	{
		fadeManager_ = Singleton<FadeManager>.instance;
	}

	public override void _Start()
	{
		state_ = State.Init;
	}

	public override void _Update()
	{
		switch (state_)
		{
		case State.Wait:
			break;

		case State.Init:
			StartCoroutine(Init());
			break;

		case State.FadeTitleLogo:
			break;

		case State.FadeFilter:
			break;
			
		// Reached through EndFadeFilter, so the touch prompt appears on the frame after the
		// particles are switched on.
		case State.StartParticle:
			if (touchScreen_ != null)
			{
				touchScreen_.SetActive(true);
			}
			state_ = State.TouchScreen;
			break;

		case State.TouchScreen:
			break;

		case State.ToNextScene:
			break;
		}
	}

	IEnumerator Init()
	{
		yield return 0;

		if (titleLogoTween_ != null) { titleLogoTween_.enabled = true; }
		state_ = State.FadeTitleLogo;
	}

	public void OnTouchScreen()
	{
		// Moving to ToNextScene first means touches before the prompt and repeat touches after it
		// are ignored, so the tutorial advances only once.
		if (state_ == State.TouchScreen)
		{
			state_ = State.ToNextScene;

			Singleton<UserDataManager>.instance.tutorial.NextTutorialState();

			TutorialNextScene();
		}
	}

	public void EndFadeTitleLogo()
	{
		if (touchScreen_ != null)
		{
			touchScreen_.SetActive(true);
		}
		state_ = State.TouchScreen;
	}

	public void EndFadeFilter()
	{
		if (particle_ != null)
		{
			particle_.SetActive(true);
		}
		state_ = State.StartParticle;
	}
}
