/*
 * Runs the player side of a hunting battle: MP, the ability slot bar, ability charging,
 * passive-limit save data and the ability UI tweens, with a small effect-scene component appended
 * at the end. Call Load first, because it registers the prefabs, sprites and sounds in the Hunting
 * resource category. Call Initialize next, because it binds the player unit and its MP values.
 * SettingAbilitySlot then builds the icons that read those resources and passes the unit data to
 * the passive manager. After that, SetStart and SetEnd drive the per-frame state machine in
 * Update, and the ability icons call back through the listener interfaces to spend MP, select
 * abilities and charge them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle {
	// プレイヤー管理
	public class CmpPlayerManager : MonoBehaviour, PlayerAbilityListener, PlayerUnitCallbackListener {
		public CmpBattlePartyUnit playerUnit_ { get; private set; } 		// プレイヤーUnit
		public CmpHuntingScene huntingScene_ = null;						// ハンティングシーン
		public CmpAbilityScrollControl abilityScrollControl_ = null;		// アビリティスクロールコントローラ
		public CmpAbilityDragControll dragControl_ = null;					// アビリティドラッグコントローラ
		public CmpMpGauge playerMPGauge_ = null;							// MPゲージ
		private CmpBattleUnitManager unitManager_ = null;					// Unit管理
		/// <summary>
		/// Unit data taken from the player unit in Initialize and handed to the passive manager in
		/// SettingAbilitySlot, so Initialize must run before that call.
		/// </summary>
		private AllInOneUnitData palayerUnitData_ = null;

		public GameObject abilityEffectArea_ = null;						// アビリティエフェクト格納エリア
		public CmpActionInfo cmpActionInfo_ = null;							// アビリティ情報

		public GameObject abilityTapCloneRoot_ = null;						// アビリティICON Clone用Root
		public CmpAbilityCharge cmpAbilityCharge_ = null;					// アビリティチャージ管理

		public CmpUITweenControl abilityTweenControl_ = null;				// アビリティUIアニメーション管理
		public CmpUITweenControl infoTweenControl_ = null;					// アビリティ情報UIアニメーション管理
		/// <summary>
		/// Tween duration read from abilityTweenControl_ in Start. SetUIVisible restores it because
		/// SetAbilitySlotAnimationVisible overwrites the duration with 0.1.
		/// </summary>
		private float abilityTweenAnimSpeed_ = 0f;

		private float mpMax_ = 0.0f;										// MP最大値
		private float currentMp_ = 0.0f;									// MP現在値
		private float mpRecovery_ = 0.0f;									// MP回復量
		/// <summary>
		/// Accumulates mpRecovery_ times frame time. When it reaches mpRecovery_ (about once per
		/// second), one recovery step is added and the counter restarts.
		/// </summary>
		private float mpCounter_ = 0.0f;									// MP更新用カウンタ

		/// <summary>
		/// Holds the PlayerAbility data in the same order as the icons in abilityList_, so index i
		/// in one matches index i in the other.
		/// </summary>
		private UnitPlayerAbilitySlot abilitySlot_ = null;					// アビリティ保持用
		private ArrayList abilityList_ = null;								// アビリティ保持用
		private CmpPlayerAbility selectAbilityIcon_ = null;					// 選択アビリティ

		// 状態
		public enum State
		{
			Wait = 0,
			Start = 1,
			Playing = 2,
			End = 3,
		}

		/// <summary>
		/// Signature of uiAnimFinishDelegate_, which OnUITweenAnimationFinish invokes only when the
		/// info tween finishes.
		/// </summary>
		public delegate void UIAnimFinishDelegate();

		// アニメーション終了後にCallしてほしい場合に登録する
		public UIAnimFinishDelegate uiAnimFinishDelegate_ = null;

		//--- データロード用 ---
		private static readonly string PrefabName = "Prefabs/Hunting/Parts/Effect";
		/// <summary>
		/// Prefab cloned once per slot by CreateAbilitySlot and CreateTestAbilitySlot.
		/// </summary>
		private static readonly string AbilityPrefabPath = "Prefabs/Hunting/Parts/AbilityItem";


		// 状態取得
		public State state_ { get; private set; }
		// 状態更新
		public void SetWait() { state_ = State.Wait; }
		/// <summary>
		/// The state change takes effect on the next Update, which runs UpdateStart once and then
		/// moves to Playing.
		/// </summary>
		public void SetStart() { state_ = State.Start; }
		public void SetPlaying() { state_ = State.Playing; }
		/// <summary>
		/// Update runs UpdateEnd once and then returns to Wait.
		/// </summary>
		public void SetEnd() { state_ = State.End; }

		//使用MPの更新の為の取得・・・今はとりあえず
		public float MP { get { return currentMp_; } }


		//-----------------------------------------------------
		// 終了処理
		//-----------------------------------------------------
		void OnDestroy()
		{
			huntingScene_ = null;
			abilityScrollControl_ = null;
			dragControl_ = null;
			playerMPGauge_ = null;
			unitManager_ = null;
			playerUnit_ = null;
			cmpActionInfo_ = null;
			// Only the ability slot gets an explicit Destroy call; every other reference is simply
			// dropped.
			if (abilitySlot_ != null) { abilitySlot_.Destroy(); abilitySlot_ = null; }
			selectAbilityIcon_ = null;
			abilityTapCloneRoot_ = null;
			cmpAbilityCharge_ = null;
			abilityTweenControl_ = null;
			infoTweenControl_ = null;
			abilityEffectArea_ = null;
			uiAnimFinishDelegate_ = null;
		}


		//-----------------------------------------------------
		// Awake
		//-----------------------------------------------------
		void Awake()
		{
			// Missing required references are only logged here; later methods such as Initialize
			// and Start dereference them without checks.
			if (!abilityScrollControl_)
			{
				TraceLogUtility.ErrorLog("CmpPlayerManager#Awake Not Attach Component for \"CmpAbilityScrollControl\".");
			}
			if (!playerMPGauge_)
			{
				TraceLogUtility.ErrorLog("CmpPlayerManager#Awake Not Attach Component for \"CmpMpGauge\".");
			}

			// Wires the callbacks. The info tween finish reaches OnUITweenAnimationFinish, the
			// drag controller gets a back reference, and charge completion reaches
			// OnAbilityChargeComplete.
			if (infoTweenControl_)
			{
				infoTweenControl_.finishDelegate_ = OnUITweenAnimationFinish;
			}
			if (dragControl_)
			{
				dragControl_.cmpPlayerManager_ = this;
			}
			if (cmpAbilityCharge_)
			{
				cmpAbilityCharge_.completeDelegate_ = OnAbilityChargeComplete;
			}

			state_ = State.Wait;
		}

		void Start()
		{
			// Captures the inspector-set duration before any SetAbilitySlotAnimationVisible call
			// can change it. This requires abilityTweenControl_ to be assigned.
			abilityTweenAnimSpeed_ = abilityTweenControl_.GetDuration();
		}

		void Update()
		{
			// Wait does nothing. Start and End are one-frame transitions into Playing and Wait,
			// and Playing regenerates MP every frame.
			switch (state_)
			{
				case State.Wait:
					break;
				case State.Start:
					UpdateStart();
					break;
				case State.Playing:
					UpdatePlaying();
					break;
				case State.End:
					UpdateEnd();
					break;
			}
		}

		//-----------------------------------------------------
		// プレイヤーUnit初期化
		//-----------------------------------------------------
		public void Initialize(CmpBattleUnitManager _unitManager)
		{
			SetWait();

			unitManager_ = _unitManager;
			// Initialize needs the unit manager to already own its player unit. The MP fields are
			// copied from its status.
			playerUnit_ = unitManager_.playerUnit_;
			palayerUnitData_ = playerUnit_.status_.unitData_;

			// Registers this object so the unit reports events such as OnHitDamage, and routes hit
			// point changes to the passive manager.
			playerUnit_.PlayerCallback = this;
			playerUnit_.changeHitPointDelegate_ = Singleton<CmpPassiveManager>.instance.OnChangeUnitHitPoint;

			mpMax_ = playerUnit_.status_.mpPoint;
			mpRecovery_ = playerUnit_.status_.mpRecovery_;

			// Battles start with a full MP bar, and the gauge is sized to mpMax_ before the value
			// is set.
			currentMp_ = mpMax_;
			mpCounter_ = 0.0f;

			playerMPGauge_.initSetting(mpMax_);
			playerMPGauge_.setPoint(currentMp_);

		}

		/// <summary>
		/// ステータスにバフを施した場合の再設定用
		/// </summary>
		public void InitSetting()
		{
			// Reads the getter versions of the status values, which include buffs. Unlike
			// Initialize, it also refills MP to the new maximum.
			mpMax_ = playerUnit_.status_.GetMpPoint();
			mpRecovery_ = playerUnit_.status_.GetMpRecovery();
			currentMp_ = mpMax_;
			playerMPGauge_.initSetting(mpMax_);
			playerMPGauge_.setPoint(currentMp_);
		}

		//-----------------------------------------------------
		// ロード
		//-----------------------------------------------------
		public IEnumerator Load(MasterPartyAbilityData[] _masterDataList)
		{
			// !HACK : なぜかWindowsのRef版で初回無視されるのでもう一度
			// 併し, 通常でも初回起動時のAssetBundleのエラーを防ぐため
			yield return 0;	

			// Registers the shared effect prefab that CreatePlayerAbilityEffect instantiates
			// later.
			ResourceLoader loader = Singleton<ResourceLoader>.instance;
			loader.LoadPrefab(RCATEGORY.Hunting, PrefabName);

			// アビリティロード
			yield return StartCoroutine(CmpPlayerAbility.Load());

			// アビリティアイコンロード
			bool iconRet = false;
			// SpriteAsset.Load reports through a callback. The flag loop below yields frame by
			// frame until it fires, and iconAsset_ stays null on failure so every icon step is
			// skipped.
			SpriteAsset iconAsset_ = null;
			SpriteAsset.Load(SpriteAsset.BUNDLE.abilityicon, (_data) =>
			{
				if (_data.isSuccess())
				{
					iconAsset_ = _data;
				}
				iconRet = true;
			});
			while (!iconRet) { yield return 0; }

			if (iconAsset_ != null)
			{
				// Registers the sprite named empty, which GetPartyAbility assigns to padding slots
				// that have no ability data.
				string iconName = "empty";
				iconAsset_.ReadSprite(iconName);
				var iconSprite = iconAsset_.GetSprite(iconName);
				loader.AddSprite(RCATEGORY.Hunting, iconName, iconSprite);
			}

			if (_masterDataList != null && _masterDataList.Length != 0)
			{
				// アビリティデータからエフェクトロード
				for (int i = 0; i < _masterDataList.Length; i++)
				{
					var data = _masterDataList[i];
					if (data == null) { continue; }
					string effectName = data.effect_img_;
					bool ret = false;
					// Effects load one at a time. The loop waits on ret for each entry before
					// requesting the next, and a failed load still sets ret so the loop cannot
					// stall.
					EffectAsset.Load(effectName, (_data) =>
					{
						if (_data.isSuccess())
						{
							loader.AddPrefab(RCATEGORY.Hunting, effectName, _data.GetEffect());
						}
						ret = true;
					});
					while (!ret) { yield return 0; }
				}

				// アビリティデータからアイコンを取得
				for (int i = 0; i < _masterDataList.Length; i++)
				{
					var data = _masterDataList[i];
					if (data == null) { continue; }
					string iconName = data.icon_img_;

					if (iconAsset_ != null)
					{
						iconAsset_.ReadSprite(iconName);
						var iconSprite = iconAsset_.GetSprite(iconName);
						loader.AddSprite(RCATEGORY.Hunting, iconName, iconSprite);
					}
				}
				// The icon bundle is closed once every icon has been read, and nulling it keeps
				// the final check from closing it twice.
				if (iconAsset_ != null) { iconAsset_.CloseBundle(); }
				iconAsset_ = null;

				// releaseAssetList keeps each SoundAsset so the read callback can close its
				// bundle. checkList records names already requested so a sound effect shared by
				// several abilities is loaded once.
				var releaseAssetList = new Dictionary<string, SoundAsset>();

				var checkList = new Dictionary<string, bool>();
				var category = RCATEGORY.Hunting;

				for (int i = 0; i < _masterDataList.Length; ++i)
				{
					var masterData = _masterDataList[i];
					if (masterData == null) { continue; }

					string seName = masterData.effect_se_;
					TraceLogUtility.Log("<<<<<<<<< Ability SE <<< : " + seName);
					if (checkList.ContainsKey(seName))
					{
						continue;
					}

					SoundAsset seAsset = null;

					SoundAsset.Load(SoundType.SE, seName, _data =>
					{
						if (_data.isSuccess())
						{
							
						}
						seAsset = _data;
					});
					// The callback assigns seAsset whether or not the load succeeded, so this wait
					// ends either way.
					while (seAsset == null)
					{
						yield return 0;
					}

					checkList.Add(seName, false);
					releaseAssetList[seName] = seAsset;
					// The sound read is started without waiting. Its callback hands a non-null
					// clip to the SoundManager under the Hunting category and then closes that
					// asset's bundle.
					StartCoroutine(
						seAsset.ReadSound(
							RCATEGORY.Hunting, seName,
							(_clip, _name) =>
							{
								if (_clip != null)
								{
									Singleton<SoundManager>.instance.SetData(SoundType.SE, category, _name, _clip);
								}

								checkList[_name] = true;

								if (releaseAssetList.ContainsKey(_name)
									&& releaseAssetList[_name] != null)
								{
									releaseAssetList[_name].CloseBundle();
								}
							}
							)
					);
				}

				checkList.Clear();
			}

			// The icon bundle is still open here only when the master list was null or empty,
			// because the branch above closes it and nulls the reference.
			if (iconAsset_ != null)
			{
				iconAsset_.CloseBundle();
			}
		}

		public void SettingAbilitySlot(MasterPartyAbilityData[] _masterDataList)
		{
			// Both containers are recreated on every call, so earlier slot data is replaced rather
			// than extended.
			abilitySlot_ = new UnitPlayerAbilitySlot();
			abilityList_ = new ArrayList();

			if (_masterDataList == null || _masterDataList.Length == 0)
			{
				CreateTestAbilitySlot();
			}
			else
			{
				// work_id counts only non-null entries, so null master entries leave no gap in
				// slot positions. For example, 7 entries with one null give slots 0 to 5.
				int work_id = 0;
				for (int i = 0; i < _masterDataList.Length; i++)
				{
					MasterPartyAbilityData wk_Data = _masterDataList[i];
					if (wk_Data == null) { continue; }
					
					CreateAbilitySlot(wk_Data, work_id);
					work_id++;

				}

				// アビリティが10枚なかったら差し込む
				if (work_id < 10)
				{
					// Pads the bar up to 10 slots with empty abilities. Continuing the example,
					// slots 6 to 9 are created with null data, giving 10 icons. A list of more
					// than 10 entries gets no padding.
					for (int i = work_id; i < 10; i++)
					{
						CreateAbilitySlot(null, i);
					}
				}

				TraceLogUtility.Log("_masterDataList = " + _masterDataList.Length);
			}

			// Initializes only the icons whose index has a matching entry in abilitySlot_. Icons
			// and abilities are added together in CreateAbilitySlot, so the indices line up.
			for (int slotWorkId = 0; slotWorkId < abilityList_.Count; slotWorkId++)
			{
				CmpPlayerAbility cmpAbility = (CmpPlayerAbility)abilityList_[slotWorkId];

				// abilitySlot_.abilityCount_は
				// ステージで差し替えれるようになればなるので今のうちに入れてしまう
				if (slotWorkId < abilitySlot_.abilityCount_)
				{
					// !NOTICE! ハンティングエリアが移動するので基点を上げる
					cmpAbility.cloneRoot_ = abilityTapCloneRoot_;

					// Cloned icons are parented under abilityTapCloneRoot_, which does not move
					// with the hunting area.
					cmpAbility.SettingInit(abilitySlot_.GetAbility(slotWorkId));
				}
			}

			abilityScrollControl_.ResetSort();
			SetAbilitySlotDraggable(false);

			Singleton<CmpPassiveManager>.instance.SetPassiveAbility(palayerUnitData_, abilitySlot_);

			// このタイミングで全て見えなくさせる
			foreach (CmpPlayerAbility cmpAbility in abilityList_)
			{
				// Every icon is deactivated here. VisibleIcon then reactivates them all.
				if (cmpAbility)
				{
					cmpAbility.gameObject.SetActive(false);
				}
			}
			// The coroutine is started by its string name, so renaming VisibleIcon silently breaks
			// this call. Unity runs it up to its first yield immediately.
			StartCoroutine("VisibleIcon");
		}

		/// <summary>
		/// Hides the ability bar and the action info panel, and makes the info tween's sprite fully
		/// transparent without playing the tween.
		/// </summary>
		public void InvalidAbilityArea()
		{
			if (abilityScrollControl_)
			{
				abilityScrollControl_.gameObject.SetActive(false);
			}
			if (cmpActionInfo_)
			{
				cmpActionInfo_.gameObject.SetActive(false);
			}
			if (infoTweenControl_)
			{
				UISprite sprite = infoTweenControl_.GetComponent<UISprite>();
				if (sprite != null)
				{
					sprite.alpha = 0;
				}
			}
		}

		public IEnumerator VisibleIcon()
		{
			for (int i = 0; i < abilityList_.Count; i++)
			{
				CmpPlayerAbility cmpAbility = (CmpPlayerAbility)abilityList_[i];
				if (cmpAbility)
				{
					cmpAbility.gameObject.SetActive(true);
				}
			}
			yield return 0;
		}

		private void UpdateStart()
		{
			// Restarts the regeneration counter and clears each icon's state before dragging is
			// enabled for play.
			mpCounter_ = 0.0f;
			playerMPGauge_.setPoint(currentMp_);
			if (abilityList_ != null)
			{
				foreach (CmpPlayerAbility cmpAbility in abilityList_)
				{
					if (cmpAbility == null)
					{
						continue;
					}

					cmpAbility.Reset();
				}
			}
			SetAbilitySlotDraggable(true);
			SetPlaying();
		}

		private void UpdatePlaying()
		{
			// Regeneration stops once MP is exactly at the maximum. The clamp in FinishChargeMp
			// makes that equality reachable.
			if (currentMp_ == mpMax_) { return; }

			mpCounter_ += mpRecovery_ * Time.deltaTime;
			// For example, with recovery 5, maximum 100 and current 97, about one second of frames
			// fills the counter. Then current becomes 102, is clamped to 100, and the gauge is
			// redrawn.
			if (mpRecovery_ <= mpCounter_)
			{
				mpCounter_ = 0.0f;
				currentMp_ += mpRecovery_; 
				if (mpMax_ < currentMp_)
				{
					// 回復終了
					FinishChargeMp();
				}

				ChargeMp();
			}
		}

		private void UpdateEnd()
		{
			if (abilityList_ != null)
			{
				foreach (CmpPlayerAbility cmpAbility in abilityList_)
				{
					if (cmpAbility == null)
					{
						continue;
					}

					cmpAbility.Reset();
				}
			}
			// Dragging is switched off before the drag is cancelled, so no new drag can start
			// during the end transition.
			SetAbilitySlotDraggable(false);

			// ゲートにアビリティが入っているかも知れないのでキャンセルさせる
			if (dragControl_)
			{
				dragControl_.DragCancel();
			}

			state_ = State.Wait;
		}

		private void FinishChargeMp()
		{
			currentMp_ = mpMax_;
		}

		private void ChargeMp()
		{
			playerMPGauge_.setPoint(currentMp_);
		}

		/// <summary>
		/// _magnifPoint is a fraction of maximum MP. For example, with maximum 200 and 0.25, 50 MP
		/// is added and the total is clamped to 200.
		/// </summary>
		public void ResurrectMp( float _magnifPoint )
		{
			currentMp_ += mpMax_ * _magnifPoint;
			if( mpMax_ < currentMp_ )
			{
				currentMp_ = mpMax_;
			}
			ChargeMp();
		}

		public void ResurrectMaxMP()
		{
			currentMp_ = mpMax_;
			ChargeMp();
		}

		/// <summary>
		/// On continue, MP is refilled and each ability's passive usage limit is reset. Slots
		/// without ability data are skipped.
		/// </summary>
		public void RequestContinue()
		{
			// MP全回復
			ResurrectMaxMP();

			// パッシブ使用制限リセット
			if (abilityList_ != null)
			{
				foreach (var cmpAbility in abilityList_)
				{
					CmpPlayerAbility work_CmpAbility = cmpAbility as CmpPlayerAbility;
					if (!work_CmpAbility)
					{
						continue;
					}
					if (work_CmpAbility.abilityData_ == null)
					{
						continue;
					}

					// パッシブのみリセット
					work_CmpAbility.abilityData_.SetPassiveLimitReset();
				}
			}
		}

		/// <summary>
		/// Produces id:count pairs joined by commas, only for abilities whose passive limit is
		/// active. For example, ids 12 and 40 with counts 3 and 0 give 12:3,40:0.
		/// SetPassiveSaveData reads this format back.
		/// </summary>
		public string CreatePassiveSaveData()
		{
			string retValue = string.Empty;

			if (abilityList_ != null)
			{
				foreach (var hashCmpAbility in abilityList_)
				{
					CmpPlayerAbility cmpAbility = hashCmpAbility as CmpPlayerAbility;
					if (!cmpAbility)
					{
						continue;
					}
					if( cmpAbility.abilityData_ == null )
					{
						continue;
					}
					if( !cmpAbility.abilityData_.isPassiveLimit_ )
					{
						continue;
					}

					// データセーブ
					int work_AbilityId = cmpAbility.abilityData_.data_.id_;
					int work_LimitCount = cmpAbility.abilityData_.passiveLimit_;
					if( !string.IsNullOrEmpty(retValue) )
					{
						retValue += ",";
					}
					retValue += string.Format("{0}:{1}", work_AbilityId, work_LimitCount);
				}
			}

			return retValue;
		}

		/// <summary>
		/// Parses the format written by CreatePassiveSaveData. Malformed pairs without exactly one
		/// colon are skipped, but a non-numeric part makes int.Parse throw. abilityList_ must
		/// already exist, so call SettingAbilitySlot first.
		/// </summary>
		public void SetPassiveSaveData(string _saveData)
		{
			if (string.IsNullOrEmpty(_saveData))
			{
				return;
			}

			var work_Strings = _saveData.Split(',');
			if ( work_Strings == null || work_Strings.Length <= 0 )
			{
				return;
			}

			foreach (var wkString in work_Strings)
			{
				if (string.IsNullOrEmpty(wkString))
				{
					continue;
				}

				var work_AbilityPoints = wkString.Split(':');
				if( work_AbilityPoints.Length != 2 )
				{
					continue;
				}
				int work_AbilityId = int.Parse(work_AbilityPoints[0]);
				int work_SavePoint = int.Parse(work_AbilityPoints[1]);

				// Every icon whose ability id matches receives the saved count, so duplicate
				// abilities all get the same limit.
				foreach (var cmpAbility in abilityList_)
				{
					CmpPlayerAbility work_CmpAbility = cmpAbility as CmpPlayerAbility;
					if (!work_CmpAbility)
					{
						continue;
					}
					if( work_CmpAbility.abilityData_ == null )
					{
						continue;
					}

					if( work_CmpAbility.abilityData_.data_ == null )
					{
						continue;
					}
					if( work_CmpAbility.abilityData_.data_.id_ != work_AbilityId )
					{
						continue;
					}

					work_CmpAbility.abilityData_.SetPassiveLimitCount(work_SavePoint);
				}
			}
		}


		// 表示
		public void SetUIVisible(bool _visible, bool _immediate = false)
		{
			// アビリティUI
			if (abilityTweenControl_)
			{
				// Restores the original duration from Start before playing, in case
				// SetAbilitySlotAnimationVisible left it at 0.1.
				abilityTweenControl_.SetDuration(abilityTweenAnimSpeed_);

				// Skip jumps the tween straight to its shown or hidden end state. Play animates to
				// it.
				if (_immediate)
				{ 
					// 即
					abilityTweenControl_.Skip(_visible);
				}
				else
				{
					abilityTweenControl_.Play(_visible);
				}
			}

			// 情報UI
			if (infoTweenControl_)
			{
				if (_immediate)
				{
					// 即.
					infoTweenControl_.Skip(_visible);
				}
				else
				{
					infoTweenControl_.Play(_visible);
				}
			}

			// アクション情報
			if (cmpActionInfo_)
			{
				cmpActionInfo_.SetAnimation(_visible, _immediate);
				cmpActionInfo_.SetVisible(_visible);
			}
		}

		// アビリティスロットのアニメーション表示
		public void SetAbilitySlotAnimationVisible( bool _visible )
		{
			// Sets a fixed 0.1 duration for a quick slot animation. The next SetUIVisible call
			// restores the normal duration.
			if (abilityTweenControl_)
			{
				abilityTweenControl_.SetDuration(0.1f);
				abilityTweenControl_.Play(_visible);
			}
		}

		// アニメーション終了
		public void OnUITweenAnimationFinish(CmpUITweenControl _control)
		{
			// Only the info tween's completion forwards to uiAnimFinishDelegate_. The delegate
			// stays registered, so it fires on every such completion.
			if (_control != null
				&& _control.Equals(infoTweenControl_)
				&& uiAnimFinishDelegate_ != null )
			{
				uiAnimFinishDelegate_();
			}
		}

		public void OnUseAbility(CmpPlayerAbility _cmpAbility, PlayerAbility _ability)
		{
			// The cost is taken and clamped at zero before any self effect runs. For example,
			// current 80 with cost 30 and a heal of 0.25 on a 200 maximum goes 80, 50, then 100.
			currentMp_ -= _ability.data_.mp_;
			if (currentMp_ < 0.0f)
			{
				currentMp_ = 0.0f;
			}
			ChargeMp();

			// Only abilities with SELF range are handled here, as MP heal or camera zoom. Other
			// ranges and types need nothing from this manager.
			if (_ability.data_.range_ == AbilityParam.ABILITY_RANGE.SELF)
			{
				switch (_ability.data_.type_)
				{
					case AbilityParam.ABILITY_TYPE.HEAL_MP:
						ResurrectMp(_ability.data_.power_);
						break;
					case AbilityParam.ABILITY_TYPE.MAP_ZOOMOUT:
						if (huntingScene_)
						{
							huntingScene_.AbilityCameraZoom(_ability);
						}
						break;
				}
			}
		}

		public void OnCancelAbility(CmpPlayerAbility _cmpAbility)
		{
		}

		public bool CheckAvailableAbility(CmpPlayerAbility _cmpAbility, PlayerAbility _ability)
		{
			// Usable when current MP is at least the cost. For example, 30 MP allows a cost of 30
			// but not 31.
			if (currentMp_ < _ability.data_.mp_)
			{
				return false;
			}
			return true;
		}

		public void OnIconClick(CmpPlayerAbility _cmpAbility, PlayerAbility _ability)
		{
			selectAbility(_cmpAbility, _ability);
		}

		public void OnAbilityChargeSetup(CmpPlayerAbility _cmpAbility, PlayerAbility _ability, Vector3 _pos)
		{
			// Starts the charge gauge at the touch position and the unit's charge effect together.
			// OnAbilityChargeCancel ends both.
			if (cmpAbilityCharge_)
			{
				cmpAbilityCharge_.ChargeSetup(_cmpAbility, _ability, _pos);
			}

			if (playerUnit_)
			{
				playerUnit_.StartAbilityChargeEffect();
			}
		}

		public void OnAbilityCharge(CmpPlayerAbility _cmpAbility, PlayerAbility _ability)
		{
			if (cmpAbilityCharge_)
			{
				cmpAbilityCharge_.Charge();
			}
		}

		public void OnAbilityChargeCancel(CmpPlayerAbility _cmpAbility, PlayerAbility _ability)
		{
			if (cmpAbilityCharge_)
			{
				// Releasing after the charge is full finishes it, and releasing earlier cancels
				// it. The unit's charge effect stops in both cases.
				if (cmpAbilityCharge_.IsCompleted())
				{
					cmpAbilityCharge_.FinishCharge();
				}
				else
				{
					cmpAbilityCharge_.CancelCharge();
				}
			}

			if (playerUnit_)
			{
				playerUnit_.FinishAbilityChargeEffect();
			}
		}

		/// <summary>
		/// チャージ中のモンスターが攻撃を受けた
		/// </summary>
		/// <param name="_point">受けたダメージ</param>
		public void OnHitDamage(float _point)
		{
			// Any hit during a charge restarts it from zero, whatever the damage amount.
			if (cmpAbilityCharge_)
			{
				cmpAbilityCharge_.ChargeReset();
			}
		}

		/// <summary>
		/// Registered as the charge component's completion callback in Awake. It advances the
		/// tutorial only at step 3 of State_11.
		/// </summary>
		public void OnAbilityChargeComplete()
		{
			// Tutorial状態チェック
			if (Singleton<UserDataManager>.instance.IsTutorial() && Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_11, 3))
			{
				// チャージ完了時
				// タップで終了するのでここでやっていいかも
				Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
			}
		}

		public void OnCameraZoomAbilityFinish()
		{
		}

		/// <summary>
		/// Selecting the icon that is already selected, or passing null, changes nothing. A
		/// different icon deselects the previous one and shows its name and description.
		/// </summary>
		public void selectAbility(CmpPlayerAbility _cmpAbility, PlayerAbility _ability)
		{
			// 違うの選んだ場合は選択アビリティを戻す
			if (_cmpAbility != null
				&& !_cmpAbility.Equals(selectAbilityIcon_))
			{
				if (selectAbilityIcon_ != null)
				{
					selectAbilityIcon_.SetSelect(false);
				}
				selectAbilityIcon_ = _cmpAbility;
				_cmpAbility.SetSelect(true);

				SetActionInfo(_ability);
			}
		}

		public void SetActionInfo(PlayerAbility _ability)
		{
			// Text is only written while the info panel is active, so calls made while it is
			// hidden are ignored.
			if (cmpActionInfo_ && cmpActionInfo_.gameObject.activeSelf)
			{
				if (_ability != null)
				{
					string name = _ability.data_.name_;
					string description = _ability.data_.description_;
					cmpActionInfo_.SetActionInfo(name, description);
				}
			}
		}

		public void SetUnitActionInfo(string _name, string _description)
		{
			if (cmpActionInfo_ && cmpActionInfo_.gameObject.activeSelf)
			{
				cmpActionInfo_.SetActionInfo(_name, _description);
			}
		}

		public void ClearUnitActionInfo()
		{
			// Once unit info is no longer needed, the panel goes back to the selected ability's
			// text, or is hidden when nothing is selected.
			if (selectAbilityIcon_ != null)
			{
				SetActionInfo(selectAbilityIcon_.abilityData_);
			}
			else if (cmpActionInfo_)
			{
				cmpActionInfo_.SetVisible(false);
			}
		}

		//-----------------------------------------------------
		// クローンの作成
		//-----------------------------------------------------
		private GameObject CreateAbilityItem(string _prefabPath)
		{
			// Loads the prefab through the resource loader for the Hunting category and clones it.
			GameObject prefab = Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Hunting, _prefabPath);
			return CreateAbilityItem(prefab);
		}
		private GameObject CreateAbilityItem(GameObject _prefab)
		{
			GameObject clone = Instantiate(_prefab) as GameObject;
			return clone;
		}

		private void CreateTestAbilitySlot()
		{
			int no = 0;
			// Builds slots from debug components in the scene. It requires an active object named
			// DebugAbilitySlot, and the icons' SettingInit later receives abilities built from
			// each debug entry.
			GameObject debugRoot = GameObject.Find("DebugAbilitySlot");
			CmpDebugAbility[] cmpDebug = debugRoot.GetComponentsInChildren<CmpDebugAbility>();
			for (int i = 0; i < cmpDebug.Length; i++)
			{
				GameObject clone = CreateAbilityItem(AbilityPrefabPath);
				if (clone != null)
				{
					if (abilityScrollControl_)
					{
						abilityScrollControl_.AddAbilityItem(ref clone);
					}

					// Icons are stacked downward 110 units apart. For example, index 3 sits at y
					// -330.
					clone.transform.localPosition = new Vector3(0, (no * -110), 0);
					clone.transform.localScale = new Vector3(1, 1, 1);
					CmpPlayerAbility cmpAbility = clone.GetComponent<CmpPlayerAbility>();
					cmpAbility.listener_ = this;
					CmpDebugAbility cmpDebugAbility = cmpDebug[i];

					MasterPartyAbilityData data = cmpDebugAbility.CreateMasterAbilityData();
					GetPartyAbility(data);

					abilityList_.Add(cmpAbility);

					no++;
				}

			}
		}

		private void CreateAbilitySlot(MasterPartyAbilityData _data, int _no)
		{
			GameObject clone = CreateAbilityItem(AbilityPrefabPath);
			if (clone != null)
			{
				if (abilityScrollControl_)
				{
					abilityScrollControl_.AddAbilityItem(ref clone);
				}

				// Positions follow the slot index _no, so padding slots continue the column below
				// the real abilities.
				clone.transform.localPosition = new Vector3(0, (_no * -110), 0);
				clone.transform.localScale = new Vector3(1, 1, 1);
				CmpPlayerAbility cmpAbility = clone.GetComponent<CmpPlayerAbility>();
				cmpAbility.listener_ = this;

				// The ability data is added to abilitySlot_ in the same step as the icon is added
				// to abilityList_, which keeps their indices aligned.
				GetPartyAbility(_data);

				abilityList_.Add(cmpAbility);
			}
		}

		private void GetPartyAbility(MasterPartyAbilityData _data)
		{
			PlayerAbility abilityData = new PlayerAbility();
			abilityData.SettingData(_data);
			if (_data != null)
			{
				// Looks up resources registered by Load. A missing effect is only logged, and the
				// slot is still added with a null effect prefab.
				abilityData.effectPrefab_ = Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.Hunting, _data.effect_img_);
				abilityData.iconSprite_ = Singleton<ResourceLoader>.instance.GetSprite(RCATEGORY.Hunting, _data.icon_img_);
				if (abilityData.effectPrefab_ == null)
				{
					TraceLogUtility.ErrorLog("CmpPlayerManager#GetPartyAbility Error! Not Found Resource. \"" + _data.effect_img_ + "\"");
				}
			}
			else
			{
				// A null master entry produces an empty ability that uses the sprite named empty,
				// loaded in Load.
				string iconName = "empty";
				abilityData.iconSprite_ = Singleton<ResourceLoader>.instance.GetSprite(RCATEGORY.Hunting, iconName);
			}
			abilitySlot_.AddAbility(abilityData);
		}

		//-----------------------------------------------------
		// Drag可能にするかどうか？
		//-----------------------------------------------------
		private void SetAbilitySlotDraggable(bool _isDrag)
		{
			if (abilityList_ != null)
			{
				foreach (CmpPlayerAbility cmpAbility in abilityList_)
				{
					if (cmpAbility == null)
					{
						continue;
					}

					cmpAbility.SetDraggableItem(_isDrag);
				}
			}

			// During tutorial states 10 and 11, the bar never scrolls and each icon's tutorial
			// drag is disabled, whatever _isDrag says. Otherwise the scroll follows _isDrag.
			if (Singleton<UserDataManager>.instance.IsTutorial())
			{
				// 初めのメッセージとチュートリアル中はスクロールさせないように
				if (Singleton<UserDataManager>.instance.tutorial.State == TutorialState.State_10
					|| Singleton<UserDataManager>.instance.tutorial.State == TutorialState.State_11)
				{
					if (abilityScrollControl_)
					{
						abilityScrollControl_.SetDraggable(false);
					}

					if (abilityList_ != null)
					{
						foreach (CmpPlayerAbility cmpAbility in abilityList_)
						{
							if (cmpAbility == null)
							{
								continue;
							}

							cmpAbility.SetTutorialDraggableItem(false);
						}
					}
				}
				else
				{
					if (abilityScrollControl_)
					{
						abilityScrollControl_.SetDraggable(_isDrag);
					}
				}
			}
			else
			{
				if (abilityScrollControl_)
				{
					abilityScrollControl_.SetDraggable(_isDrag);
				}
			}
		}

		//-----------------------------------------------------
		// アビリティエフェクト作成
		//-----------------------------------------------------
		public CmpPlayerAbilityEffect CreatePlayerAbilityEffect(PlayerAbility _ability, ArrayList _targetList, ArrayList _targetUnit)
		{
			// Each call clones the shared effect prefab under abilityEffectArea_.
			GameObject prefab = Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Hunting, PrefabName);
			GameObject clone = Instantiate(prefab) as GameObject;
			clone.transform.parent = abilityEffectArea_.transform;

			CmpPlayerAbilityEffect cmpEffect = clone.GetComponent<CmpPlayerAbilityEffect>();

			if (_targetList != null)
			{
				// 的の大きさに関わらず中心につくように特殊処理
				SquareStayInfo templateTargetInfo = (SquareStayInfo)_targetList[0];
				float z = clone.transform.localPosition.z;
				Vector3 pos = templateTargetInfo.square_.transform.localPosition;
				pos.z = z;
				clone.transform.localPosition = pos;
			}

			// エフェクト初期化
			cmpEffect.Initialize(_ability.effectPrefab_, _targetList, _targetUnit, _ability, playerUnit_);

			// アニメーション再生
			cmpEffect.AnimationPlay();

			return cmpEffect;
		}

		public Vector3 GetTutorialAbilityPos()
		{
			// Only in these three tutorial steps does this return the world position of the first
			// non-empty icon's first child, or the icon itself if it has no children. It also
			// disables that icon's tutorial drag. In every other case it returns Vector3.zero.
			if (Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_10, 1)
				|| Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_11, 3)
				|| Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_11, 4))
			{
				if (abilityList_ != null)
				{
					foreach (CmpPlayerAbility cmpAbility in abilityList_)
					{
						if (cmpAbility == null)
						{
							continue;
						}

						if (cmpAbility.state_ != CmpPlayerAbility.State.Empty)
						{
							cmpAbility.SetTutorialDraggableItem(false);

							if (0 < cmpAbility.transform.childCount)
							{
								// 0 : アビリティアイコン
								return cmpAbility.transform.GetChild(0).position;
							}
							else
							{
								return cmpAbility.transform.position;
							}
						}
					}
				}
			}

			return Vector3.zero;
		}
	}
}

/// <summary>
/// Shows a cut-in overlay under rootObject_ while freezing game time, and advances a counter using
/// the frame time captured at the start.
/// </summary>
public class CmpHuntingEffectScene : MonoBehaviour
{
	public GameObject rootObject_;
	public GameObject testObject_;

	private bool isActive_;
	private float tempDeltaTime_;
	private float counter_;

	public enum Type
	{
		None = 0,
		Link,
	}

	private Type type_;

	//-----------------------------------------------------
	// シーンのロード
	//-----------------------------------------------------
	public static void LoadScene()
	{
		// Loads the scene additively and asynchronously, so it joins the current scene and does
		// not replace it.
		Application.LoadLevelAdditiveAsync("HuntingEffectScene");
	}

	//-----------------------------------------------------
	// 終了処理
	//-----------------------------------------------------
	void OnDestroy()
	{
		rootObject_ = null;
	}

	//-----------------------------------------------------
	// Awake
	//-----------------------------------------------------
	void Awake()
	{
		isActive_ = false;
		type_ = Type.None;
	}

	//-----------------------------------------------------
	// Start
	//-----------------------------------------------------
	void Start()
	{
	}

	//-----------------------------------------------------
	// Update
	//-----------------------------------------------------
	void Update()
	{
		// Nothing runs until StartLinkCutIn sets isActive_.
		if (!isActive_)
		{
			return;
		}

		switch (type_)
		{
			case Type.Link:
				{
					LinkUpdate();
				} break;
		}
	}

	//-----------------------------------------------------
	// 全体を止めて動かす.
	//-----------------------------------------------------
	public void StartLinkCutIn()
	{
		isActive_ = true;
		// The frame time is captured before timeScale is set to zero, because Time.deltaTime is
		// zero while time is frozen. LinkUpdate advances with this captured value.
		tempDeltaTime_ = Time.deltaTime;
		Time.timeScale = 0.0f;
		counter_ = 0f;
		type_ = Type.Link;

		Visible();
	}

	//-----------------------------------------------------
	// 終了
	//-----------------------------------------------------
	private void FinishLinkCutIn()
	{
		isActive_ = false;
		// Resets timeScale to 1.0 outright, not to whatever value it had before the cut-in.
		Time.timeScale = 1.0f;
		type_ = Type.None;

		Invisible();
	}

	//-----------------------------------------------------
	// 表示
	//-----------------------------------------------------
	public void Visible()
	{
		if (rootObject_ != null)
		{
			rootObject_.SetActive(true);
		}
	}

	//-----------------------------------------------------
	// 非表示
	//-----------------------------------------------------
	public void Invisible()
	{
		if (rootObject_ != null)
		{
			rootObject_.SetActive(false);
		}
	}

	//-----------------------------------------------------
	// リンク演出
	//-----------------------------------------------------
	private void LinkUpdate()
	{
		// The counter wraps to zero after passing 180. For example, with a captured 0.016 it gains
		// 2.88 per frame and wraps on the 63rd frame.
		counter_ += 180.0f * tempDeltaTime_;
		if (180.0f < counter_)
		{
			counter_ = 0f;
		}
		if (testObject_ != null)
		{

		}
	}
}
