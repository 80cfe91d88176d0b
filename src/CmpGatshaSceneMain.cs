/*
 * Loads the gashapon list from the server, then the banner sprites it names, then builds one item
 * per still-available entry grouped under three top tabs and opens one tab. _Connection drives
 * this: the list callback starts the banner load, and a counter reaching 2 tells it both phases
 * are done. gatshaItems_, bannerSprite_, nowTopTab_ and firstGatshaId_ are shared state that the
 * tab, arrow and centering handlers read and rewrite. The "Gatsha" intent carries FirstTab and
 * FirstId into this scene and TutorialFlag and FirstTab out to the result scene. A tutorial steps
 * through TutorialScene values, with each step's callback advancing to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャシーンのメインクラス.
/// </summary>
public class CmpGatshaSceneMain : CmpBaseScene, Dialog.DialogCallbackListener {

	/// <summary>
	/// フッターメニュー.
	/// </summary>
	public CmpFooterMenu cmpFooter_;

	/// <summary>
	/// ガチャアイテムプレハブ.
	/// </summary>
	public GameObject preGatshaItem_;

	/// <summary>
	/// ガチャメインウィンドウ.
	/// </summary>
	public GameObject objMainWindow_;

	/// <summary>
	/// 上部タブオブジェクト.
	/// </summary>
	public GameObject objTopTab_;

	/// <summary>
	/// ガチャステージ選択上部のボタンたち.
	/// </summary>
	public GameObject[] objTopTabs_;

	/// <summary>
	/// 左右矢印.
	/// </summary>
	public CmpHuntingPartyArrow cmpScrollArrow_;

	/// <summary>
	/// スクロールビュー.
	/// </summary>
	private UIScrollView scrollView_;

	/// <summary>
	/// グリッド.
	/// </summary>
	private UIGrid grid_;

	/// <summary>
	/// 呼び出すガチャなどの中間データクラス.
	/// </summary>
	private List<CmpGatshaItem> gatshaItems_;

	/// <summary>
	/// Its onCenter callback is set or cleared per tab in SetTopTabGatshaItem, and the arrow
	/// handlers read its centered object's name as an index.
	/// </summary>
	private UICenterOnChild centerOnChild_;

	/// <summary>
	/// 呼び出したガチャのハンティング選択しているもののインデックス.
	/// </summary>
	private int nowDrawGatshaIndex_;

	/// <summary>
	/// このパーティ画面が開かれたとき上部のタブボタンがどれか.
	/// </summary>
	private TopTab nowTopTab_;

	/// <summary>
	/// 最初に呼んだガチャをセンターに持ってくるのに使う.
	/// 最初に呼んだガチャのID.
	/// </summary>
	private int firstGatshaId_;

	/// <summary>
	/// フェードマネジャー.
	/// </summary>
	private FadeManager fadeManager_;

	/// <summary>
	/// バナー画像.
	/// </summary>
	private Dictionary<string,Sprite> bannerSprite_;

	/// <summary>
	/// ドラッグスクロール.
	/// </summary>
	private UIDragScrollView dragScrollView_;

	/// <summary>
	/// オート編成ボタン判定用.
	/// </summary>
	private BoxCollider autoFormationButton_;

	/// <summary>
	/// チュートリアルオブジェクト.
	/// </summary>
	public GameObject objTutorial_;

	/// <summary>
	/// ダイアログアイテム.
	/// </summary>
	private Dialog.DialogItem dialogItem_;

	/// <summary>
	/// エラーコード
	/// </summary>
	private int errorCode_;

	/// <summary>
	/// チュートリアルをしているかのフラグ.
	/// </summary>
	private bool tutorialFlag_;


	/// <summary>
	/// Advanced with ++ from callbacks, so the member order of TutorialScene is the order the steps
	/// run in.
	/// </summary>
	private TutorialScene tutorialScene_;

	/// <summary>
	/// Stone count last pushed to the items by SetStone; _Update compares against it so items are
	/// refreshed only when the count changes.
	/// </summary>
	private int backSetStoneNum_;

	/// <summary>
	/// Integer values 0 to 2 index objTopTabs_ and are compared with each item's type cast to int;
	/// the names are compared with tab GameObject names in TapTopTab.
	/// </summary>
	private enum TopTab {
		Normal,
		Rare,
		Limit
	}

	private enum TutorialScene {
		Scenario,
		OnePlayTap,
		YesTap,
		End
	}

	/// <summary>
	/// ガチャリストを取る処理が終わったときのデリゲート.
	/// </summary>
	/// <param name="_gashas">Gashas.</param>
	public delegate void GatshaListLoadDelegate(API.GashaponData[] _gashas);
	
	/// <summary>
	/// ガチャアイテムを作る処理が終わったときのデリゲート.
	/// </summary>
	/// <param name="_finished">If set to <c>true</c> _finished.</param>
	public delegate void GatshaLoadDelegate(bool _finished);

	public delegate void LoadEnd();
	
	/// <summary>
	/// 起動時処理.
	/// </summary>
	public override void _Awake()
	{
		// Cached here and used later by GoHunting.
		fadeManager_ = Singleton<FadeManager>.instance;

		// These child paths must exist under the main window, since each lookup's result is used
		// without a null check.
		scrollView_ = objMainWindow_.transform.FindChild ("Scroll View").GetComponent<UIScrollView>();
		grid_ = scrollView_.transform.FindChild("Grid").GetComponent<UIGrid>();

		dragScrollView_ = objMainWindow_.transform.Find("Panel/draggable").GetComponent<UIDragScrollView>();
		centerOnChild_ = grid_.GetComponent<UICenterOnChild>();
	}

	/// <summary>
	/// ゲーム終了時の処理.
	/// </summary>
	public override void _OnDestroy()
	{

		// Drops the item and sprite collections so nothing holds them after the scene ends.
		if (gatshaItems_ != null)
		{
			gatshaItems_.Clear();
			gatshaItems_ = null;
		}
		if (bannerSprite_ != null)
		{
			bannerSprite_.Clear();
			bannerSprite_ = null;
		}

		fadeManager_ = null;
	}

	/// <summary>
	/// Start処理.
	/// </summary>
	public override void _Start(){

		cmpScrollArrow_.SetTouchDelegate(
			new CmpHuntingPartyArrow.ArrowTouchDelegate(TapRightArrow),
			new CmpHuntingPartyArrow.ArrowTouchDelegate(TapLeftArrow));

		StartCoroutine (_Connection ());
	}

	/// <summary>
	/// Polls each frame so the stone display follows changes to the user's stone count.
	/// </summary>
	public override void _Update()
	{
		// Skipped until CreateItemList has built the list, because SetStone iterates it.
		if (gatshaItems_ == null)
			return;

		int stoneNum = Singleton <UserDataManager>.instance.SpiritStone;

		if (backSetStoneNum_ != stoneNum)
		{
			SetStone();
		}

	}

	/// <summary>
	/// APIを叩く.
	/// </summary>
	/// <returns>何もなし.</returns>
	public IEnumerator _Connection()
	{
		// The frame yield lets the loading dialog appear before the requests begin.
		ShowLoadingDialog();
		yield return 0;

		// Counts finished phases: 1 when the list arrives, 2 when its banners are loaded. Banners
		// start only inside the list callback, so the phases run in that order.
		int isConnectFin = 0;

		API.GashaponData[] gashas = null;

		// ガチャデータ取得
			StartCoroutine (_GetGatshaList (delegate(API.GashaponData[] _gashas) {
				// ガチャアイテムのバナー作成
				gashas = _gashas;
				isConnectFin++;
				StartCoroutine (_LoadGatshaBanner( delegate{
					
					isConnectFin++;}
					, gashas));
			}));

			// Polls one frame at a time until both phases have reported.
			while(2 > isConnectFin)
				yield return 0;


		
		// Builds gatshaItems_, which SetFriendPoint, SetStone and _Update below depend on.
		CreateItemList(gashas);

		IntentManager im = Singleton<IntentManager>.instance;

		IntentManager.Intent data = im.getIntent("Gatsha");
		if (data == null) {
			data = new IntentManager.Intent ();
			im.putIntent ("Gatsha", data);
			
			// unity系のスクリプトインスタンスは基本別のオブジェクトに対するコピー。
			// なので、今作ったデータに対して、操作を行っても、
			// im上のデータは書き換わらず、略、getIntentが先にあるため格納されたデータは空っぽの状態でgetしていることになる。
			// よって以下のようにあらためてgetする。
			data = im.getIntent ("Gatsha");
		}

		// 最初に開くタブ
		TopTab firstTab = TopTab.Rare;
		// FirstTab is 1-based with 0 meaning unset; for example 3 maps to index 2, Limit.
		// Out-of-range values keep Rare.
		int firstIndex = data.getInt ("FirstTab", 0);
		if(1 <= firstIndex && firstIndex <= 3){
			firstTab = (TopTab)(firstIndex - 1);
		}

		// 最初にセンターに持ってくるガチャのID
		firstGatshaId_ = data.getInt ("FirstId", -1);
		// 次のコールで値が正しくないことを見ればいいが、一応初期化。
		data.putInt ("FirstTab", 0);
		// Reset after reading so a later entry without a new request falls back to the defaults.
		data.putInt ("FirstId", -1);
		
		// スクロールを戻す処理
		nowDrawGatshaIndex_ = 0;
		// 最初に開くタブ以外のものが建っているかもしれない場合は、前列の物を探す。
		// generateのときにobjTopTabs_に必要でないタブはsetActive(false)してくれるようになっている。
		if(!objTopTabs_[(int)firstTab].activeSelf){
			// Fallback search order when the requested tab was hidden for having no items; the
			// first active tab wins, and if none is active firstTab is left unchanged.
			TopTab[] tabs = {TopTab.Rare, TopTab.Normal, TopTab.Limit};
			foreach(TopTab tab in tabs){
				if(objTopTabs_.Length <= (int)tab)
					continue;
				if(objTopTabs_[(int)tab].activeSelf){
					firstTab = tab;
					break;
				}
			}
		}
		
		// Passing true marks this as the initial selection, which skips the analytics event.
		TapTopTab(objTopTabs_[(int)firstTab], true);



		SetFriendPoint();

		SetStone();

		// The tutorial starts only while the user is in tutorial mode at State_19.
		if (Singleton<UserDataManager> .instance.IsTutorial() && Singleton<UserDataManager> .instance.tutorial.State == TutorialState.State_19 )
		{
			StartTutorial();
		}


		// 確実に呼ぶ処理.
		yield return 0;

		DismissLoadingDialgog(null);
		// シーンBGM再生
		PlaySceneBGM(1.0f);
	}

	/// <summary>
	/// Waits a frame, then requests the list; the coroutine ends at once and the result arrives in
	/// the callback. On failure the error dialog's Positive button shows loading again and restarts
	/// this coroutine with the same _load.
	/// </summary>
	private IEnumerator _GetGatshaList(GatshaListLoadDelegate _load)
	{
		// 確実に呼ぶ処理.
		yield return 0;

		API.GashaponData[] gashas = null;

		Singleton<API.Connector>.instance.GetGashapons (
		new API.Connector.APICallback((API.Response _res)=>
               
			{
				if (_res.isSuccess())
				{
					
					gashas = _res.ReadGashapons();
                                                
					// 呼び出しが完了したとき
					_load(gashas);
					
				}
				else
				{
					Singleton<API.Connector>.instance.LaunchError(_res,
						GameObject.Find("UI Root"),
						new API.Connector.RetryCommand(
							delegate(Dialog.DialogButtonType _type)
							{
								if(_type == Dialog.DialogButtonType.Positive)
								{
									ShowLoadingDialog();	// 再通信時にロード表示
									StartCoroutine( _GetGatshaList(_load));
								}
							}),
						false);
				}
			})
		);
        
	}

	/// <summary>
	/// Banner names are comma-separated, so "a,b" and "b,c" load a, b and c once each. Each name is
	/// loaded from bundle "gacha/" plus the name, the sprite of the same name is taken, and the
	/// bundle is unloaded.
	/// </summary>
	private IEnumerator _LoadGatshaBanner(LoadEnd _load, API.GashaponData[] _gasha){

		// Replaced on every call, so only banners of the latest list are kept.
		bannerSprite_ = new Dictionary<string, Sprite> ();

		string bundleName = "gacha/";

		for (int i=0; i < _gasha.Length; i++) {

			if(_gasha[i].bannerName_ == null) continue;
			string[] imgNames = GetBannerNames(_gasha[i].bannerName_);
			foreach(string imgName in imgNames){
				if(imgName == null)continue;

				if (bannerSprite_.ContainsKey(imgName))
					continue;

				// Loads run one after another; each waits on the AssetManager coroutine before the
				// next starts.
				yield return Singleton<AssetManager> .instance.StartCoroutine (
					Singleton<AssetManager> .instance.LoadCoroutine (bundleName + imgName));

				bannerSprite_[imgName] = Singleton<AssetManager> .instance.
				GetAssetFromBundle< Sprite> (bundleName + imgName, imgName);

				Singleton<AssetManager> .instance.UnloadAssetBundle(bundleName + imgName);

				// A null result is still stored under its key and only logged, so the name is not
				// retried and CreateItem gets null for it.
				if (bannerSprite_[imgName] == null)
				{
					TraceLogUtility.Log ("[!] null asset: " + bundleName + imgName + "/" + imgName);
				
				}
				
			}
		}

		_load ();

	}

	/// <summary>
	/// ガチャ結果画面に行くための処理.
	/// </summary>
	/// <returns>ガチャ結果画面へ行く遷移.</returns>
	public IEnumerator _ExeGatshaResult()
	{
		// Runs the confirmation window's own result coroutine, found under "UI Root", and waits
		// for its callback before leaving for the result scene.
		ShowLoadingDialog();
		yield return 0;
		
		// ガチャ結果APIが終了したか.
		bool isConnectFin = false;
		StartCoroutine(GameObject.Find("UI Root").GetComponentInChildren<CmpGatshaConfirmationWindow>()._ExeGatshaResult
			(delegate(int _error)
		 {
            // -1 means success. Any other code opens the error dialog and leaves isConnectFin
            // false, so the loop below keeps waiting while the dialog's dismissal changes scene.
            if (_error == -1)
            {
				IntentManager im = Singleton<IntentManager>.instance;
				
				IntentManager.Intent data = im.getIntent("Gatsha");
				if (data == null) {
					data = new IntentManager.Intent ();
					im.putIntent ("Gatsha", data);
					
					// unity系のスクリプトインスタンスは基本別のオブジェクトに対するコピー。
					// なので、今作ったデータに対して、操作を行っても、
					// im上のデータは書き換わらず、略、getIntentが先にあるため格納されたデータは空っぽの状態でgetしていることになる。
					// よって以下のようにあらためてgetする。
					data = im.getIntent ("Gatsha");
				}
				data.putBool("TutorialFlag", tutorialFlag_);
				// Stored 1-based to match how _Connection reads FirstTab, so coming back reopens
				// the same tab.
				data.putInt("FirstTab", (int)nowTopTab_ + 1);

				// During the tutorial a successful draw advances past the YesTap step.
				if(tutorialFlag_)
				{
					TutorialStatusNoApiUpdate();
					tutorialScene_ ++;
					SetTutorialScene();
				}

				
                isConnectFin = true;
            }
            else
            {
                OpenErrorWindow(_error);
            }
		 }));

		while(! isConnectFin)
		{
			// 確実に呼ぶ処理.
			yield return 0;
		}

		yield return 0;
		
		DismissLoadingDialgog(null);
		
		yield return 0;
		
		// BGM fades over one second before the result scene loads.
		Singleton<SoundManager> .instance.StopBGM (1.0f);
		Singleton<FadeManager>.instance.sceneFadeOutOptional_ = true;
		// ガチャ結果画面へ.
		Singleton<FadeManager>.instance.LoadLevel ("GatshaResultScene");
		
	}


	private void SetFriendPoint()
	{
		// The badge shows whole units of 200 points by integer division: 450 shows 2, and 150
		// gives 0, which blanks the sprite. Both locals read the same property.
		int friendPoint = Singleton<UserDataManager>.instance.FriendPoint;
		int haveFriendPoint = Singleton<UserDataManager>.instance.FriendPoint;
		
		CmpPresentBoxTopTabNotification notification =
			objTopTab_.GetComponentInChildren<CmpPresentBoxTopTabNotification>();
		
		if (friendPoint / 200 == 0)
		{
			// sprite名なし->表示しないように対応  
			notification.gameObject.GetComponent<UISprite> ().spriteName = string.Empty;
			
		}else
		{
			notification.gameObject.SetActive(true);
		}
		notification.SetData(friendPoint/200);
		
		// Only friend-point items get the count; stone items are handled by SetStone.
		for(int i = 0; i < gatshaItems_.Count; i++){
			if(gatshaItems_[i].gatshaData.cost_type_ == API.GashaponData.COSTTYPE.FriendPoint){
				gatshaItems_[i].SetFriendPoint(haveFriendPoint);
			}
		}
	}

	//　砂マネー（消耗霊幣）をセット
	private void SetStone()
	{
		// Pushes the current stone count to every stone-cost item.
		int spiritStone = Singleton<UserDataManager>.instance.SpiritStone;
		
		for (int i = 0; i < gatshaItems_.Count; i++) {
			if(gatshaItems_[i].gatshaData.cost_type_ == API.GashaponData.COSTTYPE.Stone){
				gatshaItems_[i].SetStone(spiritStone);
			}
		}
		// Recorded so _Update calls this again only after the count changes.
		backSetStoneNum_ = spiritStone;
	}
	
	/// <summary>
	/// エラーウィンドウを開く.
	/// </summary>
	/// <param name="_error">エラーコード.</param>
	private void OpenErrorWindow(int _error)
	{
		
		// errorCode_ is kept for OnDismissDialog, which picks the next scene from it. -2 and every
		// code not listed get the generic communication error message.
		DismissLoadingDialgog(null);
		errorCode_ = _error;
		switch (errorCode_)
		{
		case -2:
		default:
			dialogItem_ = Dialog.DialogManager.CreateDialog("ガチャ", string.Empty, "通信エラーが発生しました。\n" +
			                                                "タイトルへ戻ります。", null, "OK",
			                                                true, this, false,
			                                                GameObject.Find("UI Root").transform);
			break;
		case (int)API.ErrorCode.ERR_GACHA_OUT_OF_DATETIME:
			dialogItem_ = Dialog.DialogManager.CreateDialog("ガチャ", string.Empty, "現在このガチャの期間外です。", null, "OK",
			                                                true, this, false,
			                                                GameObject.Find("UI Root").transform);
			break;
		case (int)API.ErrorCode.ERR_GACHA_NOT_MATCH_FIRST_FLAG:
			dialogItem_ = Dialog.DialogManager.CreateDialog("ガチャ", string.Empty, "初回状態が不正です。", null, "OK",
			                                                true, this, false,
			                                                GameObject.Find("UI Root").transform);
			break;
		}

		if(dialogItem_ != null)
			dialogItem_.Show ();
	}
	
	/// <summary>
	/// Returns true for every button; navigation is handled when the dialog is dismissed.
	/// </summary>
	public  bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		if(_type == Dialog.DialogButtonType.Positive){
		}
		
		return true;
	}
	
	public void OnDismissDialog(int _id)
	{
		// Acts only when the tracked dialog was closed with its Positive button and the ids match.
		// The out-of-period error goes home; every other code goes to the title.
		if(dialogItem_ != null)
			if (dialogItem_.lastButtonType_ == Dialog.DialogButtonType.Positive)
				if (dialogItem_.id_ == _id)
				{
					// 期間外
					if(errorCode_ == (int)API.ErrorCode.ERR_GACHA_OUT_OF_DATETIME)
					{
						// ホームに戻る処理.
						Singleton<FadeManager>.instance.LoadLevel("HomeScene");
					
					}else
					{
						// タイトルへ戻る.
						Singleton<FadeManager>.instance.LoadLevel("TitleScene");
					}
					// Cleared so a repeated dismissal does nothing.
					dialogItem_ = null;
				}
	}

	/// <summary>
	/// ガチャアイテムを作る処理.
	/// </summary>
	/// <param name="_gasha">Gashapon list.</param>
	private void CreateItemList(API.GashaponData[] _gasha)
	{
		// Entries that are null, or whose available_end_ is set and already past, are dropped.
		// Normal goes to the Normal tab, Event to Rare, and every other type to Limit; each group
		// is sorted by sort_ and created in that order.
		gatshaItems_ = new List<CmpGatshaItem>();

		// ノーマル、レア、リミットの順番で、それぞれソートしておく。
		ArrayList arNormal = new ArrayList();
		ArrayList arRare = new ArrayList();
		ArrayList arLimit = new ArrayList();
		
		foreach (API.GashaponData data in _gasha ) {

			if(data == null ) continue;

			if(data.available_end_ != null){
				if(DateTime.Now > data.available_end_)
				{
					continue;
				}
			}

			if(data.type_ == API.GashaponData.TYPE.Normal){
				arNormal.Add (data);
			}else if(data.type_ == API.GashaponData.TYPE.Event){
				arRare.Add(data);
			}else{
				arLimit.Add(data);
			}
		}

		API.GashaponData[] normal = CommonUtility.ListToArray<API.GashaponData>(arNormal);
		API.GashaponData[] rare = CommonUtility.ListToArray<API.GashaponData>(arRare);
		API.GashaponData[] limit = CommonUtility.ListToArray<API.GashaponData>(arLimit);

		// Sort_ID orders ascending by sort_.
		Array.Sort(normal, new Sort_ID());
		Array.Sort(rare, new Sort_ID());
		Array.Sort(limit, new Sort_ID());

		CreateItem (normal, CmpGatshaItem.GathaType.Normal);
		CreateItem (rare, CmpGatshaItem.GathaType.Event);
		CreateItem (limit, CmpGatshaItem.GathaType.Limit);

		
	}
	/// <summary>
	/// ガチャアイテムを生成し、対応する上部タブの表示を切り替える.
	/// </summary>
	/// <param name="_gatha">Gatha.</param>
	/// <param name="_type">Type.</param>
	private void CreateItem(API.GashaponData[] _gatha, CmpGatshaItem.GathaType _type)
	{
		
		// One item is placed directly under the main window, outside the grid; more than one go
		// into the grid. With none, parent stays null but the loop does not run.
		GameObject parent = null;

		if(_gatha.Length == 1)
		{
			parent = objMainWindow_;
		}

		if(_gatha.Length > 1)
		{
			parent = grid_.gameObject;
		}
		
		for(int i=0; i<_gatha.Length; i++)
		{
			GameObject obj = NGUITools.AddChild(parent, preGatshaItem_);
			
			
			gatshaItems_.Add(obj.GetComponent<CmpGatshaItem>());
			gatshaItems_[gatshaItems_.Count - 1].SetData(this, _gatha[i], _type);
			// 生成したガチャアイテムのbannerを設定
			
			string[] bannerNames = GetBannerNames(_gatha[i].bannerName_);
			// Holds one slot per banner name, null when no sprite was loaded for it, so SetBanner
			// gets an array the same length as the name list.
			ArrayList test = new ArrayList();
			if (bannerNames != null) {
				foreach(string bannerName in bannerNames){
					Sprite banner = null;
					
					if (bannerSprite_.ContainsKey(bannerName))
					{
						TraceLogUtility.Log(_gatha[i].name_ + ":set->" + bannerName);
						banner = bannerSprite_[bannerName];
					}
					test.Add(banner);
				}
			}
			gatshaItems_[gatshaItems_.Count - 1].SetBanner (CommonUtility.ListToArray<Sprite>(test));
			
			// Repositions once, after the last item, and only when the grid holds more than one.
			if(i>0 && i == _gatha.Length-1)
			{
				grid_.Reposition();
			}
		}
		scrollView_.ResetPosition();
		if(_gatha.Length == 0)
		{
			// The tab for a type with no items is hidden, which _Connection checks when choosing
			// the first tab.
			objTopTabs_[(int)_type].SetActive(false);
		}else
		{
			objTopTabs_[(int)_type].SetActive(true);
		}
		
	}

	/// <summary>
	/// 上部タブを選択したときのガチャアイテム描画処理.
	/// </summary>
	/// <param name="_tab">Tab.</param>
	private void SetTopTabGatshaItem(TopTab _tab)
	{
		
		// Shows items whose type matches the tab and hides the rest, renaming shown items "0",
		// "1", … in list order. Focus goes to the first shown item, or to the item whose id equals
		// firstGatshaId_, which is then reset to -1 so it applies only once.
		Transform focusTransform = null;
		int j = 0;
		if (gatshaItems_ != null)
		{
			for (int i = 0; i < gatshaItems_.Count; i++)
			{
				
				if ((int)gatshaItems_[i].type == (int)_tab)
				{
					if(j == 0){
						focusTransform = gatshaItems_[i] .transform ;
					}
					if(firstGatshaId_ != -1 && gatshaItems_[i].gatshaData.id_ == firstGatshaId_){
						focusTransform = gatshaItems_[i] .transform;
						firstGatshaId_ = -1;
					}
					gatshaItems_[i].gameObject.SetActive(true);
					gatshaItems_[i].name = (j) + "";
					j++;
					continue;
				}
				gatshaItems_[i].gameObject.SetActive(false);
			}
		}
		grid_.Reposition ();
		
		// Arrows, dragging and the centering callback are enabled only when the tab has two or
		// more items; for example three items give a max arrow index of 2.
		bool isEnable = j > 1;
		
		cmpScrollArrow_.gameObject.SetActive(isEnable);
		dragScrollView_.enabled = isEnable;
		
		if(isEnable)
		{
			cmpScrollArrow_.SetMaxIndex(j-1);
			centerOnChild_.onCenter = OnObjectCenter;
			// Centering on the focus item is issued with a high spring strength, then the strength
			// drops to 8 for later centering.
			centerOnChild_.springStrength = 1280f;
			centerOnChild_.CenterOn (focusTransform);
		}else
		{
			centerOnChild_.onCenter = null;
		}
		
		centerOnChild_.springStrength = 8f;
		
		
		nowTopTab_ = _tab;
	}
	
	/// <summary>
	/// ガチャアイテムが中央に来たときの処理.
	/// </summary>
	/// <param name="obj">中央に来たガチャアイテム.</param>
	public void OnObjectCenter(GameObject obj)
	{
		// Item names are their index in the current tab. A name that isn't a number leaves the
		// previous index in place.
		int index = 0;
		if (obj != null)
			if (int.TryParse(obj.name, out index))
				nowDrawGatshaIndex_ = index;
		TraceLogUtility.Log("DrawGatshaIndex:" + nowDrawGatshaIndex_);
		
		cmpScrollArrow_.SetArrow(nowDrawGatshaIndex_);
	}
	
	/// <summary>
	/// 上部タブを押したときの処理.
	/// </summary>
	/// <param name="_obj">押したボタン.</param>
	public void TapTopTab(GameObject _obj, bool _first = false)
	{
		// Tabs are matched by comparing the GameObject name with the TopTab names. The tapped tab
		// is lowered to y -15, the others are reset to 0, and with no name match the tab stays
		// Rare.
		if(!_first)
		{
			TraceLogUtility.Log ("taptaptap");
		}
		Vector3 pos = _obj.transform.localPosition;
		pos.y = -15;
		_obj.transform.localPosition = pos;
		
		TopTab tab = TopTab.Rare;
		
		foreach (TopTab tabs in Enum.GetValues(typeof(TopTab)))
		{
			
			if (_obj.name != tabs.ToString())
			{
				GameObject topTab = objTopTabs_[(int)tabs];
				if(topTab == null)
					continue;
				
				pos = topTab.transform.localPosition;
				pos.y = 0;
				topTab.transform.localPosition = pos;
			}
			else
			{
				tab = tabs;
			}
		}

		// アクセス解析
		if(! _first && GoogleAnalyticsManager.Instance != null)
		{
			// Only the Rare and Normal tabs log an event; Limit logs nothing.
			if(tab == TopTab.Rare)
			{
				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "ガチャ画面", "レアタブ", 1);
			
			}else if(tab == TopTab.Normal)
			{
				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "ガチャ画面", "ノーマルタブ", 1);
			
			}else if(tab == TopTab.Limit)
			{
			}
		}

		SetTopTabGatshaItem(tab);
	}

	/// <summary>
	/// ハンティングに飛ぶ処理.
	/// </summary>
	public void GoHunting()
	{
		// Fades out, then loads the hunting stage select scene.
		fadeManager_.sceneFadeOutOptional_ = true;
		fadeManager_.LoadLevel("HuntingStageSelectScene");
	}

	/// <summary>
	/// チュートリアルシナリオを開始する.
	/// </summary>
	public void StartTutorial()
	{
		// Arrow touches are turned off for the whole tutorial.
		tutorialFlag_ = true;

		cmpScrollArrow_.SetEnabledArrowTouch(false);
		tutorialScene_ = TutorialScene.Scenario;
		SetTutorialScene();
	}

	private void CreateTutorialAdv()
	{
		// When the scenario ends, the delegate moves the tutorial to its next step.
		CmpAdventureMain cmp = AdventureCall.CallAdventure(GameObject.Find ("UI Root"), "9038", this);

		cmp.endDelegate_ = delegate() {
			tutorialScene_ ++;
			SetTutorialScene();
		};
	}

	/// <summary>
	/// チュートリアルシーンを進める処理.
	/// </summary>
	private void SetTutorialScene()
	{
		TraceLogUtility.Log ("setTutorialScene");
		// Scenario removes hit areas from the active tabs, sets every item's tutorial button to
		// false and plays the scenario. OnePlayTap gives each item a callback that advances the
		// step, stops dragging and shows objTutorial_. YesTap restores dragging and hides it.
		switch (tutorialScene_) {
		case TutorialScene.Scenario:
			// あらかじめタブの判定を削除.
			foreach(TopTab topTab in Enum.GetValues(typeof(TopTab))){
				GameObject obj = objTopTabs_[(int)topTab];
				if(obj == null)
					continue;
				if(! obj.activeInHierarchy)
					continue;
				
				obj.GetComponent<BoxCollider>().Destroy();
			}

			// ガチャ1連ボタンを押してごらんと出ている側に押せないボタンを導入.
			for(int i = 0; i < gatshaItems_.Count; i ++){
				gatshaItems_[i].SetTutorialButton(false);
			}

			CreateTutorialAdv();

			break;
		case TutorialScene.OnePlayTap:
			for(int i = 0; i < gatshaItems_.Count; i ++){
				gatshaItems_[i].SetTutorial(delegate() {
					tutorialScene_ ++;
					SetTutorialScene();
				});
			}
			dragScrollView_.enabled = false;
			objTutorial_.SetActive (true);
			break;
		case TutorialScene.YesTap:
			dragScrollView_.enabled = true;
			objTutorial_.SetActive (false);
			break;
		case TutorialScene.End:
			break;
		}

	}

	private string TopTabName(int _tabNumber){
		// Gives the same names that TapTopTab compares with tab GameObject names.
		return ((TopTab)_tabNumber).ToString ();
	}

	/// <summary>
	/// 矢印ボタンで右に行ったとき.
	/// </summary>
	public void TapRightArrow()
	{
		// Reads the centered item's name as an index (0 if it isn't a number) and centers the next
		// one. On the last item, for example "2" of three, index 3 is not found and nothing moves.
		int index = 0;
		int j = 0;
		if (int.TryParse(centerOnChild_.centeredObject.name, out j))
		{
			index = j;
		}
		
		CmpGatshaItem gatsha = GetIndexGatshaItem(index + 1);
		
		if (gatsha != null)
		{
			centerOnChild_.CenterOn(gatsha.transform);
		}
		

	}

	/// <summary>
	/// 矢印ボタンで左に行ったとき.
	/// </summary>
	public void TapLeftArrow()
	{
		
		// Mirror of TapRightArrow; on item "0", index -1 is not found and nothing moves.
		int index = 0;
		int j = 0;
		if (int.TryParse(centerOnChild_.centeredObject.name, out j))
		{
			index = j;
		}
		
		CmpGatshaItem gatsha = GetIndexGatshaItem(index - 1);
		
		if (gatsha != null)
		{
			centerOnChild_.CenterOn(gatsha.transform);
		}
	}
	
	/// <summary>
	/// ガチャデータのインスタンスを返す.
	/// </summary>
	/// <returns>The gasha item.</returns>
	/// <param name="_index">Index ガチャアイテムのオブジェクト.</param>
	private CmpGatshaItem GetIndexGatshaItem(int _index)
	{
		
		// The type filter is needed because hidden items of other tabs keep the names from when
		// their tab was last shown.
		if (gatshaItems_ != null)
		{
			for (int i = 0; i < gatshaItems_.Count; i++)
			{
				if ((int)gatshaItems_[i].type != (int)nowTopTab_)
					continue;
				
				if (gatshaItems_[i].name == _index.ToString())
					return gatshaItems_[i];
				
			}
		}
		
		return null;
	}

	private string[] GetBannerNames(string _bannerName)
	{
		if(_bannerName == null)return null;

		// "a,b" gives {"a","b"}; spaces around names are kept.
		string[] bannerNames = _bannerName.Split(',');

		return bannerNames;
	}
	
	/// <summary>
	/// 並び替えるためにソート順で比較する.
	/// </summary>
	public class Sort_ID : IComparer< API.GashaponData > 
	{ 
		public Sort_ID() {}

		public int Compare(API.GashaponData _gatsha1, API.GashaponData _gatsha2 )
		{
			// Negative when the first sort_ is smaller, so the sort is ascending.
			return _gatsha1.sort_ - _gatsha2.sort_;
		}
		
	}
}
