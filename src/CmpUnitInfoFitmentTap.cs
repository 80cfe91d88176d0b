/*
 * Drives the equipment tab of the unit status window. SetData must run first: it records the
 * parent window, the unit and its equipped fitment, and on the first call it caches the status
 * labels, arrows and attribute widgets by child name. Tapping an unlocked item highlights it and
 * previews stats and attribute colors against the equipped fitment through the CmpEquippedWindow
 * helpers. Cancel restores the equipped view with no comparison, re-shows the parent's buttons and
 * hides the tab. The equip button opens CmpEquippedWindow, whose callback writes the new fitment
 * back to the parent's unit data.
 */
using UnityEngine;
using Dialog;

/// <summary>
/// CmpUnitInfoFitmentTap.cs
/// ステータスウィンドウの装備タブに関する処理を行います
/// </summary>
public class CmpUnitInfoFitmentTap : CmpFitmentDelegate, DialogCallbackListener
{
	// 親のユニット情報インスタンス
	private CmpUnitInfoWindow cmpParentUnitInfo_;

	// 現在装備している装備情報
	MasterFitmentData nowEquippedFitment_;

	// 選択している装備情報
	private CmpAbilityLearningFitmentItem selectFitment_;

	// ユニットのデータ
	AllInOneUnitData unitsData_;

	/// <summary>
	/// Index order is hp, atk, def, int, eva, hit, matching sprite_arrow_.
	/// </summary>
	UILabel[] label_status_;
	UILabel label_fitment_;
	/// <summary>
	/// Seven entries, taken from children att1 to att7.
	/// </summary>
	UISprite[] sprite_att_;
	UILabel[] label_att_;

	UISprite[] sprite_arrow_;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void SetData(AllInOneUnitData _unitData, CmpUnitInfoWindow _cmpInfoWindow) {
		cmpParentUnitInfo_ = _cmpInfoWindow;
		unitsData_ = _unitData;

		nowEquippedFitment_ = _unitData.fitmentData_;

		// The lookups run once; later calls only refresh the data and clear the arrows.
		if (label_status_ == null) {
			label_status_ = new UILabel[6];

			// Status and attribute widgets live under the parent window, while the arrows live
			// under this tab's own transform.
			label_fitment_ = cmpParentUnitInfo_.transform.Find("equip/value").GetComponent<UILabel>();

			label_status_[0] = cmpParentUnitInfo_.transform.Find("param_hp/value").GetComponent<UILabel>();
			label_status_[1] = cmpParentUnitInfo_.transform.Find("param_atk/value").GetComponent<UILabel>();
			label_status_[2] = cmpParentUnitInfo_.transform.Find("param_def/value").GetComponent<UILabel>();
			label_status_[3] = cmpParentUnitInfo_.transform.Find("param_int/value").GetComponent<UILabel>();
			label_status_[4] = cmpParentUnitInfo_.transform.Find("param_eva/value").GetComponent<UILabel>();
			label_status_[5] = cmpParentUnitInfo_.transform.Find("param_hit/value").GetComponent<UILabel>();

			sprite_arrow_ = new UISprite[6];

			Transform status_arrow = transform.Find("status_arrow");
			sprite_arrow_[0] = status_arrow.FindChild("arrow_hp").GetComponent<UISprite>();
			sprite_arrow_[1] = status_arrow.FindChild("arrow_atk").GetComponent<UISprite>();
			sprite_arrow_[2] = status_arrow.FindChild("arrow_def").GetComponent<UISprite>();
			sprite_arrow_[3] = status_arrow.FindChild("arrow_int").GetComponent<UISprite>();
			sprite_arrow_[4] = status_arrow.FindChild("arrow_eva").GetComponent<UISprite>();
			sprite_arrow_[5] = status_arrow.FindChild("arrow_hit").GetComponent<UISprite>();

			sprite_att_ = new UISprite[7];
			label_att_ = new UILabel[7];

			Transform att_def = cmpParentUnitInfo_.transform.Find("att_def");

			for (int i=0; i<sprite_att_.Length; ++i) {
				Transform tr_parent = att_def.Find("att" + (i+1));

				sprite_att_[i] = tr_parent.transform.FindChild("Sprite").GetComponent<UISprite>();
				label_att_[i] = tr_parent.transform.FindChild("Label").GetComponent<UILabel>();
			}
		}

		// 矢印を消す
		for (int i=0; i<sprite_arrow_.Length; ++i) {
			// An empty sprite name hides the comparison arrow.
			sprite_arrow_[i].spriteName = string.Empty;
		}
	}

	/// <summary>
	/// Compares _fitment against nowEquippedFitment_ for both stats and attribute colors.
	/// </summary>
	public void Renewal(MasterFitmentData _fitment) {
		RenewalStatus(_fitment);
		RenewalColor(_fitment);
	}

	/// <summary>
	/// With _init, null is passed as the previous fitment and the arrows are cleared afterwards, so
	/// no comparison is shown.
	/// </summary>
	private void RenewalStatus(MasterFitmentData _fitment, bool _init=false) {
		MasterFitmentData befFitment = nowEquippedFitment_;
		MasterFitmentData currentFitment = _fitment;
		if (_init) {	// 初期化
			befFitment = null;
		}

		CmpEquippedWindow.SetEquippedUnitStatus(unitsData_, befFitment, currentFitment, label_status_, label_fitment_, sprite_arrow_);

		// 初期化時だったら矢印を消す
		if (_init && sprite_arrow_ != null) {
			foreach(UISprite arrow in sprite_arrow_) {
				if (arrow) {
					arrow.spriteName = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// With _init, null is passed as the previous fitment, matching RenewalStatus.
	/// </summary>
	private void RenewalColor(MasterFitmentData _fitment, bool _init=false) {
		MasterFitmentData befFitment = nowEquippedFitment_;
		MasterFitmentData currentFitment = _fitment;
		if (_init) {	// 初期化
			befFitment = null;
		}

		CmpEquippedWindow.SetEquippedUnitColor(unitsData_, befFitment, currentFitment, label_att_, sprite_att_);
	}

	/// <summary>
	/// タッチDOWN時の処理.
	/// </summary>
	/// <param name="_obj">タッチされたオブジェクト</param>
	/// <param name="_worldPos">ワールド座標</param>
	public override void OnTouchDown(GameObject _obj, Vector3 _worldPos)
	{
	}

	/// <summary>
	/// タッチDRAG時の処理
	/// </summary>
	/// <param name="_obj">タッチされたオブジェクト</param>
	/// <param name="_worldPos">ワールド座標</param>
	public override void OnTouchDrag(GameObject _obj, Vector3 _worldPos)
	{
	}

	/// <summary>
	/// タッチUP時の処理.
	/// </summary>
	/// <param name="_obj">タッチされたオブジェクト</param>
	/// <param name="_worldPos">ワールド座標</param>
	public override void OnTouchUp(GameObject _obj, Vector3 _worldPos, bool _over)
	{
		// オブジェクトからドロップされたオブジェクトから外れていた場合
		if (! _over) {
			// 装備化したかどうかの判定
			CmpAbilityLearningFitmentItem item = _obj.GetComponent<CmpAbilityLearningFitmentItem>();

			// ロックしていなかったら
			if (! item.data.lock_) {
				// 下地の解除
				if (selectFitment_ != null) {
					// Only one item stays highlighted: the previous Select child is switched off
					// first.
					selectFitment_.transform.FindChild("Select").gameObject.SetActive(false);
				}

				selectFitment_ = item;

				// 下地の選択
				item.transform.FindChild("Select").gameObject.SetActive(true);
				// Previews the tapped item's master data against the equipped fitment.
				Renewal(selectFitment_.data.master_);
				Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1f);
			}
			else {
				Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.CLOSE), 1f);
			}
		}
	}

	/// <summary>
	/// Clears the selection and redraws the equipped fitment without comparison. It then re-shows
	/// the parent's buttons, hides this tab and disables touch.
	/// </summary>
	public void TapCancelButton() {
		if (selectFitment_ != null) {
			// 下地の解除
			selectFitment_.transform.FindChild("Select").gameObject.SetActive(false);
			selectFitment_ = null;
		}

		RenewalStatus(nowEquippedFitment_, true);
		RenewalColor(nowEquippedFitment_, true);

		cmpParentUnitInfo_.transform.FindChild("btn_soubi").gameObject.SetActive(true);
		cmpParentUnitInfo_.transform.FindChild("tab").gameObject.SetActive(true);

		// PLAYER mode restores btn_friendlist; other modes restore btn_kyouka.
		if (cmpParentUnitInfo_.mode == CmpUnitInfoWindow.Mode.PLAYER) {	
			cmpParentUnitInfo_.transform.FindChild("btn_friendlist").gameObject.SetActive(true);
		}
		else {
			cmpParentUnitInfo_.transform.FindChild("btn_kyouka").gameObject.SetActive(true);
		}
		cmpParentUnitInfo_.transform.FindChild("btn_class").gameObject.SetActive(true);

		this.gameObject.SetActive(false);

		// Touch is turned off here and turned back on when the equip window opens.
		CmpTouchManager.SetTouchable(false);
	}

	/// <summary>
	/// 装備ボタンを押下した時の処理.
	/// </summary>
	public void TapGoFitmentButton() {
		// 選択している装備があり && 所持数がある && 現在装備中ではない && ロックされていない
		if (selectFitment_ != null && selectFitment_.data.volume_ > 0 &&
			unitsData_.fitmentId_ != selectFitment_.data.master_.id_ && !selectFitment_.data.lock_) {
			// 装備画面を表示する
			CmpTouchManager.SetTouchable(true);

			// This LoadPrefab overload returns the prefab directly, unlike the callback form used
			// elsewhere.
			GameObject obj = NGUITools.AddChild(GameObject.Find("UI Root"), Singleton<ResourceLoader>.instance.LoadPrefab(CmpEquippedWindow.prefabPath));
			CmpEquippedWindow cmpWinodw = obj.GetComponent<CmpEquippedWindow>();
			cmpWinodw.SetData(unitsData_, nowEquippedFitment_, selectFitment_.data.master_, selectFitment_.icon_.atlas);
			// _useStone reports whether stones were spent; the result dialog appears only then.
			cmpWinodw.equipped_delegate_ = delegate(bool _useStone) {
				TraceLogUtility.Log("CmpUnitInfoFitmentTap cmpWinodw.equipped_delegate_");
				// selectFitment_ is read when the callback runs, not when the window opened.
				nowEquippedFitment_ = selectFitment_.data.master_;

				// ユニットの装備関係を最新に更新する
				AllInOneUnitData tmpAllInOneUnitData = cmpParentUnitInfo_.lastShowUnit;
				// The parent's lastShowUnit object is edited in place and then passed back through
				// SetFitmentData.
				tmpAllInOneUnitData.fitmentData_ = nowEquippedFitment_;
				tmpAllInOneUnitData.fitmentId_ = nowEquippedFitment_.id_;
				cmpParentUnitInfo_.SetFitmentData(tmpAllInOneUnitData);

				// 精霊石消費分使用した場合に結果表示
				if (_useStone) {
					CreateResultWindow();
				}

				// 装備の情報を強化タブに受け渡すためにnull
				cmpParentUnitInfo_.fitmentsData = null;

				// フラグを立てることでタブをクリックした時にfalseになるようにしている
				cmpParentUnitInfo_.TapChangeFitmentButton();
				// Set after TapChangeFitmentButton, so the flag survives that call.
				cmpParentUnitInfo_.isChangedFitment_ = true;

				cmpWinodw.TapCloseButton();
			};
		}
	}

	/// <summary>
	/// 結果表示ウィンドウを生成します
	/// </summary>
	private void CreateResultWindow() {
		// This object is the listener; its callbacks do nothing.
		DialogItem dialog = DialogManager.CreateDialog("装備交換",
			string.Empty,
			"\n\n精霊石を消費して\n装備を交換しました。",
			null,
			null,
			true,
			this,
			false,
			GameObject.Find("UI Root").transform);
		dialog.Show();
	}

	#region DialogCallbackListener

	/// <summary>
	/// Returns true for every button.
	/// </summary>
	public bool OnClickDialog(int _id, DialogButtonType _type) {
		// 必要なし
		return true;
	}
	public void OnDismissDialog(int _id) {
        // 必要なし
	}
	
	#endregion
}
