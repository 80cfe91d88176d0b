/*
 * Window that lists the material power gained for each entry. Start moves it off-screen.
 * OpenWindow brings it back to the origin, sets the label, rebuilds one item per PowerItemSetData
 * under the list parent and calls Open. The ViewSetup override then repositions the grid and
 * starts each tracked item's production. OnClickCloseButton closes the window only once per
 * opening, because OpenSetup resets its guard.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ユニット合成実行画面
/// 素材パワー獲得成功時に出現する獲得した素材パワーの表示を行うウィンドウ。
/// </summary>
public class CmpUnitStrengthenGetMaterialPowerWindow : CmpUIWindow {

	#region Constants

	public static readonly string PrefabPath = "Prefabs/UnitCustom/GetMaterialPowerWindow";

	/// <summary>
	/// Suffix appended after the evolution type text in OpenWindow to form the label.
	/// </summary>
	public static readonly string TEXT_BASE = "に必要な素材パワーを獲得しました";

	/// <summary>
	/// A Y of 1000 places the window outside the visible area. Start and SetHide use it, while
	/// OpenWindow restores VisibleAnchor.
	/// </summary>
	private static readonly Vector3 InvisibleAnchor = new Vector3(0,1000.0f,0);

	private static readonly Vector3 VisibleAnchor = Vector3.zero;

	#endregion

	#region Variables

	/// <summary>
	/// Set by the first OnClickCloseButton so that later clicks do not call Close again. Cleared in
	/// OpenSetup.
	/// </summary>
	private bool isOverlap_;

	#endregion

	#region SerializeField

	/// <summary>テキスト表示用ラベル</summary>
	public UILabel labelText_;

	/// <summary>
	/// 獲得素材パワー表示のオブジェクト用
	/// </summary>
	public GameObject objGetPowerListParent_;

	/// <summary>
	/// 獲得素材パワー表示用
	/// </summary>
	public UIGrid gridGetPowerList_;

	/// <summary>
	/// 獲得素材パワー表示用スクロールビュー
	/// </summary>
	public UIScrollView scrollGetPowerList_;

	/// <summary>
	/// 獲得表示時に使用するアイテムのプレハブ
	/// </summary>
	public GameObject prefabPowerItem_;

	#endregion

	/// <summary>獲得素材パワー表示アイテムのリスト</summary>
	private List<CmpUnitStrengthenExeGetMaterialPowerItem> getMaterialPowerItems_ = new List<CmpUnitStrengthenExeGetMaterialPowerItem>();

	#region UIWindow Overrides

	protected override void OnDestroy() {
		base.OnDestroy();

		labelText_ = null;
		objGetPowerListParent_ = null;
		gridGetPowerList_ = null;
		scrollGetPowerList_ = null;
		prefabPowerItem_ = null;
		// Must run before the list is set to null, because ClearGetMaterialPowerItems does nothing
		// on a null list and the item objects would remain.
		this.ClearGetMaterialPowerItems();
		getMaterialPowerItems_ = null;
	}

	protected override void Awake ()
	{
		base.Awake ();
	}

	/// <summary>
	/// オープン時の処理
	/// </summary>
	protected override void OpenSetup ()
	{
		base.OpenSetup ();

		this.isOverlap_ = false;
	}

	/// <summary>
	/// 表示処理後の処理
	/// </summary>
	/// brief 作成した獲得素材パワー表示アイテムの演出を実行する
	protected override void ViewSetup ()
	{
		base.ViewSetup();

		// アイテムが追加されたらグリッドをソートする
		this.gridGetPowerList_.enabled = true;
		// The grid is enabled and repositioned here so the items parented in OpenWindow are laid
		// out before their production starts.
		this.gridGetPowerList_.Reposition();

		// 獲得素材パワー演出スタート
		foreach(CmpUnitStrengthenExeGetMaterialPowerItem tempItem in getMaterialPowerItems_) {
			tempItem.StartProduction();
		}
	}

	#endregion
	
	#region MonoBehaviour

	// Use this for initialization
	void Start () {
		// 画面外へ移動
		this.transform.localPosition = InvisibleAnchor;

		// Skipを通す
		if(this.tweenControl_) {
			this.tweenControl_.Skip(false);
		}
	}

	// Update is called once per frame
	void Update () {
	}

	#endregion

	#region Getter / Setter/ Temporary / Test

	public void Load() {

	}
	#endregion

	/// <summary>
	/// 実行画面で使用するウィンドウを初期化する。
	/// </summary>
	/// <param name="_evolutionType">進化タイプ</param>
	public void OpenWindow(string _evolutionType, List<PowerItemSetData> _powerItemSetDatas) {
		// 表示位置へ移動
		this.transform.localPosition = VisibleAnchor;
		
		// テキスト設定
		this.labelText_.text = _evolutionType + TEXT_BASE;

		// A null list keeps the previously created items as they are. Only a non-null list
		// replaces them.
		if(_powerItemSetDatas != null) {
			ClearGetMaterialPowerItems();
			foreach(PowerItemSetData tempData in _powerItemSetDatas) {
				GameObject tempItem = Instantiate(this.prefabPowerItem_,Vector3.zero,Quaternion.identity) as GameObject;
				tempItem.transform.parent = this.objGetPowerListParent_.transform;
				tempItem.transform.localPosition = Vector3.zero;
				tempItem.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				// The index is the tracked count before this item is added, so the first two
				// tracked items are named GetMaterialPowerItem_0000 and GetMaterialPowerItem_0001.
				tempItem.transform.name = "GetMaterialPowerItem_" + string.Format("{0:0000}",getMaterialPowerItems_.Count);

				// 獲得素材パワー表示アイテム設定
				var tempScr = tempItem.GetComponent<CmpUnitStrengthenExeGetMaterialPowerItem>();
				// Only instances that carry the item component are tracked, and only tracked ones
				// are later animated in ViewSetup and destroyed through the list.
				if(tempScr) {
					tempScr.SetData(
						tempData.myPower_,
						tempData.maxPower_,
						tempData.powerName_);
					// SetData receives the current value, maximum and name first, and only then is
					// Renewal given the gained amount.
					tempScr.Renewal(tempData.plusPower_);
					this.getMaterialPowerItems_.Add(tempScr);
				}
			}
		}

		// ウィンドウ表示
		this.Open();
	}

	/// <summary>
	/// (足さない)を合成した時のみ表示している
	/// </summary>
	public void SetHide() {
		// 非表示位置へ移動
		this.transform.localPosition = InvisibleAnchor;
	}

	/// <summary>
	/// 獲得表示アイテムを破棄してリストをクリアする
	/// </summary>
	private void ClearGetMaterialPowerItems() {
		if(this.getMaterialPowerItems_ != null) {
			foreach(CmpUnitStrengthenExeGetMaterialPowerItem temItem in getMaterialPowerItems_) {
				if(temItem != null) {
					GameObject tempObj = temItem.gameObject;
					GameObject.Destroy(tempObj);
				}
			}
			this.getMaterialPowerItems_.Clear();
		}
	}

	/// <summary>
	/// 閉じるボタンが押された時に呼ばれる。
	/// </summary>
	public void OnClickCloseButton() {
		if(isOverlap_) {
			return;
		}
		isOverlap_ = true;
		Close();
	}
}

/// <summary>
/// Plain value holder for one displayed power entry. OpenWindow copies its fields into an item's
/// SetData and Renewal calls.
/// </summary>
public class PowerItemSetData {
	public int myPower_;
	public int plusPower_;
	public int maxPower_;
	public string powerName_;

	public PowerItemSetData(
		int _myPower,int _plusPower,
		int _maxPower,string _powerName
		) {
		this.myPower_ = _myPower;
		this.plusPower_ = _plusPower;
		this.maxPower_ = _maxPower;
		this.powerName_ = _powerName;
	}
}
