/*
 * Popup that lists units by name and level from parallel id and level arrays, then opens. Closing
 * destroys it once its close animation finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpFacilityMaxLevelUnitWindow : CmpUIWindow {

	// インスタンス化用
	public static readonly string PrefabPath = "Prefabs/Facility/MaxLevelUnitWindow";

	public GameObject preName_;

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// ユニットIDの数を受け取って、一覧で表示
	/// </summary>
	/// <param name="_unitId">Unit identifier.</param>
	public void SetData( int[] _unitId, int[] _lv ) {

		Dictionary< int, MasterUnitData > maUni = MasterUnitData.Load();

		UIGrid grid = windowUISprite_.transform.FindChild( "UnitScrollView/Scroll View/Grid" ).GetComponent< UIGrid >();
		// Ids missing from the unit master are skipped. _lv is read at the same index as _unitId,
		// so it must be at least as long.
		for ( int i=0; i<_unitId.Length; i++) {
			
			if ( maUni.ContainsKey( _unitId[ i ] ) == false ) {
				continue;
			}

			GameObject name = NGUITools.AddChild( grid.gameObject, preName_ );
			
			// 名前
			name.GetComponent< UILabel >().text = maUni[ _unitId[ i ] ].name_;
			// レベル
			name.transform.FindChild( "Level" ).GetComponent< UILabel >().text = "LV" + _lv[ i ];
		}

		// リポジション
		grid.Reposition();
		
		Open();
	}

	public void TapCloseButton() {

		// Assigned before Close so the delegate is in place when closing completes.
		closeFinishDelegate_ = delegate {
			Destroy( gameObject );
		};

		Close ();
	}
}
