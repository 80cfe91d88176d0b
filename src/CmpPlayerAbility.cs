/*
 * Drives one ability slot button in the hunting UI, showing its icon, range, MP cost, cooldown
 * mask and press feedback. Awake finds the child drag item, button and scroll view. SettingInit
 * binds a PlayerAbility and sets the slot up as empty, active or passive. Update runs a small
 * state machine: Idle times a long press into Charge, Charge reports to the listener each frame,
 * and Cool fills the interval mask until IntervalFinish returns to Idle. Input comes in through
 * PressEvent, OnDragStart, UseAbility and CancelAbility. listener_ decides availability and
 * receives every event. A nested CloneHolder shows a faded copy of the button that pops in scale
 * while it is pressed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プレイヤーアビリティのUI.
/// </summary>
public class CmpPlayerAbility : MonoBehaviour {

	/// <summary>
	/// Load registers the atlas prefab under this path, and SettingInit fetches it again, so Load
	/// must finish before SettingInit.
	/// </summary>
	public static readonly string UIAtlasPath= "Image/Atlas/HuntUI";

	/// <summary>アビリティカテゴリの表示フレームのスプライト名テーブル</summary>
	public static readonly string[] CategoryFlameTable = new string[] {
		"hunt_flame6",
		"hunt_flame1",
		"hunt_flame5",
		"hunt_flame4",
		"hunt_flame2",
		"hunt_flame3",
		"hunt_flame7",
	};

	/// <summary>アビリティ範囲アイコンのスプライト名テーブル</summary>
	public static readonly string[] AbilityRangeIconTable = new string[] {
		"hunt_abhani5",
		"hunt_abhani4",
		"hunt_abhani2",
		"hunt_abhani3",
		"hunt_abhani1",
	};

	/// <summary>数値のスプライト名テーブル</summary>
	public static readonly string[] NumberSpriteNameTable = new string[] {
		"suuzi_0",
		"suuzi_1",
		"suuzi_2",
		"suuzi_3",
		"suuzi_4",
		"suuzi_5",
		"suuzi_6",
		"suuzi_7",
		"suuzi_8",
		"suuzi_9"
	};

	/// <summary>アビリティの状態.</summary>
	public enum State {
		/// <summary>通常時.</summary>
		Idle,
		/// <summary>溜め中.</summary>
		Charge,
		/// <summary>ドラッグ中.</summary>
		Drag,
		/// <summary>詠唱中.</summary>
		Excute,
		/// <summary>再詠唱間隔中.</summary>
		Cool,
		/// <summary>非表示状態.</summary>
		Empty,
	}

	/// <summary>
	/// クローンオブジェクトをまとめておくクラス。
	/// </summary>
	private class CloneHolder {

		/// <summary>アニメ補間速度.</summary>
		private static readonly float SPEED = 6.0f;

		/// <summary>クローンオブジェクトのUISpriteクラス.</summary>
		private UISprite uiSprite;
		/// <summary>内部時間.</summary>
		private float counter_;
		/// <summary>一時保存用可視フラグ.</summary>
		private bool tempVisible_;
		/// <summary>アニメ補間中かどうか.</summary>
		private bool isAnim_;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="_original">原画のGameObject.</param>
		/// <param name="_parent">クローンオブジェクトの親GameObject.</param>
		public CloneHolder(GameObject _original, GameObject _parent) {
			//	クローンオブジェクト作成.
			clone_ = (GameObject)GameObject.Instantiate (_original.gameObject);

			//	Transform設定.
			Transform transform = clone_.transform;
			// The clone is placed under the given parent at the original's local position, with
			// rotation and scale reset.
			transform.parent = _parent.transform;
			Vector3 v3 = new Vector3(0.0f, 0.0f, 0.0f);
			CommonUtility.Vector3Copy(ref v3, _original.transform.localPosition);
			transform.localPosition = v3;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;

			//	レイヤーの設定.
			clone_.layer = _parent.layer;

			//	クローンに含まれるコライダーの削除（入力に反応しない設定）.
			for(int i=0; i < transform.childCount; i++) {
				// Only the "icon" and "TypeFlame" children survive, so the clone shows just the
				// picture and the category frame.
				Transform obj = transform.GetChild(i);
				if(obj == null) {
					continue;
				}

				if(!obj.gameObject.name.Equals ("icon") && !obj.gameObject.name.Equals ("TypeFlame")) {
					obj.DestroyObject();
				}
			}
			// The collider and button are removed so the clone never takes touches meant for the
			// real button.
			BoxCollider boxCollider = clone_.GetComponent<BoxCollider>();
			if(boxCollider) {
				boxCollider.Destroy();
			}
			UIButton button = clone_.GetComponent<UIButton>();
			if(button) {
				button.Destroy();
			}

			//	UI設定.
			uiSprite = clone_.GetComponent<UISprite>();
			// The clone is drawn at 60% alpha over the original.
			uiSprite.color = new Color(1.0f,1.0f,1.0f,0.6f);

			//	可視フラグ.
			tempVisible_ = false;
			// Both flags start false, so the first SetVisible(true) is seen in Update as a
			// hidden-to-shown edge that starts the pop.
			visible_ = false;
			SetVisible(false);
		}

		/// <summary>
		/// クローンオブジェクト.
		/// </summary>
		public GameObject clone_ {
			get;
			private set;
		}

		/// <summary>
		/// 可視フラグ.
		/// </summary>
		/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
		public bool visible_ {
			get;
			private set;
		}

		/// <summary>
		/// 破棄.
		/// </summary>
		public void Destroy() {
			// Only the references are dropped; the clone GameObject itself is not destroyed here.
			clone_ = null;
			uiSprite = null;
		}

		/// <summary>
		/// 表示設定.
		/// </summary>
		/// <param name="_visible">If set to <c>true</c> visible.</param>
		public void SetVisible(bool _visible) {
			// The previous visibility is kept so Update can detect the change from false to true.
			tempVisible_ = visible_;
			visible_ = _visible;
			
			//	表示非表示.
			if(clone_ != null) {
				clone_.SetActive(_visible);
			}
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		/// <param name="_original">原画のGameObject.</param>
		public void Update(GameObject _original) {
			if(clone_ == null || _original == null) {
				return;
			}

			// The clone follows the original's world x and y but keeps its own z.
			Vector3 pos = clone_.transform.position;
			pos.x = _original.transform.position.x;
			pos.y = _original.transform.position.y;
			clone_.transform.position = pos;

			//	非表示から表示時の処理.
			if(!tempVisible_ && visible_) {
				//	初期化.
				counter_ = 0.0f;
				//	補間モードへ.
				isAnim_ = true;
				//	可視フラグ保存.
				tempVisible_ = visible_;
			} else if(!visible_) {
				//	補間中でなければ補間無効.
				isAnim_ = false;
			}

			//	補間中.
			if(isAnim_) {
				//	内部カウンタを進める.
				counter_ += 150.0f * SPEED * HuntingGameManager.nsDeltaTime;
				// counter_ grows by 900 units per second of HuntingGameManager.nsDeltaTime and is
				// clamped at 150, so the pop lasts about a sixth of a second.
				if(150.0f < counter_) {
					counter_ = 150.0f;
					//	補完無効.
					isAnim_ = false;
				}

				// Scale is rebuilt from counter_ each frame; once interpolation stops, the last
				// scale stays on the clone.
				float scale = 1.0f + 0.6f * CommonUtility.MySin(CommonUtility.Ragian(counter_));
				Vector3 localScale = clone_.transform.localScale;
				localScale.x = scale;
				localScale.y = scale;
				clone_.transform.localScale = localScale;
			}
		}
	}



	/// <summary>汎用ドラッグアイテム.</summary>
	private CmpAbilityDragItem abilityDragItem_;
	/// <summary>ボタンUI部品.</summary>
	private UIButton button_;
	/// <summary>ドラッグスクロールUI.</summary>
	private UIDragScrollView uiDragView_;
	/// <summary>アイコンフレーム.</summary>
	public UISprite iconFrameImage_;
	/// <summary>アイコン.</summary>
	public UI2DSprite iconImage_;
	/// <summary>カテゴリタイプのフレーム.</summary>
	public UISprite iconTypeFrame_;
	/// <summary>インターバルマスク.</summary>
	public UISprite intervalMask_;
	/// <summary>再詠唱時間マスク(UISprite用).</summary>
	public UISprite ctMask_;
	/// <summary>MP不足インジケーター.</summary>
	public UISprite mpShortage_;
	/// <summary>範囲アイコン.</summary>
	public UISprite rangeIcon_;
	/// <summary>ＭＰの背景枠スプライト.</summary>
	public UISprite mpFlame_;

	/// <summary>128 → 1桁目のスプライト.</summary>
	public UISprite num100_;
	/// <summary>128 → 2桁目のスプライト.</summary>
	public UISprite num010_;
	/// <summary>128 → 3桁目のスプライト.</summary>
	public UISprite num001_;

	/// <summary>
	/// 内部タイマーの最後の秒.
	/// (前回処理時との違いをチェックするため)
	/// </summary>
	private int lastTimeSecond_;

	/// <summary>
	/// アビリティアイコン選択中を表示するアイコン.
	/// </summary>
	public GameObject selectIcon_;    

	/// <summary>MP消費量.</summary>
	private int mpCost_;
	/// <summary>総再詠唱時間(秒).</summary>
	private float currentInterval_;
	/// <summary>TimeKeeper.</summary>
	private TimeKeeper timeKeeper_;
	/// <summary>タッチ入力によるボタン押下フラグが押下したかどうか.</summary>
	private bool isPress_;
	/// <summary>溜め判定用の内部カウンタ.</summary>
	private float longTapCounter_;
	/// <summary>アビリティの使用可能状態管理変数.</summary>
	private bool isAbilityEnable_;
	/// <summary>アビリティカテゴリのフレームのインデックス.</summary>
	private int frameIndex_;
	/// <summary>アビリティの使用可能状態の時のデフォルト色（触っても色が変わりません）.</summary>
	private Color defaultColor_;
	/// <summary>アビリティの使用不可状態の時のデフォルト色（触っても色が変わりません）.</summary>
	private Color maskColor_;
	/// <summary>前回のMP不足状態（重複処理チェック用）.</summary>
	private bool currentMpShortage_;

	/// <summary>詠唱中のアイコンを表示するクローンのホルダ.</summary>
	private CloneHolder cloneHolder_;

	/// <summary>プレイヤーのスキルデータ.</summary>
	public Battle.PlayerAbility abilityData_ {
		get;
		private set;
	}

	/// <summary>クローンオブジェクトをまとめておくTransform.</summary>
	public GameObject cloneRoot_ {
		get;
		set;
	}

	/// <summary>詠唱間隔.</summary>
	public float interval_ {
		get;
		set;
	}

	/// <summary>
	/// アビリティの状態.
	/// </summary>
	/// <value>The state.</value>
	public State state_ {
		// Awake starts the slot as Empty, and only this class changes it.
		get;
		private set;
	}

	/// <summary>
	/// アビリティが選択中状態かどうか.
	/// </summary>
	/// <value><c>true</c> if this instance is select; otherwise, <c>false</c>.</value>
	public bool isSelect_ {
		get;
		private set;
	}

	/// <summary>
	/// イベント受け取り用リスナー.
	/// </summary>
	public PlayerAbilityListener listener_ {
		get;
		set;
	}

	/// <summary>
	/// 空フラグ.
	/// trueの場合、アビリティを装備していない表示用とする.
	/// </summary>
	/// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
	public bool isEmpty_ {
		get;
		private set;
	}

	/// <summary>
	/// プレハブ読み込みメソッド.
	/// </summary>
	/// <returns>The load.</returns>
	public static IEnumerator Load() {
		// Loading waits one frame before calling Resources.Load.
		yield return 0;

		// The cast with as gives null if the resource is not a GameObject, and that null is what
		// gets registered.
		GameObject prefab = Resources.Load(UIAtlasPath) as GameObject;
		Singleton<ResourceLoader>.instance.AddPrefab(RCATEGORY.Hunting, UIAtlasPath, prefab);
	}

	/// <summary>
	/// 起動時用のイベント.
	/// </summary>
	private void Awake() {
		// Each lookup takes the first matching component in the children. The drag item gets a
		// back reference at once, so it must exist.
		abilityDragItem_ = this.gameObject.GetComponentInChildren<CmpAbilityDragItem>();
		button_ = this.gameObject.GetComponentInChildren<UIButton>();
		uiDragView_ = this.gameObject.GetComponentInChildren<UIDragScrollView>();

		abilityDragItem_.abilityControl_ = this;
		defaultColor_ = new Color(1.0f, 1.0f, 1.0f);
		maskColor_ = new Color(0.4f, 0.4f, 0.4f);
		timeKeeper_ = new TimeKeeper();
		// While Empty, Update returns at once, so nothing runs until SettingInit moves the slot to
		// Idle.
		state_ = State.Empty;
	}

	/// <summary>
	/// 破棄時用のイベント.
	/// </summary>
	private void OnDestroy() {
		if(cloneHolder_ != null) {
			cloneHolder_.Destroy();
			cloneHolder_ = null;
		}

		abilityDragItem_ = null;
		button_ = null;
		uiDragView_ = null;
		iconFrameImage_ = null;
		iconTypeFrame_ = null;
		iconImage_ = null;
		intervalMask_ = null;
		ctMask_ = null;
		selectIcon_ = null;
		mpShortage_ = null;
		rangeIcon_ = null;
		mpFlame_ = null;
		abilityData_ = null;
		timeKeeper_ = null;
		listener_ = null;
		cloneRoot_ = null;
		num100_ = null;
		num010_ = null;
		num001_ = null;
	}

	/// <summary>
	/// 開始時用のイベント.
	/// </summary>
	private void Start() {
	}

	/// <summary>
	/// 更新処理用のイベント.
	/// </summary>
	private void Update() {
		// Drag and Excute do no per-frame work here. Empty returns before the cooldown, clone and
		// MP-indicator steps.
		switch(state_) {
		case State.Idle:
			UpdateIdle();
			break;
		case State.Charge:
			UpdateCharge();
			break;
		case State.Drag:
			break;
		case State.Excute:
			break;
		case State.Cool:
			UpdateCool();
			break;
		case State.Empty:
			return;
		default:
			break;
		}
		
		// Checked after the switch because UpdateIdle may have changed the state this frame.
		if(state_ == State.Cool) {
			double timeLeftSeconds = timeKeeper_.GetTimeLeftSeconds(currentInterval_);
 			CoolTimeMask((float)timeLeftSeconds);
			int time = Mathf.FloorToInt((float)timeLeftSeconds);
			// The label refreshes only when the whole-second value changes; for example, 4.7 s and
			// 4.1 s both floor to 4, so only one call is made.
			if(time != lastTimeSecond_) {
				lastTimeSecond_ = time;
				SetCoolTimeLabel(lastTimeSecond_);
			}
			
			// Once the interval has passed, IntervalFinish hides the mask and returns to Idle.
			if(timeKeeper_.CheckPassageSeconds(currentInterval_)) {
				IntervalFinish();
			}
		}

		if(cloneHolder_ != null) {
			cloneHolder_.Update(button_.gameObject);
		}
		// MP shortage is polled every frame for any non-empty slot; SetMpShortage ignores
		// unchanged values.
		SetMpShortage(!CheckMP());
	}

	/// <summary>
	/// 待機処理.
	/// </summary>
	private void UpdateIdle() {
		// An empty slot that reaches Idle (for example through CancelAbility) is sent back to
		// Empty.
		if(isEmpty_) {
			SetIconEnable(false);
			state_ = State.Empty;
			return;
		}
		
		if(!CheckAvailableAbility()) {
			SetIconEnable(false);
		} else {
			SetIconEnable(true);
		}


		//ポーズ中の長押し判定操作をキャンセル
		if(HuntingGameManager.instance.isPause) {
			// While paused, the long-press counter stops but keeps its value.
			return;
		}

		//チュートリアル表示中の長押し判定操作をキャンセル
		if(Singleton<UserDataManager>.instance.IsTutorial() 				
			&& Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_10, 1)){
			return;
		}

		//アクティブアビリティ＋入力があるなら
		if(abilityData_ != null && abilityData_.GetIsActive() && abilityData_.data_.charge_time_ != 0 && isPress_) {
			//時間をはかる
			longTapCounter_ += Time.unscaledDeltaTime;
			// Counting uses unscaled time so time scale has no effect. Only active abilities with
			// a nonzero charge_time_ count, and after 0.5 s of holding, about 30 frames at 60 fps,
			// the slot enters Charge.
			if(0.5f <= longTapCounter_) {
				if(listener_ != null) {
					Vector3 pos = iconFrameImage_.transform.position;
					listener_.OnAbilityChargeSetup(this, abilityData_, pos);
				}

				state_ = State.Charge;
			}
		}
	}

	/// <summary>
	/// アビリティ溜め用処理.
	/// </summary>
	private void UpdateCharge() {
		// The listener is polled every frame of charging. Charge ends through PressEvent(false),
		// CancelAbility or Reset.
		if(listener_ != null) {
			listener_.OnAbilityCharge(this, abilityData_);
		}
	}

	/// <summary>
	/// 詠唱間隔中処理.
	/// </summary>
	private void UpdateCool() {
		// The icon stays greyed out for the whole cooldown.
		SetIconEnable(false);
	}

	/// <summary>スキルアイコンの使用不可状態を設定する.</summary>
	/// <param name="_enable">Is enable.</param>
	private void SetIconEnable(bool _enable) {
		// The button color is written only on change, between white for enabled and 0.4 grey for
		// disabled.
		if(isAbilityEnable_ != _enable) {
			isAbilityEnable_ = _enable;
			if(isAbilityEnable_) {
				button_.defaultColor = defaultColor_;
			} else {
				button_.defaultColor = maskColor_;
			}
		}
	}

	/// <summary>アビリティの範囲情報を取得する.</summary>
	/// <returns>The ability range.</returns>
	public int[][] GetAbilityRange() {
		// abilityData_ must be bound by SettingInit first.
		return abilityData_.abilityRange_;
	}





	/// <summary>
	/// 初期設定.
	/// </summary>
	/// <param name='_abilityData'>
	/// スキルデータ.
	/// </param>
	public void SettingInit(Battle.PlayerAbility _abilityData) {
		// A null argument keeps whatever was bound before.
		if(_abilityData == null) {
			return;
		}
		abilityData_ = _abilityData;

		//アイコン.
		if (iconImage_) {
			iconImage_.sprite2D = _abilityData.iconSprite_;
		}

		//MasterPartyAbilityData は InitAbility() で指定したデフォルトデータから変更可能性があるのでこちらを使う.
		if(abilityData_.data_ == null) {
			//アビリティ無し状態.

			//タイプ種別のセット.
			if(iconTypeFrame_) {
				// An empty slot shows the last frame in the table.
				GameObject prefab = Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.Hunting, UIAtlasPath);
				iconTypeFrame_.atlas = prefab.GetComponent<UIAtlas>();
				iconTypeFrame_.spriteName = CategoryFlameTable[CategoryFlameTable.Length - 1];
			}

			isEmpty_ = true;
			SetAbilityName(null);
			SetDraggableItem(false);
			SettingInitEmpty();

			SetIconEnable(false);

			state_ = State.Empty;

		} else {
			//アビリティ表示状態.

			GameObject prefab = Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.Hunting, UIAtlasPath);
			UIAtlas uiAtlas = prefab.GetComponent<UIAtlas>();

			//範囲アイコンのセット.
			if(rangeIcon_) {
				rangeIcon_.atlas = uiAtlas;
                // range_ is used directly as the index into the range icon table.
                rangeIcon_.spriteName = AbilityRangeIconTable[(int)_abilityData.data_.range_];
            }

			isEmpty_ = false;
			if(abilityData_.GetIsActive()) {
				//アクティブアビリティの場合.

				//カテゴリタイプのセット.
				if(iconTypeFrame_) {
					iconTypeFrame_.atlas = uiAtlas;
					// frameIndex_ is kept so SetMpShortage can restore the frame. Passive slots
					// leave it unchanged, which is 0 for a fresh component and matches the frame
					// set for them below.
					frameIndex_ = (int)_abilityData.data_.typeInfo_.category_;
					iconTypeFrame_.spriteName = CategoryFlameTable[frameIndex_];
				}

				SettingInit_typeActive();
			} else {
				//パッシブアビリティの場合.

				//カテゴリタイプのセット.
				if(iconTypeFrame_) {
					iconTypeFrame_.atlas = uiAtlas;
					iconTypeFrame_.spriteName = CategoryFlameTable[0];
				}

				SettingInit_typePassive();
			}


			//ネームの設定.
			SetAbilityName(abilityData_.GetAbilityName());

			//	詠唱中表示用クローンの生成.
			GameObject clone = (cloneRoot_ != null) ? cloneRoot_ : this.gameObject;
			// The clone goes under cloneRoot_ when it has been set, so that property must be
			// assigned before SettingInit.
			cloneHolder_ = new CloneHolder(button_.gameObject, clone);

			//状態変更.
			state_ = State.Idle;
		}

		// Both flags are forced true because SetIconEnable and SetMpShortage skip unchanged
		// values. This makes the first false passed to either one actually update the sprites.
		SetSelect(false);
		isAbilityEnable_ = true;
		currentMpShortage_ = true;
	}

	/// <summary>
	/// 初期設定：アクティブアビリティ用.
	/// </summary>
	private void SettingInit_typeActive() {
		// MP cost and base cooldown come from the master data.
		mpCost_ = abilityData_.data_.mp_;

		interval_ = abilityData_.data_.ct_;

		// The mask starts hidden, and the MP digits are built from mpCost_ set just above.
		createIntervalMask();
		createMpDisplay();
	}

	/// <summary>
	/// 初期設定：パッシブアビリティ用.
	/// </summary>
	private void SettingInit_typePassive() {
		//ドラッグを簡単化のためにここで不可にしておきます.
		SetDraggableItem(false);

		// Passive slots hide the range icon, MP frame and cost digits, since they cannot be used
		// by hand.
		if(rangeIcon_) {
			//範囲アイコンを無効化.
			rangeIcon_.enabled = false;
		}

		if(mpFlame_) {
			//ＭＰフレームアイコンを無効化.
			mpFlame_.enabled = false;
		}

		if(num100_) {
			//ＭＰ値描画を無効化.
			num100_.enabled = false;
		}
		if(num010_) {
			//ＭＰ値描画を無効化.
			num010_.enabled = false;
		}
		if(num001_) {
			//ＭＰ値描画を無効化.
			num001_.enabled = false;
		}
	}

	/// <summary>
	/// 初期設定：表示なし状態用.
	/// </summary>
	private void SettingInitEmpty() {
		if(rangeIcon_) {
			//範囲アイコンを無効化.
			rangeIcon_.enabled = false;
		}

		if(mpFlame_) {
			//ＭＰフレームアイコンを無効化.
			mpFlame_.enabled = false;
		}

		if(mpShortage_) {
			//ＭＰ不足インジケータを無効化.
			mpShortage_.enabled = false;
		}

		if(intervalMask_) {
			//再詠唱時間のマスクを無効化.
			intervalMask_.enabled = false;
		}

		if(button_) {
			//ボタンコライダーを無効化.
			BoxCollider col = button_.GetComponent<BoxCollider>();
			// Disabling the button's BoxCollider stops taps on an empty slot.
			col.enabled = false;
		}

		//ＭＰ値.
		if(num100_) {
			//ＭＰ値描画を無効化.
			num100_.enabled = false;
		}
		if(num010_) {
			//ＭＰ値描画を無効化.
			num010_.enabled = false;
		}
		if(num001_) {
			//ＭＰ値描画を無効化.
			num001_.enabled = false;
		}
	}

	/// <summary>
	/// 状態リセット.
	/// </summary>
	public void Reset() {
		// Press state and long-press timing are cleared even for empty slots.
		isPress_ = false;
		longTapCounter_ = 0.0f;

		if(!isEmpty_) {
			// IntervalFinish also plays the cooldown-finished sound and sets Idle, whether or not
			// a cooldown was running.
			IntervalFinish();
			SetIconEnable(true);

			// CancelAbility also routes through PressEvent(false), which hides the clone and
			// returns the dragged item.
			CancelAbility();
			if(listener_ != null) {
				listener_.OnAbilityChargeCancel(this, abilityData_);
			}

			//	詠唱中表示用クローンを非表示着設定する.
			if(cloneHolder_ != null) {
				cloneHolder_.SetVisible(false);
			}
		
			state_ = State.Idle;
		}

		//詠唱中断後の処理.
		if(abilityData_ != null) {
			// The charged-power flag is cleared so GetPower falls back to the normal values.
			abilityData_.isChargeComplete_ = false;
		}
	}







	/// <summary>
	/// スキル発動可能かどうか検査.
	/// </summary>
	/// <returns><c>true</c>, if available ability was checked, <c>false</c> otherwise.</returns>
	public bool CheckAvailableAbility() {
		//	リキャスト中.
		if(state_ == State.Cool) {
			// A slot in cooldown is never available; otherwise the listener decides, and without a
			// listener the answer is false.
			return false;
		}

		if(listener_ != null) {
			return listener_.CheckAvailableAbility(this, abilityData_);
		}

		return false;
	}

	/// <summary>
	/// Asks the listener the same question without the cooldown check; Update uses the result to
	/// drive the MP-shortage display.
	/// </summary>
	public bool CheckMP() {
		if(listener_ != null) {
			return listener_.CheckAvailableAbility(this, abilityData_);
		}

		return false;
	}

	/// <summary>
	/// MP不足インジケータを表示するかどうかの設定.
	/// </summary>
	/// <param name="_shortage">If set to <c>true</c> shortage.</param>
	private void SetMpShortage(bool _shortage) {
		// Dropping repeats keeps sprite names from being rewritten every frame.
		if(currentMpShortage_ == _shortage) {	//同じならやることはないはず.
			return;
		}
		currentMpShortage_ = _shortage;

		//MP不足インジケータ.
		if(mpShortage_) { 
			mpShortage_.enabled = _shortage;
		}

		//MP枠、アイコン枠、ステータス表示、詠唱マスク.
		if(mpFlame_) {
			mpFlame_.spriteName = _shortage ? "hunt_abmp2":"hunt_abmp1";
		}
		if(iconTypeFrame_) {
			// A short slot shows the last frame in the table, and the frame at frameIndex_ comes
			// back once MP is enough again.
			iconTypeFrame_.spriteName = _shortage ? 
				CategoryFlameTable[CategoryFlameTable.Length - 1]:
				CategoryFlameTable[frameIndex_];
		}
	}

	
	/// <summary>
	/// アビリティ詠唱.
	/// </summary>
	public void UseAbility() {
		// The listener is told first, then the cooldown starts. SetTime marks its start, and
		// Update reads currentInterval_ from the next Cool frame on.
		if(listener_ != null) {
			listener_.OnUseAbility(this, abilityData_);
		}

		//再詠唱時間インターバルを開始する.
		ChangeIntervalMask(true);
		timeKeeper_.SetTime();

		state_ = State.Cool;

		// For example, interval_ 10 with a passive coolTime_ of 0.8 gives an 8 s cooldown.
		currentInterval_ = GetInterval();
	}

	/// <summary>
	/// アビリティ発動キャンセル.
	/// </summary>
	public void CancelAbility() {
		// Cancelling during cooldown keeps Cool, so the timer is not cut short.
		if(state_ != State.Cool) {
			state_ = State.Idle;
		}

		//詠唱中断後の処理.
		if(abilityData_ != null) {
			abilityData_.isChargeComplete_ = false;
		}

		// Releases the press: this hides the clone, sends a charge cancel, and turns Charge back
		// into Idle.
		PressEvent(false);

		//キャンセルした場合にドラッグされていたアイテムをオリジナルの位置に戻す
		if(abilityDragItem_ != null) {
			abilityDragItem_.Cancel();
		}
	}

	/// <summary>
	/// インターバル終了.
	/// </summary>
	public void IntervalFinish() {
		//表示を戻す.
		const bool ChangeFalse = false;
		// Hides both masks and resets the fill to 0.
		ChangeIntervalMask(ChangeFalse); 
		// Resetting lets the next cooldown's first whole second refresh the label.
		lastTimeSecond_ = 0;

		//ネームを戻す.
		SetAbilityName(abilityData_.GetAbilityName());
		SoundResource.SE_HUNT_TYPE seType = SoundResource.SE_HUNT_TYPE.COOLTIME_FIN;
		Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.HuntSE(seType), 1.0f);

		state_ = State.Idle;
	}

	/// <summary>
	/// インターバルをパラメータを反映して取得.
	/// </summary>
	/// <returns>The interval.</returns>
	private float GetInterval() {
		if(Singleton<CmpPassiveManager>.instance != null) {
			PassiveParameter param = Singleton<CmpPassiveManager>.instance.GetPlayerParam();
			if(param != null) {
				return interval_ * param.coolTime_;
			}
		}

		return interval_;
	}

	/// <summary>
	/// 再詠唱間隔中のマスク設定.
	/// </summary>
	/// <param name="_coolTime">Cool time.</param>
	private void CoolTimeMask(float _coolTime) {
		// The fill is the fraction of time left; for example, 3 s left of 8 gives 0.375, kept
		// within 0 to 1.
		float work = _coolTime / currentInterval_;
		if(work < 0.0f) {
			work = 0.0f;
		} else if(1.0f < work) {
			work = 1.0f;
		}

		if(intervalMask_ != null) {
			intervalMask_.fillAmount = work;
		}
	}

	/// <summary>
	/// 再詠唱間隔中の表示を変更する.
	/// </summary>
	/// <param name="_isChange">If set to <c>true</c> この関数で表示非表示をコントロールする.</param>
	private void ChangeIntervalMask(bool _isChange) {
		if(intervalMask_ != null) {
			// Fill is reset on every toggle so a shown mask starts empty until CoolTimeMask
			// updates it.
			intervalMask_.fillAmount = 0.0f;
			intervalMask_.enabled = _isChange;
		}

		if(ctMask_ != null) {
			ctMask_.enabled = _isChange;
		}
	}

	/// <summary>
	/// 再詠唱間隔用のマスク作成.
	/// </summary>
	private void createIntervalMask() {
		if(intervalMask_ != null) {
			UIWidget widget = intervalMask_.GetComponent<UIWidget>();
			if(widget != null) {
				// The mask is sized to 128 by 128 with a bottom pivot.
				widget.SetDimensions(128,128);
			}
			widget.pivot = UIWidget.Pivot.Bottom;
		}
		//デフォルトではマスク部分を非表示にしておく.
		ChangeIntervalMask(false);
	}

	/// <summary>
	/// アビリティ名を変更する.
	/// </summary>
	/// <param name="_name">アビリティ名.</param>
	private void SetAbilityName(string _name) {
	}

	/// <summary>
	/// CD用ラベルを変更.
	/// </summary>
	/// <param name="_time">Time.</param>
	private void SetCoolTimeLabel(int _time) {
		//CDラベルがないので表示しない.
	}

	/// <summary>
	/// インターバルマスク以外のUIを非表示にする.
	/// </summary>
	public void DragItemVisible() {
		if(intervalMask_) {
			// Only the interval mask object is deactivated here.
			intervalMask_.gameObject.SetActive(false);
		}
	}

	/// <summary>詠唱数を作成して表示する.</summary>
	private void createMpDisplay() {
		CreateMp(mpCost_);
	}

	/// <summary>
	/// 詠唱数を作成する.
	/// </summary>
	/// <param name="_mpNum">Mp number.</param>
	private void CreateMp(int _mpNum) {
		// Splits the cost into digits. For example, 128 gives 1, 2 and 8 with all three shown. 45
		// hides the hundreds and moves tens and ones to x -5.8 and 5.8. 7 hides both upper digits
		// and centers the ones digit.
		int num = Mathf.Abs(_mpNum);
		int p1 = Mathf.FloorToInt(num / 100);
		int p2 = Mathf.FloorToInt((num % 100) / 10);
		int p3 = Mathf.FloorToInt((num % 10));

		num100_.spriteName = NumberSpriteNameTable[p1];
		num010_.spriteName = NumberSpriteNameTable[p2];
		num001_.spriteName = NumberSpriteNameTable[p3];

		if(0 < p1) {
			//100世代があれば何もしない.
		} else {
			//100世代は非表示.
			if(num100_) {
				num100_.enabled = false;
			}
			if(0 < p2) {
				//10世代があれば、左右にずらす.
				num010_.transform.localPosition = new Vector3(-5.8f, 0,0);
				num001_.transform.localPosition = new Vector3(5.8f,  0,0);
			} else {
				//10世代も非表示.
				num010_.enabled = false;
				num001_.transform.localPosition = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// ドラッグを有効化する.
	/// </summary>
	/// <param name="_isDrag">If set to <c>true</c> is drag.</param>
	public void SetDraggableItem(bool _isDrag) {
		
		//アイテムタイプがパッシブの時、強制的にドラッグを封じる
		bool flg = false;
		// flg is true for empty slots and passive abilities.
		if(!isEmpty_) {
			if(!abilityData_.data_.isActive_) {
				flg = true;
			}
		} else {
			flg = true;
		}
		
		//ドラッグをコントロール
		//スクロールビューを切った状態で使用する
		if(uiDragView_) {
			// With flg set, the scroll view is always enabled while the drag item and button are
			// turned off. Otherwise all three follow _isDrag.
			if(flg) {
				_isDrag = true;
			}
			uiDragView_.enabled = _isDrag;
		}
		
		if(abilityDragItem_) {
			if(flg) {
				_isDrag = false;
			}

			abilityDragItem_.enabled = _isDrag;
		}
		
		//ボタンはスクロールビューがきれていると動作しないから手動でオンオフ
		if(button_) {
			if(flg) {
				_isDrag = false;
			}
			button_.enabled = _isDrag;
		}
	}

	/// <summary>
	/// チュートリアル用のドラッグ有効無効.
	/// </summary>
	/// <param name="_isDrag"></param>
	public void SetTutorialDraggableItem(bool _isDrag) {
		//ドラッグをコントロール
		if(uiDragView_) {
			// Only the scroll view is toggled; the drag item and button keep their state.
			uiDragView_.enabled = _isDrag;
		}
	}

	/// <summary>
	/// ドラッグの有効状態を取得.
	/// </summary>
	/// <returns></returns>
	public bool GetDraggableItem() {
		
		if(uiDragView_) {
			// Reports the scroll view's state only, and false when there is none.
			return uiDragView_.enabled;
		}

		return false;
	}



	/// <summary>
	/// 選択状態を変更する.
	/// 操作対象として選択中の状態のみtrue.
	/// </summary>
	/// <param name="_isSelect">If set to <c>true</c> is select.</param>
	public void SetSelect(bool _isSelect) {
		// The select icon, if present, mirrors the flag.
		isSelect_ = _isSelect;

		if(selectIcon_) {
			selectIcon_.SetActive(_isSelect);
		}
	}

	/// <summary>
	/// アビリティボタンイベント.
	/// </summary>
	public void OnClickButton() {
		
	}
	
	

	/// <summary>
	/// ドラッグ開始通知イベント.
	/// </summary>
	public void OnDragStart() {
		TraceLogUtility.Log("Drag");
		// A drag during cooldown keeps Cool. Otherwise the slot stays in Drag until UseAbility,
		// CancelAbility or Reset changes it.
		if(state_ != State.Cool) {
			state_ = State.Drag;
		}

		if(listener_ != null) {
			listener_.OnIconClick(this, abilityData_);
		}
	}

	/// <summary>
	/// ドラッグ演出開始通知イベント.
	/// </summary>
	/// <param name="_clone">Root.</param>
	public void OnDragDropStart(GameObject _clone) {

		// Strips the dragged clone down to its "icon" and "TypeFlame" children, the same filter
		// CloneHolder uses.
		for(int i=0; i < _clone.transform.childCount; i++) {
			Transform obj = _clone.transform.GetChild(i);
			if(obj == null) {
				continue;
			}

			if(!obj.name.Equals ("icon") && !obj.name.Equals ("TypeFlame")) {
				obj.DestroyObject();
			}
		}
	}

	/// <summary>
	/// タッチ入力パス.
	/// </summary>
	/// <param name="_isPressed">is the button press operation.</param>
	/// <param name="_callOnPress">イベントからの離しによる呼び出しかの判定.1つのキー入力で複数に分かれるものは手動制御なのでtrue.</param>
	public void PressEvent(bool _isPressed, bool _callOnPress = false) {
		//カウンタ変数を初期化.
		longTapCounter_ = 0.0f;
		//状態を更新.
		isPress_ = _isPressed;

		// A press resets long-press timing, notifies the listener, shows the clone and clears any
		// completed charge.
		if(isPress_) {
			if(listener_ != null) {
				listener_.OnIconClick(this, abilityData_);
			}

			//	詠唱中表示用クローンを表示設定する.
			if(cloneHolder_ != null) {
				cloneHolder_.SetVisible(true);
			}

			//溜め時間初期化.
			if(abilityData_ != null) {
				abilityData_.isChargeComplete_ = false;
			}

		} else {
			//	詠唱中表示用クローンを非表示着設定する.
			if(cloneHolder_ != null) {
				cloneHolder_.SetVisible(false);
			}

			if(listener_ != null) {
				listener_.OnAbilityChargeCancel(this, abilityData_);
			}

			// Only Charge falls back to Idle on release; Drag and Cool are left for their own
			// handlers.
			if(state_ == State.Charge) {
				//	溜めキャンセル状態として次の入力待ちに戻る.
				state_ = State.Idle;
			}
		}

		//離したタイミングだけ、チャージ時間のリセット
		if(!_callOnPress) {
			// Calls not made through the manual path may move the tutorial step number to 3 while
			// the tutorial matches State_11 at 4.
			if(Singleton<UserDataManager>.instance.IsTutorial() && Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_11, 4)) {
				Singleton<UserDataManager>.instance.tutorial.StateNumber = 3;
			}
		}
	}
}
