/*
 * Shows the home-screen banners as a horizontal strip that advances every 3 seconds and wraps
 * around by moving edge banners, and opens a scene or the war callback when a banner is tapped.
 * Awake fills the scene table and Start needs grid_ to look up the UIGrid and hook onCenter, so
 * both must run before SetData, which builds one sprite per Bannar and keeps the array. Update and
 * manual swipes both lead the grid to call onCenter, which syncs nowBannarNumber_, rearranges the
 * edges through InfiniteLoop and updates the page indicator. TapUpBannar sends the centred
 * banner's info_flag_ through ChangeScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// ホーム画面上バナー
/// </summary>
public class Bannar
{
	public GameObject objct_ = null;
	public Sprite ui2DSprite_ = null;
	
	public API.NoticeData noticeData_ = null;

	/// <summary>
	/// objct_ is overwritten by SetData with the sprite object it creates, so the value passed here
	/// does not survive SetData.
	/// </summary>
	public Bannar( GameObject _obj, Sprite _uiSprite, API.NoticeData _noticeData )
	{
		objct_ = _obj;
		ui2DSprite_ = _uiSprite;

		noticeData_ = _noticeData;
	}
}

//ホーム上部バナーで用いるクラス
public class CmpHomeBannar : MonoBehaviour
{
	public class Sort_OrderNum : IComparer<API.NoticeData>
	{
	    public int Compare( API.NoticeData t1,API.NoticeData t2)
	    {
	        // Orders by ascending orderNum_: 2 against 5 gives -3, so the first item sorts ahead.
	        return t1.orderNum_ - t2.orderNum_;
	    }
	}
		
	/// <summary>
	/// These three values equal the WeekDayHunting, LimitHunting and War members of INFOPAT, and
	/// GetBannarName compares against them.
	/// </summary>
	public static readonly int WeekDayHuntingIndex_ = 4;
	public static readonly int LimitHuntingIndex_ = 5;
	public static readonly int WarIndex_ = 7;
	
	/// <summary>
	/// Restarted by SetTime in SetData, Update and onCenter, so a manual swipe also restarts the
	/// 3-second wait before the next auto scroll.
	/// </summary>
	private TimeKeeper time_ = new TimeKeeper();
	private enum INFOPAT
	{
		None = 0,
		NormalGatsha = 1,
		RareGatsha = 2,
		LimitGatsha = 3,
		WeekDayHunting = 4,
		LimitHunting = 5,
		NormalHunting = 6,
		War = 7
	}
	
	/// <summary>
	/// Keyed by the banner's info_flag_ cast to INFOPAT; None and War hold empty names, so
	/// ChangeScene loads no scene for them.
	/// </summary>
	private Dictionary<INFOPAT,string> exeSceneName_ = null;
	
	public delegate void TapDelegate();
	//バナーをタップしたときに開く、戦争画面へのデリゲート変数
	public TapDelegate warTapDelegate_ = null;
	
	//参照
	//スクロールビュー
	public UIScrollView scrollView_ = null;
	public UICenterOnChild grid_ = null;
	private UIGrid uiGrid_ = null;
	public CmpHuntingPartyNumParty cmpNumParty_ = null;
	private Bannar[] bannarItem_ = null;
	//参照
	
	//変数
	//現在表示しているバナー番号
	private int nowBannarNumber_ = 0;
	/// <summary>
	/// World-space press position, compared on release to tell a tap from a drag.
	/// </summary>
	private Vector3 touchDownPos_ = Vector3.zero;			
	//変数
	
	private void Awake()
	{
		exeSceneName_ = new Dictionary<INFOPAT,string>();
		exeSceneName_[INFOPAT.None]				= string.Empty;
		
		exeSceneName_[INFOPAT.NormalGatsha]		= "GatshaScene";
		exeSceneName_[INFOPAT.RareGatsha]		= exeSceneName_[INFOPAT.NormalGatsha];
		exeSceneName_[INFOPAT.LimitGatsha]		= exeSceneName_[INFOPAT.NormalGatsha];
		
		exeSceneName_[INFOPAT.WeekDayHunting]	= "HuntingStageSelectScene";
		exeSceneName_[INFOPAT.LimitHunting]		= exeSceneName_[INFOPAT.WeekDayHunting];
		exeSceneName_[INFOPAT.NormalHunting]	= exeSceneName_[INFOPAT.WeekDayHunting];
		
		exeSceneName_[INFOPAT.War]				= string.Empty;
	}
	
	private void OnDestroy()
	{
	}
	
	private void Start()
	{
		uiGrid_ = grid_.GetComponent<UIGrid>();
		grid_.onCenter = onCenter;
	}
	
	//バナー自動スクロール
	private void Update()
	{
		//前回のスクロールから3秒経ったら次のバナーへスクロールする
		if( time_.CheckPassageSeconds( 3.0 ) ) 
		{
			// Index wraps: with 4 banners, 3 becomes 4 and then resets to 0.
			nowBannarNumber_ ++;
			if( bannarItem_ != null )
			{
				if( nowBannarNumber_ >= bannarItem_.Length )
				{
					nowBannarNumber_ = 0;
				}
				// Only centres the grid; nowBannarNumber_ is set again in onCenter once centring
				// is reported.
				grid_.CenterOn(bannarItem_[nowBannarNumber_].objct_.transform);
			}
			// The timer restarts even when no banners are set yet.
			time_.SetTime();
		}
	}
	
	//NoticeDataからバナーを作成
	public void SetData( Bannar[] _bannarItem )
	{
		time_.SetTime();
		nowBannarNumber_ = 0;

		for( int i=0; i<_bannarItem.Length; i++ )
		{
			UI2DSprite sprite = null;
			
			GameObject obj = NGUITools.AddChild( grid_.gameObject );
			
			sprite = obj.AddComponent<UI2DSprite>();
			
			sprite.depth = 0;
			sprite.name = "bannar_" + i;

			sprite.transform.localScale = Vector3.one;
			
			// Initial layout puts banner i at i times cellWidth; with a cellWidth of 600 that
			// gives x of 0, 600 and 1200.
			sprite.transform.localPosition = new Vector3 (i * uiGrid_.cellWidth, 0);
			
			sprite.sprite2D = _bannarItem[i].ui2DSprite_;
			sprite.MakePixelPerfect();
			
			// Writes the new object back into the caller's array; onCenter later matches centred
			// objects to entries through this object's name.
			_bannarItem[i].objct_ = sprite.gameObject;
		}

		uiGrid_.Reposition();

		// Sizes the page indicator to the banner count.
		cmpNumParty_.SetNumMax( _bannarItem.Length, true );
		cmpNumParty_.ChangeMode( true );
		
		bannarItem_ = _bannarItem;
		
		//常時インフィニティモードにするため、後半のバナーを先頭の左側へ配置します
		Vector3 pos = bannarItem_[0].objct_.transform.localPosition;
		if( bannarItem_.Length >= 3 ) // 最低3つは必要
		{
			int offsetY = bannarItem_.Length;
			if( offsetY % 2 == 1 )
			{
				offsetY ++;
			}
			// Number of tail banners moved to the left of banner 0: 5 banners gives (6/2)-1 = 2,
			// so banners 4 and 3 go to -1 and -2 cellWidth; 4 banners gives 1, so banner 3 goes to
			// -1 cellWidth.
			offsetY = (offsetY / 2) - 1;

			for( int i=0; i<offsetY; i++)
			{
				pos.x -= uiGrid_.cellWidth;
				bannarItem_[bannarItem_.Length-(1+i)].objct_.transform.localPosition = pos;
				TraceLogUtility.Log( (bannarItem_.Length-(1+i)) +":"+ pos.x);
			}
		}
	}
	
	public void TapDownBannar()
	{
		//タテスキ判定用　タッチダウン時の座標
		touchDownPos_ = Camera.main.ScreenToWorldPoint( new Vector3( Input.mousePosition.x,Input.mousePosition.y,1 ) );
	}
	
	public void TapUpBannar()
	{
		Vector3 touchUpPos = Camera.main.ScreenToWorldPoint( new Vector3( Input.mousePosition.x,Input.mousePosition.y,1 ) );
		// A press and release less than 0.2 world units apart counts as a tap; a longer movement
		// is treated as a swipe and ignored.
		if(Vector3.Distance(touchDownPos_,touchUpPos) < 0.2f)
		{
			SoundResource.SE_COMMON_TYPE se_type = SoundResource.SE_COMMON_TYPE.BUTTON;
	        Singleton<SoundManager>.instance.Play( SoundType.SE, SoundResource.CommonSE( se_type ), 1f );
				
			//シーン遷移
			ChangeScene(bannarItem_[nowBannarNumber_].noticeData_.info_flag_);
		}
	}
	
	//Scene遷移
	private void ChangeScene(int _infoIndex)
	{
		string changeScene = string.Empty;
		
		INFOPAT type = INFOPAT.None;
		// An info_flag_ with no table entry leaves type as None and the scene name empty, so the
		// tap does nothing.
		if( exeSceneName_ != null && exeSceneName_.ContainsKey( (INFOPAT)_infoIndex ) )
		{
			type = (INFOPAT)_infoIndex;
			changeScene = exeSceneName_[type];
		}
				
		// Intent options are written before LoadLevel so the next scene can read them.
		if( changeScene != null && changeScene.Length > 0 )
		{
			ChangeSceneAddOption(type);
			
			Singleton<FadeManager>.instance.LoadLevel(changeScene);
		}
		else if( type == INFOPAT.War && warTapDelegate_ != null )
		{
			warTapDelegate_();
		}
	}
	
	//SceneTransitionに添えて、IntentManagerの情報を書き換える
	private void ChangeSceneAddOption(INFOPAT _infoType)
	{
		// Gatsha types store the tab number 1, 2 or 3 under FirstTab in the "Gatsha" intent;
		// hunting types store the stage type in the request-scene intent and set the fade flag.
		IntentManager intentManager = Singleton<IntentManager>.instance;
		//ガチャ(通常・レア・リミテッド)
		if( _infoType == INFOPAT.NormalGatsha || _infoType == INFOPAT.RareGatsha || _infoType == INFOPAT.LimitGatsha )
		{
			IntentManager.Intent intent = intentManager.getIntent("Gatsha");
			if( intent == null )
			{
				intent = new IntentManager.Intent();
				intentManager.putIntent("Gatsha",intent);
				
				//参照を再取得し、書き換えを行う
				intent = intentManager.getIntent("Gatsha");
			}
			
			int num = 0;
			if( _infoType == INFOPAT.NormalGatsha)
			{
				num = 1;
				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "バナー", "バナー>無料ガチャ", 1);
			}
			if( _infoType == INFOPAT.RareGatsha)
			{
				num = 2;
				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "バナー", "バナー>有料ガチャ", 1);
			}
			if( _infoType == INFOPAT.LimitGatsha)
				num = 3;
			
			//書き換え
			intent.putInt("FirstTab",num);
		}
		//クエスト(リミテッド・通常)
		else if( _infoType == INFOPAT.LimitHunting || _infoType == INFOPAT.WeekDayHunting || _infoType == INFOPAT.NormalHunting)
		{
			if( _infoType == INFOPAT.LimitHunting )
			{
				SetSceneIntent_HuntStage( HuntingStage.STAGE_TYPE.Limited );
				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "バナー", "バナー>期間限定イベント", 1);
			}
			if( _infoType == INFOPAT.WeekDayHunting )
			{
				SetSceneIntent_HuntStage( HuntingStage.STAGE_TYPE.Weekly );
				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "バナー", "バナー>曜日限定イベント", 1);
			}
			if( _infoType == INFOPAT.NormalHunting )
				SetSceneIntent_HuntStage( HuntingStage.STAGE_TYPE.Story );
			
			// Set for all three hunting types before ChangeScene calls LoadLevel.
			Singleton<FadeManager>.instance.sceneFadeOutOptional_ = true;
		}
	}
	
	//バナー　グリッド　センタリング
	public void onCenter( GameObject _obj )
	{
		if( bannarItem_ != null )
		{
			for( int i=0; i<bannarItem_.Length; i++ )
			{
				// Centred objects are matched by name, which SetData makes unique as "bannar_"
				// plus the index.
				if( _obj.name == bannarItem_[i].objct_.name )
				{
					time_.SetTime();
					//常時インフィニティモードにするため、端のバナーを入れ替えます
					InfiniteLoop(nowBannarNumber_,i);
					
					nowBannarNumber_ = i;
					
					ChangeNumBannar( i );
					break;
				}
			}
		}
	}

	/// <summary>
	/// bFlg true means a move to the right. From 0 to the last index is a leftward wrap (false),
	/// and from the last index to 0 is a rightward wrap (true); otherwise a drop in index, such as
	/// 3 to 2, means left.
	/// </summary>
	public void InfiniteLoop(int _old,int _now)
	{
		// 循環ソートの方向フラグ
		bool bFlg = true;
		// オーバーフローチェック
		if((_old == 0 && _now == bannarItem_.Length-1) || _old > _now)
		{
			// 反対であれば逆方向へ循環
			if(_old != bannarItem_.Length-1 || _now != 0)
				bFlg = false;
		}

		// 現在位置最小・最大Ｘ座標ボジション
		GameObject max = bannarItem_[0].objct_;
		GameObject min = bannarItem_[0].objct_;
		// 現在のバナーより右・左にあるバナー数
		int cntMax = 0, cntMin = 0;
		// バナー数ループ
		for ( int i=1 ; i < bannarItem_.Length ; i ++ )
		{
			Vector3 pos = bannarItem_[i].objct_.transform.localPosition;
			if(max.transform.localPosition.x < pos.x)
			{
				max = bannarItem_[i].objct_;
			}
			if(min.transform.localPosition.x > pos.x)
			{
				min = bannarItem_[i].objct_;
			}
			if(i == _now)
				continue;
			Vector3 poscur = bannarItem_[_now].objct_.transform.localPosition;
			if(bannarItem_[i].objct_.transform.localPosition.x < poscur.x)
			{
				cntMin ++;
			}
			if(bannarItem_[i].objct_.transform.localPosition.x > poscur.x)
			{
				cntMax ++;
			}
		}
		// With 4 banners the target is 1 to the left and 2 to the right; if the side being moved
		// toward has fewer, the object on the far side is moved next to the near edge.
		int bannarHalf = (bannarItem_.Length-1)/2;
		if(bFlg)
		{
			bannarHalf += (bannarItem_.Length-1)%2;
			if(cntMax < bannarHalf)
			{
				Vector3 pos = max.transform.localPosition;
				pos.x += uiGrid_.cellWidth;
				min.transform.localPosition = pos;
			}
		}
		else
		{
			if(cntMin < bannarHalf)
			{
				Vector3 pos = min.transform.localPosition;
				pos.x -= uiGrid_.cellWidth;
				max.transform.localPosition = pos;
			}
		}
	}
	
	//バナーの名前を　berNameに + indexの形で作成
	public string GetBannarName( int _infoIndex )
	{
		// Examples: 4 gives "home_banner_hunt" plus the weekday number, so "home_banner_hunt3" on
		// Wednesday; 2 gives "home_banner2".
		string bannarName = "home_banner";
		if( _infoIndex == WeekDayHuntingIndex_ )
		{
			bannarName = bannarName + "_hunt" + GetDayOfWeekIndex();
		}
		else if( _infoIndex == LimitHuntingIndex_ )
		{
			bannarName += "_timehunt1";
		}
		else if( _infoIndex == WarIndex_ )
		{
			bannarName += "_war";
		}
		else
		{
			bannarName = bannarName + string.Empty + _infoIndex;
		}
		return bannarName;
	}
	
	//********************  曜日ごとのバナーファイル名を取得  ************************
	public string GetDayOfWeekBannarName( string _bannarName, int _dayOfWeekIndex )
	{
		string bannarName = string.Empty;
		//ファイル名を　キャンマで配列
		if( !string.IsNullOrEmpty( _bannarName ) )
		{
			// Picks the entry for the weekday from a comma list: "a,b,c" with 2 gives "b"; a day
			// past the list end gives an empty string.
			string[] bannarNameList = _bannarName.Split(new char[]{','});
			int index = _dayOfWeekIndex - 1;
			if( bannarNameList.Length > index )
			{
				bannarName = bannarNameList[ index ];
			}
		}
		
		return bannarName;
	}
	
	public int GetDayOfWeekIndex()
	{
		DayOfWeek day = DateTime.Now.DayOfWeek;
		// DayOfWeek runs Sunday 0 to Saturday 6; Sunday is set to 7 below, so Monday through
		// Sunday map to 1 through 7.
		int num = (int)day;
		if( day == DayOfWeek.Sunday )
		{
			// Sundayをlast day of weekとして取得する為
			num = 7;
		}
		return num;
	}
		
	public void ChangeNumBannar( int _num )
	{
		//表示中のバナー番号の切り替え
		cmpNumParty_.ChangeDrawNumParty( _num );
	}
	
	public void SetSceneIntent_HuntStage( HuntingStage.STAGE_TYPE _type )
	{
		// A fresh intent replaces whatever was stored under INTENT_REQUEST_SCENE.
		IntentManager.Intent intent = new IntentManager.Intent();
		intent.putObject( CmpHuntingStageSelectScene.INTENT_TAG_STAGE_TYPE, _type );
		Singleton<IntentManager>.instance.putIntent( IntentManager.INTENT_REQUEST_SCENE, intent );
	}
}
