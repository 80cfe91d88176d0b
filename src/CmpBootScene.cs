/*
 * Runs the boot screen: it fades each entry of screenItem_ in, holds it, fades it out, then moves
 * on to the next, and loads TitleScene once the last one has faded. _Start hides every entry, arms
 * entry 0 through NextScreen and starts the NextScene coroutine, which waits on flg_show_ok. Each
 * frame, _Update passes the next alpha to SetChildAlpha, which clamps it, flips currentVector_
 * after the hold and calls NextScreen when the alpha goes below zero. NextScreen sets the flag
 * once the index runs past the array. At 60 fps each entry takes about 1 s to fade in, 0.75 s held
 * and 1 s to fade out.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames;

public class CmpBootScene : CmpBaseScene
{
	public GameObject[] screenItem_ = null;		//	ロゴ消えるアニメ順次

	private int currentScene_;
	private float currentAlpha_;
	/// <summary>
	/// Alpha change per second: 1 fades in, -1 fades out and 0 stops the animation.
	/// </summary>
	private float currentVector_;

	private bool flg_show_ok = false;	


	/// <summary>
	/// Seconds spent at full alpha on the current entry; once it passes 0.75 the fade-out starts.
	/// </summary>
	private float counter_;

	public override void _Awake()
	{		
		Singleton< FelloManager >.instance.GetFello();

		// AppsFlyer 用
		GameObject postConversionHandler = new GameObject("AppsFlyerTrackerCallbacks");
		postConversionHandler.AddComponent<AppsFlyerTrackerCallbacks>();
		GameObject.DontDestroyOnLoad(postConversionHandler);
	}

	/// <summary>
	/// 起動処理
	/// </summary>
	public override void _Start()
	{
		//	フレームレートを60fps指定
		Application.targetFrameRate = 60;

		//	AppsFlyer
		InitAppsFlyer();
		
		//	GoogleAnalytics
		string versionName = VersionCheck.GetAppVersionName_Android();

		Singleton< UserDataManager >.instance.BundleVersion = versionName;
		GoogleAnalyticsManager.Instance.SetBundleVersion(versionName);

		if(screenItem_ != null)
		{
			foreach(GameObject obj_ in screenItem_)
			{
				obj_.SetActive(false);
			}
		}

		NextScreen(0);

		StartCoroutine(NextScene());

	}

	IEnumerator NextScene()
	{
		yield return 0;
		
		while (!flg_show_ok)
			yield return null;

		Singleton< FadeManager >.instance.LoadLevel( "TitleScene" );
	}

	/// <summary>
	/// Update
	/// フェードアニメーション
	/// </summary>
	public override void _Update()
	{
		// Nothing moves while the platform splash screen is showing, so the first fade starts
		// after it closes.
		if ( !Application.isShowingSplashScreen ) {
			
			GameObject sprite = screenItem_[currentScene_];

			if (currentVector_ != 0)
				SetChildAlpha(sprite, currentAlpha_ + Time.deltaTime * currentVector_);
			
			
		}
	}

	public override void _OnDestroy()
	{
	
	}

	
	private void NextScreen(int _index)
	{
		if (_index >= screenItem_.Length)
		{
			currentVector_ = 0.0f;
			flg_show_ok = true;

			return;
		}
		
		currentVector_ = 1.0f;
		counter_ = 0;
		currentScene_ = _index;
		
		GameObject sprite = screenItem_[currentScene_];
		
		sprite.SetActive(true);
		SetChildAlpha(sprite, 0);
	}

	private void SetChildAlpha(GameObject _target, float _alpha)
	{
		if (1.0f < _alpha)
		{
			_alpha = 1.0f;
			
			counter_ += UnityEngine.Time.deltaTime;
			if( 0.75f < counter_ )
			{
				currentVector_ = -1.0f;
			}
		}else if(_alpha < 0){
			_alpha = 0;
			
			// Moves to the next entry. The old entry is still set to alpha 0 below, and
			// currentAlpha_ ends at 0, which matches the new entry's starting alpha.
			NextScreen(currentScene_ + 1);
		}
		
		//全部のスプライトをいじる
		UI2DSprite[] sprites = _target.GetComponentsInChildren<UI2DSprite>();
		if (sprites != null)
		{
			foreach (UI2DSprite sprite in sprites)
			{
				sprite.alpha = _alpha;
			}
		}

		//全部のラベルをいじる
		UILabel[] labels = _target.GetComponentsInChildren<UILabel>();
		if (labels != null)
		{
			foreach (UILabel label in labels)
			{
				label.alpha = _alpha;
			}
		}

		
		currentAlpha_ = _alpha;
		
	}

	
	private void InitAppsFlyer(){
		AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID ("YOUR_APP_ID");
		AppsFlyer.setIsDebug(true);
		AppsFlyer.trackAppLaunch();
	}
}
