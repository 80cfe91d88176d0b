/*
 * Shows the result of a gacha draw or a unit mix. _FirstLoad reads the "Gatsha" intent, loads big
 * and front sprites only for units not yet in the dictionary, and loads the gacha effect with
 * ShowResult as its finish callback. _PlayEffect then runs either the gacha effect alone or the
 * mix unit animation followed by it. The result window opens once, at the end of the effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガチャ・配合の結果画面
/// 演出を再生してから、手に入れたユニットを結果ウィンドウで見せる
/// (ガチャ画面・配合画面が intent "Gatsha" に結果を入れて遷移してくる)
/// </summary>
public class CmpGatshaResultSceneMain : CmpBaseScene
{
	#region 定義

	/// <summary>
	/// ShowResult passes TITLE_GATSHA when isGatsha_ is true and TITLE_MIX otherwise.
	/// </summary>
	public static readonly string TITLE_GATSHA = "ガチャ結果";
	public static readonly string TITLE_MIX = "配合結果";

	#endregion

	#region 公開変数

	/// <summary>
	/// 結果ウィンドウ.
	/// </summary>
	public CmpGetUnitResultWindow resultWindow_;

	/// <summary>
	/// ガチャ(配合)演出.
	/// </summary>
	public Gacha gacha_;

	/// <summary>
	/// 配合のユニット演出.
	/// </summary>
	public CmpUnitMixAnimationEnd mixAnimation_;

	/// <summary>
	/// 手に入れたユニットのアイコン (画像名ごと).
	/// </summary>
	public Dictionary<string, Sprite> unitIconList = new Dictionary<string, Sprite>();

	/// <summary>
	/// 新規ユニットの大きい画像 (画像名ごと).
	/// </summary>
	public Dictionary<string, Sprite> unitBigList = new Dictionary<string, Sprite>();

	/// <summary>
	/// 新規ユニットの立ち絵 (画像名ごと).
	/// </summary>
	public Dictionary<string, Sprite> unitFrontList = new Dictionary<string, Sprite>();

	#endregion

	#region 非公開変数

	private bool isGatsha_ = true;					// ガチャか(falseなら配合)
	private API.PresentData[] presents_ = null;		// 手に入れたユニット
	private int[] openIds_ = null;					// 図鑑に登録済みのユニットID
	private bool isResult_ = false;					// 結果ウィンドウを開いたか

	#endregion

	#region CmpBaseScene

	public override void _Awake()
	{
	}

	public override void _OnDestroy()
	{
		unitIconList.Clear();
		unitBigList.Clear();
		unitFrontList.Clear();
		presents_ = null;
		openIds_ = null;
	}

	public override void _Start()
	{
		StartCoroutine(_FirstLoad());
	}

	public override void _Update()
	{
	}

	#endregion

	#region 読み込み

	private IEnumerator _FirstLoad()
	{
		ShowLoadingDialog();
		// Waits one frame so the loading dialog is on screen before the intent is read and assets
		// start loading.
		yield return 0;

		// ガチャ(配合)画面からの結果
		IntentManager manager = Singleton<IntentManager>.instance;
		IntentManager.Intent intent = manager.getIntent("Gatsha");
		// With no intent registered, an empty one is stored under the same key, so the reads below
		// fall back to their defaults: gacha mode, no presents and no registered IDs.
		if (intent == null) {
			intent = new IntentManager.Intent();
			manager.putIntent("Gatsha", intent);
			intent = manager.getIntent("Gatsha");
		}
		isGatsha_ = intent.getBool("GatshaType", true);
		presents_ = intent.getObject("GatshaPresent") as API.PresentData[];
		openIds_ = intent.getObject("OpenIds") as int[];
		Dictionary<string, Sprite> icons = intent.getObject("GatshaUnitIcon") as Dictionary<string, Sprite>;
		if (icons != null) {
			// The indexer overwrites an entry that has a repeated image name instead of throwing.
			foreach (KeyValuePair<string, Sprite> icon in icons) {
				unitIconList[icon.Key] = icon.Value;
			}
		}
		// An empty array keeps the later loops and the result window from receiving null presents.
		if (presents_ == null) {
			presents_ = new API.PresentData[0];
		}

		// 新規ユニットの画像
		yield return StartCoroutine(_LoadNewUnitSprites());

		// 演出
		if (gacha_) {
			yield return StartCoroutine(gacha_.Load());
			// ShowResult is set as the finish callback only after the effect has loaded, so the
			// result window follows the animation.
			gacha_.finishDelegate_ = ShowResult;
		}

		DismissLoadingDialgog(null);
		Singleton<FadeManager>.instance.SceneFadeOutStart();

		StartCoroutine(_PlayEffect());
	}

	/// <summary>
	/// 図鑑未登録のユニットの大きい画像と立ち絵を読み込む.
	/// </summary>
	private IEnumerator _LoadNewUnitSprites()
	{
		Dictionary<int, MasterUnitData> units = MasterUnitData.Load();
		foreach (API.PresentData present in presents_) {
			// Skips null entries, unit IDs missing from the master table and units already
			// registered in the dictionary, since only new units need the big and front sprites.
			if (present == null || !units.ContainsKey(present.reward_.id_) || IsOpened(present.reward_.id_)) {
				continue;
			}
			string imgName = units[present.reward_.id_].imgName_;
			// Presents of the same unit share one image name, so that image is loaded only once.
			if (unitBigList.ContainsKey(imgName)) {
				continue;
			}

			bool res = false;
			UnitAsset.Load(imgName, delegate(UnitAsset _data) {
				if (_data.isSuccess()) {
					_data.ReadBigSprite();
					_data.ReadFrontSprite();
					_data.CloseBundle();
					unitBigList[imgName] = _data.GetBigSprite();
					unitFrontList[imgName] = _data.GetFrontSprite();
				}
				// Set even when loading fails, so the wait ends and that unit simply gets no big
				// or front sprite.
				res = true;
			});
			while (!res) {
				yield return 0;
			}
		}
	}

	/// <summary>
	/// 図鑑に登録済みのユニットか.
	/// </summary>
	private bool IsOpened(int _unitId)
	{
		if (openIds_ == null) {
			return false;
		}
		foreach (int id in openIds_) {
			if (id == _unitId) {
				return true;
			}
		}
		return false;
	}

	#endregion

	#region 演出

	private IEnumerator _PlayEffect()
	{
		yield return 0;

		// Without the effect object the result window opens right away.
		if (gacha_ == null) {
			ShowResult();
			yield break;
		}

		// Gacha mode, or a mix without a unit animation, goes straight to the gacha effect; the
		// argument is true for a mix.
		if (isGatsha_ || mixAnimation_ == null) {
			gacha_.SetEffectType(!isGatsha_);
			gacha_.GachaAnimeStartColl();
			yield break;
		}

		// 配合 : ユニットの演出の後にガチャ演出 (ユニット演出の終わりで UnitAnimationEnd が呼ばれる)
		mixAnimation_.gachaObject_ = gacha_;
		mixAnimation_.StartAnimation();

		// アニメーション1回分を待って、まだなら演出を進める
		Animator animator = mixAnimation_.animator_;
		// Example: if the animator state starts at normalized time 0.2, UnitAnimationEnd is called
		// once it reaches 1.2, unless the gacha effect is already playing; with no animator it is
		// called on the first pass.
		float startTime = (animator != null) ? animator.GetCurrentAnimatorStateInfo(0).normalizedTime : 0f;
		yield return 0;
		while (!gacha_.IsPlay()) {
			if (animator == null || animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= startTime + 1f) {
				mixAnimation_.UnitAnimationEnd();
				break;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// 結果ウィンドウを開く.
	/// </summary>
	private void ShowResult()
	{
		// This guard makes the window open once, although it is reached both from the effect's
		// finish callback and from the path without an effect.
		if (isResult_ || resultWindow_ == null) {
			return;
		}
		isResult_ = true;

		resultWindow_.cmpMain_ = this;
		resultWindow_.SetData(isGatsha_ ? TITLE_GATSHA : TITLE_MIX, "GatshaResultScene", isGatsha_, presents_, openIds_);
	}

	#endregion
}
