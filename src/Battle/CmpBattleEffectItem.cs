/*
 * Plays one ability's visual effect and applies the ability to its targets at a set point in the
 * animation. CreateItem builds a host GameObject and stores the ability, user and targets on it.
 * Initialize then instantiates the ability's effect prefab under that host, hidden. AnimationPlay
 * shows the effect and raises a request that Update turns into Play on the following frame. Update
 * then follows the effect animator's normalized time: from 60% it applies the ability to the
 * targets once, and at 100% it hides the effect, calls finishDelegate_ and clears IsUse. With no
 * prefab, the ability is applied and finished in the first frame after Play.
 */
using UnityEngine;
using System.Collections;

namespace Battle
{
	public class CmpBattleEffectItem : MonoBehaviour
	{
		public int id_
		{
			get;
			private set;
		}
		public UnitAbility ability_
		{
			get;
			set;
		}

		/// <summary>
		/// Invoked with this item when a run ends, after the ability has been applied.
		/// </summary>
		public delegate void OnAbilityEffectFinish( CmpBattleEffectItem _item );
		public OnAbilityEffectFinish finishDelegate_;

		public bool IsUse
		{
			get { return isUse_; }
		}

		public GameObject animatorPrefab_;                  //	表示用モーションプレハブ

		public CmpBattleUnitBase userUnit_
		{
			private get;
			set;
		}

		public ArrayList targetUnitList_
		{
			private get;
			set;
		}

		public CmpBattleUnitBase targetUnit_
		{
			private get;
			set;
		}

		public Animator animator_;							//	モーションの取得用

		/// <summary>
		/// Short-name hash of the state the animator starts in, taken when the prefab is
		/// instantiated, so Play can restart that same state from time 0.
		/// </summary>
		int stateNameHash_;					// Animatorの hash値

		/// <summary>
		/// isActive_ is true from Play until the run ends; isAction_ makes the ability apply only
		/// once per run, at the 60% point or at the end.
		/// </summary>
		bool isActive_;
		bool isAction_;

		bool isUse_;
		bool requestPlay_;
		GameObject effectItem_;
		

		private void OnDestroy()
		{
			ability_ = null;
			animatorPrefab_ = null;
			animator_ = null;

			userUnit_ = null;
			if (targetUnitList_ != null)
			{
				targetUnitList_.Clear();
				targetUnitList_ = null;
			}
			targetUnit_ = null;

			effectItem_ = null;
			finishDelegate_ = null;
		}

		void Awake()
		{
			requestPlay_ = false;
		}

		// Use this for initialization
		void Start()
		{
			
		}

		// Update is called once per frame
		void Update()
		{
			// The play request is handled here and the frame ends, so the end checks start on the
			// next frame.
			if (requestPlay_)
			{
				this.Play();
				requestPlay_ = false;
				return;
			}

			//	表示用プレハブが無い時は効果だけ発揮して終了する
			if (effectItem_ == null && isActive_)
			{
				AnimationCycleFinish();
				isActive_ = false;
				AbilityEffectFinish();
				isUse_ = false;
				return;
			}

			//	エフェクトのアニメーションが終了した時の動作
			if (animator_ == null || !isActive_ ) return;

			AnimatorStateInfo info = animator_.GetCurrentAnimatorStateInfo(0);

			//	アニメーションが最後まで再生されていたら終了処理を行う
			if (info.normalizedTime >= 1.0f)
			{
				if( !isAction_ )
				{
					AnimationCycleFinish();
					isAction_ = true;
				}
				isActive_ = false;
				AbilityEffectFinish();
				// effectItem_ cannot be null here because the no-prefab case returned above.
				effectItem_.SetActive(false);
				isUse_ = false;
			}
			// 60%経過時点で効果
			else if (info.normalizedTime >= 0.6f)
			{
				if( !isAction_ )
				{
					AnimationCycleFinish();
					isAction_ = true;
				}
			}
		}

		//	指定データより生成
		public static CmpBattleEffectItem CreateItem(int _id, UnitAbility _ability, CmpBattleUnitBase _user, ArrayList _targets)
		{
			GameObject gameObject = new GameObject();
			gameObject.name = "Effect";
			CmpBattleEffectItem item = gameObject.AddComponent<CmpBattleEffectItem>();

			item.ability_ = _ability;
			item.userUnit_ = _user;
			item.targetUnitList_ = _targets;
			item.targetUnit_ = null;

			// ability_ must be non-null; a null effectPrefab_ yields an item with no visuals that
			// still applies its ability.
			GameObject prefab = item.ability_.effectPrefab_;
			item.Initialize(prefab);
			return item;
		}

		//	指定データより生成
		public static CmpBattleEffectItem CreateItem(int _id, UnitAbility _ability, CmpBattleUnitBase _user, CmpBattleUnitBase _target)
		{
			GameObject gameObject = new GameObject();
			gameObject.name = "Effect";
			CmpBattleEffectItem item = gameObject.AddComponent<CmpBattleEffectItem>();

			item.ability_ = _ability;
			item.userUnit_ = _user;
			item.targetUnitList_ = null;
			item.targetUnit_ = _target;

			GameObject prefab = item.ability_.effectPrefab_;
			item.Initialize(prefab);
			return item;
		}

		//	初期化
		public void Initialize(GameObject _prefab)
		{
			if (_prefab != null)
			{
				animatorPrefab_ = _prefab;
			}

			// The prefab is instantiated only once, so calling Initialize again only hides the
			// effect and resets the flags.
			if (effectItem_ == null && _prefab != null)
			{
				effectItem_ = Object.Instantiate(_prefab) as GameObject;
				effectItem_.transform.parent = transform;
				effectItem_.transform.localPosition = Vector3.zero;

				animator_ = effectItem_.GetComponent<Animator>();

				// The prefab's root needs an Animator, because its state is read right away.
				stateNameHash_ = animator_.GetCurrentAnimatorStateInfo(0).shortNameHash;
			}

			if (effectItem_ != null)
			{
				effectItem_.SetActive(false);
			}

			isActive_ = false;
			isAction_ = false;
			isUse_ = true;
		}

		//	エフェクト再生
		public void AnimationPlay()
		{
			if (effectItem_ != null)
			{
				effectItem_.SetActive(true);
			}
			requestPlay_ = true;
		}

		private void Play()
		{
			//	エフェクトのカラーを属性に合わせる
			SetEffectColor(ability_.GetAttribute());

			//	モーションを登録する
			if (animator_)
			{
				animator_.Play(stateNameHash_, 0, 0f);

			}
			Singleton<SoundManager>.instance.Play(SoundType.SE, ability_.data_.effect_se_, 1f);
			isActive_ = true;
		}

		private void AnimationCycleFinish()
		{
			// Null list entries are skipped, and when both a list and a single target are set,
			// each one is affected.
			if (targetUnitList_ != null) {
				for (int i = 0; i < targetUnitList_.Count; ++i) {
					CmpBattleUnitBase targetUnit = (CmpBattleUnitBase)targetUnitList_ [i];
					if (targetUnit == null) {
						continue;
					}

					ActAbility (targetUnit);
				}
			}
			if (targetUnit_ != null) {
				ActAbility (targetUnit_);
			}
		}

		private void AbilityEffectFinish()
		{
			if( finishDelegate_ != null )
			{
				// モーション終了を通知するデリゲート
				finishDelegate_( this );
			}
		}

		private void ActAbility(CmpBattleUnitBase _unit)
		{
			//	相手に対して効果を発揮させる
			_unit.ActAbility( userUnit_, ability_, true );
		}

		private void SetEffectColor( UnitParam.ATTRIBUTE _attribute )
		{
			if (animator_ == null)
			{
				return;
			}
			// The colour is set only if the controller declares this integer parameter, so effects
			// without it are left alone.
			string paramName = EffectColor.Param;
			EffectColor.ColorType type = EffectColor.GetColorType( _attribute );

			AnimatorControllerParameter[] ps = animator_.parameters;

			if (ps.Length == 0) {
				return;
			}

			bool isFound = false;
			for (int i = 0; i < ps.Length; i++) {
				if (paramName.Equals (ps [i].name)) {
					isFound = true;
					break;
				}
			}
			if (isFound) {
				animator_.SetInteger (paramName, (int)type);
			}
		}
	}
}
