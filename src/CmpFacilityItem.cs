/*
 * Drives one facility tile on the facility screen from a FacilityData record. SetData must run
 * first: it looks up the scene controller and the tile's child objects, then UpData sets the
 * image, level text, curtain and time board from the state. Each frame, Update counts down an
 * upgrade, fades the curtain, applies the level-up and hands the result to the scene. For
 * producing facilities it also shows a bobbing harvest icon that later turns into a full icon.
 * Taps are routed to harvest, guild, smithy or upgrade windows through the scene controller, which
 * also holds the shared tryConnect flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CmpFacilityItem : MonoBehaviour {

	/// <summary>
	/// A class, so whoever passed the record in sees the changes Update makes to state_, level_ and
	/// productionStartTime_.
	/// </summary>
	public class FacilityData {

		public enum FacilityState {
			Normal,
			Upgrade,
			Close,
			Open,
		}
		
		public enum ProductionType {
			None,
			Gold,
			Food,
			Exp,
		}

		public int level_;
		public FacilityState state_;
		public ProductionType productionType_;
		/// <summary>
		/// Moment the current upgrade finishes; Update compares it with DateTime.Now.
		/// </summary>
		public DateTime timeLimit_;
		/// <summary>
		/// Start of the current production cycle; the harvest icon appears 90 seconds after it, and
		/// a finished level-up resets it.
		/// </summary>
		public DateTime productionStartTime_;
		/// <summary>
		/// Once this moment has passed while the harvest icon shows, the icon switches to the full
		/// one.
		/// </summary>
		public DateTime productionEndTime_;

		public FacilityData( int _lv, FacilityState _state, ProductionType _proType, DateTime _timeLimit, DateTime _proStartTime, DateTime _proEndTime ) {
			level_ = _lv;
			state_ = _state;
			productionType_ = _proType;
			timeLimit_ = _timeLimit;
			productionStartTime_ = _proStartTime;
			productionEndTime_ = _proEndTime;
		}

		/// <summary>
		/// 生産場か施設建造場の初期化データ
		/// </summary>
		public FacilityData() {
			// Level 0 and Close: the tile shows no image and ignores taps until the state changes.
			level_ = 0;
			state_ = FacilityState.Close;
			productionType_ = ProductionType.None;
			timeLimit_ = new DateTime();
			productionStartTime_ = new DateTime();
			productionEndTime_ = new DateTime();
		}
	}

	//------------------------------

	// 施設名まで含んだフレーム
	private GameObject objNameFrame_;
	// label Lv
	private UILabel label_level_;
	// 施設Img
	private UISprite sprite_img_;
	// レベルアップ時とかに覆うカーテン
	private UISprite sprite_curtain_;

	//------------------------------

	// 制限時間ボード
	private GameObject objTimeLimitBoard_;
	// label 制限時間
	private UILabel label_timeLimie_;
	// タッチボタン
	private UIButton button_touch_;

	//------------------------------

	// 獲得アイコン
	private GameObject objGetItemIcon_;
	// 獲得アイコン(満杯)
	private GameObject objGetItemMaxIcon_;

	//------------------------------

	// カーテンを開けるフラグ
	private bool openCurtainFlag_;
	// 獲得アイコンが出てる
	private bool getItemIconFlag_;
	// 獲得アイコンが満杯
	private bool getItemMaxFlag_;
	/// <summary>
	/// The harvest icon bobs on a 2-second cycle, rising up to 20 units.
	/// </summary>
	private readonly float ActionIconSecond = 2.0f;
	private readonly float ActionIconDistance = 20.0f;
	/// <summary>
	/// Seconds into the current bob cycle; set to 0 whenever the icon first appears.
	/// </summary>
	private float actionIconTime_;

	/// <summary>
	/// 親のゲームオブジェクトと紐付ける処理ができてないから、親ゲームオブジェクトを探してこっちで紐づける
	/// </summary>
	private CmpFacilitySceneMain cmpSceneMain_;

	//------------------------------

	// 施設の種類
	private CmpFacilitySceneMain.FacilityType facilityType_;
	// データ
	private FacilityData facilityData_;

	// Use this for initialization
	void Start () {
	
		actionIconTime_ = 0.0f;
	}

	// Update is called once per frame
	void Update () {

		// Nothing runs until SetData or the property has supplied data.
		if ( facilityData_ != null ) {
			// 建設中でまだカーテンが開いてない状態
			if ( facilityData_.state_ == FacilityData.FacilityState.Upgrade && openCurtainFlag_ == false ) {
				TimeSpan time = facilityData_.timeLimit_ - DateTime.Now;
				
				if ( time.Minutes > -1 ) {
					TimeSpan nTime = CommonUtility.GetFacilityTimeLeft( time );
					
					// Under one hour, only minutes are shown. Otherwise days fold into hours: 1
					// day 3 h 20 min reads 27時間20分, and 27 h 0 min reads 27時間.
					if ( nTime.Hours <= 0  && nTime.Days <= 0 ) {
						label_timeLimie_.text = string.Format( "{0}分", nTime.Minutes );
					}
					else {
						int hour = (nTime.Days * 24) + nTime.Hours;
						
						if ( nTime.Minutes <= 59 && nTime.Minutes > 0 ) {
							label_timeLimie_.text = string.Format( "{0}時間{1}分", hour, nTime.Minutes );
						}
						else {
							label_timeLimie_.text = string.Format( "{0}時間", hour );
						}
					}
				}
				
				// 制限時間に達していたら、カーテンを開けるフラグをオンに
				if ( DateTime.Now > facilityData_.timeLimit_ ) {
					
					// The fade branch takes over from the next frame.
					openCurtainFlag_ = true;
					
					// 制限時間ボードは非表示にしてしまう
					objTimeLimitBoard_.SetActive( false );
				}
			}
			// カーテンが開く動作に入っている場合
			else if ( facilityData_.state_ == FacilityData.FacilityState.Upgrade && openCurtainFlag_ == true ) {
				
				TimeSpan difTimeSpan = DateTime.Now - facilityData_.timeLimit_;
				
				// カーテンを徐々に薄く
				Color colorCurtain = sprite_curtain_.color;
				// Lerp clamps its factor, so alpha falls from 1 to 0 over the first second after
				// timeLimit_; 250 ms gives 0.75.
				colorCurtain.a = Mathf.Lerp( 1.0f, 0.0f, (float)difTimeSpan.TotalMilliseconds/1000.0f );
				sprite_curtain_.color = colorCurtain;
				
				
				// レベル上げなどは、サーバーから受け取ったデーターを元に
				// 移動前に処理を行う。施設の移動がロード中にできないように制限を加えるロード完了後に処理は必要ない
				if ( difTimeSpan.TotalMilliseconds > 1000.0 ) {
					
					// リソースデーターの変動
					// リソースの上限値に変動がある施設の場合の処理
					UpDateValue();
					
					// レベルアップなどの処理
					facilityData_.state_ = FacilityData.FacilityState.Normal;
					// UpDateValue runs before this increment because it reads level_ + 1 as the
					// new level.
					facilityData_.level_ ++;

					if ( facilityData_.productionType_ != FacilityData.ProductionType.None ) {
						// The production timer restarts at completion, so the 90-second icon wait
						// starts over.
						facilityData_.productionStartTime_ = DateTime.Now;
					}

					// While tryConnect is set, no second status load is started; the updated
					// record goes to the scene's UpData instead.
					if ( cmpSceneMain_.tryConnect == false ) {
						cmpSceneMain_.tryConnect = true;
						StartCoroutine( cmpSceneMain_._LoadFacilityStatus(()=>{}, true) );
					}
					else {
						cmpSceneMain_.UpData( facilityType_, facilityData_ );
					}
				}
			}


			// 建設中でも、生産促さない施設の場合は、何もしない
			// 施設は存在していて
			// 獲得アイコンが出ていない状態
			if ( facilityData_.state_ == FacilityData.FacilityState.Normal &&
			    facilityData_.productionType_ != FacilityData.ProductionType.None ) {
				
				// 食料とゴールドの生産量が満タンになったかどうかの判定
				// フラグが生産量満タンになっていないことを調査
				if ( getItemMaxFlag_ == false ) {
					
					// First stage: the harvest icon appears once 90 seconds have passed since
					// production started.
					if ( getItemIconFlag_ == false ) {
						// 現在時刻と生産開始時刻の時間差を取る
						TimeSpan productDif = DateTime.Now - facilityData_.productionStartTime_;

						//　アイコンが表示される初回は、時間差の基準値を1.5分にする
						if ( productDif.TotalSeconds >= 90.0 ) {
							// 獲得アイコンを表示
							objGetItemIcon_.SetActive( true );

							getItemIconFlag_ = true;
							actionIconTime_ = 0.0f;
						}
					}
					// 獲得アイコン表示が実行されている場合
					else {
						// 現在時刻が生産にかかる時間に到達していたら生産量満タンにする
						if ( DateTime.Now > facilityData_.productionEndTime_ ) {
							// Second stage: the full icon replaces the normal one, and
							// getItemMaxFlag_ stops these checks until a harvest clears it.
							objGetItemMaxIcon_.SetActive( true );
							objGetItemIcon_.SetActive( false );
							getItemMaxFlag_ = true;
						}
					}
				}

				// 獲得アイコン表示中！！
				if ( getItemIconFlag_ == true ) {
					actionIconTime_ += Time.deltaTime;
					float vol = 0.0f;
					// Wraps the cycle every 2 seconds. In the first second the offset rises
					// linearly from 0 to 20, so 0.5 s gives 10.
					if ( actionIconTime_ >= ActionIconSecond ) {
						actionIconTime_ = 0.0f;
					}
					
					float tmpTime = ActionIconSecond/2;
					if ( actionIconTime_ < tmpTime ) {
						vol = Mathf.Lerp( 0.0f, ActionIconDistance, actionIconTime_ / tmpTime );
					}
					else {
						vol = Mathf.Lerp( ActionIconDistance, 0.0f, actionIconTime_ - tmpTime / tmpTime );
					}

					Vector3 ve = new Vector3( 0.0f, vol, 0.0f );
					objGetItemIcon_.transform.localPosition = ve;
					// Both icons move together, so whichever one is active bobs.
					objGetItemMaxIcon_.transform.localPosition = ve;
				}

			}
		}
	}

	/// <summary>
	/// Caches the scene controller from RootObject/Script and the child objects by their paths, so
	/// the tile prefab must contain these named children.
	/// </summary>
	public void SetData( CmpFacilitySceneMain.FacilityType _facilityType, FacilityData _data ) {

		facilityType_ = _facilityType;
		facilityData_ = _data;

		cmpSceneMain_ =  GameObject.Find( "RootObject/Script" ).GetComponent< CmpFacilitySceneMain >();

		label_timeLimie_ = transform.FindChild( "TimeBoard/Value" ).GetComponent< UILabel >();
		objTimeLimitBoard_ = transform.FindChild( "TimeBoard" ).gameObject;

		sprite_curtain_ = transform.FindChild( "Curtain" ).GetComponent< UISprite >();
		// Starts opaque so the fade in Update begins from full alpha.
		sprite_curtain_.color = Color.white;
		sprite_img_ = transform.FindChild( "Img" ).GetComponent< UISprite >();

		objNameFrame_ = transform.FindChild( "NameFrame" ).gameObject;
		button_touch_ = transform.FindChild( "Touch" ).GetComponent< UIButton >();

		// ギルドとスミスは施設レベルは存在しない
		if ( facilityType_ != CmpFacilitySceneMain.FacilityType.Smithy &&
		    facilityType_ != CmpFacilitySceneMain.FacilityType.Guild ) {
			// Smithy and Guild keep label_level_ null, and UpData checks for that.
			label_level_ = objNameFrame_.transform.FindChild( "LevelFrame/Value" ).GetComponent< UILabel >();
		}

		// 施設の生産場モードだったら、獲得アイコンがあるから、そのデータを取得
		if ( facilityData_.productionType_ != FacilityData.ProductionType.None ) {
			// 獲得アイコン
			objGetItemIcon_ = transform.FindChild( "ProIcon" ).gameObject;
			// The icons are looked up only for producing tiles, and Update touches them only for
			// those tiles.
			objGetItemIcon_.SetActive( false );
			// 獲得アイコン(満杯)
			objGetItemMaxIcon_ = transform.FindChild( "ProMaxIcon" ).gameObject;
			objGetItemMaxIcon_.SetActive( false );
		}

		// 状態判定フラグをオフ
		getItemIconFlag_	= false;
		getItemMaxFlag_	= false;

		UpData( facilityType_, facilityData_ );
	}

	// 施設のCmp額情報を更新
	public void UpData( CmpFacilitySceneMain.FacilityType _facilityType, FacilityData _data ) {
		facilityType_ = _facilityType;
		facilityData_ = _data;
		
		// Cleared so that an incoming Upgrade state restarts the countdown branch in Update.
		openCurtainFlag_ = false;
		
		bool curtainingFlag = false;		// 制限時間を表示して、カーテンをかけているかどうかの判定
		bool timeBoardActiveFlag = false; // 制限時間ボードの表示フラグ
		bool faciObjActiveFlag = true;		// 施設が表示だったら、タッチイベントもシーンの移動も可能にする
		// Close hides the name frame, blanks the image and disables touch.
		if ( facilityData_.state_ == FacilityData.FacilityState.Close ) {
			faciObjActiveFlag = false;
			sprite_img_.spriteName = string.Empty;
			button_touch_.enabled = false;
		}
		else {
			string teStr = string.Empty;
			button_touch_.enabled = true;
			// 空きボックス表示
			if ( facilityData_.state_ == FacilityData.FacilityState.Open ) {
				
				// Open is an empty plot, shown with a dash for its level.
				sprite_img_.spriteName = "base_empty";
				teStr = "-";
			}
			// 施設の表示
			else if ( facilityData_.state_ == FacilityData.FacilityState.Normal ) {
				
				sprite_img_.spriteName = CmpFacilitySceneMain.GetFacilityImgName( facilityType_ );
				teStr = string.Empty + facilityData_.level_;
			}
			// 建築状態
			else if ( facilityData_.state_ == FacilityData.FacilityState.Upgrade ) {
				
				// Upgrade leaves the image as it is and shows the curtain and time board; level 0,
				// as on a first build, shows a dash.
				curtainingFlag = true;
				timeBoardActiveFlag = true;
				
				teStr = facilityData.level_ == 0 ? "-" : string.Empty + facilityData.level_;
			}
			
			if ( label_level_ != null ) {
				label_level_.text = teStr;
			}
		}
		
		
		objNameFrame_.SetActive( faciObjActiveFlag );
		
		
		objTimeLimitBoard_.SetActive( timeBoardActiveFlag );
		sprite_curtain_.gameObject.SetActive( curtainingFlag );
	}

	/// <summary>
	/// 施設レベルが上昇した場合にGameMasterの中身を見て、リソースデータを更新
	/// サーバーのデータも更新すること
	/// </summary>
	private void UpDateValue() {

		// Adds the new level's resource caps to the user totals. The table must contain level_ +
		// 1, which is why this runs before level_ is incremented. The first three entries of
		// beforeVol are always 0, so each cap is added whenever the new value is non-zero: a
		// maxFood_ of 500 adds 500 to MaxFood.
		Dictionary<int, MasterFacilityData> table = MasterFacilityData.GetFacilityTable( CmpFacilitySceneMain.GetFacilityType( facilityType ) );

		// レベルアップ後のマスターデータ
		MasterFacilityData master = table[ facilityData.level_ + 1 ];
		MasterFacilityData beforeMaster = null;

		// 拠点のレベルは上限以上は上がらないから、そのチェックで事前チェック
		// レベル1だったら、レベル0は存在しないから、そのチェック
		if ( facilityData.level_ != 0 ) {
			beforeMaster = table[ facilityData.level_ ];
		}

		// レベルアップ後と、前のレベル情報
		int[] afterVol = new int[]{ master.maxFood_, master.maxGold_, master.maxUnit_, master.productionLimit_, master.productionVolume_ };
		int[] beforeVol = null;
		if ( facilityData.level_ != 0 ) {
			beforeVol = new int[]{ 0, 0, 0, beforeMaster.productionLimit_, beforeMaster.productionVolume_ };
		}
		else {
			beforeVol = new int[]{ 0, 0, 0, 0, 0 };
		}

		// リソースデータを更新
		if ( afterVol[ 0 ] != beforeVol[ 0 ] ) {
			Singleton< UserDataManager >.instance.MaxFood += afterVol[ 0 ];
		}
		if ( afterVol[ 1 ] != beforeVol[ 1 ] ) {
			Singleton< UserDataManager >.instance.MaxGold += afterVol[ 1 ];
		}
		if ( afterVol[ 2 ] != beforeVol[ 2 ] ) {
			Singleton< UserDataManager >.instance.MaxUnit += afterVol[ 2 ];
		}

		// UI更新
		cmpSceneMain_.UpDataStatusBar();
	}

	/// <summary>
	/// カーテンを開ける
	/// </summary>
	public void OpenCurtain() {
		// Only hides the time board; the curtain fade itself is driven by Update.
		objTimeLimitBoard_.SetActive( false );
	}

	/// <summary>
	/// Checks run in order: closed tiles ignore taps, a showing harvest icon takes priority, then
	/// Guild and Smithy in Normal state open their own screens.
	/// </summary>
	public void TapFacility() {

		// 施設が非表示状態だったら、タップイベントは全て無効にする
		if ( facilityData_.state_ == FacilityData.FacilityState.Close ) {
			return;
		}

		// 獲得アイコン表示中は
		if ( getItemIconFlag_ ) {
			TapGetItemIcon( gameObject );
			return;
		}

		// ギルドのみは例外処理で別処理
		if ( facilityData_.state_ == FacilityData.FacilityState.Normal && facilityType_ == CmpFacilitySceneMain.FacilityType.Guild ) {
			cmpSceneMain_.TapGuild();
		}
		// スミスは例外処理で別処理
		else if ( facilityData_.state_ == FacilityData.FacilityState.Normal && facilityType_ == CmpFacilitySceneMain.FacilityType.Smithy ) {
			cmpSceneMain_.TapSmithy();
		}
		// それ以外の施設の場合。
		else {
			// 誰かがレベルアップ中な場合は
			CmpFacilityItem cmpUp = cmpSceneMain_.CheckUpGradeing();
			// Every other case, including Guild or Smithy in a non-Normal state, first checks for
			// an upgrade already under way and, if so, opens the other-upgrade window.
			if ( cmpUp != null ) {
				cmpSceneMain_.CreateOtherUpgradeWindow( cmpUp, this );
			}
			else {
				// 選択したのが拠点で、そして、初期状態で最大値でない場合はレベルがアップできる
				if ( facilityType_ == (CmpFacilitySceneMain.FacilityType.Base) && facilityData_.level_ < 20 ) {
					// The base upgrades up to level 20. Other facilities upgrade up to level 10,
					// and only when the base has reached the next level's reqHomeLevel_.
					cmpSceneMain_.CreateBaseUpGradeWindow( this );
				}
				// 拠点以外の場合も建築開始できる
				else if ( facilityType_ != CmpFacilitySceneMain.FacilityType.Base && facilityData_.level_ < 10 ) {
					// 次のレベルのマスターデータを取得
					// 必要最低家レベルを参照して、情報ウィンドウを呼び出すかどうかを判定
					MasterFacilityData masterData =
						MasterFacilityData.GetFacilityData( CmpFacilitySceneMain.GetFacilityType( facilityType_ ),
					                                   facilityData_.level_ + 1 );

					// 拠点施設を検索して、現在のレベルを取得
					int nowBaceLv = cmpSceneMain_.SearchFacility( CmpFacilitySceneMain.FacilityType.Base ).facilityData_.level_;

					// Example: a farm at level 3 whose level-4 row needs home level 5, with the
					// base at 4, opens the shortage window with 5.
					if ( nowBaceLv >= masterData.reqHomeLevel_ ) {
						cmpSceneMain_.CreateUpGradeWindow( this );
					}
					else {
						// 必要最低家レベル足りてない警告表示
						cmpSceneMain_.CreateShortageHomeLevelWindow( masterData.reqHomeLevel_ );
					}
				}
			}
		}
	}

	public void TapGetItemIcon( GameObject _obj ) {

		// Acts only when the object's name equals the facility type's name. TapFacility passes
		// this tile's own object, so the tile must be named after its type.
		if ( _obj.name == facilityType_.ToString() ) {

			Singleton < SoundManager >.instance.Play( SoundType.SE, SoundResource.CommonSE( SoundResource.SE_COMMON_TYPE.GET_RESOURCE ), 1.0f );

			// The harvest runs in the scene's coroutine; the callback receives unit ids and levels
			// plus the gold, exp and food gained.
			StartCoroutine( cmpSceneMain_._Harvest( ( int[] _ids, int[] _lv, int gold, int exp, int food ) => {

				objGetItemIcon_.SetActive( false );
				objGetItemMaxIcon_.SetActive( false );
				
				// 状態判定フラグをオフ
				getItemIconFlag_	= false;
				getItemMaxFlag_	= false;

				// Picks the amount matching this tile's production type; any other type stays 0.
				int vol = 0;
				switch ( facilityData_.productionType_ )
				{
					case CmpFacilityItem.FacilityData.ProductionType.Gold:
						vol = gold;
						break;
					
					case CmpFacilityItem.FacilityData.ProductionType.Exp:
						vol = exp;
						break;
					
					case CmpFacilityItem.FacilityData.ProductionType.Food:
						vol = food;
						break;
				}
				
				// 獲得時エフェクト出す
				cmpSceneMain_.CreateHarvestProduction( this, vol );
				
				// 強化上限ユニットのレベル上げウィンドウを作成
				if ( facilityData_.productionType_ == CmpFacilityItem.FacilityData.ProductionType.Exp &&
				    _ids != null && _lv != null &&
				    _ids.Length > 0 && _lv.Length > 0 ) {
					
					// Only Exp harvests with non-empty id and level arrays open the max-level unit
					// window.
					cmpSceneMain_.CreateMaxLevelUnitWindow( _ids, _lv );
				}
				
			}, this ) );
		}
	}

	public FacilityData facilityData {
		set {
			// Replaces the record without refreshing the visuals; UpData does that.
			facilityData_ = value;
		}

		get {
			return facilityData_;
		}
	}

	public CmpFacilitySceneMain.FacilityType facilityType {
		get {
			return facilityType_;
		}
	}

}
