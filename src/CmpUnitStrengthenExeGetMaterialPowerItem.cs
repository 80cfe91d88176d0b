/*
 * An experience gauge for one material power type. The blue bar shows the current amount and the
 * red bar the amount after adding materials. SetData stores the current and maximum values and
 * draws the blue bar, and Renewal widens the red bar for a planned gain. StartProduction then
 * animates the blue bar in Update until it meets the red one, and returns how long that takes.
 */
using UnityEngine;

/// <summary>
/// 獲得レベルの情報を操作するスクリプト.
/// </summary>
public class CmpUnitStrengthenExeGetMaterialPowerItem : MonoBehaviour
{
	#region serialize
	/// <summary>ゲージの赤いゲージ.</summary>
	public UISprite spriteBarRed_;
	/// <summary>ゲージの青いゲージ.</summary>
	public UISprite spriteBarBlue_;
	/// <summary>数値のラベル</summary>
	public UILabel labelNumMaterial_;
	/// <summary>経験値の最大値ラベル.</summary>
	public UILabel labelNumMax_;
	/// <summary>素材経験値の名前ラベル.</summary>
	public UILabel labelName_;
	#endregion serialize
	#region image_code
	/// <summary>現在の経験値.</summary>
	private int myPower_;
	/// <summary>経験値のマックス値.</summary>
	private int numMax_;
	/// <summary>どの種類が識別するためのID.</summary>
	private int powerId_;
	/// <summary>演出中フラグ.</summary>
	private bool productionFlag_=false;
	/// <summary>アクション演出の開始時間.</summary>
	private float actionStartTime_;
	/// <summary>秒数.</summary>
	private float second_;

	/// <summary>ゲージの幅(バーの底面のゲージの幅.赤いバー等のアンカーは左上に設定する必要がある.).</summary>
	private float barWidth_ = 420;

	#endregion image_code

	#region constant

	/// <summary>プレハブのパス.</summary>
	public static readonly string PrefabPath = "Prefabs/UnitCustom/GetMaterialPowerItem";
	#endregion constant

	/// <summary>デストロイ時.</summary>
	private void OnDestroy()
	{
		spriteBarRed_ = null;
		spriteBarBlue_ = null;
		labelNumMaterial_ = null;
		labelNumMax_ = null;
		labelName_ = null;
	}

	/// <summary>開始時.</summary>
	void Start ()
	{
	
	}
	
	/// <summary>
	/// 演出時のアプデ.
	/// 更新部分.
	/// </summary>
	void Update()
	{
		if(productionFlag_)
		{
			// 青いゲージ.
			int _blueWidth = (int)Mathf.Lerp(((int)(myPower_ * barWidth_)) / numMax_, spriteBarRed_.width ,actionStartTime_ / second_);
			spriteBarBlue_.SetDimensions(_blueWidth,50);
			actionStartTime_ += Time.deltaTime;
			
			// At the end, the blue bar snaps to the red width so rounding leaves no gap.
			if(actionStartTime_ >= second_)
			{
				// 埋める.
				spriteBarBlue_.SetDimensions(spriteBarRed_.width,50);
				productionFlag_ = false;
			}
		}
	}
	
	/// <summary>
	/// データ設定.
	/// </summary>
	/// <param name="_myPower">自分の経験値量.</param>
	/// <param name="_maxPower">最大の経験値.</param>
	/// <param name="_powerName">名前.</param>
	public void SetData(int _myPower,int _maxPower,string _powerName)
	{
		productionFlag_ = false;

		// 名前.
		labelName_.text = _powerName;
		// 最大の経験値数値.
		labelNumMax_.text = (_myPower >= _maxPower)?"-":"" + _maxPower;
		numMax_ = _maxPower;
		myPower_ = _myPower;
		// 経験値量.
		labelNumMaterial_.text = _myPower.ToString();
		// 赤いゲージを0に.
		spriteBarRed_.SetDimensions(1 ,50);
		// 青いゲージの幅.
		int _redWidth = ((int)(myPower_ * barWidth_)) / _maxPower;
		// The blue width is proportional to a 420 frame: 150 of 600 gives 150 * 420 / 600 = 105,
		// capped at the frame width.
		if(_redWidth >= barWidth_)
			_redWidth = (int)barWidth_;
		// 青いゲージ.
		spriteBarBlue_.SetDimensions(_redWidth,50);
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	/// <param name="_plusPower">追加する経験値量.</param>
	public void Renewal(int _plusPower)
	{
		// The preview adds _plusPower without changing myPower_, so each call measures from the
		// amount set by SetData.
		int _tmpPower = myPower_ + _plusPower;
		// 赤いゲージの幅.
		int _redWidth = ((int)(_tmpPower * barWidth_)) / numMax_;
		// Reaching the maximum fills the red bar completely.
		if(_tmpPower >= numMax_)
			_redWidth = (int)barWidth_;
		// 最大の経験値数値.
		labelNumMax_.text = (_tmpPower >= numMax_)?"-":"" + numMax_;
		// 経験値量.
		labelNumMaterial_.text = _tmpPower.ToString();
		spriteBarRed_.SetDimensions(_redWidth,50);
	}
	
	/// <summary>
	/// 演出開始.
	/// </summary>
	public float StartProduction()
	{
		// The duration is three seconds per full bar width: red 315 and blue 105 give (315 - 105)
		// * 3 / 420 = 1.5 seconds, which is returned to the caller.
		actionStartTime_ = 0f;
		// この表示枠で使われる秒数.
		second_ = (spriteBarRed_.width - spriteBarBlue_.width) * 3 / barWidth_;
		productionFlag_=true;
		return second_;
	}
}
