/*
 * Drives the unit-mix screen, where the player picks two units from a scrollable list to combine.
 * _Start sets up two empty selection slots and two top-screen icons, then _FirstLoad loads the
 * unit list and then the party formations one after the other, waits for both, builds
 * formationUnitData_, repaints with Renewal and switches to MixTop. selectUnitData_ is the shared
 * state: CmpUnitMixSelectDelegate passes short taps to SetUnitData_, which toggles a unit in it,
 * and Renewal greys ineligible items, drops them from the selection and recomputes the cost.
 * TapSelectEnd copies the picks into the top icons and TapMix hands both to the confirmation
 * window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region mainscript
public class CmpUnitMixSceneMain : CmpBaseScene {
	public GameObject objUnitMixTop_;
	public GameObject objUnitMixSelect_;
	public CmpUnitScrollView unitScrollView_;
	public UILabel label_Gold_;
	public UILabel label_listGolt_;
	public CmpUIUnitMixConfirmWindow cmpConfimationWindow_;

	/// <summary>
	/// Two selection slots kept packed to the front, with filled entries first and nulls after;
	/// slot 0 sets the rarity that the second pick must match.
	/// </summary>
	private AllInOneUnitData[] selectUnitData_;
	/// <summary>
	/// One unit array per deck from the party response; entries may be null, and CheckFormation
	/// skips them.
	/// </summary>
	private AllInOneUnitData[][] formationUnitData_;
	/// <summary>
	/// Running combination cost shown on both labels; Renewal rebuilds it from zero each time.
	/// </summary>
	private int totalGold_;
	/// <summary>
	/// Top-screen icons for the two picks, filled by TapSelectEnd and passed to the confirmation
	/// window.
	/// </summary>
	private MixUnitObject[] mixUnit_;
	#region WindowMode
	public enum WindowMode{
		Wait,
		MixTop,
		MixSelect,
	}
	private WindowMode windowMode_;
	#endregion

	public override void _Awake() {
	}
	public override void _OnDestroy() {
	}
	
	public override void _Start()
	{
		//選択ユニット初期化
		selectUnitData_ = new AllInOneUnitData[2];
		for(int i = 0; i < selectUnitData_.Length; i++){
			selectUnitData_[i] = null;
		}

		//上画面選択ユニット初期化
		GameObject frameUnitObject = GameObject.Find("UI Root/UnitMixTop/BG/FrameUnit");
		mixUnit_ = new MixUnitObject[2];
		for(int i = 0; i < mixUnit_.Length; i++){
			// Children are looked up by the names FrameUnit1 and FrameUnit2; TapSelectEnd indexes
			// this array and selectUnitData_ with the same i, so both must have the same length.
			mixUnit_[i] = new MixUnitObject(frameUnitObject.transform.Find("FrameUnit"+(1+i)+"/UnitIcon").gameObject);
		}

		//モード初期化
		SetWindowMode(WindowMode.Wait);

		StartCoroutine (_FirstLoad ());	
	}
	
	public override void _Update()
	{
	}
	
	private IEnumerator _FirstLoad()
	{
		
		ShowLoadingDialog ();
		
		yield return 0;

		int res = 0;
		AllInOneUnitData[] allUnits = null;
		API.Response response = null;
		// Formation loading starts only inside the unit-list callback, so the two requests run in
		// sequence; each completion increments res, and the loop below resumes once both have
		// arrived.
		StartCoroutine (_LoadUnits ((AllInOneUnitData[] _unis) => {
			allUnits = _unis;
			res++;
			StartCoroutine(_LoadFormationUnits( (API.Response _response) =>{
				response = _response;
				res++;
			}));
		}));
		
		while (res < 2)
			yield return 0;
		
		API.DeckData[] deck = response.ReadDeck (allUnits);
		// A null deck result gives an empty array, so CheckFormation then finds no unit in any
		// party.
		formationUnitData_ = new AllInOneUnitData[(deck != null) ? deck.Length : 0][];
		for(int i = 0; i < formationUnitData_.Length; i++){
			formationUnitData_[i] = deck[i].allInOneUnits_;
		}

		// Renewal must run after formationUnitData_ is built, because CheckFormation loops over
		// it.
		Renewal();
		yield return 0;
		DismissLoadingDialgog (null);

		Singleton<FadeManager>.instance.SceneFadeOutStart ();

		//モードを移行
		SetWindowMode(WindowMode.MixTop);

		// ユニットリストから情報を取得
		IntentManager manager = Singleton<IntentManager>.instance;
		// Reuses the intent stored under "Gatsha" or creates and registers one, then stores the
		// scroll view's option asset in it under "PieceAssets".
		IntentManager.Intent intent = manager.getIntent("Gatsha");
		if(intent == null){
			intent = new IntentManager.Intent();
			manager.putIntent("Gatsha", intent);
			intent = manager.getIntent("Gatsha");
		}
		intent.putObject("PieceAssets", unitScrollView_.GetUnitOptionAsset());

		//_UnitInfoDialog用
		unitScrollView_.SetUnitInfoCloseDelegate(new CmpUnitScrollView.LoadEnd(Renewal));

	}
		
	/// <summary>
	/// Requests the unit list and builds the scroll view from it; _load runs only when the scroll
	/// view fires ScrollSeted, not when the response arrives. On failure, the retry button starts a
	/// new run of this coroutine with the same callback.
	/// </summary>
	private IEnumerator _LoadUnits(Load_Units _load){
		
		yield return 0;
		
		AllInOneUnitData[] units = null;
		Singleton<API.Connector>.instance.GetUnitList_server (
			new API.Connector.APICallback ((API.Response _res) => {
				if( _res.isSuccess() ) {
					units = AllInOneUnitData.Parse( _res.ReadUnits(true) );
					unitScrollView_.SetSortSaveName(SaveData.SD_STR.filter_unitlist_mix);
					unitScrollView_.MakeList( units, false );
					unitScrollView_.sortClosedDelegate_ = new CmpUnitScrollView.LoadEnd(Renewal);
					unitScrollView_.ScrollSeted = delegate() {
						_load(units);
					};

				} else {
					Singleton<API.Connector>.instance.LaunchError( _res
					                                              , GameObject.Find("UI Root")
					                                              , new API.Connector.RetryCommand( (Dialog.DialogButtonType _type) =>{
							if( _type == Dialog.DialogButtonType.Positive ){
								ShowLoadingDialog();
								StartCoroutine(_LoadUnits(_load));
							}
						})
					                                              , false );
				}
			})
			);
		
		yield break;
	}
	
	/// <summary>
	/// Polls until a successful response arrives; after a failure, res stays false, so this run
	/// keeps waiting while the retry starts a new run that calls _load.
	/// </summary>
	private IEnumerator _LoadFormationUnits(Load_Response _load){
		
		bool res = false;
		API.Response response = null;
		
		Singleton<API.Connector>.instance.GetHuntingParty_server (
			new API.Connector.APICallback ((API.Response _res) => {
				if( _res.isSuccess() ) {
					response = _res;
					res = true;
				} else {
					//エラー
					Singleton<API.Connector>.instance.LaunchError( _res
					                                              , GameObject.Find("UI Root")
					                                              , new API.Connector.RetryCommand( (Dialog.DialogButtonType _type) =>{
							if( _type == Dialog.DialogButtonType.Positive ){
								StartCoroutine(_LoadFormationUnits(_load));
							}
						})
					                                              , false );
				}
			})
			);
		while( ! res )
			yield return 0;
		
		_load(response);
		yield break;
	}

	#region ControlDelegate
	//金額足し引き
	public void PlusGold(int _value){
		// Both labels always show the same total; Renewal calls this with 0 after resetting the
		// total, just to refresh the text.
		totalGold_ += _value;

		//下画面金額表示
		label_Gold_.text = string.Empty+totalGold_;
		//上画面表示のため
		label_listGolt_.text = label_Gold_.text;
	}

	//選択ユニットリストに追加
	public void SetUnitData_(GameObject _obj){
		// Toggles the tapped unit: it is added to the first empty slot, or removed if already
		// selected. When both slots hold other units, nothing changes; for example, with [A, B]
		// selected, a tap on C is ignored.
		CmpUnitItem unitItem = _obj.GetComponent<CmpUnitItem>();
		AllInOneUnitData unitData = unitItem.data_;



		//選択したユニットのレアリティを取得
		UnitParam.UNIT_RARITY unitRarity = unitData.master_.rarity_;
		//他のユニットと違うレアリティは選択できない
		UnitParam.UNIT_RARITY oneRarity = UnitParam.UNIT_RARITY.N;
		// With nothing selected, the unit is compared with its own rarity, so only the
		// banned-rarity rules in CheckRarity can reject a first pick.
		if(selectUnitData_[0] == null){
			oneRarity = unitRarity;
		}else{
			oneRarity = selectUnitData_[0].master_.rarity_;
		}

		//編成中ユニット・ロック中・リーダー・レアリティ・キャラIDのチェック
		if(!CheckFormation(unitData.partyId_) && !CheckLock(unitData) && !CheckLeader(unitData.partyId_)
		   && CheckRarity(oneRarity,unitRarity) && CheckCharaId(unitData.master_.charaId_)){
			//全部配列2固定
			for(int i = 0; i < selectUnitData_.Length; i++){

				//空いていれば挿入
				if(selectUnitData_[i] == null){
					selectUnitData_[i] = unitData;
					//チェックSE
					Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1.0f);
					break;
				}else{
					//同じだったら削除してデータを前に詰めます
					if(selectUnitData_[i].partyId_ == unitData.partyId_) {
						//１個ならすぐ削除
						selectUnitData_[i] = null;
						//2つ以上なら一個ずつずらす
						for(int j = i; j < selectUnitData_.Length - 1; j++){
							// Shifting left keeps the slots packed; for example, removing A from
							// [A, B] gives [B, null].
							selectUnitData_[j] = selectUnitData_[j + 1];
						}
						//最後を埋める
						selectUnitData_[selectUnitData_.Length - 1] = null;

						//外したSE
						Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.CLOSE), 1.0f);
						break;
					}
				}
			}
		}
		// Renewal repaints the list and recomputes the cost from the new selection.
		Renewal();
	}

	//金額や選択したユニットの更新
	public void Renewal(){
		//金額更新
		totalGold_ = 0;
		PlusGold(0);

		//全部のユニットを取る
		CmpUnitItem[] items = unitScrollView_.GetItemList().ToArray();

		//比較用のレア度
		UnitParam.UNIT_RARITY oneRarity = UnitParam.UNIT_RARITY.N;

		//SelectUnitDataに対応するユニット数
		int corespondence = 0;

		for(int i = 0; i < items.Length; i++){
			//比較用レア度チェック
			UnitParam.UNIT_RARITY unitRarity = items[i].data_.master_.rarity_;
			// The reference rarity is taken per item, because a selection removed earlier in this
			// loop can change slot 0.
			if(selectUnitData_[0] == null){
				oneRarity = unitRarity;
			}else{
				oneRarity = selectUnitData_[0].master_.rarity_;
			}
			//リセット
			items[i].ClearDrawState();
			//見分けつかなかったらグレーに
			bool colerGray = false;
			//リーダー
			if(CheckLeader(items[i].data_.partyId_)){
				items[i].sprite_leader_.gameObject.SetActive(true);
				colerGray = true;
			}
			//編成中ユニット
			if(CheckFormation(items[i].data_.partyId_)){
				items[i].sprite_formation_.gameObject.SetActive(true);
				colerGray = true;
			}
			//ロック中
			if(CheckLock(items[i].data_)){
				items[i].sprite_lock_.gameObject.SetActive(true);
				colerGray = true;
			}
			//レアリティーが同じかどうか
			if(!CheckRarity(oneRarity ,unitRarity)){
				colerGray = true;
			}

			//準備中のユニットチェック
			if(items[i].data_.master_ != null){
				if(!CheckCharaId(items[i].data_.master_.charaId_)){
					colerGray = true;
				}
			}

			//グレー化して選択解除
			if(colerGray){
				items[i].sprite_unitImg_.color = Color.gray;
				items[i].label_.color = Color.gray;

				//配列中にあったら選択解除
				int removeIndex = -1;
				// Records the index of the last slot holding this unit, or -1 if none does.
				for(int j = 0; j < selectUnitData_.Length; j++){
					if(selectUnitData_[j] == null){
						continue;
					}
					if(selectUnitData_[j].partyId_ != items[i].data_.partyId_){
						continue;
					}
					removeIndex = j;
				}
				// Removes the ineligible unit and shifts the later slots left, so slot 0 stays
				// filled whenever any slot is.
				if( (removeIndex > -1) && (removeIndex < selectUnitData_.Length) ){
					selectUnitData_[removeIndex] = null;
					for(int j = removeIndex; j < selectUnitData_.Length-1; j++){
						selectUnitData_[j] = selectUnitData_[j+1];
					}
					selectUnitData_[selectUnitData_.Length-1] = null;
				}
			}
		}

		//セットしたユニット
		for(int i = 0; i < items.Length; i++){
			//絞りますよ
			if(corespondence >= selectUnitData_.Length){
				break;
			}
			//対応するユニットだったら
			for(int j = 0; j < selectUnitData_.Length; j++){
				if(selectUnitData_[j] == null){
					continue;
				}
				if(selectUnitData_[j].partyId_ != items[i].data_.partyId_){
					continue;
				}

				//グレー
				items[i].sprite_unitImg_.color = Color.gray;
				//チェック有効化
				items[i].sprite_select_.gameObject.SetActive(true);
				//チェック内の数字を変更
				items[i].SetSelectIndex(j+1);
				//足し算
				PlusGold(GetUnitCost(items[i].data_.master_.price_));
				
				corespondence++;
				break;
			}
		}
	}
	//合成にかかるゴールドを取得
	private int GetUnitCost(int _price){
		// The parameter is multiplied by the price and truncated by the cast; for example, 1.5 ×
		// 101 = 151.5 gives 151.
		float price = MasterGameParameter.GetParameter(GameParameter.CA_unit_combination);
		price *= _price;
		return (int)price;
	}
	//同じレアリティかどうかチェックする
	private bool CheckRarity(UnitParam.UNIT_RARITY _oneRarity, UnitParam.UNIT_RARITY _indexRarity){

		//虹と虹は選択できない
		if(_indexRarity == UnitParam.UNIT_RARITY.LE || _indexRarity == UnitParam.UNIT_RARITY.SSR){
			return false;
		}
		//今回比較が必要なレア度を下記指定
		if(_indexRarity == UnitParam.UNIT_RARITY.N || _indexRarity == UnitParam.UNIT_RARITY.N_PLUS){
			return false;
		}
		//最初の一個目と違うレディティ
		if(_oneRarity != _indexRarity){
			return false;
		}
		return true;
	}

	//指定キャラかどうか
	private bool CheckCharaId(int _charaId){
		// Only character id 1 can be chosen for this mix.
		if(_charaId == 1){
			return true;
		}
		return false;
	}

	//編成中ユニットかどうか
	private bool CheckFormation(int _playerId){

		// Linear scan of every deck; a unit found in any deck counts as in a formation.
		for(int i = 0; i < formationUnitData_.Length; i++){
			for(int j = 0; j < formationUnitData_[i].Length; j++){
				if(formationUnitData_[i][j] == null){
					continue;
				}
				if(formationUnitData_[i][j].partyId_ == _playerId){
					return true;
				}
			}

		}
		
		return false;
	}
	//リーダーユニットかどうか
	private bool CheckLeader(int _unitId){
		// A unit counts as leader when its partyId_ equals the user's FriendlyOwnunitId.
		if(_unitId == Singleton<UserDataManager>.instance.FriendlyOwnunitId){
			return true;
		}
		return false;
	}
	//ロック中ユニットかどうか
	private bool CheckLock(AllInOneUnitData _data){
		if(_data.lock_){
			return true;
		}
		return false;
	}

	#endregion

	#region ControlTap
	//合成ボタン押した時
	public void TapMix(){
		// Because the slots are packed, a filled slot 1 implies a filled slot 0; this requires
		// exactly two picks.
		if(selectUnitData_[0] == null || selectUnitData_[1] == null){
			//nullだったらリターン
			return;
		}

		//確認ウィンドウを開く
		cmpConfimationWindow_.SetData(mixUnit_,totalGold_,selectUnitData_);
		cmpConfimationWindow_.OpenWindow();
	}
	//Backボタン押した時
	public void TapBackButton(){

		// Back from the select panel returns to the top panel; from MixTop or Wait it leaves for
		// OtherMenuScene.
		switch(windowMode_){
		case WindowMode.MixTop:
			//シーン終了
			Singleton<FadeManager>.instance.LoadLevel("OtherMenuScene");
			break;
		case WindowMode.MixSelect:
			//選択画面を終了
			SetWindowMode(WindowMode.MixTop);
			break;
		default:
			//シーン終了
			Singleton<FadeManager>.instance.LoadLevel("OtherMenuScene");
			break;
		}
	}

	//ユニットアイコン押した時
	public void TapUnitIcon(){
		SetWindowMode(WindowMode.MixSelect);
	}

	//選択終了ボタン押した時
	public void TapSelectEnd(){

		SetWindowMode(WindowMode.MixTop);
		for(int i = 0; i < mixUnit_.Length; i++){
			Sprite sprite = null;
			Sprite spritePiece = null;
			// Empty slots pass null data and null sprites to the icon.
			if(selectUnitData_[i] != null){
				sprite = unitScrollView_.GetUnitSprite(selectUnitData_[i].master_.imgName_);
				spritePiece = unitScrollView_.GetUnitPieceSprite(selectUnitData_[i].master_.rarity_);
			}
			mixUnit_[i].SetData(selectUnitData_[i],sprite,spritePiece);
		}
	}
	public void TapAllRelease(){

		for(int i = 0; i < selectUnitData_.Length; i++){
			selectUnitData_[i] = null;
		}
		totalGold_ = 0;
		PlusGold(0);
		Renewal();
	}
	//ソートコールバック
	public void TapSortClose(){
		// Renewal runs one frame later through Renewal_Coroutine.
		StartCoroutine(Renewal_Coroutine());
	}
	private IEnumerator Renewal_Coroutine(){
		yield return null;
		Renewal();
	}
	#endregion

	//get,set

	public AllInOneUnitData[] selectUnitData{
		// Returns the live array, so callers see and share later changes.
		get{
			return selectUnitData_;
		}
	}

	private void SetWindowMode(WindowMode _windowMode){

		switch(_windowMode){
		case WindowMode.Wait:
			objUnitMixTop_.SetActive(true);
			// Wait and MixSelect place the select panel at the origin, and MixTop moves it to y
			// 1000; the panel's active state is never changed, while the top panel is toggled
			// instead.
			objUnitMixSelect_.transform.localPosition = new Vector3(0,0,0);
			break;
		case WindowMode.MixTop:
			objUnitMixTop_.SetActive(true);
			objUnitMixSelect_.transform.localPosition = new Vector3(0,1000,0);
			break;
		case WindowMode.MixSelect:
			objUnitMixTop_.SetActive(false);
			objUnitMixSelect_.transform.localPosition = new Vector3(0,0,0);
			break;
		}

		windowMode_ = _windowMode;
	}




	#region loadmethod

	#region delegate
	/// <summary>
	/// Callback types for the two loaders, used to chain the unit list into the formation load.
	/// </summary>
	public delegate void Load_Units(AllInOneUnitData[] _units);
	public delegate void Load_Response(API.Response _response);
	#endregion
	#endregion

}
#endregion

#region meothod
// each unit
public class CmpUnitMixSelectDelegate : CmpUnitScrollViewItemDelegate {
	
	private CmpUnitMixSceneMain cmpMain_;
	/// <summary>
	/// Marks the touch-down time so OnTouchUp can tell a short tap from a long press.
	/// </summary>
	private TimeKeeper timer_ = new TimeKeeper();
	
	private void Start()
	{
		// Finds the scene controller by hierarchy path, so the object "RootObject/Script" must
		// exist when Start runs.
		cmpMain_ = GameObject.Find ("RootObject/Script").GetComponent<CmpUnitMixSceneMain> ();
	}
	
	public override bool OnTouchDown(GameObject _obj, Vector3 _worldPos)
	{
		timer_.SetTime ();
		return false;
	}
	public override bool OnTouchDrag(GameObject _obj, Vector3 _worldPos, bool _over )
	{
		return false;
	}
	public override bool OnTouchUp(GameObject _obj, Vector3 _worldPos, bool _over)
	{
		// Counts as a selection only if released within one second of touch-down and _over is
		// false.
		if( !timer_.CheckPassageSeconds( 1.0 ) && !_over ){
			cmpMain_.SetUnitData_(_obj);
		}
		return false;
	}
	public override void OnTouchCancel(GameObject _obj)
		
	{
	}

}
#endregion
