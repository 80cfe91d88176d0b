/*
 * Runs the gacha or mix presentation. Load is a coroutine that waits for GachaEffectAsset to be
 * delivered, reads its sprites and water animation, and closes the bundle. It then puts the
 * sprites on each configured target and the controller on the water animator. SetEffectType shows
 * one of two effect objects. GachaAnimeStartColl starts playback, plays a sound and calls
 * finishDelegate_ after EffectTime seconds.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ガチャ(配合)の演出
/// 演出用の画像をアセットから設定し、演出を再生して終わったら通知する
/// </summary>
public class Gacha : MonoBehaviour
{
	#region 定義

	/// <summary>
	/// 演出終了.
	/// </summary>
	public delegate void OnFinish();

	/// <summary>
	/// 演出時間(秒).
	/// </summary>
	public static readonly float EffectTime = 3.0f;

	#endregion

	#region 公開変数

	/// <summary>
	/// 演出のAnimator.
	/// </summary>
	public Animator animator_;

	/// <summary>
	/// 水面のAnimator.
	/// </summary>
	public Animator waterAnimator_;

	/// <summary>
	/// 演出に使う画像の設定先.
	/// </summary>
	public SetAssets[] setAssets_;

	/// <summary>
	/// ガチャの演出.
	/// </summary>
	public GameObject objGachaEffect_;

	/// <summary>
	/// 配合の演出.
	/// </summary>
	public GameObject objMixEffect_;

	/// <summary>
	/// 演出終了時.
	/// </summary>
	public OnFinish finishDelegate_;

	#endregion

	#region 非公開変数

	private bool isMix_;		// 配合の演出か
	/// <summary>
	/// Set on the first start and never cleared here, so later start calls on the same object are
	/// ignored.
	/// </summary>
	private bool isPlay_;		// 再生中(再生済み)か

	#endregion

	#region 初期化

	private void OnDestroy()
	{
		finishDelegate_ = null;
		setAssets_ = null;
	}

	#endregion

	#region 公開処理

	/// <summary>
	/// 演出用アセットの読み込み.
	/// </summary>
	public IEnumerator Load()
	{
		bool res = false;
		GachaEffectAsset asset = null;
		GachaEffectAsset.Load(delegate(GachaEffectAsset _data) {
			asset = _data;
			res = true;
		});
		// Polls once per frame until the load callback fires; if it never fires, this coroutine
		// never ends.
		while (!res) {
			yield return 0;
		}

		yield return StartCoroutine(asset.ReadSprites());
		yield return StartCoroutine(asset.ReadWaterAnim());
		// Both reads finish before the bundle is closed; the sprite and controller lookups below
		// run after closing.
		asset.CloseBundle();

		if (setAssets_ != null) {
			foreach (SetAssets set in setAssets_) {
				if (set != null && set.SettingObj != null) {
					set.SettingObj.sprite = asset.GetSprite(set.SetSprite);
				}
			}
		}
		// Unity treats a missing or destroyed animator as false, so the controller is simply not
		// set.
		if (waterAnimator_) {
			waterAnimator_.runtimeAnimatorController = asset.GetWaterAnim();
		}
	}

	/// <summary>
	/// 演出の切替.
	/// </summary>
	/// <param name="_isMix">配合の演出か</param>
	public void SetEffectType(bool _isMix)
	{
		isMix_ = _isMix;
		// Exactly one of the two effect objects is left active; a missing object is skipped.
		if (objGachaEffect_) {
			objGachaEffect_.SetActive(!isMix_);
		}
		if (objMixEffect_) {
			objMixEffect_.SetActive(isMix_);
		}
	}

	/// <summary>
	/// 演出開始.
	/// </summary>
	public void GachaAnimeStartColl()
	{
		if (isPlay_) {
			return;
		}
		isPlay_ = true;
		StartCoroutine(_PlayEffect());
	}

	/// <summary>
	/// 再生中(再生済み)か.
	/// </summary>
	public bool IsPlay()
	{
		return isPlay_;
	}

	#endregion

	#region 内部処理

	private IEnumerator _PlayEffect()
	{
		if (animator_) {
			animator_.SetBool("isPlay", true);
		}
		Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.GATSHA_EXE), 1f);

		// The finish call waits a fixed 3 seconds, whatever the animation length. If the object is
		// destroyed first, the coroutine stops and OnDestroy has already cleared the delegate.
		yield return new WaitForSeconds(EffectTime);

		if (finishDelegate_ != null) {
			finishDelegate_();
		}
	}

	#endregion
}
