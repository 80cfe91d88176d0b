/*
 * Runs the unit dictionary scene. _Start enables touch and starts _FirstConnection. That coroutine
 * shows a loading dialog, requests the unit dictionary, and on success fills the scroll view with
 * one AllInOneUnitData per master unit plus the returned history list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpUnitDictionarySceneMain : CmpBaseScene {
	public CmpUnitScrollView unitScrollView_;
	
	// Use this for initialization
	public override void _Start () {
		
		CmpTouchManager.SetTouchable( true);
		StartCoroutine( _FirstConnection());
	}
	
	public IEnumerator _FirstConnection(){
		ShowLoadingDialog();
		yield return 0;
		bool isConnectFin = false;
		bool error = false;
		// On failure isConnectFin is set at once. On success it is set only when the scroll view
		// fires ScrollSeted, after the BGM starts, so the loader stays up until the list is laid
		// out.
		Singleton<API.Connector>.instance.GetUnitDictionary( ( _res) => {
			if( _res.isSuccess()){
				int[] historyList = _res.json_.GetIntArray( "history");
				Dictionary<int, MasterUnitData> masterList = MasterUnitData.Load();
				AllInOneUnitData[] unitList = new AllInOneUnitData[ masterList.Count];

				int i = 0;
				foreach( var it in masterList.Values){

					unitList[ i] = AllInOneUnitData.debug_load( it, 1);
					// partyId_ is a 1-based sequence in master-list order. For example, the third
					// unit gets 3.
					unitList[ i].partyId_ = i+1;
					i++;
				}
				TraceLogUtility.Log( unitList[ 1].master_.name_);
				unitScrollView_.SetSortSaveName( SaveData.SD_STR.filter_unitlist_gallery);
				unitScrollView_.MakeList( unitList, historyList);
				unitScrollView_.ScrollSeted = () => {
					PlaySceneBGM();
					isConnectFin = true;
				};
			}else{
				isConnectFin = true;
				error = true;
				// On error this run ends without dismissing the loader. Choosing Positive starts a
				// fresh _FirstConnection, which shows the loader again.
				Singleton<API.Connector>.instance.LaunchError( _res, GameObject.Find( "UI Root"), ( Dialog.DialogButtonType _type) => {
					if( _type == Dialog.DialogButtonType.Positive){
						StartCoroutine( _FirstConnection());
					}
				}, false);
			}
		});
		while( !isConnectFin){
			yield return 0;
		}
		if( error){
			yield break;
		}
		yield return 0;
		DismissLoadingDialgog();
	}
	
	// Update is called once per frame
	public override void _Update () {
	}
	
	public override void _Awake(){
	}
	
	public override void _OnDestroy(){
	}
	
	public void TapBackButton(){
		Singleton<FadeManager>.instance.LoadLevel( "OtherMenuScene");
	}
}
