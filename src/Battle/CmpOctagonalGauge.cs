/*
 * Shows a gauge built from eight sprite segments, one per eighth of the 0..1 scale. On each
 * flagged Update the scale is split into a visible segment count and a fractional remainder.
 * SetInnerCutOff enables the segments below that count, fades the last one by the remainder and
 * disables the rest. index_ remembers the last count, so when only the fraction changes, just one
 * segment's alpha is touched.
 */
using UnityEngine;

namespace Battle {
public class CmpOctagonalGauge : CmpGauge {
	public SpriteRenderer[] gaugeList_;
	public SpriteRenderer iconRenderer_;
	public Color color_;

	private float value_;	// 分割単位の格納
	/// <summary>
	/// Segment count applied by the last full pass of SetInnerCutOff, or -1 before any pass.
	/// </summary>
	private float counter_;

	private int	  index_;	// 最後のゲージを保存しておくよ

	// 8等分の単位
	private static readonly float Divide = 0.125f;

	#region Monobehavior Function
	protected override void _OnDestroy() {
		if(gaugeList_ != null) {
			for(int i=0; i<gaugeList_.Length; ++i)gaugeList_[i] = null;
			gaugeList_ = null;
		}
		iconRenderer_ = null;
	}

	private void Awake() {
	}

	// Use this for initialization
	private void Start() {
		// -1 never matches a real count, so the first call takes the full pass and disables every
		// segment.
		index_ = -1;
		SetInnerCutOff(0, 0.0f);
	}
	
	// Update is called once per frame
	private void Update() {
		if (updateFlag_) {
			nowBarScaleX_ = createBarScale();

			// Example: scale 0.3 gives 0.3/0.125 = 2.4, which rounds up to 3 segments. value_ =
			// (0.375 - 0.3)/0.125 = 0.6, so the third segment gets alpha 0.4.
			int num = Mathf.CeilToInt(nowBarScaleX_ / CmpOctagonalGauge.Divide);
			value_ = (num * CmpOctagonalGauge.Divide - nowBarScaleX_) / CmpOctagonalGauge.Divide;

			SetInnerCutOff(num, value_);

			// アップデートデリゲートの確認
			if(updateDelegate_ != null)updateDelegate_();
		}

		// アップデートフラグを戻す
		updateFlag_ = false;
	}
	#endregion	// Monobehavior Function

	#region Builiding Function
	// 初期化処理
	public override void initSetting(float _maxPoint) {
		maxPoint_		= _maxPoint;

		barScaleMax_	= 1.0f;

		if(settingDelegate_ != null)settingDelegate_();

		updateFlag_		= true;
	}

	// ゲージ数を指定して内部のゲージを調整する
	// @param _num  :ゲージ画像を見せる枚数
	// @param _value:透過指定する値
	private void SetInnerCutOff(int _num, float _value) {
		// A count above the number of segments is ignored and leaves the display unchanged.
		if(gaugeList_.Length < _num)return;

		// Same count as last time, so only the partial segment's alpha changes. A count of 0 has
		// no segment to adjust.
		if(index_ == _num) {
			if(0 < index_) {
				Color color = gaugeList_[index_ - 1].color;
				color.a = 1.0f - _value;
				gaugeList_[index_ - 1].color = color;
			}
			return;
		}

		// 全ての枚数を見て透過状態を調整する
		for(int i=0; i<gaugeList_.Length; ++i) {
			if(i < _num) {
				gaugeList_[i].enabled = true;

				Color color = gaugeList_[i].color;
				if(i == _num - 1)	color.a = 1.0f - _value;
				else				color.a = 1.0f;
				if(1.0f < color.a)	color.a = 1.0f;
				gaugeList_[i].color = color;

			} else {
				gaugeList_[i].enabled = false;
			}
		}

		index_ = _num;
	}

	// ゲージを即時表示
	protected override void ImmediateUpdate() {
		// Runs the normal Update, so it draws only if updateFlag_ is set.
		Update();
	}
	#endregion	// Building Function

	#region Setter Function
	/// <summary>
	/// アイコンのスプライトを登録する
	/// </summary>
	/// <param name="_sprite"></param>
	//--------------------------------------------------------------------------------------
	public void SetIconSprite(Sprite _sprite) {
		if (iconRenderer_) iconRenderer_.sprite = _sprite;
	}


	/// <summary>
	/// Sets every segment to the same alpha, which replaces any partial fade on the last segment
	/// until SetInnerCutOff does a full pass.
	/// </summary>
	public override void SetAlpha(float _alpha) {
		base.SetAlpha(_alpha);

		// アイコン制御
		Color color;
		if (iconRenderer_) {
			color = iconRenderer_.color;
			color.a = _alpha;
			iconRenderer_.color = color;
		}

		// バー制御
		if (gaugeList_ != null) {
			for (int i = 0; i < gaugeList_.Length; ++i) {
				if (gaugeList_[i]) {
					color = gaugeList_[i].color;
					color.a = _alpha;
					gaugeList_[i].color = color;
				}
			}
		}
	}
	#endregion	// Setter Function

	#region Getter Function
	#endregion	// Getter Function
}
}
