/*
 * Confirmation window for making a unit the leader. SetData records the scene and unit and opens
 * the window. TapOk runs _UpDateLearder to send the change. On success the window reports through
 * connectEndDelegate_ and then closes.
 */
using UnityEngine;
using System.Collections;

public class CmpUnitSetLeaderWindow : CmpUIWindow {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public static readonly string PrefabPath = "Prefabs/UnitCustom/SetLeaderWindow";
	public delegate void EndDelegate( bool _success);
	public EndDelegate connectEndDelegate_;
	private CmpBaseScene cmpBase_;
	private AllInOneUnitData selectUnit_;
	public void SetData( CmpBaseScene _cmpBase, AllInOneUnitData _unit){
		cmpBase_ = _cmpBase;
		
		// When a CmpBaseScene is found on RootObject/Script, it replaces the scene passed in.
		GameObject script = GameObject.Find( "RootObject/Script");
		
		if( script != null){
			cmpBase_ = script.GetComponent<CmpBaseScene>();
		}
		
		selectUnit_ = _unit;
		Open();
	}
	
	
	IEnumerator _UpDateLearder(){
		if( cmpBase_ != null){
			cmpBase_.ShowLoadingDialog();
		}
		yield return 0;
		bool isConnectFin = false;
		bool success = false;
		// On success, the local leader id becomes the unit's partyId_. On failure, an error dialog
		// offers a retry through Positive, and this run ends with the loader still shown and
		// connectEndDelegate_ not called.
		Singleton<API.Connector>.instance.SetUserBasic( (_res) => {
			if( _res.isSuccess()){
				
				Singleton<UserDataManager>.instance.FriendlyOwnunitId = selectUnit_.partyId_;
				
				success = true;
				isConnectFin = true;
			}else{
				isConnectFin = true;
				Singleton<API.Connector>.instance.LaunchError( _res, GameObject.Find( "UI Root"), ( Dialog.DialogButtonType _type) => {
					if( _type == Dialog.DialogButtonType.Positive){
						StartCoroutine( _UpDateLearder());
					}
				}, false);
			}
		}, API.Connector.UserBasicType_int.LeaderUnit, selectUnit_.partyId_);
		while( !isConnectFin){
			yield return 0;
		}
		
		if( success == false){
			yield break;
		}
		yield return 0;
		if( cmpBase_ != null){
			cmpBase_.DismissLoadingDialgog();
		}
		if( connectEndDelegate_ != null){
			// success is always true here, because the failure path exits above.
			connectEndDelegate_( success);
		}
		TapClose();
	}
	
	public void TapClose(){
		Close();
		closeFinishDelegate_ = () => {
			Destroy( gameObject);
		};
	}
	
	public void TapOk(){
		StartCoroutine( _UpDateLearder());
	}
}
