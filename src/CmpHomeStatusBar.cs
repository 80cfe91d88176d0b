/*
 * Drives one home-screen status element that shows a maximum and a current number in child labels,
 * plus an optional bar sprite scaled to their ratio. Start reads the values from UserDataManager
 * according to the GameObject's name and calls SetData. The first SetData call finds the
 * "label_max", "label_now" and "Bar" children and records the bar's full width; later calls only
 * refresh the numbers. UpData with animation sets a target that Update approaches a step per
 * frame, calling the registered finish callback on arrival. The "Stone" element also polls the
 * spirit stone count every frame.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ホーム画面のステータスバー制御
/// ※変数の直書きって良くない..
/// </summary>
public class CmpHomeStatusBar : MonoBehaviour
{
	/// <summary>
	/// The gap to the target is divided by this to get the per-frame step, so an animation takes
	/// about 30 frames, e.g. 0 to 90 moves 3 per frame.
	/// </summary>
	private	const int					ANIMATION_COUNT		= 30;		//0.5秒で加算

	//ゲージ数値アニメーション終了時のデリゲート
	public delegate void GaugeAnimationFinished();
	/// <summary>
	/// Called once when an animated update reaches its target; SetGaugeAnimationFinished replaces
	/// it, so only one listener is kept.
	/// </summary>
	private GaugeAnimationFinished gaugeFinishedDelegate_;

	#region 変数

	private int maxValue_;         //最大値
	private int nowValue_;         //現在値
	/// <summary>
	/// Target of the running animation; Update clamps nowValue_ to it so the step never overshoots.
	/// </summary>
	private int preNowValue_;         //アニメーション後の値
	/// <summary>
	/// Per-frame step, at least 1 so small gaps still finish.
	/// </summary>
	private	int variationValue_;
	private UILabel label_max_;     //最大値タグデータ
	private UILabel label_now_;     //現在値タグデータ

	private bool isBar_;           //数字のみか
	private UISprite barSprite_;    //バーデータ
	/// <summary>
	/// Full-scale bar width, taken from the Bar sprite's width on the first SetData call.
	/// </summary>
	private int barDistance_;       //バースプライトの最大距離

	/// <summary>
	/// Set by the first SetData call; afterwards child lookups are skipped, and Start does nothing
	/// if another script called SetData first.
	/// </summary>
	private	bool					setEnd_				= false;
	private bool					isAnimation_		= false;
	private enum ANIMATION_TYPE
	{
		NON		= 0,
		UP		= 1,
		DOWN	= 2,
	}

	private	ANIMATION_TYPE			animationType_		= ANIMATION_TYPE.NON;

	#endregion

	void Start()
	{
		// Negative stored values fall back to the defaults 100000 and 0; names with no matching
		// case, including "Level", keep those defaults.
		if( setEnd_ == false ){
			int preMaxValue = 100000;
			int preNowValue = 0;
			switch(name)
			{ 
				case "Gold": 
					preMaxValue = Singleton<UserDataManager>.instance.MaxGold >= 0 ? Singleton<UserDataManager>.instance.MaxGold:preMaxValue; 
					preNowValue = Singleton<UserDataManager>.instance.Gold >= 0 ?Singleton<UserDataManager>.instance.Gold:preNowValue;
					break; 
				case "Food": 
					preMaxValue = Singleton<UserDataManager>.instance.MaxFood >= 0?Singleton<UserDataManager>.instance.MaxFood:preMaxValue; 
					preNowValue = Singleton<UserDataManager>.instance.Food >= 0?Singleton<UserDataManager>.instance.Food:preNowValue;
					break;
				case "Stone":
					// A maximum of 0 makes UpData draw a zero-width bar, so only the number is
					// meaningful here.
					preMaxValue = 0;
					preNowValue = Singleton<UserDataManager>.instance.SpiritStone >= 0?Singleton<UserDataManager>.instance.SpiritStone:preNowValue; 
					break;
				case "Sutff":
				preMaxValue = 0;
				preNowValue = Singleton<UserDataManager>.instance.FacilitySutff >= 0?Singleton<UserDataManager>.instance.FacilitySutff:preNowValue;
				break; 
			}

			SetData(preMaxValue, preNowValue, true);

			// Seeds the last shown stone count so the polling in Update does not refresh at once.
			if(name.Equals("Stone")) backSetStoneNum_ = preNowValue;
			// SetLevel calls SetData again, which now skips setup and replaces the default values
			// with experience progress.
			if(name.Equals("Level")) SetLevel();
		}
	}

	/// <summary>
	/// Last spirit stone count shown; Update refreshes only when the stored count differs from it.
	/// </summary>
	private int backSetStoneNum_;	//ドラゴン効果で逐一バックが発生しないようにする
	void Update()
	{
		if( isAnimation_ == true ){
			int nextNowValue = nowValue_;

			switch( animationType_ ){
			case ANIMATION_TYPE.UP:
				// Integer steps clamped at the target: from 100 toward 40 the step is 2 and the
				// target is reached after 30 frames.
				nextNowValue += variationValue_;
				if( nextNowValue >= preNowValue_ ){
					nextNowValue = preNowValue_;
				}
				break;
			case ANIMATION_TYPE.DOWN:
				nextNowValue -= variationValue_;
				if( nextNowValue <= preNowValue_ ){
					nextNowValue = preNowValue_;
				}
				break;
			}

			nowValue_ = nextNowValue;
			UpData( maxValue_, nowValue_ );

			//終了
			if( nowValue_ == preNowValue_ ){
				// The callback runs before isAnimation_ is cleared below.
				if( gaugeFinishedDelegate_ != null ){
					gaugeFinishedDelegate_();
				}

				isAnimation_ = false;
			}
		}


		// Polled every frame so a changed stone count shows without an explicit call; the false
		// bar flag has no effect because setup has already run.
		if(name.Equals("Stone")){
			int preMaxstoneValue = 0;
			int preNowstoneValue = Singleton<UserDataManager>.instance.SpiritStone >= 0?Singleton<UserDataManager>.instance.SpiritStone:0;

			if(backSetStoneNum_ !=preNowstoneValue ){
				SetData(preMaxstoneValue, preNowstoneValue, false);
				backSetStoneNum_ = preNowstoneValue;
			}
		}
	}

	/**
	 * 自動表示
	 * @arg _new : The _new object.
	 */
	public void UpData( int _nowValue, bool _isAnimation = false )
	{
		// Without animation the number is set at once and the current maximum is kept.
		if( !_isAnimation ){
			UpData( maxValue_, _nowValue );
		} else {
			preNowValue_ = _nowValue;

			// An equal target takes the DOWN branch with step 1, so the next Update reaches it at
			// once and fires the callback.
			if( preNowValue_ > nowValue_ ){
				animationType_ = ANIMATION_TYPE.UP;
				// Example: from 0 to 45 gives 45 / 30 = 1 per frame; a gap of 29 gives 0, raised
				// to 1.
				variationValue_ = Mathf.Max( 1, Mathf.Abs( preNowValue_ - nowValue_ ) / ANIMATION_COUNT );
			} else {
				animationType_ = ANIMATION_TYPE.DOWN;
				variationValue_ = Mathf.Max( 1, Mathf.Abs( nowValue_ - preNowValue_ ) / ANIMATION_COUNT );
			}

		  isAnimation_ = true;
		}
	}


	/// <summary>
	/// 値を更新した時に、画像とかも更新する
	/// </summary>
	/// <param name="_maxValue">Max value.</param>
	/// <param name="_nowValue">Now value.</param>
	public void UpData( int _maxValue, int _nowValue )
	{
		//最大値、現在値書き換え
		maxValue_ = _maxValue;
		nowValue_ = _nowValue;

		//Label数値更新
		if( label_max_ != null ){
			label_max_.text = maxValue_.ToString();
		}
		if( label_now_ != null ){
			label_now_.text = nowValue_.ToString();
		}	

		//バーの更新
		if( isBar_ && barSprite_ != null ){
			float barWidth = 0.0f;

			//数値が0以下なら端っこだけ出るようにする
			if( _maxValue <= 0 || _nowValue <= 0 ){
				barWidth = 0.0f;
			}else {
				// Example: width 200, now 30, max 120 gives 50.
				barWidth = (float)barDistance_ * (float)nowValue_ / maxValue_;
			}

			//スプライトの最大距離より大きくなっていたら
			if( barDistance_ < barWidth ){
				barWidth = barDistance_;
			}

			//更新
			barSprite_.SetDimensions( (int)barWidth, barSprite_.height);
		}
	}

	/// <summary>
	/// ステータスバーの初期化
	/// </summary>
	/// <param name="_maxValue">最大値</param>
	/// <param name="_nowValue">現在値</param>
	/// <param name="_isBar">バー表示限定か</param>
	public void SetData( int _maxValue, int _nowValue, bool _isBar )
	{
		// Child lookups happen only once; _isBar is ignored on later calls.
		if( setEnd_ == false ){
			//バー表示限定か
			isBar_ = _isBar;

			//Labelデータ取得
			Transform labelMax = this.transform.FindChild("label_max");
			if( labelMax != null ){
				label_max_ = labelMax.GetComponent<UILabel>();
			}

			Transform labelNow = this.transform.FindChild("label_now");
			if( labelNow != null ){
				label_now_ = labelNow.GetComponent<UILabel>();
			}

			//バー表示限定の場合
			if( isBar_ ){
				Transform barSprite = this.transform.FindChild("Bar");

				if( barSprite != null ){
					barSprite_ = barSprite.GetComponent<UISprite>();

					barDistance_ = barSprite_.width;

				} else {

					// Without a Bar child the element falls back to numbers only.
					isBar_ = false;
				}
			}
		}

		//数値の更新
		UpData( _maxValue, _nowValue );
		setEnd_ = true;
	}

	public void SetLevel ( int _lv )
	{
		Transform _label = this.transform.FindChild("label_lv");
		if ( _label )
		{
			UILabel _ui = _label.GetComponent<UILabel>();
			_ui.text = _lv.ToString();
		}
	}
	/// <summary>
	/// Shows experience within the current level: the maximum is the next entry's exp minus the
	/// current entry's, and the current value is the user's Exp minus the current entry's. Example:
	/// entries 100 and 250 with Exp 180 give 80 of 150.
	/// </summary>
	public void SetLevel ( )
	{
		int _maxValue = 100;
		int _nowValue = 0;

		MasterMercenaryExp _expMaster = null;
		MasterMercenaryExp _oldExpMaster = null;

		// At or past the last master entry, the last two entries are used and the bar is shown
		// full; if either entry is null, 0 of 100 is shown.
		if ( Singleton<UserDataManager>.instance.Level + 1 >= MasterMercenaryExp.Load().Count )
		{			
			_expMaster = MasterMercenaryExp.GetData(0, MasterMercenaryExp.Load().Count - 1);
			_oldExpMaster = MasterMercenaryExp.GetData(0, MasterMercenaryExp.Load().Count -2);

			if ( _expMaster != null && _oldExpMaster != null )
			{
				_maxValue = _expMaster.exp_ - _oldExpMaster.exp_;
				_nowValue = _maxValue;
			}
		}
		else
		{
			_expMaster = MasterMercenaryExp.GetData(0, Singleton<UserDataManager>.instance.Level + 1);
			_oldExpMaster = MasterMercenaryExp.GetData(0, Singleton<UserDataManager>.instance.Level);

			if ( _expMaster != null && _oldExpMaster != null )
			{
				_maxValue = _expMaster.exp_ - _oldExpMaster.exp_;
				_nowValue = Singleton<UserDataManager>.instance.Exp - _oldExpMaster.exp_;
			}
		}

		SetLevel ( Singleton<UserDataManager>.instance.Level );
		SetData( _maxValue, _nowValue, true );
	}

	public void OpenShopWinodw ()
	{
		GoogleAnalyticsManager.Instance.LogEvent("行動検証", "精霊石「＋」ボタン", "精霊石「＋」ボタン押下", 1);
		// The prefab loads through a callback, and the instance is added under the "UI Root"
		// object.
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIShopWindow.PrefabPath, (GameObject _prefab) =>
		{	
			GameObject _rootObj = GameObject.Find("UI Root");

			GameObject _obj = NGUITools.AddChild(_rootObj, _prefab);
			StartCoroutine(_OpenShopWindow(_obj));	
		});
	}

	private IEnumerator _OpenShopWindow(GameObject _obj)
	{
		// Opening waits until the next frame after the instance is added.
		yield return 0;
		CmpUIShopWindow _cmpShopWindow = _obj.GetComponent<CmpUIShopWindow>();
		if( _cmpShopWindow != null)
		{
			_cmpShopWindow.OpenwWindow(null);
			// Closing the shop destroys the instance added in OpenShopWinodw.
			_cmpShopWindow.closeFinishDelegate_ = () => 
			{
				Destroy(_obj);
			};
		}
	}

	/// <summary>
	/// ゲージアニメーション終了時のデリゲート登録
	/// </summary>
	public void SetGaugeAnimationFinished ( GaugeAnimationFinished _callback )
	{
		gaugeFinishedDelegate_ = _callback;
	}
}
