/*
 * Drives the unit-sell screen, where up to ten units can be selected and sold for gold. _Start
 * makes ten empty slots, and _FirstLoad chains the unit-list load into the formation load, builds
 * formationUnitData_ and repaints with Renewal; each loader shows and dismisses its own loading
 * dialog. CmpUnitSellSelectDelegate sends short taps to SetUnitData, which toggles a unit in
 * selectUnitData_ and returns the colour for the item sprite. TapSellButton opens a confirmation
 * whose callback may first ask about high-rarity units; the sale then runs through _SellConnect
 * and _SellUnit, which credit the returned gold and reload the list through _SellScrollRenewal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region mainscript
public class CmpUnitSellSceneMain : CmpBaseScene {
	public CmpUnitScrollView unitScrollView_;
	public UILabel label_Gold_;
	public CmpUnitStrengthenExeConfirmationWindow cmpConfimationWindow_;


	/// <summary>
	/// Ten selection slots kept packed to the front; slot numbers shown on items are the index plus
	/// one.
	/// </summary>
	private AllInOneUnitData[] selectUnitData_;
	/// <summary>
	/// One unit array per deck; null entries are skipped by CheckFormation.
	/// </summary>
	private AllInOneUnitData[][] formationUnitData_;
	private int totalGold_;

	public override void _Awake() {
	}
	public override void _OnDestroy() {
	}

	public override void _Start()
	{
		selectUnitData_ = new AllInOneUnitData[10];
		for(int i = 0; i < selectUnitData_.Length; i++){
			selectUnitData_[i] = null;
		}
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

		// The formation request starts only from the unit-list callback; res reaches 2 after both
		// loaders report success.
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
		
		{
			API.DeckData[] deck = response.ReadDeck(allUnits);
			// A null deck result gives no decks, so no unit is treated as in a formation.
			formationUnitData_ = new AllInOneUnitData[(deck != null) ? deck.Length : 0][];
			for(int i = 0; i < formationUnitData_.Length; i++){
				formationUnitData_[i] = deck[i].allInOneUnits_;
			}
		}

		Renewal();
		
		//_UnitInfoDialog用
		unitScrollView_.SetUnitInfoCloseDelegate(new CmpUnitScrollView.LoadEnd(Renewal));
		yield return 0;
		DismissLoadingDialgog (null);
	}
	
	/// <summary>
	/// Unlike the mix screen's loader, this one waits on res, which ScrollSeted sets after the list
	/// is laid out, then calls _load. A failure sets res and clears isSuccess, so this run ends
	/// without calling _load; the retry starts a new run that receives the same callback and flag.
	/// </summary>
	private IEnumerator _LoadUnits(Load_Units _load, bool _isFrist = true){

		ShowLoadingDialog ();

		yield return 0;
		
		bool res = false;
		bool isSuccess = true;
		AllInOneUnitData[] units = null;
		Singleton<API.Connector>.instance.GetUnitList_server (
			new API.Connector.APICallback ((API.Response _res) => {
				// Replaces the dialog shown at the start of this coroutine with a new one for the
				// list build; that one is dismissed before _load runs.
				DismissLoadingDialgog (null);
				if( _res.isSuccess() ) {
					ShowLoadingDialog ();
					units = AllInOneUnitData.Parse( _res.ReadUnits(true) );
					unitScrollView_.SetSortSaveName(SaveData.SD_STR.filter_unitlist_sell);
					unitScrollView_.MakeList( units, false );

					unitScrollView_.sortClosedDelegate_ = new CmpUnitScrollView.LoadEnd(Renewal);
					unitScrollView_.ScrollSeted = delegate() {
						TraceLogUtility.Log("CmpUnitSellSceneMain -> ScrollSeted");
						res = true;
					};
				} else {
					res = true;
					isSuccess = false;
					//エラー
					Singleton<API.Connector>.instance.LaunchError( _res
					                                              , GameObject.Find("UI Root")
					                                              , new API.Connector.RetryCommand( (Dialog.DialogButtonType _type) =>{
							if( _type == Dialog.DialogButtonType.Positive ){
								StartCoroutine(_LoadUnits(_load, _isFrist));
							}
						})
					                                              , false );
				}
			})
			);
		
		while( ! res )
			yield return 0;

		if(!isSuccess){
			yield break;
		}
		
		DismissLoadingDialgog (null);
		_load (units);
		yield break;
	}
	
	/// <summary>
	/// A failed response ends this run without calling _load; the retry button starts a fresh run
	/// that carries the callback.
	/// </summary>
	private IEnumerator _LoadFormationUnits(Load_Response _load){

		ShowLoadingDialog ();
		bool res = false;
		bool isSuccess = true;
		API.Response response = null;
		
		Singleton<API.Connector>.instance.GetHuntingParty_server (
			new API.Connector.APICallback ((API.Response _res) => {
				DismissLoadingDialgog (null);
				if( _res.isSuccess() ) {
					response = _res;
					res = true;
				} else {
					res = true;
					isSuccess = false;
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

		if(!isSuccess){
			yield break;
		}
		
		_load(response);
		yield break;
	}

	/// <summary>
	/// Waits one frame, then starts the sale.
	/// </summary>
	private IEnumerator _SellConnect(){
		yield return 0;

		//ConfirmationWindowが出力されているためここではローディングを出さない

		//ユニットを売る処理
		StartCoroutine(_SellUnit());
	}

	/// <summary>
	/// Clears the selection, then reloads the unit list with _isFrist false and repaints once the
	/// list is set.
	/// </summary>
	private IEnumerator _SellScrollRenewal(){
		yield return 0;
		TapAllRelease();
		DismissLoadingDialgog(null);
		StartCoroutine(_LoadUnits (delegate(AllInOneUnitData[] _units) {
			Renewal();
		}, false));
	}

	private IEnumerator _SellUnit(){
		ShowLoadingDialog();
		bool res = false;
		bool error = false;
		yield return 0;

		ArrayList sellUnit = new ArrayList();
		// Only filled slots are sent; because the slots are packed, these are the leading entries.
		for(int i = 0; i < selectUnitData_.Length; i++){
			if(selectUnitData_[i] == null){
				continue;
			}
			sellUnit.Add(selectUnitData_[i]);
		}
		
		//パーティに触る場合は、パーティ情報も更新するべき。
		API.Connector.APICallback callback_ = new API.Connector.APICallback( (API.Response _res) =>{
			DismissLoadingDialgog(null);
			if( _res.isSuccess() ) {
				// Adds the "gold" value from the response and clamps the result to MaxGold; for
				// example, 900 held plus 300 earned with a MaxGold of 1000 gives 1000.
				int unitSellgPrice = _res.json_.GetInt("gold");
				Singleton<UserDataManager>.instance.Gold += unitSellgPrice;
				if(Singleton<UserDataManager>.instance.MaxGold < Singleton<UserDataManager>.instance.Gold){
					Singleton<UserDataManager>.instance.Gold = Singleton<UserDataManager>.instance.MaxGold;
				}
				StartCoroutine (_SellScrollRenewal ());
			} else {
				error = true;

				//エラーダイアログを出す
				Singleton<API.Connector>.instance.LaunchError( _res
				                                              , GameObject.Find("UI Root")
				                                              , new API.Connector.RetryCommand( (Dialog.DialogButtonType _type) =>{
						if( _type == Dialog.DialogButtonType.Positive ){
							StartCoroutine(_SellUnit());
						}
					})
				                                              , false );
			}
			// Set on both branches; on error, this run exits, and the retry reruns _SellUnit,
			// which rebuilds the list from selectUnitData_ because it has not been cleared.
			res = true;
		});
		
		//売却コネクト
		Singleton<API.Connector>.instance.SellUnit(callback_, CommonUtility.ListToArray<AllInOneUnitData>(sellUnit));

		while(!res){
			yield return 0;
		}

		if(error){
			yield break;
		}

		sellUnit.Clear();
		sellUnit = null;
	}

	#region ControlDelegate
	//金額足し引き
	public void PlusGold(int _value){

		// Updates the total by the signed amount and refreshes the label; SetUnitData passes
		// negative values when a unit is removed.
		totalGold_ += _value;

		//下画面金額表示
		label_Gold_.text = string.Empty+totalGold_;
	}

	//選択したユニットをセット
	public Color SetUnitData(GameObject _obj){

		// Returns the colour for the item sprite: gray for an ineligible unit or a new pick, white
		// for a removed unit or when all ten slots hold other units.
		CmpUnitItem cmpItem = _obj.GetComponent<CmpUnitItem>();
		
		//無効ユニットだったらセットしない
		bool colerGray = false;
		//リーダー
		if(CheckLeader(cmpItem.data_.partyId_)){
			colerGray = true;
		}
		//編成中ユニット
		if(CheckFormation(cmpItem.data_.partyId_)){
			colerGray = true;
		}
		//ロック中
		if(CheckLock(cmpItem.data_)){
			colerGray = true;
		}

		if(colerGray){
			cmpItem.label_.color = Color.gray;
			
			//外したSE
			Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.CLOSE), 1.0f);
			return Color.gray;
		}

		//全部配列10個なら終了
		for(int i = 0; i < selectUnitData_.Length; i++){
			
			//空いていれば挿入
			if(selectUnitData_[i] == null){
				//チェックSE
				Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1.0f);
				selectUnitData_[i] = cmpItem.data_;
				cmpItem.sprite_select_.gameObject.SetActive(true);
				cmpItem.SetSelectIndex(i+1);
				PlusGold(SellCost(selectUnitData_[i]));
				return Color.gray;
			}else{
				//同じだったら削除してデータを前に詰めます
				if(selectUnitData_[i].partyId_ == cmpItem.data_.partyId_) {
					//外したSE
					Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.CLOSE), 1.0f);

					//チェックを外す
					cmpItem.sprite_select_.gameObject.SetActive(false);

					//金額計算
					PlusGold(- SellCost(selectUnitData_[i]));
					//１個ならすぐ削除
					selectUnitData_[i] = null;
					//2つ以上なら一個ずつずらす
					for(int j = i; j < selectUnitData_.Length - 1; j++){
						selectUnitData_[j] = selectUnitData_[j + 1];
					}
					//最後を埋める
					selectUnitData_[selectUnitData_.Length - 1] = null;

					//外したら、選択されているものを最新化する
					CmpUnitItem[] unitItems = unitScrollView_.GetItemList().ToArray();
					// Renumbers the items that moved up; for example, removing A from [A, B, C]
					// leaves B showing 1 and C showing 2.
					for(int j = 0; j < unitItems.Length; j++){
						for ( int k = i ; k < selectUnitData_.Length ; k++ ) {
							if( selectUnitData_[k] != null && selectUnitData_[k].partyId_ == unitItems[j].data_.partyId_ ) {
								unitItems[j].SetSelectIndex(k+1);
							}
						}
					}
					return Color.white;
				}
			}

		}
		return Color.white;
	}
	//編成中ユニットかどうか
	private bool CheckFormation(int _playerId){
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
	//ロック中ユニットかどうか
	private bool CheckLock(AllInOneUnitData _data){
		if(_data.lock_){
			return true;
		}
		return false;
	}
	//リーダーユニットかどうか
	private bool CheckLeader(int _unitId){
		if(_unitId == Singleton<UserDataManager>.instance.FriendlyOwnunitId){
			return true;
		}
		return false;
	}

	//高レア度のカードを確認し
	//本当に売るのかの最終確認を投げる
	private IEnumerator OpenRarityConfimationWinodw(AllInOneUnitData [] units) {
		yield return 0;
		// Reopens the window with only the high-rarity units and -1 in place of the total;
		// confirming goes straight to the sale.
		cmpConfimationWindow_.SetWindow( units, unitScrollView_.GetUnitAssets(), unitScrollView_.GetUnitOptionAsset(), true, -1 );
		cmpConfimationWindow_.delegate_goResultWindow_ = delegate() {
			StartCoroutine( _SellConnect() );
		};	
	}
	#endregion

	#region ControlTap
	//売るボタン押した時
	public void TapSellButton(){
		//下に疑問符が表示されるため、nullだったらリターン
		//こっちのものにしてるのは、編成中とロック中の選択防止
		if(selectUnitData_[0] == null){
			return;
		}
		//一度設定ウィンドウを介する	
		cmpConfimationWindow_.delegate_goResultWindow_ = delegate() {
			//高レアリティをしらべる
			AllInOneUnitData[] ssrunits = GetHighRarityUnit();
			//一ユニット以上の高レアリティが含まれているとき一度確認処理が入る
			if( ssrunits.Length != 0 )
			{
				StartCoroutine( OpenRarityConfimationWinodw( ssrunits ));
			}else{
				//高レアリティユニットなしのため売却処理へ
				StartCoroutine( _SellConnect() );
			}
		};
		cmpConfimationWindow_.SetWindow( selectUnitData_, unitScrollView_.GetUnitAssets(), unitScrollView_.GetUnitOptionAsset(), true, totalGold_ );
	}

	public void TapAllRelease(){

		for(int i = 0; i < selectUnitData_.Length; i++){
			selectUnitData_[i] = null;
		}
		totalGold_ = 0;
		PlusGold(0);
		Renewal();
	}

	//売るときの値段を取得
	public int SellCost(AllInOneUnitData _unitData){
		//基本はノーマルの消費
		float value = MasterGameParameter.GetParameter(GameParameter.CA_unit_sale);
		//キャラID3だけ別の値
		if(_unitData.master_.charaId_ == 3){
			value = MasterGameParameter.GetParameter(GameParameter.CA_unit_sale_only);
		}
		value *= _unitData.master_.price_;

		return (int)value;
	}

	//ソートコールバック
	public void TapSortClose(){
		// The loading dialog covers the one-frame wait and is dismissed after Renewal.
		ShowLoadingDialog();
		StartCoroutine(Renewal_Coroutine());
	}
	private IEnumerator Renewal_Coroutine (){
		yield return null;
		Renewal();
		DismissLoadingDialgog(null);
	}
	public void TapListScene(){
		Singleton<FadeManager>.instance.LoadLevel("UnitListScene");
	}
	#endregion

	//全部のとってきて選択のユニットを更新する
	public void Renewal(){
		// Same two passes as the mix screen without the rarity and character checks: leader,
		// formation and locked units are greyed and removed from the selection, then the remaining
		// picks are numbered and priced with SellCost.
		TraceLogUtility.Log("Renewal");
		//現在選択されている総額
		totalGold_ = 0;
		PlusGold(0);	

		//全部のユニットを取る
		CmpUnitItem[] items = unitScrollView_.GetItemList().ToArray();

		//SelectUnitDataに対応するユニット数
		int corespondence = 0;
		for(int i = 0; i < items.Length; i++){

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

			//グレー化して選択解除
			if(colerGray){
				items[i].sprite_unitImg_.color = Color.gray;
				items[i].label_.color = Color.gray;
				
				//配列中にあったら選択解除
				int removeIndex = -1;
				for(int j = 0; j < selectUnitData_.Length; j++){
					if(selectUnitData_[j] == null){
						continue;
					}
					if(selectUnitData_[j].partyId_ != items[i].data_.partyId_){
						continue;
					}
					removeIndex = j;
				}
				// Removes the unit and shifts the later slots left, keeping the slots packed.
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
				PlusGold(SellCost(selectUnitData_[j]));
				
				corespondence++;
				break;
			}
		}
	}

	#region loadmethod

	#region delegate
	public delegate void Load_Units(AllInOneUnitData[] _units);
	public delegate void Load_Response(API.Response _response);
	#endregion
	#endregion


	private AllInOneUnitData [] GetHighRarityUnit() {
		ArrayList list = new ArrayList();
		foreach( AllInOneUnitData u in selectUnitData_ ) {
			if(u == null){
				continue;
			}
			// Compares the rarity's underlying enum value; any value of 2 or more triggers the
			// extra confirmation.
			if( (int)u.master_.rarity_ >= 2){
				list.Add(u);
			}
		}
		return CommonUtility.ListToArray<AllInOneUnitData> (list);
	}
}
#endregion

#region meothod
// each unit
public class CmpUnitSellSelectDelegate : CmpUnitScrollViewItemDelegate {
	
	private CmpUnitSellSceneMain cmpMain_;
	/// <summary>
	/// Marks the touch-down time for OnTouchUp.
	/// </summary>
	private TimeKeeper timer_ = new TimeKeeper();
	
	private void Start()
	{
		// The object "RootObject/Script" must exist when Start runs.
		cmpMain_ = GameObject.Find ("RootObject/Script").GetComponent<CmpUnitSellSceneMain> ();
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
		//ボタン連打できちゃうやつをtimerで回避
		if( !timer_.CheckPassageSeconds( 1.0 ) ){
			UI2DSprite spriteComponent = _obj.GetComponent<CmpUnitItem>().sprite_unitImg_;
			TraceLogUtility.Log("drag:"+_over);
			if(!_over){
				spriteComponent.color = cmpMain_.SetUnitData(_obj);
			}
		}
		return false;
	}
	public override void OnTouchCancel(GameObject _obj)
	{
	}

}
#endregion
