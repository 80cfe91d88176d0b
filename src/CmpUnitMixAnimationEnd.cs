using UnityEngine;

public class CmpUnitMixAnimationEnd : MonoBehaviour
{
	// ユニット選択時にアニメーションを開始するためのアニメーター
	public Animator animator_;

	// ユニット選択画面の情報を流用するためにインスタンスを持つ
	public Gacha gachaObject_;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// アニメーションを始める処理
	/// </summary>
	public void StartAnimation()
	{
		// "isPlay" must match the parameter name in the animator controller.
		animator_.SetBool("isPlay", true);
	}
	
	/// <summary>
	/// ユニットのアニメーションが終了した時にエフェクト演出の切替と開始の指示
	/// </summary>
	public void UnitAnimationEnd()
	{
		// The effect type is switched before the gacha animation starts, so the animation begins
		// with the new effect.
		gachaObject_.SetEffectType(true);
		gachaObject_.GachaAnimeStartColl();
	}
}
