/*
 * Manages every battle unit on the square grid. It loads unit images, skill effects and sound
 * effects into caches, builds party units from the settings lists and enemies from stage enemy
 * data, and keeps each square's occupant and incoming-mover references in step with unit movement.
 * Update polls the wave-start summon, mid-battle summons and the continue sequence each frame, and
 * fires the public delegates as each phase ends. Most grid queries return null, false or -1 until
 * SetSquares has supplied the grid. Units are built from whatever assets the Load coroutines have
 * already cached. Deaths reported by units update the dead-party list, the endless-dungeon score
 * and the drop boxes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// 戦闘ユニット管理
	/// パーティ(プレイヤーのデッキ)とウェーブの敵の生成・配置、マスの占有、選択と移動、
	/// 敵の召喚、全滅判定、コンティニュー(パーティの復活)を受け持つ
	/// </summary>
	public class CmpBattleUnitManager : MonoBehaviour, TargetRecycleInterface
	{
		#region 定義

		/// <summary>
		/// Raised by UpdateSummon or WaveSummonSkip once the wave-start summon is over.
		/// </summary>
		public delegate void OnWaveSummonFinish();
		/// <summary>
		/// Raised by UpdateContinue once no enemy is still in an adjust move.
		/// </summary>
		public delegate void OnContinueAdjustFinish();
		/// <summary>
		/// Raised once every party unit's fade state is Gone, just before resurrection is
		/// requested.
		/// </summary>
		public delegate void OnContinuePartyFadeOutFinish();
		/// <summary>
		/// Raised once every party unit's fade state has returned to None after resurrection.
		/// </summary>
		public delegate void OnContinuePartyFinish();
		/// <summary>
		/// Receives the type value that a finished drop box passes to OnDropBoxFinish.
		/// </summary>
		public delegate void OnGetDropBox(int _rankType);

		/// <summary>
		/// 管理の状態
		/// </summary>
		private enum State
		{
			Wait,		// 開始待ち
			Playing,	// 戦闘中
			End,		// 停止
		}

		/// <summary>
		/// コンティニューの状態
		/// </summary>
		private enum ContinueState
		{
			None,
			Adjust,		// 敵をパーティエリアの外へ戻す
			FadeOut,	// パーティを消す
			Resurrect,	// パーティの復活
		}

		#endregion

		#region 公開メンバ

		/// <summary>プレイヤー(主人公)のユニット</summary>
		public CmpBattlePartyUnit playerUnit_ { get; private set; }

		/// <summary>敵ユニット (CmpBattleEnemyUnit)</summary>
		public ArrayList enemyUnits_ { get; private set; }

		/// <summary>今のウェーブのボス</summary>
		public ParserHuntingStage.Enemy currentBoss_ { get; private set; }

		/// <summary>コンティニュー時にHPを最大にするか</summary>
		public bool IsContinueHpMax { get; set; }

		/// <summary>選択中のパーティユニット</summary>
		public CmpBattlePartyUnit SelectUnit
		{
			get { return selectUnit_; }
		}

		public OnWaveSummonFinish waveSummonFinishDelegate_;
		public OnContinueAdjustFinish continueAdjustFinishDelegate_;
		public OnContinuePartyFadeOutFinish continuePartyFadeOutFinishDelegate_;
		public OnContinuePartyFinish continuePartyFInishDelegate_;
		public OnGetDropBox getDropBoxDelegate_;

		#endregion

		#region 内部メンバ

		/// <summary>
		/// Supplied by SetSquares. While it is null, every square query returns null, false, -1 or
		/// NA.
		/// </summary>
		private CmpSquares cmpSquares_;
		/// <summary>
		/// Settings for the current party. Each entry's cmpUnit_ links it to its spawned component,
		/// and CreatePartySetting and GetSetting both depend on that link.
		/// </summary>
		private List<SettingPartyUnit> unitList_;
		/// <summary>
		/// Settings of fallen party members. AddDeathUnit keeps duplicates out, and the FadeOut
		/// phase of the continue empties it.
		/// </summary>
		private List<SettingPartyUnit> deathUnitList_;
		/// <summary>
		/// Spawned party components, in the order CreatePartySetting built them from unitList_.
		/// </summary>
		private List<CmpBattlePartyUnit> partyUnits_ = new List<CmpBattlePartyUnit>();
		/// <summary>
		/// The only unit whose action range is tinted. It is cleared through SelectCancel or
		/// RequestMovePosition.
		/// </summary>
		private CmpBattlePartyUnit selectUnit_;

		/// <summary>
		/// Enemies created at wave start. UpdateSummon waits on them only while isWaveSummon_ is
		/// true.
		/// </summary>
		private List<CmpBattleEnemyUnit> waveSummonList_ = new List<CmpBattleEnemyUnit>();
		/// <summary>
		/// Enemies summoned mid-battle whose summon animation has not ended. CheckEnemyComplete
		/// reports false while this list has entries.
		/// </summary>
		private List<CmpBattleEnemyUnit> summonWaitList_ = new List<CmpBattleEnemyUnit>();
		/// <summary>
		/// Set by SetWaveSummonSetup and cleared by UpdateSummon, WaveSummonSkip or a cleanup. The
		/// finish delegate is raised only while it is true.
		/// </summary>
		private bool isWaveSummon_;

		private UnitOptionAsset unitOptionAsset_;
		/// <summary>
		/// Keyed by image name. LoadUnitAsset stores whatever the loader returned, so a value can
		/// be null or an unsuccessful asset, and the key alone blocks any reload.
		/// </summary>
		private Dictionary<string, UnitAsset> unitAssetList_ = new Dictionary<string, UnitAsset>();

		/// <summary>
		/// Pool of target markers. TargetRecycling fills it and GetSquareTarget takes from it.
		/// </summary>
		private List<CmpSquareTarget> squareTargetList_ = new List<CmpSquareTarget>();
		/// <summary>
		/// Drop boxes made by DropBox. They are hidden and reused rather than destroyed.
		/// </summary>
		private List<CmpDropBox> dropBoxList_ = new List<CmpDropBox>();
		/// <summary>
		/// Squares tinted by SelectUnitActionRange, so that ClearActionRange untints exactly those.
		/// </summary>
		private List<SquaresPosition> actionRangeList_ = new List<SquaresPosition>();

		/// <summary>
		/// Only Playing is ever tested, in UpdateSummon. SetStart sets Playing, SetEnd sets End,
		/// and Init and CleanupWaveUnits set Wait.
		/// </summary>
		private State state_ = State.Wait;
		/// <summary>
		/// Drives UpdateContinue. SetContinueAdjust moves it to Adjust, SetContinuePartySetup to
		/// FadeOut, and UpdateContinue advances FadeOut to Resurrect and then to None.
		/// </summary>
		private ContinueState continueState_ = ContinueState.None;

		/// <summary>
		/// Containers created in Awake: party units go under the party root, enemies under the
		/// enemy root, and markers and drop boxes under the effect root.
		/// </summary>
		private GameObject partyRoot_;
		private GameObject enemyRoot_;
		private GameObject effectRoot_;

		#endregion

		#region Unity

		void Awake()
		{
			// Created here rather than in Init, so enemyUnits_ exists even before Init runs.
			// IsContinueHpMax starts as true.
			enemyUnits_ = new ArrayList();
			IsContinueHpMax = true;

			partyRoot_ = CreateRoot("PartyUnits");
			enemyRoot_ = CreateRoot("EnemyUnits");
			effectRoot_ = CreateRoot("Effects");
		}

		void Update()
		{
			// Summons are polled before the continue sequence in the same frame.
			UpdateSummon();
			UpdateContinue();
		}

		void OnDestroy()
		{
			// Dropping the delegates means that no callback reaches the owner after this component
			// is gone.
			waveSummonFinishDelegate_ = null;
			continueAdjustFinishDelegate_ = null;
			continuePartyFadeOutFinishDelegate_ = null;
			continuePartyFInishDelegate_ = null;
			getDropBoxDelegate_ = null;

			if (unitAssetList_ != null)
			{
				foreach (UnitAsset asset in unitAssetList_.Values)
				{
					if (asset != null)
					{
						// Each cached asset and the option asset get Clear called before their
						// references are dropped.
						asset.Clear();
					}
				}
				unitAssetList_.Clear();
			}
			if (unitOptionAsset_ != null)
			{
				unitOptionAsset_.Clear();
				unitOptionAsset_ = null;
			}

			partyUnits_.Clear();
			waveSummonList_.Clear();
			summonWaitList_.Clear();
			squareTargetList_.Clear();
			dropBoxList_.Clear();
			actionRangeList_.Clear();
			if (enemyUnits_ != null)
			{
				enemyUnits_.Clear();
			}

			cmpSquares_ = null;
			unitList_ = null;
			deathUnitList_ = null;
			playerUnit_ = null;
			selectUnit_ = null;
			currentBoss_ = null;
		}

		/// <summary>
		/// Creates a child at the manager's local origin, so anything placed under it follows the
		/// manager's transform.
		/// </summary>
		private GameObject CreateRoot(string _name)
		{
			GameObject obj = new GameObject(_name);
			obj.transform.parent = transform;
			obj.transform.localPosition = Vector3.zero;
			return obj;
		}

		#endregion

		#region 初期化

		/// <summary>
		/// マップのマスを設定
		/// </summary>
		public void SetSquares(CmpSquares _squares)
		{
			cmpSquares_ = _squares;
		}

		/// <summary>
		/// 初期化 (パーティの一覧と、死亡したパーティの一覧)
		/// </summary>
		public void Init(List<SettingPartyUnit> _unitList, List<SettingPartyUnit> _deathUnitList)
		{
			// Resets flags, selection and boss, but leaves partyUnits_ and enemyUnits_ alone.
			// Units from a previous run stay until the cleanup methods remove them. Null lists
			// become empty lists.
			state_ = State.Wait;
			continueState_ = ContinueState.None;
			unitList_ = (_unitList != null) ? _unitList : new List<SettingPartyUnit>();
			deathUnitList_ = (_deathUnitList != null) ? _deathUnitList : new List<SettingPartyUnit>();
			selectUnit_ = null;
			currentBoss_ = null;
			isWaveSummon_ = false;
		}

		/// <summary>
		/// パーティの入れ替え (無限ダンジョンの次陣)
		/// </summary>
		public void ReInitForPartyUnit(List<SettingPartyUnit> _unitList, List<SettingPartyUnit> _deathUnitList)
		{
			// Swaps the settings lists and forgets the party components without destroying their
			// GameObjects. DeletePartyUnitObject is the method that destroys them and nulls the
			// settings' cmpUnit_ links, and CreatePartySetting builds a unit only for settings
			// whose link is null.
			SelectCancel();
			unitList_ = (_unitList != null) ? _unitList : new List<SettingPartyUnit>();
			deathUnitList_ = (_deathUnitList != null) ? _deathUnitList : new List<SettingPartyUnit>();
			playerUnit_ = null;
			partyUnits_.Clear();
		}

		/// <summary>
		/// 共通のロード (コマ・アイコン、攻撃対象マスの表示)
		/// </summary>
		public IEnumerator LoadCommon()
		{
			// Yields once before any work, so the caller always waits at least one frame.
			yield return 0;

			if (unitOptionAsset_ == null)
			{
				bool ret = false;
				// The loader reports through a callback, and the loop below checks ret once per
				// frame until that callback runs. The option asset is loaded only once per manager
				// lifetime.
				UnitOptionAsset.Load((UnitOptionAsset _data) =>
				{
					unitOptionAsset_ = _data;
					ret = true;
				});
				while (!ret)
				{
					yield return 0;
				}
			}

			// Target-marker loading is awaited last, after the option asset is in place.
			yield return StartCoroutine(CmpSquareTarget.Load());
		}

		/// <summary>
		/// パーティユニットの絵・アニメーションのロード
		/// </summary>
		public IEnumerator LoadUnit(List<SettingPartyUnit> _unitList, List<SettingPartyUnit> _deathUnitList)
		{
			// Image names from both lists are merged without duplicates. A unit that is in both
			// lists therefore loads once, and LoadUnitAsset also skips names already cached.
			yield return 0;

			List<string> imgList = new List<string>();
			AddPartyImage(imgList, _unitList);
			AddPartyImage(imgList, _deathUnitList);

			foreach (string imgName in imgList)
			{
				yield return StartCoroutine(LoadUnitAsset(imgName));
			}

			// 技のエフェクトと効果音
			List<MasterUnitActionData> actionList = new List<MasterUnitActionData>();
			AddPartyAction(actionList, _unitList);
			AddPartyAction(actionList, _deathUnitList);
			yield return StartCoroutine(LoadActionEffect(actionList));
		}

		/// <summary>
		/// 敵ユニットの絵・アニメーションのロード (ParserHuntingStage.Enemy の一覧)
		/// </summary>
		public IEnumerator LoadEnemy(ArrayList _enemyList)
		{
			yield return 0;

			// A null enemy list ends the coroutine after the first yield, and nothing is loaded.
			if (_enemyList == null)
			{
				yield break;
			}

			List<string> imgList = new List<string>();
			List<MasterUnitActionData> actionList = new List<MasterUnitActionData>();
			AddEnemyImage(imgList, _enemyList);
			foreach (ParserHuntingStage.Enemy enemy in _enemyList)
			{
				// Actions are not deduplicated here, because LoadActionEffect skips effects
				// already registered and keeps each sound name once.
				if (enemy == null || enemy.master_ == null || enemy.master_.action_ == null)
				{
					continue;
				}
				actionList.AddRange(enemy.master_.action_);
			}

			foreach (string imgName in imgList)
			{
				yield return StartCoroutine(LoadUnitAsset(imgName));
			}

			// 技のエフェクトと効果音
			yield return StartCoroutine(LoadActionEffect(actionList));
		}

		/// <summary>
		/// ボスのカットイン用の絵のロード
		/// </summary>
		public IEnumerator LoadBossCutIn()
		{
			yield return 0;

			// Needs currentBoss_ to have been set by InitEnemySetting, RequestEnemySummon or
			// SecondaryEnemyBossSetting; otherwise nothing is loaded.
			if (currentBoss_ == null || currentBoss_.master_ == null)
			{
				yield break;
			}

			string imgName = currentBoss_.master_.imgName_;
			if (!unitAssetList_.ContainsKey(imgName))
			{
				yield return StartCoroutine(LoadUnitAsset(imgName));
			}

			// The boss image may have been cached by LoadEnemy already, in which case only the
			// large sprite is read here.
			UnitAsset asset = GetOtherUnitAsset(imgName, currentBoss_.master_.size_);
			if (asset != null)
			{
				asset.ReadBigSprite();
			}
		}

		/// <summary>
		/// ロード済みのユニットの絵を取得
		/// </summary>
		public UnitAsset GetOtherUnitAsset(string _imgName, UnitParam.ENEMY_SIZE _size)
		{
			// Returns the cached value as it is, which can be null if that image's load produced
			// nothing.
			if (string.IsNullOrEmpty(_imgName) || !unitAssetList_.ContainsKey(_imgName))
			{
				return null;
			}
			return unitAssetList_[_imgName];
		}

		private IEnumerator LoadUnitAsset(string _imgName)
		{
			// A cached key stops the load even when the stored value was unsuccessful, so a failed
			// image is not retried while its entry remains.
			if (string.IsNullOrEmpty(_imgName) || unitAssetList_.ContainsKey(_imgName))
			{
				yield break;
			}

			bool ret = false;
			UnitAsset asset = null;
			UnitAsset.Load(_imgName, (UnitAsset _data) =>
			{
				asset = _data;
				ret = true;
			});
			while (!ret)
			{
				yield return 0;
			}

			// Hunting animations are read only for successful loads, but the entry is stored
			// either way below.
			if (asset != null && asset.isSuccess())
			{
				asset.ReadHuntingAnimation();
			}
			unitAssetList_[_imgName] = asset;
		}

		/// <summary>
		/// 技のエフェクト (ResourceLoader へ登録) と効果音 (SoundManager へ登録) のロード
		/// </summary>
		private IEnumerator LoadActionEffect(List<MasterUnitActionData> _actionList)
		{
			// Effects are loaded one by one while the actions are walked. Sound names are
			// collected first and loaded in a second pass.
			ResourceLoader loader = Singleton<ResourceLoader>.instance;
			List<string> seList = new List<string>();
			foreach (MasterUnitActionData action in _actionList)
			{
				if (action == null)
				{
					continue;
				}

				string effectName = action.effect_img_;
				// The prefab lookup skips effects that an earlier call already registered. A
				// failed effect is never registered, so a later call tries it again.
				if (!string.IsNullOrEmpty(effectName) && loader.GetPrefab(RCATEGORY.Hunting, effectName) == null)
				{
					bool ret = false;
					EffectAsset asset = null;
					EffectAsset.Load(effectName, (EffectAsset _data) =>
					{
						asset = _data;
						ret = true;
					});
					while (!ret)
					{
						yield return 0;
					}
					if (asset != null && asset.isSuccess())
					{
						loader.AddPrefab(RCATEGORY.Hunting, effectName, asset.GetEffect());
					}
				}

				// Contains keeps each sound name once, even when many actions share it.
				if (!string.IsNullOrEmpty(action.effect_se_) && !seList.Contains(action.effect_se_))
				{
					seList.Add(action.effect_se_);
				}
			}

			foreach (string seName in seList)
			{
				// Sounds the SoundManager already holds for this category are skipped.
				if (Singleton<SoundManager>.instance.IsLoad(SoundType.SE, RCATEGORY.Hunting, seName))
				{
					continue;
				}

				SoundAsset sound = null;
				SoundAsset.Load(SoundType.SE, seName, (SoundAsset _data) =>
				{
					sound = _data;
				});
				while (sound == null)
				{
					yield return 0;
				}

				bool res = false;
				// ReadSound runs as its own coroutine. Its callback registers the clip only when
				// it is non-null, and setting res always releases the wait.
				StartCoroutine(sound.ReadSound(RCATEGORY.Hunting, seName, (AudioClip _clip, string _name) =>
				{
					if (_clip != null)
					{
						Singleton<SoundManager>.instance.SetData(SoundType.SE, RCATEGORY.Hunting, _name, _clip);
					}
					res = true;
				}));
				while (!res)
				{
					yield return 0;
				}
				// The sound asset is cleared once its clip has been passed on to the SoundManager.
				sound.Clear();
			}
		}

		/// <summary>
		/// Takes every value of each unit's action dictionary. Settings missing any link in the
		/// chain are skipped, and duplicates are kept.
		/// </summary>
		private static void AddPartyAction(List<MasterUnitActionData> _actionList, List<SettingPartyUnit> _unitList)
		{
			if (_unitList == null)
			{
				return;
			}
			foreach (SettingPartyUnit setting in _unitList)
			{
				if (setting == null || setting.unitData_ == null || setting.unitData_.master_ == null || setting.unitData_.master_.action_ == null)
				{
					continue;
				}
				_actionList.AddRange(setting.unitData_.master_.action_.Values);
			}
		}

		/// <summary>
		/// Appends each non-empty image name once, skipping settings without master data.
		/// </summary>
		private static void AddPartyImage(List<string> _imgList, List<SettingPartyUnit> _unitList)
		{
			if (_unitList == null)
			{
				return;
			}
			foreach (SettingPartyUnit setting in _unitList)
			{
				if (setting == null || setting.unitData_ == null || setting.unitData_.master_ == null)
				{
					continue;
				}
				string imgName = setting.unitData_.master_.imgName_;
				if (!string.IsNullOrEmpty(imgName) && !_imgList.Contains(imgName))
				{
					_imgList.Add(imgName);
				}
			}
		}

		#endregion

		#region アセットの削除 (無限ダンジョン)

		/// <summary>
		/// 次の階で使わない絵を消す (パーティと次の敵の絵は残す)
		/// </summary>
		public IEnumerator DeleteBattleAsset(ArrayList _nextEnemyList)
		{
			// Keeps the images of the living party, the dead party and the next enemy list, and
			// clears everything else. For example, with cache {A,B,C}, party A and next enemies C,
			// B is cleared and removed.
			yield return 0;

			List<string> keepList = new List<string>();
			AddPartyImage(keepList, unitList_);
			AddPartyImage(keepList, deathUnitList_);
			AddEnemyImage(keepList, _nextEnemyList);
			DeleteUnitAsset(keepList);

			yield return 0;
		}

		/// <summary>
		/// パーティの絵を消す (敵が使う絵は残す)
		/// </summary>
		public IEnumerator DeletePartyUnitAsset(ArrayList _enemyList)
		{
			yield return 0;

			// Removes only images owned by the party that no listed enemy uses; every other cached
			// name joins the keep list. For example, with cache {A,B,C}, party {A,B} and enemies
			// {B}, the keep list is {B,C} and only A goes.
			List<string> partyList = new List<string>();
			AddPartyImage(partyList, unitList_);
			AddPartyImage(partyList, deathUnitList_);

			List<string> keepList = new List<string>();
			AddEnemyImage(keepList, _enemyList);
			foreach (string imgName in new List<string>(unitAssetList_.Keys))
			{
				if (!partyList.Contains(imgName) && !keepList.Contains(imgName))
				{
					keepList.Add(imgName);
				}
			}
			DeleteUnitAsset(keepList);

			yield return 0;
		}

		/// <summary>
		/// パーティユニットを消す
		/// </summary>
		public IEnumerator DeletePartyUnitObject()
		{
			// Each unit's squares are released before it is destroyed, so the grid holds no
			// reference to a destroyed unit. The settings' links are then nulled so
			// CreatePartySetting can rebuild them.
			SelectCancel();

			foreach (CmpBattlePartyUnit unit in partyUnits_)
			{
				if (unit == null)
				{
					continue;
				}
				ReleaseStay(unit);
				Destroy(unit.gameObject);
			}
			partyUnits_.Clear();
			playerUnit_ = null;

			ClearPartyReference(unitList_);
			ClearPartyReference(deathUnitList_);

			yield return 0;
		}

		private static void ClearPartyReference(List<SettingPartyUnit> _unitList)
		{
			if (_unitList == null)
			{
				return;
			}
			foreach (SettingPartyUnit setting in _unitList)
			{
				if (setting != null)
				{
					setting.cmpUnit_ = null;
				}
			}
		}

		private static void AddEnemyImage(List<string> _imgList, ArrayList _enemyList)
		{
			if (_enemyList == null)
			{
				return;
			}
			// Each entry of the ArrayList is cast to ParserHuntingStage.Enemy. Null entries and
			// entries without master data are skipped.
			foreach (ParserHuntingStage.Enemy enemy in _enemyList)
			{
				if (enemy == null || enemy.master_ == null)
				{
					continue;
				}
				string imgName = enemy.master_.imgName_;
				if (!string.IsNullOrEmpty(imgName) && !_imgList.Contains(imgName))
				{
					_imgList.Add(imgName);
				}
			}
		}

		private void DeleteUnitAsset(List<string> _keepList)
		{
			// Loops over a copy of the keys because entries are removed inside the loop. Removing
			// from a Dictionary while enumerating its own key collection throws.
			foreach (string imgName in new List<string>(unitAssetList_.Keys))
			{
				if (_keepList.Contains(imgName))
				{
					continue;
				}
				UnitAsset asset = unitAssetList_[imgName];
				if (asset != null)
				{
					asset.Clear();
				}
				unitAssetList_.Remove(imgName);
			}
		}

		#endregion

		#region パーティ

		/// <summary>
		/// パーティユニットを作る (まだ作っていないもの)
		/// </summary>
		public void CreatePartySetting()
		{
			// Builds a unit only for settings that have unit data and no spawned unit, so a
			// repeated call adds no duplicates. A unit that is already dead at creation goes
			// straight into the death list.
			if (unitList_ == null)
			{
				return;
			}

			// 前の狩りの終わりに Delete されたパッシブ管理は、アビリティを付ける前 (パッシブなし) の値から始める
			if (CmpPassiveManager.instance != null && CmpPassiveManager.instance.GetParam() == null)
			{
				UnitPlayerAbilitySlot noPassive = new UnitPlayerAbilitySlot();
				noPassive.Initialize();
				CmpPassiveManager.instance.SetPassiveAbility(null, noPassive);
			}

			foreach (SettingPartyUnit setting in unitList_)
			{
				if (setting == null || setting.cmpUnit_ != null || setting.unitData_ == null)
				{
					continue;
				}

				CmpBattlePartyUnit unit = CreatePartyUnit(setting);
				setting.cmpUnit_ = unit;
				partyUnits_.Add(unit);

				if (unit.isPlayer)
				{
					// When more than one setting is a player, the last one built is the one kept.
					playerUnit_ = unit;
				}
				if (unit.CheckIsDeath())
				{
					AddDeathUnit(setting);
				}
			}
		}

		private CmpBattlePartyUnit CreatePartyUnit(SettingPartyUnit _setting)
		{
			// Order of setup: attach the component with its cached image, load the status data,
			// set starting HP and placement, apply passive values, then set the placement index
			// and run InitSetting.
			AllInOneUnitData data = _setting.unitData_;
			bool isPlayer = data.IsPlayer();

			GameObject obj = new GameObject(isPlayer ? "PlayerUnit" : "PartyUnit_" + data.name_);
			obj.transform.parent = partyRoot_.transform;
			CmpBattlePartyUnit unit = obj.AddComponent<CmpBattlePartyUnit>();
			unit.memberType = isPlayer ? CmpBattlePartyUnit.MemberType.Player : CmpBattlePartyUnit.MemberType.NPC;

			unit.Setup(this, Battle.UnitType.Party, UnitSize.Normal, unitOptionAsset_, GetOtherUnitAsset(data.master_.imgName_, UnitParam.ENEMY_SIZE.S));

			unit.status_.SetData(data);

			// 配置と開始時のHP
			int placement = -1;
			int hp = -1;
			if (_setting.isFriend)
			{
				unit.status_.isFriend_ = true;
				unit.status_.friendId_ = _setting.friendData_.userId_;
				// A saved current position of 0 or more wins; otherwise the first position is
				// used. For example, currentPos_ -1 with firstPos_ 4 gives 4.
				placement = (0 <= _setting.friendData_.currentPos_) ? _setting.friendData_.currentPos_ : _setting.friendData_.firstPos_;
				hp = _setting.friendData_.currentHp_;
			}
			else if (_setting.partyData_ != null)
			{
				placement = (0 <= _setting.partyData_.currentPos_) ? _setting.partyData_.currentPos_ : _setting.partyData_.firstPos_;
				hp = _setting.partyData_.currentHp_;
			}
			// hp stays -1 when there is neither friend nor party data. That is the same value
			// CreateEnemyUnit passes when it has no saved HP.
			unit.SetInitHitPoint(hp);

			if (CmpPassiveManager.instance != null)
			{
				unit.status_.SetPassiveUsuallyParameter(CmpPassiveManager.instance.GetParam(unit));
			}

			unit.InitPartyPlacementIndex(placement);
			unit.InitSetting();
			return unit;
		}

		/// <summary>
		/// パッシブの常時効果をパーティのステータスへ反映
		/// </summary>
		public void SetPartyUnitPassiveParameter()
		{
			if (CmpPassiveManager.instance == null)
			{
				return;
			}
			foreach (CmpBattlePartyUnit unit in partyUnits_)
			{
				if (unit != null)
				{
					unit.status_.SetPassiveUsuallyParameter(CmpPassiveManager.instance.GetParam(unit));
				}
			}
		}

		/// <summary>
		/// パーティの開始時設定 (パッシブ反映後のHP)
		/// </summary>
		public void InitPartySetting()
		{
			// Runs InitHitPoint on every non-null party unit, including dead ones.
			foreach (CmpBattlePartyUnit unit in partyUnits_)
			{
				if (unit != null)
				{
					unit.InitHitPoint();
				}
			}
		}

		/// <summary>
		/// パーティをパーティエリアの配置番号の位置に置く
		/// </summary>
		public void SettingPartyUnitPosition()
		{
			// Releases every unit in a first pass, so that no unit's old squares block another
			// unit's new spot in the second pass. Dead units are skipped and stay off the grid.
			foreach (CmpBattlePartyUnit unit in partyUnits_)
			{
				if (unit != null)
				{
					ReleaseStay(unit);
				}
			}

			foreach (CmpBattlePartyUnit unit in partyUnits_)
			{
				if (unit == null || unit.CheckIsDeath())
				{
					continue;
				}

				// An index with no square falls back to the area centre. GetTargetSquarePosition
				// may then move the unit to the nearest free square, and the index is recomputed
				// from where the unit actually landed, so it can differ from the saved one.
				SquaresPosition pos = GetPartyAreaPos(unit.partyPlacementIndex_);
				if (pos == null)
				{
					pos = GetPartyAreaPos();
				}
				if (pos == null)
				{
					continue;
				}
				SquaresPosition target = GetTargetSquarePosition(unit, pos);
				unit.SetCurrentPos(target);
				unit.SetPartyPlacementIndex(GetPartyPlacementIndex(target));
				unit.SettingPosition();
				unit.InitBegin();
			}
		}

		/// <summary>
		/// 更新したパーティのデータ (現在のHPとパーティエリアの配置番号)
		/// </summary>
		public List<SettingPartyUnit> GetPartyData_Update()
		{
			// Writes current HP and placement back into each setting's party data and returns the
			// same list object, not a copy. Settings without party data, such as a friend with no
			// party data, are left untouched.
			if (unitList_ == null)
			{
				return new List<SettingPartyUnit>();
			}

			foreach (SettingPartyUnit setting in unitList_)
			{
				if (setting == null || setting.cmpUnit_ == null || setting.partyData_ == null)
				{
					continue;
				}
				setting.partyData_.currentHp_ = GetUnitHp(setting.cmpUnit_);
				setting.partyData_.currentPos_ = setting.cmpUnit_.partyPlacementIndex_;
			}
			return unitList_;
		}

		/// <summary>
		/// 更新したフレンドのデータ (フレンドがいなければnull)
		/// </summary>
		public SettingPartyUnit GetFriendData_Update()
		{
			// Only the first friend setting counts. It is returned even when it has no spawned
			// unit, with its data unchanged in that case.
			if (unitList_ == null)
			{
				return null;
			}

			foreach (SettingPartyUnit setting in unitList_)
			{
				if (setting == null || !setting.isFriend)
				{
					continue;
				}
				if (setting.cmpUnit_ != null)
				{
					setting.friendData_.currentHp_ = GetUnitHp(setting.cmpUnit_);
					setting.friendData_.currentPos_ = setting.cmpUnit_.partyPlacementIndex_;
				}
				return setting;
			}
			return null;
		}

		/// <summary>
		/// A dead unit gives 0. A living unit gives its HP rounded down but never below 1. For
		/// example, 12.7 becomes 12 and 0.4 becomes 1.
		/// </summary>
		private static int GetUnitHp(CmpBattleUnitBase _unit)
		{
			if (_unit.CheckIsDeath())
			{
				return 0;
			}
			return Mathf.Max(1, Mathf.FloorToInt(_unit.GetCurrentHP()));
		}

		/// <summary>
		/// Ignores a null setting and a setting that is already listed.
		/// </summary>
		private void AddDeathUnit(SettingPartyUnit _setting)
		{
			if (deathUnitList_ != null && _setting != null && !deathUnitList_.Contains(_setting))
			{
				deathUnitList_.Add(_setting);
			}
		}

		/// <summary>
		/// Linear search through the cmpUnit_ links. Returns null when the unit is not in
		/// unitList_.
		/// </summary>
		private SettingPartyUnit GetSetting(CmpBattlePartyUnit _unit)
		{
			if (unitList_ != null)
			{
				foreach (SettingPartyUnit setting in unitList_)
				{
					if (setting != null && setting.cmpUnit_ == _unit)
					{
						return setting;
					}
				}
			}
			return null;
		}

		#endregion

		#region 敵

		/// <summary>
		/// ウェーブ開始時の敵を作る (召喚演出は SetWaveSummonSetup で始める)
		/// </summary>
		public void InitEnemySetting(ArrayList _enemyList = null)
		{
			// Resets the boss and the wave list but not enemyUnits_. CreateEnemyUnit appends to
			// it, so leftover enemies remain unless CleanupWaveUnits ran first. The first boss in
			// list order becomes currentBoss_.
			currentBoss_ = null;
			waveSummonList_.Clear();
			isWaveSummon_ = false;

			if (_enemyList == null)
			{
				return;
			}

			foreach (ParserHuntingStage.Enemy enemy in _enemyList)
			{
				CmpBattleEnemyUnit unit = CreateEnemyUnit(enemy);
				if (unit == null)
				{
					continue;
				}
				if (currentBoss_ == null && IsBoss(enemy))
				{
					currentBoss_ = enemy;
				}
				// Summon effects are prepared here, but StartSummon waits for SetWaveSummonSetup.
				unit.SettingSummonEffect();
				waveSummonList_.Add(unit);
			}
		}

		/// <summary>
		/// 後から出てくる敵にボスがいればボスとする
		/// </summary>
		public void SecondaryEnemyBossSetting(ArrayList _enemyList)
		{
			// Takes the first boss in the list, and only when no boss is known yet.
			if (currentBoss_ != null || _enemyList == null)
			{
				return;
			}

			foreach (ParserHuntingStage.Enemy enemy in _enemyList)
			{
				if (IsBoss(enemy))
				{
					currentBoss_ = enemy;
					break;
				}
			}
		}

		/// <summary>
		/// ウェーブ開始時の召喚演出を始める
		/// </summary>
		public void SetWaveSummonSetup()
		{
			// With an empty wave list, the next UpdateSummon finds nothing still summoning and
			// raises the finish delegate at once.
			isWaveSummon_ = true;
			foreach (CmpBattleEnemyUnit unit in waveSummonList_)
			{
				if (unit != null)
				{
					unit.StartSummon();
				}
			}
		}

		/// <summary>
		/// 召喚演出を飛ばす
		/// </summary>
		public void WaveSummonSkip()
		{
			// The finish delegate is raised only while a wave summon is in progress, so a skip
			// after the natural finish does not raise it again.
			foreach (CmpBattleEnemyUnit unit in waveSummonList_)
			{
				if (unit != null)
				{
					unit.SummonSkip();
				}
			}
			waveSummonList_.Clear();

			if (isWaveSummon_)
			{
				isWaveSummon_ = false;
				if (waveSummonFinishDelegate_ != null)
				{
					waveSummonFinishDelegate_();
				}
			}
		}

		/// <summary>
		/// 戦闘中の敵の召喚 (出現位置が空いていなければ false)
		/// </summary>
		public bool RequestEnemySummon(ParserHuntingStage.Enemy _enemy)
		{
			// Checks every square of the footprint: an L-size enemy uses the LargeUnitStayArea
			// offsets, and any other size uses its origin only. If any square is off the map,
			// occupied or reserved, it returns false and creates nothing.
			if (_enemy == null || _enemy.pos_ == null || _enemy.master_ == null)
			{
				return false;
			}

			SquaresPosition pos = new SquaresPosition(_enemy.pos_.x_, _enemy.pos_.y_);
			int[][] area = (_enemy.master_.size_ == UnitParam.ENEMY_SIZE.L) ? CmpBattleUnitBase.LargeUnitStayArea : new int[][] { new int[] { 0, 0 } };
			SquaresPosition check = new SquaresPosition();
			for (int i = 0; i < area.Length; i++)
			{
				check.SetXY(pos.x + area[i][0], pos.y + area[i][1]);
				if (!CheckSquarePos(check) || CheckStayUnit(check) != null || CheckMoveUnit(check) != null)
				{
					return false;
				}
			}

			// A mid-battle summon starts its animation at once and waits in summonWaitList_
			// instead of waveSummonList_.
			CmpBattleEnemyUnit unit = CreateEnemyUnit(_enemy);
			if (unit == null)
			{
				return false;
			}
			if (currentBoss_ == null && IsBoss(_enemy))
			{
				currentBoss_ = _enemy;
			}
			unit.SettingSummonEffect();
			unit.StartSummon();
			summonWaitList_.Add(unit);
			return true;
		}

		/// <summary>
		/// Without master data or a position it logs a warning and returns null. Otherwise the unit
		/// is placed at the enemy's position and appended to enemyUnits_.
		/// </summary>
		private CmpBattleEnemyUnit CreateEnemyUnit(ParserHuntingStage.Enemy _enemy)
		{
			if (_enemy == null || _enemy.master_ == null || _enemy.pos_ == null)
			{
				TraceLogUtility.WarningLog("CmpBattleUnitManager#CreateEnemyUnit No enemy data.");
				return null;
			}

			MasterEnemyData master = _enemy.master_;
			UnitSize size = (master.size_ == UnitParam.ENEMY_SIZE.L) ? UnitSize.Large : UnitSize.Normal;

			GameObject obj = new GameObject("EnemyUnit_" + _enemy.temp_id_);
			obj.transform.parent = enemyRoot_.transform;
			CmpBattleEnemyUnit unit = obj.AddComponent<CmpBattleEnemyUnit>();
			unit.baseData_ = _enemy;
			unit.dropRank_ = GetDropRank(_enemy);

			unit.Setup(this, Battle.UnitType.Enemy, size, unitOptionAsset_, GetOtherUnitAsset(master.imgName_, master.size_));
			unit.status_.SetData(master);
			if (CmpPassiveManager.instance != null)
			{
				unit.status_.SetPassiveUsuallyParameter(CmpPassiveManager.instance.GetParam(unit));
			}

			// 保存されたHP (0以下は最大)
			unit.SetInitHitPoint((0 < _enemy.hp_) ? _enemy.hp_ : -1);
			unit.InitSetting();

			unit.SetCurrentPos(new SquaresPosition(_enemy.pos_.x_, _enemy.pos_.y_));
			unit.SettingPosition();

			enemyUnits_.Add(unit);
			return unit;
		}

		/// <summary>
		/// ボスか (ランク1、またはマスターの役割がボス)
		/// </summary>
		private static bool IsBoss(ParserHuntingStage.Enemy _enemy)
		{
			// Rank 1 counts as a boss whatever the master says; any other rank needs the master's
			// role to be BOSS.
			if (_enemy == null)
			{
				return false;
			}
			if (_enemy.rank_ == 1)
			{
				return true;
			}
			return _enemy.master_ != null && _enemy.master_.role_ == UnitParam.ENEMY_ROLE.BOSS;
		}

		/// <summary>
		/// 宝箱のランク (1:コモン 2:アンコモン 3:レア)
		/// src 内に規則が無いため、敵の格から決める: ボス(ランク1)はレア、ユニーク(ランク2)はアンコモン、他はコモン
		/// </summary>
		private static int GetDropRank(ParserHuntingStage.Enemy _enemy)
		{
			// For example, an enemy of rank 2 whose master role is BOSS passes IsBoss first, so it
			// gets 3 rather than 2.
			if (IsBoss(_enemy))
			{
				return 3;
			}
			if (_enemy.rank_ == 2)
			{
				return 2;
			}
			return 1;
		}

		/// <summary>
		/// 今のウェーブの敵がすべて倒れたか (死亡演出の終わりまで、召喚中の敵がいない)
		/// </summary>
		public bool CheckEnemyComplete()
		{
			// Pending mid-battle summons count as unfinished. Null entries are ignored, and an
			// empty enemy list gives true.
			if (0 < summonWaitList_.Count)
			{
				return false;
			}
			foreach (CmpBattleEnemyUnit unit in enemyUnits_)
			{
				if (unit == null)
				{
					continue;
				}
				if (!unit.CheckDeathFinish())
				{
					return false;
				}
			}
			return true;
		}

		private void UpdateSummon()
		{
			// ウェーブ開始時の召喚演出の終了
			if (isWaveSummon_)
			{
				// The wave summon is over when no non-null wave unit is still summoning.
				bool isFinish = true;
				foreach (CmpBattleEnemyUnit unit in waveSummonList_)
				{
					if (unit != null && unit.isSummon_)
					{
						isFinish = false;
						break;
					}
				}
				if (isFinish)
				{
					isWaveSummon_ = false;
					waveSummonList_.Clear();
					if (waveSummonFinishDelegate_ != null)
					{
						waveSummonFinishDelegate_();
					}
				}
			}

			// 戦闘中に召喚した敵は召喚演出の後に動き出す
			for (int i = summonWaitList_.Count - 1; 0 <= i; --i)
			{
				// The list is walked backwards so that RemoveAt does not shift entries not yet
				// visited.
				CmpBattleEnemyUnit unit = summonWaitList_[i];
				if (unit == null)
				{
					summonWaitList_.RemoveAt(i);
					continue;
				}
				if (unit.isSummon_)
				{
					continue;
				}
				// A unit whose summon ends outside Playing is dropped from the list without
				// starting. SetStart later starts every enemy no longer summoning, which picks it
				// up.
				if (state_ == State.Playing)
				{
					unit.SetStart();
				}
				summonWaitList_.RemoveAt(i);
			}
		}

		#endregion

		#region 状態

		/// <summary>
		/// 戦闘開始 (再開)
		/// </summary>
		public void SetStart()
		{
			// Enemies still summoning are left for UpdateSummon to start once their animation
			// ends.
			state_ = State.Playing;

			foreach (CmpBattlePartyUnit unit in partyUnits_)
			{
				if (unit != null)
				{
					unit.SetStart();
				}
			}
			foreach (CmpBattleEnemyUnit unit in enemyUnits_)
			{
				if (unit != null && !unit.isSummon_)
				{
					unit.SetStart();
				}
			}
		}

		/// <summary>
		/// 戦闘停止
		/// </summary>
		public void SetEnd()
		{
			// The selection is cancelled before every unit is told to stop.
			state_ = State.End;
			SelectCancel();

			foreach (CmpBattlePartyUnit unit in partyUnits_)
			{
				if (unit != null)
				{
					unit.SetEnd();
				}
			}
			foreach (CmpBattleEnemyUnit unit in enemyUnits_)
			{
				if (unit != null)
				{
					unit.SetEnd();
				}
			}
		}

		/// <summary>
		/// すべてのユニットの行動・状態異常を解除する (ウェーブ終了時)
		/// </summary>
		public void CleanupUnitStatus()
		{
			// Cancels the selection, then runs CleanupStatus on every party unit and every enemy.
			SelectCancel();

			foreach (CmpBattlePartyUnit unit in partyUnits_)
			{
				if (unit != null)
				{
					unit.CleanupStatus();
				}
			}
			foreach (CmpBattleEnemyUnit unit in enemyUnits_)
			{
				if (unit != null)
				{
					unit.CleanupStatus();
				}
			}
		}

		/// <summary>
		/// ウェーブの片付け (敵を消し、パーティを次のウェーブの開始前に戻す)
		/// </summary>
		public void CleanupWaveUnits()
		{
			// Enemy squares are released before each enemy is destroyed. Party units all release
			// their squares, but only living ones are cleaned and reset by InitBegin, so dead ones
			// stay off the grid.
			SelectCancel();

			foreach (CmpBattleEnemyUnit unit in enemyUnits_)
			{
				if (unit == null)
				{
					continue;
				}
				ReleaseStay(unit);
				Destroy(unit.gameObject);
			}
			enemyUnits_.Clear();
			waveSummonList_.Clear();
			summonWaitList_.Clear();
			isWaveSummon_ = false;
			currentBoss_ = null;

			foreach (CmpBattlePartyUnit unit in partyUnits_)
			{
				if (unit == null)
				{
					continue;
				}
				ReleaseStay(unit);
				if (!unit.CheckIsDeath())
				{
					unit.CleanupStatus();
					unit.InitBegin();
				}
			}

			state_ = State.Wait;
		}

		#endregion

		#region 選択と移動

		/// <summary>
		/// 選択中か
		/// </summary>
		public bool IsUnitSelect()
		{
			return selectUnit_ != null;
		}

		/// <summary>
		/// 移動させるパーティユニットを選ぶ
		/// </summary>
		public bool SelectMovePartyUnit(CmpBattlePartyUnit _unit)
		{
			// Dead or unmovable units are refused. Choosing the unit that is already selected
			// keeps it selected and redraws its range, while a different selected unit is
			// cancelled first.
			if (_unit == null || _unit.CheckIsDeath() || !_unit.CheckMoveable())
			{
				return false;
			}

			if (selectUnit_ != null && selectUnit_ != _unit)
			{
				SelectCancel();
			}

			selectUnit_ = _unit;
			selectUnit_.SetIsSelect(true);
			SelectUnitActionRange(selectUnit_.currentPos_);
			return true;
		}

		/// <summary>
		/// 選択を解除
		/// </summary>
		public void SelectCancel()
		{
			ClearActionRange();
			if (selectUnit_ != null)
			{
				selectUnit_.CancelSelect();
				selectUnit_ = null;
			}
		}

		/// <summary>
		/// 選択中のユニットを指定のマスへ移動させる (移動できなければ false)
		/// </summary>
		public bool RequestMovePosition(SquaresPosition _pos)
		{
			// The selection and range are cleared before the move is requested. The unit receives
			// a copy of the position, so it does not share the caller's object.
			if (selectUnit_ == null || !CheckPartyUnitMoveable(_pos))
			{
				return false;
			}

			CmpBattlePartyUnit unit = selectUnit_;
			ClearActionRange();
			unit.CancelSelect();
			selectUnit_ = null;

			unit.SetRequestMovePos(new SquaresPosition(_pos.x, _pos.y));
			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.HuntSE(SoundResource.SE_HUNT_TYPE.UNIT_MOVE), 1f);
			return true;
		}

		/// <summary>
		/// 選択中のユニットを指定の向きへ1マス移動させる (フリック)
		/// </summary>
		public void RequestMoveDirection(UnitDirection _dir)
		{
			if (selectUnit_ == null)
			{
				return;
			}

			// On the grid, Up is +y and Down is -y. A move that is refused also cancels the
			// selection.
			SquaresPosition pos = new SquaresPosition(selectUnit_.currentPos_.x, selectUnit_.currentPos_.y);
			switch (_dir)
			{
				case UnitDirection.Left: pos.x -= 1; break;
				case UnitDirection.Right: pos.x += 1; break;
				case UnitDirection.Up: pos.y += 1; break;
				case UnitDirection.Down: pos.y -= 1; break;
			}

			if (!RequestMovePosition(pos))
			{
				SelectCancel();
			}
		}

		/// <summary>
		/// 選択中のユニットが移動できるマスか (パーティエリア内の隣の空いたマス)
		/// </summary>
		public bool CheckPartyUnitMoveable(SquaresPosition _pos)
		{
			if (selectUnit_ == null || _pos == null || selectUnit_.currentPos_ == null)
			{
				return false;
			}
			if (!selectUnit_.CheckMoveable())
			{
				return false;
			}

			// Manhattan distance must be exactly 1, which allows the four orthogonal neighbours
			// only. For example, from (2,3), (3,3) gives 1 and is allowed, while (3,4) gives 2 and
			// is refused.
			int distance = Mathf.Abs(_pos.x - selectUnit_.currentPos_.x) + Mathf.Abs(_pos.y - selectUnit_.currentPos_.y);
			if (distance != 1)
			{
				return false;
			}

			return CheckInPartyArea(_pos) && CheckStayUnit(_pos) == null && CheckMoveUnit(_pos) == null;
		}

		/// <summary>
		/// ドラッグ位置 (ワールド座標) にある、選択中のユニットが移動できるマス (無ければnull)
		/// </summary>
		public SquaresPosition GetPartyUnitMoveablePos(Vector3 _dragPos)
		{
			if (selectUnit_ == null || cmpSquares_ == null)
			{
				return null;
			}

			// The drag point must lie within half a square of a neighbour's centre on both axes.
			// Neighbours are tried Left, Down, Right, Up, and the first allowed one that matches
			// is returned.
			float halfWidth = cmpSquares_.GetSquareWidthSize() / 2.0f;
			float halfHeight = cmpSquares_.GetSquareHeightSize() / 2.0f;
			foreach (UnitDirection dir in new UnitDirection[] { UnitDirection.Left, UnitDirection.Down, UnitDirection.Right, UnitDirection.Up })
			{
				SquaresPosition pos = new SquaresPosition(selectUnit_.currentPos_.x, selectUnit_.currentPos_.y);
				switch (dir)
				{
					case UnitDirection.Left: pos.x -= 1; break;
					case UnitDirection.Right: pos.x += 1; break;
					case UnitDirection.Up: pos.y += 1; break;
					case UnitDirection.Down: pos.y -= 1; break;
				}
				if (!CheckPartyUnitMoveable(pos))
				{
					continue;
				}

				Vector3 center = cmpSquares_.getSquarePosition(pos);
				if (Mathf.Abs(_dragPos.x - center.x) <= halfWidth && Mathf.Abs(_dragPos.y - center.y) <= halfHeight)
				{
					return pos;
				}
			}
			return null;
		}

		/// <summary>
		/// 移動方向の表示
		/// </summary>
		public void MakeMoveDirectionActive(SquaresPosition _pos)
		{
			if (selectUnit_ == null || cmpSquares_ == null || !CheckSquarePos(_pos))
			{
				return;
			}
			cmpSquares_.SetMoveDirectionColor((long)CmpSquareColorManager.Code.MoveDirection, CmpSquareColorManager.SquareOption.MoveDir, _pos, selectUnit_.currentPos_, true);
		}

		/// <summary>
		/// 移動方向の表示を消す
		/// </summary>
		public void ClearMoveDirectionActive(SquaresPosition _pos)
		{
			if (cmpSquares_ == null || !CheckSquarePos(_pos))
			{
				return;
			}
			cmpSquares_.ClearSquareColor((long)CmpSquareColorManager.Code.MoveDirection, CmpSquareColorManager.SquareOption.MoveDir, _pos);
		}

		/// <summary>
		/// 選択中のユニットが指定のマスに立った時の行動範囲 (射程) を表示
		/// </summary>
		public void SelectUnitActionRange(SquaresPosition _pos)
		{
			// The previous tint is cleared first. The ability is chosen from the area type of the
			// square being previewed, so the range shown is the one the unit would have standing
			// there.
			ClearActionRange();

			if (selectUnit_ == null || cmpSquares_ == null || _pos == null)
			{
				return;
			}

			UnitAbility ability = selectUnit_.GetUsableAbility_(cmpSquares_.GetPartyAreaType(_pos));
			if (ability == null)
			{
				return;
			}

			int[][] area = ability.GetRifleArea(selectUnit_);
			if (area == null)
			{
				return;
			}
			for (int i = 0; i < area.Length; i++)
			{
				if (area[i] == null)
				{
					continue;
				}
				// Offsets are relative to the previewed square. Squares off the map are neither
				// tinted nor recorded.
				SquaresPosition pos = new SquaresPosition(_pos.x + area[i][0], _pos.y + area[i][1]);
				if (!CheckSquarePos(pos))
				{
					continue;
				}
				cmpSquares_.SetSquareColor((long)CmpSquareColorManager.Code.ActionRange, CmpSquareColorManager.SquareOption.PartyAction, pos);
				actionRangeList_.Add(pos);
			}
		}

		/// <summary>
		/// The record is emptied even when there is no grid to untint.
		/// </summary>
		private void ClearActionRange()
		{
			if (cmpSquares_ != null)
			{
				foreach (SquaresPosition pos in actionRangeList_)
				{
					cmpSquares_.ClearSquareColor((long)CmpSquareColorManager.Code.ActionRange, CmpSquareColorManager.SquareOption.PartyAction, pos);
				}
			}
			actionRangeList_.Clear();
		}

		#endregion

		#region マス

		/// <summary>
		/// マップのマス
		/// </summary>
		public CmpSquares GetSquares()
		{
			return cmpSquares_;
		}

		/// <summary>
		/// マスの大きさ (ピクセル)
		/// </summary>
		public Vector2 GetSquareSize()
		{
			// Reads the static size constants on CmpSquares, so it works even before SetSquares.
			return new Vector2(CmpSquares.SizeWidth, CmpSquares.SizeHeight);
		}

		/// <summary>
		/// マップ内のマスか
		/// </summary>
		public bool CheckSquarePos(SquaresPosition _pos)
		{
			// Returns false for a null grid or null position, which makes every lookup through
			// GetStayInfo null-safe.
			return cmpSquares_ != null && _pos != null && cmpSquares_.CheckSquarePos(_pos.x, _pos.y);
		}

		/// <summary>
		/// パーティエリア内のマスか
		/// </summary>
		public bool CheckInPartyArea(SquaresPosition _pos)
		{
			return cmpSquares_ != null && _pos != null && cmpSquares_.CheckInPartyArea(_pos);
		}

		/// <summary>
		/// マスにいるユニット (いなければnull)
		/// </summary>
		public CmpBattleUnitBase CheckStayUnit(SquaresPosition _pos)
		{
			SquareStayInfo info = GetStayInfo(_pos);
			return (info != null) ? info.currentUnit_ : null;
		}

		/// <summary>
		/// マスへ移動中のユニット (いなければnull)
		/// </summary>
		public CmpBattleUnitBase CheckMoveUnit(SquaresPosition _pos)
		{
			SquareStayInfo info = GetStayInfo(_pos);
			return (info != null) ? info.moveUnit_ : null;
		}

		/// <summary>
		/// 座標の一覧に当たるマスの情報 (マップ外は除く)
		/// </summary>
		public ArrayList GetSquareStayInfos(ArrayList _posList)
		{
			// Null or off-map positions are dropped, so the result can be shorter than the input.
			ArrayList list = new ArrayList();
			if (_posList == null)
			{
				return list;
			}
			foreach (SquaresPosition pos in _posList)
			{
				SquareStayInfo info = GetStayInfo(pos);
				if (info != null)
				{
					list.Add(info);
				}
			}
			return list;
		}

		/// <summary>
		/// ユニットの立つワールド座標 (奥のマスほど奥に置く)
		/// </summary>
		public Vector3 GetUnitWorldPosition(SquaresPosition _pos)
		{
			if (cmpSquares_ == null || _pos == null)
			{
				return Vector3.zero;
			}
			Vector3 pos = cmpSquares_.getSquarePosition(_pos);
			// The square's depth shifts z. For example, a depth of 3 adds 2 to z.
			pos.z += cmpSquares_.GetDepth(_pos) - 1.0f;
			return pos;
		}

		/// <summary>
		/// ユニットが今いるマスを占める
		/// </summary>
		public void RegisterStay(CmpBattleUnitBase _unit)
		{
			// Marks each on-map footprint square as occupied. Where the unit had reserved that
			// square, the reservation is cleared, turning an arrival into occupancy. Squares it
			// stood on before are not freed here; ReleaseStay does that.
			if (_unit == null || _unit.currentPos_ == null)
			{
				return;
			}
			int[][] area = _unit.GetStayArea();
			SquaresPosition check = new SquaresPosition();
			for (int i = 0; i < area.Length; i++)
			{
				check.SetXY(_unit.currentPos_.x + area[i][0], _unit.currentPos_.y + area[i][1]);
				SquareStayInfo info = GetStayInfo(check);
				if (info == null)
				{
					continue;
				}
				info.currentUnit_ = _unit;
				if (info.moveUnit_ == _unit)
				{
					info.moveUnit_ = null;
				}
			}
		}

		/// <summary>
		/// ユニットが向かうマスを押さえる
		/// </summary>
		public void ReserveMove(CmpBattleUnitBase _unit, SquaresPosition _pos)
		{
			// Any existing reservation on these squares is overwritten by this unit.
			if (_unit == null || _pos == null)
			{
				return;
			}
			int[][] area = _unit.GetStayArea();
			SquaresPosition check = new SquaresPosition();
			for (int i = 0; i < area.Length; i++)
			{
				check.SetXY(_pos.x + area[i][0], _pos.y + area[i][1]);
				SquareStayInfo info = GetStayInfo(check);
				if (info != null)
				{
					info.moveUnit_ = _unit;
				}
			}
		}

		/// <summary>
		/// ユニットが占める・向かうマスをすべて空ける
		/// </summary>
		public void ReleaseStay(CmpBattleUnitBase _unit)
		{
			// Scans the whole grid rather than the unit's footprint, so it frees squares no matter
			// what currentPos_ now holds. Each call costs width times height lookups.
			if (_unit == null || cmpSquares_ == null)
			{
				return;
			}
			for (int y = 0; y < cmpSquares_.squareHeight_; y++)
			{
				for (int x = 0; x < cmpSquares_.squareWidth_; x++)
				{
					SquareStayInfo info = cmpSquares_.GetSquareInfo(x, y);
					if (info == null)
					{
						continue;
					}
					if (info.currentUnit_ == _unit)
					{
						info.currentUnit_ = null;
					}
					if (info.moveUnit_ == _unit)
					{
						info.moveUnit_ = null;
					}
				}
			}
		}

		private SquareStayInfo GetStayInfo(SquaresPosition _pos)
		{
			if (!CheckSquarePos(_pos))
			{
				return null;
			}
			return cmpSquares_.GetSquareInfo(_pos.x, _pos.y);
		}

		/// <summary>
		/// パーティユニットのパーティエリアの区分
		/// </summary>
		public PartyAreaType GetPartyAreaType(CmpBattlePartyUnit _unit)
		{
			// Returns NA when there is no grid or no unit.
			if (cmpSquares_ == null || _unit == null)
			{
				return PartyAreaType.NA;
			}
			return cmpSquares_.GetPartyAreaType(_unit.currentPos_);
		}

		/// <summary>
		/// パーティエリアの配置番号のマス
		/// </summary>
		public SquaresPosition GetPartyAreaPos(int _index)
		{
			if (cmpSquares_ == null || cmpSquares_.partyAreaPos_ == null)
			{
				return null;
			}
			return cmpSquares_.GetPartyPos(_index);
		}

		/// <summary>
		/// パーティエリアの中心のマス
		/// </summary>
		public SquaresPosition GetPartyAreaPos()
		{
			if (cmpSquares_ == null || cmpSquares_.partyAreaPos_ == null)
			{
				return null;
			}
			return new SquaresPosition(cmpSquares_.partyAreaPos_.x, cmpSquares_.partyAreaPos_.y);
		}

		/// <summary>
		/// パーティエリアの配置番号 (エリア外は -1)
		/// </summary>
		public int GetPartyPlacementIndex(SquaresPosition _pos)
		{
			if (cmpSquares_ == null || cmpSquares_.partyAreaPos_ == null || _pos == null)
			{
				return -1;
			}
			return cmpSquares_.GetPartyPlacementIndex(_pos);
		}

		/// <summary>
		/// ユニットが立てるマス (指定のマスが塞がっていれば一番近い空いたマス)
		/// </summary>
		public SquaresPosition GetTargetSquarePosition(CmpBattleUnitBase _unit, SquaresPosition _pos)
		{
			// Null input returns _pos unchanged, possibly null. Otherwise it searches for the
			// nearest stayable square by Manhattan distance, row by row. Because only a strictly
			// smaller distance replaces the best, ties keep the first square found. For example,
			// if (2,2) is blocked and both (2,1) and (1,2) are free, (2,1) wins. When nothing is
			// free, a copy of the original is returned.
			if (_unit == null || _pos == null || cmpSquares_ == null)
			{
				return _pos;
			}
			if (_unit.CheckStayable(_pos))
			{
				return new SquaresPosition(_pos.x, _pos.y);
			}

			SquaresPosition result = null;
			int best = int.MaxValue;
			SquaresPosition check = new SquaresPosition();
			for (int y = 0; y < cmpSquares_.squareHeight_; y++)
			{
				for (int x = 0; x < cmpSquares_.squareWidth_; x++)
				{
					int distance = Mathf.Abs(x - _pos.x) + Mathf.Abs(y - _pos.y);
					if (best <= distance)
					{
						continue;
					}
					check.SetXY(x, y);
					if (_unit.CheckStayable(check))
					{
						best = distance;
						result = new SquaresPosition(x, y);
					}
				}
			}
			return (result != null) ? result : new SquaresPosition(_pos.x, _pos.y);
		}

		/// <summary>
		/// 攻撃対象マスの表示 (使い終わったもの)
		/// </summary>
		public CmpSquareTarget GetSquareTarget()
		{
			// Takes markers from the end of the pool and discards null entries on the way. Returns
			// null once the pool is empty.
			for (int i = squareTargetList_.Count - 1; 0 <= i; --i)
			{
				CmpSquareTarget target = squareTargetList_[i];
				squareTargetList_.RemoveAt(i);
				if (target != null)
				{
					return target;
				}
			}
			return null;
		}

		/// <summary>
		/// 攻撃対象マスの表示の回収
		/// </summary>
		public void TargetRecycling(CmpSquareTarget _target)
		{
			// A marker that is already pooled is ignored. Returned markers are re-parented under
			// the effect root.
			if (_target == null || squareTargetList_.Contains(_target))
			{
				return;
			}
			_target.transform.parent = effectRoot_.transform;
			squareTargetList_.Add(_target);
		}

		#endregion

		#region ユニットからの通知

		/// <summary>
		/// ユニットが倒れた
		/// </summary>
		public void OnUnitDeath(CmpBattleUnitBase _unit)
		{
			if (_unit == null)
			{
				return;
			}

			// A selected unit that dies loses its selection first.
			if (_unit == selectUnit_)
			{
				SelectCancel();
			}

			CmpBattlePartyUnit party = _unit as CmpBattlePartyUnit;
			if (party != null)
			{
				// A party unit that is not in unitList_ yields a null setting, which AddDeathUnit
				// ignores.
				AddDeathUnit(GetSetting(party));
				return;
			}

			CmpBattleEnemyUnit enemy = _unit as CmpBattleEnemyUnit;
			if (enemy != null)
			{
				// 無限ダンジョンは倒した敵の数をスコアにする
				if (!string.IsNullOrEmpty(HuntingGameManager.instance.EndlessDungeonCode))
				{
					HuntingGameManager.instance.EndlessDungeonEnemyScore += 1;
				}

				// 宝箱
				if (1 <= enemy.dropRank_ && enemy.dropRank_ <= 3)
				{
					StartCoroutine(DropBox(enemy.transform.position + enemy.GetLocalCenterPos(), enemy.dropRank_));
				}
			}
		}

		#endregion

		#region 宝箱

		/// <summary>
		/// Reuses a box that is marked in use and inactive, which is how OnDropBoxFinish leaves a
		/// finished box. Otherwise it builds a holder, box and icon hierarchy. The position is set
		/// on the holder, the box's parent.
		/// </summary>
		private IEnumerator DropBox(Vector3 _pos, int _rank)
		{
			CmpDropBox box = null;
			foreach (CmpDropBox item in dropBoxList_)
			{
				if (item != null && item.IsUse && !item.gameObject.activeSelf)
				{
					box = item;
					break;
				}
			}

			if (box == null)
			{
				GameObject holder = new GameObject("DropBox");
				holder.transform.parent = effectRoot_.transform;
				GameObject boxObj = new GameObject("Box");
				boxObj.transform.parent = holder.transform;
				GameObject icon = new GameObject("Icon");
				icon.transform.parent = boxObj.transform;
				SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
				box = boxObj.AddComponent<CmpDropBox>();
				box.iconRenderer_ = iconRenderer;
				box.finishDelegate_ = OnDropBoxFinish;
				dropBoxList_.Add(box);

				// Start (待機状態にする) の後に出す
				yield return 0;
				yield return 0;
			}

			box.gameObject.SetActive(true);
			box.transform.parent.position = _pos;
			box.Setting(_rank);
		}

		/// <summary>
		/// Hides the box so that DropBox can reuse it, then passes the type on to the delegate.
		/// </summary>
		private void OnDropBoxFinish(CmpDropBox _dropBox, int _type)
		{
			if (_dropBox != null)
			{
				_dropBox.gameObject.SetActive(false);
			}
			if (getDropBoxDelegate_ != null)
			{
				getDropBoxDelegate_(_type);
			}
		}

		#endregion

		#region コンティニュー

		/// <summary>
		/// コンティニュー確認前の片付け (行動・状態異常・選択を解除)
		/// </summary>
		public void ContinueUnitClean()
		{
			CleanupUnitStatus();
		}

		/// <summary>
		/// パーティエリアにいる敵をエリアの外へ戻す
		/// </summary>
		public void SetContinueAdjust()
		{
			// Only living enemies with any footprint square inside the party area are moved. An
			// enemy for which no outside square is found stays where it is. UpdateContinue detects
			// the end by polling IsAdjustMove.
			continueState_ = ContinueState.Adjust;

			foreach (CmpBattleEnemyUnit unit in enemyUnits_)
			{
				if (unit == null || unit.CheckIsDeath() || !CheckInPartyAreaUnit(unit))
				{
					continue;
				}

				SquaresPosition target = GetOutsidePartyArea(unit);
				if (target != null)
				{
					unit.RequestAdjustMove(target);
				}
			}
		}

		/// <summary>
		/// パーティを消して、復活させる
		/// </summary>
		public void SetContinuePartySetup()
		{
			// Every party unit, alive or dead, is asked to fade. UpdateContinue waits for all of
			// them to reach Gone.
			continueState_ = ContinueState.FadeOut;
			foreach (CmpBattlePartyUnit unit in partyUnits_)
			{
				if (unit != null)
				{
					unit.RequestContinueFade();
				}
			}
		}

		/// <summary>
		/// 無限ダンジョンの次陣: 前の陣で使ったユニットは 1/10 のHPで出る
		/// </summary>
		public void EndlessDungeonContinueSetHp(List<int> _useUnitList)
		{
			// Non-player units whose party id is in the list get a tenth of their max HP, rounded
			// down but at least 1. Every other unit gets -1. For example, max 95 gives 9, and max
			// 5 gives 0, raised to 1.
			if (unitList_ == null)
			{
				return;
			}
			foreach (SettingPartyUnit setting in unitList_)
			{
				if (setting == null || setting.cmpUnit_ == null)
				{
					continue;
				}
				CmpBattlePartyUnit unit = setting.cmpUnit_;
				if (!unit.isPlayer && setting.partyData_ != null && _useUnitList != null && _useUnitList.Contains(setting.partyData_.id_))
				{
					unit.SetInitHitPoint(Mathf.Max(1, Mathf.FloorToInt(unit.GetMaxHP() / 10.0f)));
				}
				else
				{
					unit.SetInitHitPoint(-1.0f);
				}
			}
		}

		private void UpdateContinue()
		{
			// Each phase returns early while any unit is still moving or fading, so each phase's
			// delegate fires once, on the frame everything settles.
			switch (continueState_)
			{
				case ContinueState.Adjust:
					{
						foreach (CmpBattleEnemyUnit unit in enemyUnits_)
						{
							if (unit != null && unit.IsAdjustMove())
							{
								return;
							}
						}
						continueState_ = ContinueState.None;
						if (continueAdjustFinishDelegate_ != null)
						{
							continueAdjustFinishDelegate_();
						}
					}
					break;

				case ContinueState.FadeOut:
					{
						foreach (CmpBattlePartyUnit unit in partyUnits_)
						{
							if (unit != null && unit.fadeState_ != CmpBattleUnitBase.FadeState.Gone)
							{
								return;
							}
						}

						// The fade-out delegate runs before resurrection is requested, within the
						// same frame.
						if (continuePartyFadeOutFinishDelegate_ != null)
						{
							continuePartyFadeOutFinishDelegate_();
						}

						// 復活 (配置番号の位置へ)
						foreach (CmpBattlePartyUnit unit in partyUnits_)
						{
							if (unit != null)
							{
								ReleaseStay(unit);
							}
						}
						GameObject effect = Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.Hunting, CmpEffectSummon.EffectName);
						foreach (CmpBattlePartyUnit unit in partyUnits_)
						{
							if (unit != null)
							{
								// Every party unit is resurrected with the summon effect, whether
								// or not it had died, using IsContinueHpMax.
								unit.RequestContinueResurrect(effect, IsContinueHpMax);
								unit.SettingPosition();
							}
						}
						if (deathUnitList_ != null)
						{
							// The death list is emptied because the whole party has just been
							// revived.
							deathUnitList_.Clear();
						}
						continueState_ = ContinueState.Resurrect;
					}
					break;

				case ContinueState.Resurrect:
					{
						foreach (CmpBattlePartyUnit unit in partyUnits_)
						{
							if (unit != null && unit.fadeState_ != CmpBattleUnitBase.FadeState.None)
							{
								return;
							}
						}
						continueState_ = ContinueState.None;
						if (continuePartyFInishDelegate_ != null)
						{
							continuePartyFInishDelegate_();
						}
					}
					break;
			}
		}

		/// <summary>
		/// ユニットがパーティエリアに掛かっているか
		/// </summary>
		private bool CheckInPartyAreaUnit(CmpBattleUnitBase _unit)
		{
			// True as soon as any footprint square lies in the party area.
			int[][] area = _unit.GetStayArea();
			SquaresPosition check = new SquaresPosition();
			for (int i = 0; i < area.Length; i++)
			{
				check.SetXY(_unit.currentPos_.x + area[i][0], _unit.currentPos_.y + area[i][1]);
				if (CheckInPartyArea(check))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// パーティエリアに掛からない、一番近い空いたマス
		/// </summary>
		private SquaresPosition GetOutsidePartyArea(CmpBattleUnitBase _unit)
		{
			// Finds the square nearest the unit's current position where the unit can stay and
			// where no footprint square falls in the party area. Ties keep the first square found,
			// row by row. Returns null when no such square exists.
			SquaresPosition result = null;
			int best = int.MaxValue;
			int[][] area = _unit.GetStayArea();
			SquaresPosition pos = new SquaresPosition();
			SquaresPosition check = new SquaresPosition();
			for (int y = 0; y < cmpSquares_.squareHeight_; y++)
			{
				for (int x = 0; x < cmpSquares_.squareWidth_; x++)
				{
					int distance = Mathf.Abs(x - _unit.currentPos_.x) + Mathf.Abs(y - _unit.currentPos_.y);
					if (best <= distance)
					{
						continue;
					}
					pos.SetXY(x, y);
					if (!_unit.CheckStayable(pos))
					{
						continue;
					}
					bool isInside = false;
					for (int i = 0; i < area.Length; i++)
					{
						check.SetXY(x + area[i][0], y + area[i][1]);
						if (CheckInPartyArea(check))
						{
							isInside = true;
							break;
						}
					}
					if (!isInside)
					{
						best = distance;
						result = new SquaresPosition(x, y);
					}
				}
			}
			return result;
		}

		#endregion
	}
}
