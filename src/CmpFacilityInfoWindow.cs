/*
 * Builds and shows a popup summarising the facilities found through the facility scene: the hotel,
 * farm and place rows show output per minute and the amount stored, and the lumber row shows a
 * construction-time percentage. SetData stores the scene, parks the window off screen and starts a
 * coroutine. The coroutine removes the rows of level-0 facilities, shrinks the window and shifts
 * its parts to fit, then moves the window back to the origin and opens it. Closing destroys the
 * window after its close animation.
 */
using UnityEngine;
using System.Collections;
using System;

public class CmpFacilityInfoWindow : CmpUIWindow {

	public static readonly string PrefabPath = "Prefabs/Facility/FacilityInfoWindow";

	public GameObject parentHotel_;
	public GameObject parentFarm_;
	public GameObject parentPlace_;
	public GameObject parentLumber_;

	public GameObject objTitle_;

	public UIGrid grid_;

	// 1分毎に◯◯生産
	private readonly string INFO_PRO_ONE_MINUTE_ = "1分毎に{0}生産";
	// 生産済 200/1200
	private readonly string INFO_PRO_SETTLED_ = "生産済:{0}/{1}";
	// 建設時間を90％に短縮
	private readonly string INFO_LUMBER_TIME_ = "建設時間を{0}％に短縮";
	// LvUP中です
	private readonly string INFO_LEVELUP_ = "レベルアップ中です";

	public GameObject objClose_;

	public UILabel[] label_hotel_;
	public UILabel[] label_farm_;
	public UILabel[] label_place_;
	public UILabel label_lumber_;

	private CmpFacilitySceneMain cmpMain_;

	// Use this for initialization
	void Start () {

	}

	public void SetData( CmpFacilitySceneMain _cmpMain ) {

		cmpMain_ = _cmpMain;

		// Parked 1000 units up so the half-built window is not seen while the coroutine removes
		// rows over several frames.
		transform.localPosition = new Vector3( 0.0f, 1000.0f, 0.0f );

		StartCoroutine( _SetData() );
	}

	IEnumerator _SetData() {

		// Counts the removed rows; the resize below is driven by this count.
		int levelZero = 0;

		// 施設情報セット
		CmpFacilityItem cmpHotel = cmpMain_.SearchFacility( CmpFacilitySceneMain.FacilityType.Hotel );
		if ( cmpHotel.facilityData.level_ == 0 ) {
			levelZero++;
			Destroy( parentHotel_ );

			// Destroy only takes effect at the end of the frame, so waiting one frame keeps the
			// destroyed row out of the layout done by grid_.Reposition.
			yield return 0;
		}
		else {
			SetProDatail( cmpHotel, label_hotel_ );
		}

		CmpFacilityItem cmpFarm = cmpMain_.SearchFacility( CmpFacilitySceneMain.FacilityType.Farm );
		if ( cmpFarm.facilityData.level_ == 0 ) {
			levelZero++;
			Destroy( parentFarm_ );

			yield return 0;
		}
		else {
			SetProDatail( cmpFarm, label_farm_ );
		}

		CmpFacilityItem cmpPlace = cmpMain_.SearchFacility( CmpFacilitySceneMain.FacilityType.Place );
		if ( cmpPlace.facilityData.level_ == 0 ) {
			levelZero++;
			Destroy( parentPlace_ );

			yield return 0;
		}
		else {
			SetProDatail( cmpPlace, label_place_ );
		}

		CmpFacilityItem cmpLumber = cmpMain_.SearchFacility( CmpFacilitySceneMain.FacilityType.Lumber );
		if ( cmpLumber.facilityData.level_ == 0 ) {
			levelZero++;
			Destroy( parentLumber_ );

			yield return 0;
		}
		else {
			string time = string.Empty;
			MasterFacilityData master = MasterFacilityData.GetFacilityData( CmpFacilitySceneMain.GetFacilityType( cmpLumber.facilityType ), cmpLumber.facilityData.level_ );
			if ( master != null ) {
				// For lumber, the master productionVolume_ is shown as a percentage of
				// construction time; with no master row the percentage is left blank.
				time = master.productionVolume_ + string.Empty;
			}
			label_lumber_.text = string.Format( INFO_LUMBER_TIME_, time );
		}

		// Each removed row frees one grid cell. With two level-0 facilities and a cell height of
		// 80, the window loses 160 units and the grid, title and close button each move down 80.
		// The halving is integer, so a height of 75 moves them 37 per row.
		int itemSize = (int)grid_.cellHeight;

		// レベル0の施設が存在した場合
		windowUISprite_.SetDimensions( windowUISprite_.width, windowUISprite_.height - (levelZero * itemSize) );

		Vector3 pos = grid_.transform.localPosition;
		pos.y -= (levelZero * (itemSize/2));
		grid_.transform.localPosition = pos;

		pos = objTitle_.transform.localPosition;
		pos.y -= (levelZero * (itemSize/2));
		objTitle_.transform.localPosition = pos;

		pos = objClose_.transform.localPosition;
		pos.y -= (levelZero * (itemSize/2));
		objClose_.transform.localPosition = pos;

		grid_.Reposition();
		
		transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
		
		Open();
		
		yield break;
	}

	public void TapCloseButton() {

		Close ();

		closeFinishDelegate_ = delegate{
			Destroy( gameObject );
		};
	}


	/// <summary>
	/// Fills two labels: output per minute, and the amount produced so far out of the limit. Output
	/// comes from the master row for the facility's type and level. The stored amount is whole
	/// minutes since productionStartTime_ times the volume, capped at productionLimit_: 2.7 minutes
	/// at 50 per minute gives 2 × 50 = 100. Without a master row all values stay 0.
	/// </summary>
	private void SetProDatail( CmpFacilityItem _cmpItem, UILabel[] _label ) {

		CmpFacilitySceneMain.FacilityType type = _cmpItem.facilityType;
		int proVol = 0;
		int proLimit = 0;
		int proCurrentVol = 0;

		// 施設がレベル0だった場合
		if ( _cmpItem.facilityData.level_ == 0 ) {
			proVol = 0;
		}
		else {
			MasterFacilityData master = MasterFacilityData.GetFacilityData( CmpFacilitySceneMain.GetFacilityType( _cmpItem.facilityType ), _cmpItem.facilityData.level_ );
			if ( master != null ) {
				proVol = master.productionVolume_;
				proLimit = master.productionLimit_;
				
				TimeSpan disTime = DateTime.Now - _cmpItem.facilityData.productionStartTime_;
				proCurrentVol = (int)disTime.TotalMinutes * proVol;
				// 生産済の値が最大値を超えた場合
				if ( proCurrentVol > proLimit ) {
					proCurrentVol = proLimit; 
				}
			}
		}

		string proString = string.Empty;
		// Only the three producing types get text; any other type leaves proString empty.
		switch ( type ) {
			case CmpFacilitySceneMain.FacilityType.Hotel:
				proString = proVol + "ゴルド";
				break;
			case CmpFacilitySceneMain.FacilityType.Farm:
				proString = "食糧" + proVol;
				break;
			case CmpFacilitySceneMain.FacilityType.Place:
				proString = "経験値" + proVol;
				break;
		}

		// Label
		_label[0].text = string.Format( INFO_PRO_ONE_MINUTE_, proString );
		_label[1].text = string.Format( INFO_PRO_SETTLED_,  proCurrentVol, proLimit );
	
		// レベルUP中だった場合
		if ( cmpMain_.CheckUpGradeing () != null && type == cmpMain_.CheckUpGradeing().facilityType ) {
			// While this facility type is the one being upgraded, the stored-amount label is
			// replaced by the level-up message.
			_label[1].text = INFO_LEVELUP_;
		}
	}
}
