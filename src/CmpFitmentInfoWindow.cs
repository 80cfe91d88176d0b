/*
 * Displays the details of one owned fitment and lets the user toggle its lock on the server.
 * SetData fills in the name, icon, rarity, type, attribute offsets, stats and description from the
 * fitment's master data, then opens the window. Lock taps are throttled and run _UpDateLock, which
 * uses the loading dialog of the scene given to SetBaseScene and changes the local lock flag only
 * after the server succeeds. TapClose reports the fitment's master id and lock state through
 * closedDelegate_ before closing and destroying the window.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 装飾品情報ウィンドウ
/// </summary>
public class CmpFitmentInfoWindow : CmpUIWindow {

	/// <summary>
	/// ウィンドウが閉じた時
	/// </summary>
	public delegate void Closed(int _id, bool _lock);

	/// <summary>
	/// ウィンドウが閉じた時
	/// </summary>
	public Closed closedDelegate_ = null;

	//プレハブのパス
	public static readonly string prefabPath = "Prefabs/UnitCustom/FitmentInfoWindow";

	/// <summary>
	/// Set by SetData and read by the lock handlers and TapClose, so SetData must run first.
	/// </summary>
	AllInOneFitmentData fitmentData_ = null;	//装飾品のデータ

	/// <summary>
	/// Set by SetBaseScene; _UpDateLock uses it without a null check, so it must be set before the
	/// lock button is tapped.
	/// </summary>
	CmpBaseScene cmpScene_ = null;
	/// <summary>
	/// Must carry both a UISprite and a UIButton, which UpdateLock switches between lock_on and
	/// lock_off.
	/// </summary>
	public GameObject objLock_;

	/// <summary>
	/// Records the last accepted lock tap for the one-second throttle.
	/// </summary>
	TimeKeeper tapLockTime_ = new TimeKeeper();

	void Start () {
	
	}

	
	void Update () {
	
	}

	void OnDestroy () {
		// Detaches the atlas that SetData assigned to the top icon.
		UISprite _icon = windowUISprite_.transform.FindChild("Win_top/Icon").GetComponent<UISprite>();
		_icon.atlas = null;
	}

	/// <summary>
	/// ベースシーンセット
	/// </summary>
	public void SetBaseScene(CmpBaseScene _scene) {
		cmpScene_ = _scene;
	}

	/// <summary>
	/// データセット
	/// </summary>
	public void SetData(AllInOneFitmentData _data,UIAtlas _atlas = null) {

		fitmentData_ = _data;

		Transform objWinTop = windowUISprite_.transform.FindChild("Win_top");

		//名前
		UILabel labelName = objWinTop.FindChild("Name").GetComponent<UILabel>();
		labelName.text = _data.master_.name_;


		//ロックの確認
		UpdateLock();

		//アイコン
		string name = MasterFitmentData.GetFitmentIconParts(_data.master_);
		UISprite icon = objWinTop.FindChild("Icon").GetComponent<UISprite>();
		icon.atlas = _atlas;
		icon.spriteName = name;

		//レアリティ
		string rarity = string.Empty;
		// Ranks 0 to 6 have names; any other rank leaves the label empty.
		switch (_data.master_.rank_) {
			case 0:		rarity = "粗悪級";		break;
			case 1:		rarity = "通常級";		break;
			case 2:		rarity = "希少級";		break;
			case 3:		rarity = "固有級";		break;
			case 4:		rarity = "遺物級";		break;
			case 5:		rarity = "伝説級";		break;
			case 6:		rarity = "幻想級";		break;
		}
		UILabel labelRarity = windowUISprite_.transform.FindChild("Rarity/value").GetComponent<UILabel>();
		labelRarity.text = rarity;


		//種類
		string type = string.Empty;
		// Type ids 1 to 8 have names; any other id leaves the label empty.
		switch (_data.master_.type_.id_) {
			case 1:		type = "剣";		break;
			case 2:		type = "鈍器";		break;
			case 3:		type = "槍";		break;
			case 4:		type = "斧";		break;
			case 5:		type = "遠距離";	break;
			case 6:		type = "杖";		break;
			case 7:		type = "盾";		break;
			case 8:		type = "鎧";		break;
		}
		UILabel labelType = windowUISprite_.transform.FindChild("Type/value").GetComponent<UILabel>();
		labelType.text = type;

		//属性値
		for(int i=1;i<=7;i++){
			// Each of the seven attributes is shown as its offset from 100, so 115 shows 15 and 90
			// shows -10; the dictionary must hold keys 1 to 7.
			UILabel labelAttribute = windowUISprite_.transform.FindChild("att_def/att"+i+"/Label").GetComponent<UILabel>();
			labelAttribute.text = "" + (_data.master_.attribute_def_[(UnitParam.ATTRIBUTE)i] - 100);
		}

		//ステータス値
		UILabel labelHp = windowUISprite_.transform.FindChild("Status/param_hp/value").GetComponent<UILabel>();
		labelHp.text = "" + _data.master_.hp_;
		
		UILabel labelAtk = windowUISprite_.transform.FindChild("Status/param_atk/value").GetComponent<UILabel>();
		labelAtk.text = "" + _data.master_.atk_;
		
		UILabel labelDef = windowUISprite_.transform.FindChild("Status/param_def/value").GetComponent<UILabel>();
		labelDef.text = "" + _data.master_.def_;
		
		UILabel labelInt = windowUISprite_.transform.FindChild("Status/param_int/value").GetComponent<UILabel>();
		labelInt.text = "" + _data.master_.int_;
		
		UILabel labelEva = windowUISprite_.transform.FindChild("Status/param_eva/value").GetComponent<UILabel>();
		labelEva.text = "" + _data.master_.eva_;
		
		UILabel labelHit = windowUISprite_.transform.FindChild("Status/param_hit/value").GetComponent<UILabel>();
		labelHit.text = "" + _data.master_.hit_;

		//説明
		UILabel labelDetail = windowUISprite_.transform.FindChild("Datail/Value").GetComponent<UILabel>();
		labelDetail.text = _data.master_.description_;


		Open();
	}

	//ロックボタン押下時
	public void OnTap_ChangeLock(){

		// A tap is accepted only when the timer check passes; the timer then restarts and the
		// opposite of the current lock is requested.
		if(tapLockTime_.CheckPassageSeconds(1.0)) {	//一秒押下不可
			tapLockTime_.SetTime();
			StartCoroutine( _UpDateLock( !fitmentData_.lock_)); 
		}
	}

	/// <summary>
	/// ロック状態の表示を更新する
	/// </summary>
	private void UpdateLock(){

		if(fitmentData_.lock_){
			objLock_.GetComponent<UISprite>().spriteName = "lock_on";
			objLock_.GetComponent<UIButton>().normalSprite = "lock_on";
		} else {
			objLock_.GetComponent<UISprite>().spriteName = "lock_off";
			objLock_.GetComponent<UIButton>().normalSprite = "lock_off";
		}
	}

	// ロック状態の変更を通信する
	private IEnumerator _UpDateLock(bool _changeLockState) {

		TraceLogUtility.Log("ConnectionChangeLockState : start");

		cmpScene_.ShowLoadingDialog();

		bool res = false;

		Singleton<API.Connector>.instance.UpdateFitment(delegate(API.Response _res)  {

			// The loading dialog is dismissed as soon as the response arrives, before either
			// branch runs.
			cmpScene_.DismissLoadingDialgog(null);

			if (_res.isSuccess()) {
				TraceLogUtility.Log("ConnectionChangeLockState : success");
				res = true;

				// The local flag and icon change only after the server accepts, so a failed
				// request leaves the display as it was.
				fitmentData_.lock_ = _changeLockState;
				UpdateLock();

			} else {
				TraceLogUtility.Log("ConnectionChangeLockState : error");
				res = true;
				
				// The error dialog's positive button retries by starting a new coroutine with the
				// same target state.
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type) {
					
					if (_type == Dialog.DialogButtonType.Positive) {
						StartCoroutine(_UpDateLock(_changeLockState));
					}
					
				}, false);
			}

		}, fitmentData_.master_.id_, _changeLockState);

		// Polls once per frame until the callback has run; the coroutine does nothing after that.
		while (!res) {
			yield return 0;
		}

	}

	public void TapClose() {

		if (closedDelegate_ != null) {
			// Passes the master id and current lock; lock_ here reflects only changes the server
			// confirmed.
			closedDelegate_(fitmentData_.master_.id_,fitmentData_.lock_);
		}

		closeFinishDelegate_ = delegate() {
			Destroy(this.gameObject);
		};

		Close();
	}
}
