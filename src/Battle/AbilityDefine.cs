/*
 * Plays one ability's effect animation, applies the ability to its targets partway through, and
 * keeps a player ability's values taken from master data. CmpPlayerAbilityEffect.Initialize
 * creates the effect prefab as a child, stores the targets and tints it, and AnimationPlay starts
 * it. Update then watches the animation's normalized time: from 0.6 it applies the ability to
 * every target once, and at 1.0 it calls finishDelegate_ and destroys its own GameObject.
 * PlayerAbility copies type, range and passive-limit data in SettingData. CheckPassiveLimit and
 * UsePassive then count down passive uses.
 */
using UnityEngine;
using System.Collections;

namespace Battle {
	/// <summary>
	/// アビリティスロットのUI用エフェクト制御クラス.
	/// プレハブにアタッチされてる.
	/// </summary>
	public class CmpPlayerAbilityEffect : MonoBehaviour {
		/// <summary>
		/// エフェクトの終了通知のデリゲート.
		/// UIの消去を許可する.
		/// </summary>
		public delegate void OnAbilityEffectFinish();

		/// <summary>アビリティ情報.</summary>
		private PlayerAbility ability_;
		/// <summary>効果範囲情報.</summary>
		private ArrayList targetSquareInfo_;
		/// <summary>効果対象ユニット情報.</summary>
		private ArrayList targetUnits_;
		/// <summary>プレイヤーユニット情報.</summary>
		private CmpBattleUnitBase playerUnit_;
		/// <summary>アニメ再生機.</summary>
		private Animator animator_;
		/// <summary>アニメーション状態の識別子(int) .</summary>
		private int stateNameHash_;
		/// <summary>アクティブフラグ.</summary>
		private bool isActive_;
		/// <summary>アニメーションループ完了したかどうか.</summary>
		private bool isAction_;


		/// <summary>
		/// アビリティ発動終了.
		/// UI側で設定できる.
		/// </summary>
		public OnAbilityEffectFinish finishDelegate_;

		#region UnityEvent

		/// <summary>
		/// OnDestroyイベント.
		/// </summary>
		private void OnDestroy() {
			// Initialize stores the caller's ArrayLists by reference, so Clear here also empties
			// them for any other holder.
			ability_ = null;
			if(targetSquareInfo_ != null) {
				targetSquareInfo_.Clear();
				targetSquareInfo_ = null;
			}
			if(targetUnits_ != null) {
				targetUnits_.Clear();
				targetUnits_ = null;
			}

			playerUnit_ = null;
			animator_ = null;
			finishDelegate_ = null;
		}

		/// <summary>
		/// Awakeイベント.
		/// Update前に呼ばれる.
		/// </summary>
		private void Awake() {
		}

		/// <summary>
		/// Startイベント.
		/// Updateが初めて呼ばれる前に一度だけ呼び出される関数.
		/// </summary>
		private void Start() {
		}

		/// <summary>
		/// Updateイベント.
		/// </summary>
		private void Update() {
			//アニメーターがなかった場合.
			if(animator_ == null || !isActive_) { return; }

			// Reads layer 0; normalizedTime passes 1.0 once the state has played through one full
			// cycle.
			AnimatorStateInfo info = animator_.GetCurrentAnimatorStateInfo(0);
			if(1.0f <= info.normalizedTime) {
				//アニメーションが最終になったなら.
				isActive_ = false;
				// If one frame jumps from below 0.6 straight past 1.0, the ability is applied
				// here, so targets are still hit exactly once before the object is destroyed.
				if(!isAction_) {
					AnimationCycleFinish();
					isAction_ = true;
				}
				AbilityEffectFinish();
				//プレハブ自身を消す.
				GameObject.Destroy(this.gameObject);
			} else if(0.6f <= info.normalizedTime && !isAction_) {
				//アニメーションの効果対象を決め終えるまで.
				AnimationCycleFinish();
				// Without this flag the effect would be applied again on every frame between 0.6
				// and 1.0.
				isAction_ = true;
			}
		}
		#endregion

		/// <summary>
		/// 初期化. Start()は使わない！.
		/// </summary>
		/// <param name="_prefab">プレハブオブジェクト.</param>
		/// <param name="_infoList">スクエア情報のリスト.</param>
		/// <param name="_targetUnits">対象ユニット情報のリスト.</param>
		/// <param name="_ability">アビリティ情報.</param>
		/// <param name="_playerUnit">プレイヤーユニット情報.</param>
		public void Initialize(GameObject _prefab, ArrayList _infoList, ArrayList _targetUnits, PlayerAbility _ability, CmpBattleUnitBase _playerUnit) {
			if(_prefab == null) {
				TraceLogUtility.ErrorLog("CmpPlayerAbilityEffect#Initialize prefab null.");
			}

			//プレハブを複製.
			GameObject effectObj = (GameObject)GameObject.Instantiate (_prefab);
			//座標は親基準で生成.
			effectObj.transform.parent = this.transform;

			// The ability and caster are kept for AbilityEffectApplied and SetEffectColor; the
			// lists are the caller's own instances.
			ability_ = _ability;
			playerUnit_ = _playerUnit;

			targetSquareInfo_ = _infoList;
			targetUnits_ = _targetUnits;

			//アニメーションのオブジェクトの場所を調整.
			if(!effectObj.name.Contains("efid_008")) {
				effectObj.transform.localPosition = Vector3.zero;
			} else {
				effectObj.transform.localPosition = new Vector3(0.0f, 0.85f, 0.0f);
			}

			// The Animator must sit on the instantiated root. The captured hash is the state that
			// is current right after instantiation, and AnimationPlay replays it from the start.
			animator_ = effectObj.GetComponent<Animator>();
			//アニメーションの進行状況情報（AnimatorStateInfo）を取得.
			stateNameHash_ = animator_.GetCurrentAnimatorStateInfo(0).shortNameHash;

			//色を決めて反映.
			SetEffectColor(ability_.GetAttribute());

			//待機状態にしておく.
			isActive_ = false;
			// Both flags are cleared, so Update stays idle until AnimationPlay sets isActive_.
			isAction_ = false;
		}

		/// <summary>
		/// アニメーション再生. #Initializeしてからでないと使えない.
		/// </summary>
		public void AnimationPlay() {
			//アニメーションの再生.
			if(animator_) {
				// Playing by hash restarts the saved state; isActive_ is set even without an
				// animator, but Update returns early in that case.
				animator_.Play(stateNameHash_);
			}

			isActive_ = true;

			//SE.
			Singleton<SoundManager>.instance.Play(SoundType.SE, ability_.data_.effect_se_, 1f);
		}

		/// <summary>
		/// 再生時間が終了した時（アニメーションループが終わった時）.
		/// </summary>
		private void AnimationCycleFinish() {
			//アビリティ効果を適用
			AbilityEffectApplied();
		}

		/// <summary>
		/// アビリティ発動完了した時.
		/// </summary>
		private void AbilityEffectFinish() {
			// The UI may leave the delegate unset, and then no one is notified.
			if(finishDelegate_ != null) {
				finishDelegate_();
			}
		}

		/// <summary>
		/// アビリティの効果を対象ユニットに適用.
		/// </summary>
		private void AbilityEffectApplied() {
			if(targetUnits_ != null) {
				for(int i=0; i < targetUnits_.Count; i++) {
					// Elements are cast to CmpBattleUnitBase; null entries are skipped and do not
					// stop the loop.
					CmpBattleUnitBase player = (CmpBattleUnitBase)targetUnits_[i];
					if(player == null) {
						continue;
					}

					// Each target gets the caster, the ability and whether it is an active
					// ability.
					player.ActAbility(playerUnit_, ability_, ability_.GetIsActive());
				}
			}
		}

		/// <summary>
		/// 色を設定.
		/// </summary>
		/// <param name="_attribute">attribute.</param>
		private void SetEffectColor(UnitParam.ATTRIBUTE _attribute) {
			// The attribute is mapped to a color type, which is written into the integer parameter
			// named by EffectColor.Param.
			string paramName = EffectColor.Param;
			EffectColor.ColorType colorType = EffectColor.GetColorType(_attribute);

			//「_color」を含むパラメータがなければ、処理はしない.
			AnimatorControllerParameter[] parameters = animator_.parameters;
			// Animators with no parameters at all skip coloring completely.
			if(parameters.Length == 0) {
				//advで使うときはここにくるよ.
				return;
			}

			bool isSearch = false;
			for(int i=0; i < parameters.Length; i++) {
				if(paramName.Equals(parameters[i].name)) {
					isSearch = true;
					break;
				}
			}

			// The integer is written only when the controller declares a parameter with exactly
			// that name.
			if(isSearch) {
				animator_.SetInteger(paramName, (int)colorType);
			}
		}
	}

	/// <summary>
	/// プレイヤーアビリティクラス.
	/// </summary>
	public class PlayerAbility : AbilityBase {


		/// <summary>アイコンスプライト.</summary>
		public Sprite iconSprite_;

		/// <summary>溜め処理完了フラグ.</summary>
		public bool isChargeComplete_;

		/// <summary>パッシブ発動制限の有無.</summary>
		public bool isPassiveLimit_;

		/// <summary>マスター用情報.</summary>
		public MasterPartyAbilityData data_ {
			get;
			private set;
		}

		/// <summary>パッシブ発動制限値.</summary>
		public int passiveLimit_ {
			get;
			private set;
		}

		/// <summary>
		/// マスター情報登録.
		/// </summary>
		/// <param name="_data">マスター情報.</param>
		public void SettingData(MasterPartyAbilityData _data) {
			// data_ is stored even when null, and in that case every other field keeps its
			// previous value.
			data_ = _data;

			if(data_ != null) {
				effectType_ = _data.type_;
				addEffect_ = _data.addEffect_;

				// Active abilities take their range row straight from range_ and have no use
				// limit.
				if(_data.isActive_) {
					//範囲データ作成時のインデックスに調整.
					int i = (int)_data.range_;
					abilityRange_ = RangeTable.Ability[i];
					isPassiveLimit_ = false;
				} else {
					// Passive abilities start unlimited. A trigger limit of 1 or more turns on
					// counting; for example, a limit of 3 lets CheckPassiveLimit pass until
					// UsePassive has run 3 times.
					isPassiveLimit_ = false;
					passiveLimit_ = 0;
					if(_data.trigger_ != null) {

						if(1 <= _data.trigger_.limit_) {
							isPassiveLimit_ = true;
							passiveLimit_ = _data.trigger_.limit_;
						}

						//被ダメ時のみ範囲を定義する.
						if(_data.trigger_.type_ == PassiveTriggerData.TYPE.DAMAGE) {
							//範囲データ作成時のインデックスに調整.
							int i = (int)_data.range_;
							// A range_ outside the table leaves abilityRange_ unchanged.
							if(0 <= i && i < RangeTable.Ability.Length) { //100以上指定の場合のガード.
								abilityRange_ = RangeTable.Ability[i];
							}
						}

					}
				}
			}
		}

		/// <summary>
		/// パッシブスキルの発動回数をセットする.
		/// </summary>
		/// <param name="_count">Count.</param>
		public void SetPassiveLimitCount(int _count) {
			// Only passive abilities accept a count; active or missing data ignores the call.
			if(data_ != null && !data_.isActive_) {
				passiveLimit_ = _count;
			}
		}

		/// <summary>
		/// パッシブ発動制限をリセットする.
		/// </summary>
		public void SetPassiveLimitReset() {
			// Restores the count from master data. With no trigger, or a limit below 1, the
			// current count is left as is.
			if(data_ != null && !data_.isActive_) {
				if(data_.trigger_ != null && 1 <= data_.trigger_.limit_) {
					passiveLimit_ = data_.trigger_.limit_;
				}
			}
		}

		/// <summary>
		/// 効果のパワーを取得.
		/// </summary>
		/// <returns>The power.</returns>
		public override float GetPower() {
			// isChargeComplete_ picks the charged value. CmpPlayerAbility clears it on press,
			// cancel and reset.
			if(isChargeComplete_) {
				return (float)data_.charge_power_;
			}
			return (float)data_.power_;
		}

		/// <summary>
		/// 効果のパワー２を取得.
		/// </summary>
		/// <returns>The power2.</returns>
		public override float GetPower2() {
			if(isChargeComplete_) {
				return (float)data_.charge_power2_;
			}
			return (float)data_.power2_;
		}

		/// <summary>
		/// 属性を取得する.
		/// </summary>
		/// <returns>属性.</returns>
		public override UnitParam.ATTRIBUTE GetAttribute() {
			// This and the following getters read data_ directly, so SettingData must have been
			// given non-null data.
			return data_.attribute_;
		}

		/// <summary>
		/// ダメージ計算に魔力を使用するかどうか.
		/// </summary>
		/// <returns>ダメージ計算に魔力を使う場合はtrue.</returns>
		public override bool GetIsMagic() {
			return data_.magic_;
		}





		#region Alternative




		/// <summary>
		/// 破棄処理.
		/// </summary>
		public override void Destroy() {
			// The master data reference is dropped before base cleanup runs.
			data_ = null;
			base.Destroy();
		}

		/// <summary>
		/// アビリティ名を取得する.
		/// </summary>
		/// <returns>アビリティ名.</returns>
		public string GetAbilityName() {
			return data_.name_;
		}

		/// <summary>
		/// アクティブ能力かどうか.
		/// </summary>
		/// <returns><c>true</c>, if is active was gotten, <c>false</c> otherwise.</returns>
		public bool GetIsActive() {
			return data_.isActive_;
		}

		/// <summary>
		/// パッシブ能力のトリガー情報を取得する.
		/// </summary>
		/// <returns>パッシブ能力のトリガー情報.</returns>
		public PassiveTriggerData GetPassiveTrigger() {
			return data_.trigger_;
		}

		/// <summary>
		/// パッシブ能力の発動制限をチェックする.
		/// </summary>
		/// <returns><c>true</c>, if passive limit was checked, <c>false</c> otherwise.</returns>
		public bool CheckPassiveLimit() {
			// Unlimited passives always pass; limited ones pass while at least one use remains.
			if(!isPassiveLimit_) {
				return true;
			}

			if(1 <= passiveLimit_) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// パッシブ能力を使用する.
		/// </summary>
		public void UsePassive() {
			// There is no lower bound; once the count reaches 0 or below, CheckPassiveLimit
			// returns false.
			passiveLimit_--;
		}

		#endregion
	}
}
