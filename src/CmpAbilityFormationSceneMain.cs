/*
 * Shows five ability parties in a scroll grid that centers one party at a time. It loads the
 * ability icon bundle and the party deck data from the server, then gives the party list to the
 * scroll view. Start calls LoadStart, which wires up the arrows and runs _LoadStart; that
 * coroutine waits for the icons and for _GetAbility, fires abilityPartyFinished_, and then reads
 * the "AbilityFormation" intent and the tutorial state. OnObjectCenter keeps nowDrawAbility_ in
 * step with the centered party, and the arrow, go and formation buttons all act on that index.
 */
using UnityEngine;
using System.Collections;

public class CmpAbilityFormationSceneMain : CmpFormationConfirmation {

	/// <summary>
	/// Signature of the callback that _GetAbility calls once the deck data has been applied to the
	/// scroll view.
	/// </summary>
	public delegate void AbilityListLoadedDelegate();
	public delegate void AbilityPartyFinished();

	private FadeManager fadeManager_;
	
	public CmpBaseScene cmpBase_;
	public AbilityPartyFinished abilityPartyFinished_;
	public CmpHuntingPartyNumParty cmpNumParty_;
	public CmpHuntingPartyArrow cmpArrow_;
	public CmpAbilityFormationScrollView cmpScrollView_;
	
	private SpriteAsset abilityIconAssets_;
	/// <summary>
	/// Index of the centered party, 0 to 4; only OnObjectCenter changes it, so it follows whatever
	/// the grid settles on.
	/// </summary>
	private int nowDrawAbility_;
	/// <summary>
	/// LoadStart does nothing once this is true; it is set only after loading finishes.
	/// </summary>
	private bool loadEndFlag_;

	/// <summary>
	/// Order matters: a finished adventure advances the step by adding one, so Scenario moves to
	/// FormationTap and Scenario2 moves to End2.
	/// </summary>
	private enum TutorialScene : int {
		Scenario,		//初期チュートリアルシナリオ
		FormationTap,	//フォーメーションパネル誘導
		End,
		Scenario2,		//新アビリティシナリオ
		End2,           //新アビリティシナリオ終了
	};

	private readonly string TUTORIAL_STORY1_ID = "9016";
	private readonly string TUTORIAL_STORY2_ID = "9017";
	private UIDragScrollView dragScrollView_;
	private BoxCollider autoFormationButton_;
	private GameObject objTutorial_;
	private CmpFooterMenu cmpFooter_;
	private bool tutorialFlag_ = false;
	private TutorialScene tutorialScene_;

	// Use this for initialization
	void Awake () {
	
		this.fadeManager_ = Singleton<FadeManager>.instance;
		this.nowDrawAbility_ = 0;

		//ボックス中央に来たとき呼ばれるコールバックの登録
		( this.transform.Find("Scroll View/Grid").GetComponent<UICenterOnChild>()).onCenter = OnObjectCenter;
	}

	void OnDestroy(){
		fadeManager_ = null;
		abilityIconAssets_ = null;
	}

	// Use this for initialization
	void Start () {
	
		// When CheckScreen returns true, the screen starts no loading and plays no BGM.
		if(this.CheckScreen()){
			return;
		}

		this.LoadStart();

		this.cmpBase_.PlaySceneBGM();
	}

	public void LoadStart(){
		if( this.loadEndFlag_ == false ){
			this.cmpBase_ = GameObject.Find("RootObject/Script").GetComponent<CmpBaseScene>();
			StartCoroutine( this._LoadStart() );
			//メインのアローの初期化
			if(this.cmpArrow_){
				this.cmpArrow_.SetTouchDelegate(this.TapRightArrow, this.TapLeftArrow);
				// Starts at index 0, because Awake reset nowDrawAbility_.
				this.cmpArrow_.SetArrow(this.nowDrawAbility_);
			}
			//人数表示パネルの初期化
			if(this.cmpNumParty_){
				this.cmpNumParty_.SetNumMax(5, true);
			}
		}
	}

	public IEnumerator _LoadStart() {
		if (this.cmpBase_ != null) {
			this.cmpBase_.ShowLoadingDialog();
		}
		// Waits one frame so the loading dialog is shown before any loading starts.
		yield return 0;

		bool res = false;
		// The icons and the party list are fetched only when no icon asset is held yet; otherwise
		// loading is skipped and the code goes straight to the tutorial check.
		if (this.abilityIconAssets_ == null) {
			SpriteAsset.Callback loaded = null;
			loaded = delegate(SpriteAsset _data) {
				if (_data.isSuccess ()) {
					_data.ReadAllSprite (); _data.CloseBundle ();
					this.abilityIconAssets_ = _data;
					res = true;
				} else {
					// On failure the same callback asks for the bundle again, so it keeps retrying
					// until it succeeds while the loop below waits.
					SpriteAsset.Load (SpriteAsset.BUNDLE.abilityicon, loaded);
				}
			};
			SpriteAsset.Load (SpriteAsset.BUNDLE.abilityicon, loaded);

			while (!res) {
				yield return 0;
			}
			yield return 0;

			bool loadAbility = false;
			StartCoroutine (
				_GetAbility (delegate() {
					loadAbility = true;
				}, true));
			while(!loadAbility){
				yield return 0;
			}
		} else {
			res = true;
		}
		// Set before abilityPartyFinished_ fires, so a LoadStart call made from that callback does
		// no further work.
		this.loadEndFlag_ = true;

		if (this.abilityPartyFinished_ != null) {
			this.abilityPartyFinished_();
		}
		yield return 0 ;

		bool tutorialUnitSet = false ;
		IntentManager intentManager = Singleton<IntentManager>.instance ;
		IntentManager.Intent intent = intentManager.getIntent("AbilityFormation") ;
		// With no saved intent, a new one is registered and both tutorial flags stay false;
		// otherwise they carry over from an earlier visit to this screen.
		if( intent == null ) {
			intent = new IntentManager.Intent() ;
			intentManager.putIntent( "AbilityFormation", intent ) ;
			intent = intentManager.getIntent("AbilityFormation") ;
		} else {
			tutorialFlag_ = intent.getBool( "TutorialFlag", false ) ;
			tutorialUnitSet = intent.getBool( "TutorialUnitSet", false ) ;
		}

		// Tutorial state 8 forces the tutorial on, whatever the intent says.
		if( Singleton<UserDataManager>.instance.IsTutorial() &&
	        Singleton<UserDataManager>.instance.tutorial.State == TutorialState.State_8) {
			tutorialFlag_ = true;
		}

		if (tutorialFlag_) {
			this.StartTutorial(tutorialUnitSet);
		}

		if (this.cmpBase_ != null) {
			this.cmpBase_.DismissLoadingDialgog();
		}
	}

	/// <summary>
	/// Asks the server for the ability decks and calls _load after the data is applied. On an
	/// error, choosing the positive button starts a fresh _GetAbility with the same _load, and that
	/// new run calls _load once it succeeds.
	/// </summary>
	private IEnumerator _GetAbility(AbilityListLoadedDelegate _load, bool _first){

		bool res = false;
		yield return 0;
		Singleton<API.Connector>.instance.GetHuntingAbility_server(delegate(API.Response _res) {
			if( _res.isSuccess() ){
				API.DeckData[] deckDatas = _res.ReadDeck();
				//キャラの生成
				this.cmpScrollView_.SetAbilityFormationData( deckDatas, this.abilityIconAssets_ );

                if (CheckScreen())
                {
 
                }
                else if (_first)
                {
                    // The back button is set to return to AbilityTopScene only on the first load,
                    // and only when CheckScreen is false.
                    this.backButton_delegate_ = () =>
                    {
                        this.fadeManager_.LoadLevel("AbilityTopScene");
                    };
                }
      
                //表示初期パーティの変更
				this.SetFirstDrawParty( this.GetPartyNumber(SaveData.SD_INT.last_use_ability_party_num) );
				res = true;
			}else{
				TraceLogUtility.Log("GetHunitngAbility: error");
				Singleton<API.Connector>.instance.LaunchError( _res, GameObject.Find("UI Root"), (Dialog.DialogButtonType _type) => {
						if (_type == Dialog.DialogButtonType.Positive) {
							if (this.cmpBase_ != null) {
								this.cmpBase_.ShowLoadingDialog();
							}
							StartCoroutine( this._GetAbility(_load, _first));
						}
				}, false);
			}
		});

		while(!res){
			yield return 0;
		}

		_load();
	}

	/// <summary>
	/// Removes the five party items and reloads them from the server. It passes _first as false, so
	/// the back button is left as it was.
	/// </summary>
	public IEnumerator DeleteItem(){
		if (this.cmpBase_ != null) {
			this.cmpBase_.ShowLoadingDialog();
		}
		yield return 0 ;

		for( int i = 0; i < 5; i++){
			var item = this.cmpScrollView_.GetHuntingPartyItem(i);
			if(item != null){
				GameObject.Destroy(item.gameObject);
			}
		}

		yield return null;

		bool loadAbility = false;
		StartCoroutine (
		_GetAbility (delegate() {
			loadAbility = true;
		}, false));
		while(!loadAbility){
			yield return 0;
		}

		yield return 0 ;

		if (this.cmpBase_ != null) {
			this.cmpBase_.DismissLoadingDialgog();
		}
	}


	//真ん中の箱が変わったときに呼ばれる
	public void OnObjectCenter(GameObject obj){

		//何番目の箱か持ってくる
		int num = 0;
		// Item names are PARTY_OBJECT_NAME followed by the index, so the prefix followed by "3"
		// gives 3; if parsing fails, num is 0.
		int.TryParse(obj.name.Remove(0, (this.cmpScrollView_.PARTY_OBJECT_NAME).Length), out num);
		
		//中央のパーティ番号の更新
		this.cmpNumParty_.ChangeDrawNumParty(num);

		//右左の矢印の設定
		this.nowDrawAbility_ = num;
		this.cmpArrow_.SetArrow(this.nowDrawAbility_);
	}

	//初期表示パーティの変更（アビリティ一覧から非同期で呼ばれるので注意）
	//知らないスクリプトから呼ばれるので変えるな
	public void SetFirstDrawParty(int _formationNumber){

		if( _formationNumber < 0 || _formationNumber >= 5){
			_formationNumber = 0;
		}
		
		UICenterOnChild center = this.cmpScrollView_.transform.FindChild("Grid").GetComponent<UICenterOnChild>();
		CmpAbilityFormationData targetParty = this.cmpScrollView_.GetHuntingPartyItem( _formationNumber );
		if( targetParty != null ){

			// A strong spring makes the grid snap almost at once, then 8 is restored so later
			// scrolling stays smooth.
			center.springStrength = 1280;
            center.CenterOn(targetParty.transform);
			center.springStrength = 8;
		}
	}

	public void StartTutorial( bool _second=false ){
		this.tutorialFlag_ = true;

		this.dragScrollView_ = this.transform.Find("draggable").GetComponent<UIDragScrollView>();
		this.autoFormationButton_ = this.transform.Find("Formation/Button/AutoFormationButton").GetComponent<BoxCollider>();
		this.objTutorial_ = this.transform.Find("Formation/TutorialPanel").gameObject;
		this.cmpFooter_ = GameObject.Find("UI Root").GetComponentInChildren<CmpFooterMenu>();
		// Arrow touches are turned off for the tutorial, since tutorialFlag_ was just set to true.
		this.cmpArrow_.SetEnabledArrowTouch(! this.tutorialFlag_);

		// _second selects the new-ability scenario in place of the first tutorial.
		this.tutorialScene_ = ( _second ) ? TutorialScene.Scenario2 : TutorialScene.Scenario ;
		this.SetTutorialScene();
	}

	//チュートリアルアドベンチャー
	private void CreateTutorialAdv(){
		var advId = this.TUTORIAL_STORY1_ID;
		if ( this.tutorialScene_ == TutorialScene.Scenario2 ){
			advId = this.TUTORIAL_STORY2_ID;
		}
		CmpAdventureMain cmpAdv = AdventureCall.CallAdventure( GameObject.Find("UI Root"), advId, this.cmpBase_ );
		cmpAdv.endDelegate_ = () => {
			// Moves to the next enum value, for example Scenario (0) to FormationTap (1), and runs
			// that step.
			this.tutorialScene_ = this.tutorialScene_ + 1;
			this.SetTutorialScene();
		};
	}

	private void SetTutorialScene() {
		switch( this.tutorialScene_ ){

		case TutorialScene.Scenario:

			this.CreateTutorialAdv();
			break;

		case TutorialScene.FormationTap:

			// Stops dragging and auto formation so that only the tutorial panel's guidance
			// applies.
			this.dragScrollView_.enabled = false;
			this.autoFormationButton_.enabled = false;
			this.objTutorial_.SetActive(true);

			break;

		case TutorialScene.End:

			this.dragScrollView_.enabled = true;
			this.autoFormationButton_.enabled = true;
			this.objTutorial_.SetActive(false);

			break;

		case TutorialScene.Scenario2:

			this.CreateTutorialAdv();
			break;

        // Clears both saved tutorial flags so the tutorial does not restart on the next visit,
        // then lets the base scene take the tutorial forward.
        case TutorialScene.End2:
			//チュートリアルアドベンチャー片付け
			IntentManager intentManager = Singleton<IntentManager>.instance ;
			IntentManager.Intent intent = intentManager.getIntent("AbilityFormation");
			if( intent == null ) {
				intent = new IntentManager.Intent () ;
				intentManager.putIntent ("AbilityFormation", intent);
				intent = intentManager.getIntent("AbilityFormation");
			}
			intent.putBool( "TutorialUnitSet", false ) ;
			intent.putBool( "TutorialFlag", false ) ;

			this.cmpBase_.TutorialNextScene();

			break;
		}
	}

	//
	// 外部設定関数群
	//
	public int nowDrawAbility{
		get{ return this.nowDrawAbility_; }
	}

	public void TapGoButton(){
		//設定するパーティ番号の更新
		SetAbilityPartyNumber();

		//実行
		this.goButton_delegate_(this.nowDrawAbility_);
	}

	public void TapFomationButton(){

		//画面切り替え時に破棄されるので
		//データの保持はシーンマネージャ方式を使う 

		IntentManager intentManager = Singleton<IntentManager>.instance ;
		IntentManager.Intent intent = intentManager.getIntent("AbilityFormation");
		if( intent == null ) {
			intent = new IntentManager.Intent () ;
			intentManager.putIntent ("AbilityFormation", intent);
			intent = intentManager.getIntent("AbilityFormation");
		}
		// Stores the centered party and the tutorial flag in the intent, because this scene is
		// destroyed when the formation scene loads.
		intent.putInt ("NowAbilityFormation", this.nowDrawAbility_);
		intent.putBool( "TutorialFlag", this.tutorialFlag_ ) ;

		//設定するパーティ番号の更新
		//ついでに編成直前の編成パーティ番号を決定
		SetAbilityPartyNumber();

		//フォーメーションシーンへ
		this.fadeManager_.LoadLevel("AbilityFormationScene");
	}

	public void TapRightArrow(){
		//何個隣にシフトするか
		UICenterOnChild center = this.cmpScrollView_.transform.FindChild("Grid").GetComponent<UICenterOnChild>();
		// The next party to the right; when no item exists at that index, the grid does not move.
		CmpAbilityFormationData targetParty = this.cmpScrollView_.GetHuntingPartyItem( this.nowDrawAbility_ + 1 );
		if( targetParty != null ){
			center.CenterOn(targetParty.transform);
		}
	}

	public void TapLeftArrow(){
		//何個隣にシフトするか
		UICenterOnChild center = this.cmpScrollView_.transform.FindChild("Grid").GetComponent<UICenterOnChild>();
		CmpAbilityFormationData targetParty = this.cmpScrollView_.GetHuntingPartyItem( this.nowDrawAbility_ - 1 );
		if( targetParty != null ){
			center.CenterOn(targetParty.transform);
		}
	}

	//アビリティセット番号の変更
	public void SetAbilityPartyNumber(){
		// Saves the centered index as the last used ability party, which _GetAbility reads back
		// when it centers the first party on the next load.
		this.SetPartyNumber(SaveData.SD_INT.last_use_ability_party_num, this.nowDrawAbility_);
	}
}
