/*
 * Shows an MP gauge as a filled bar and two three-digit sprite readouts, one for the current value
 * and one for the maximum. initSetting must run first: it caches the frame and bar objects, stores
 * the maximum, draws the maximum digits once, resets the cached current value, calls
 * settingDelegate_ and raises updateFlag_. Update does work only in frames where updateFlag_ is
 * set. It sets the bar fill from createBarScale clamped to 0..1, redraws the current digits, calls
 * updateDelegate_ and then clears the flag. The current digits are redrawn only when the floored
 * point value differs from the last one drawn.
 */
namespace Battle {
	using UnityEngine;

	/// <summary>
	/// MPゲージ表示用コンポーネント
	/// </summary>
	public class CmpMpGauge : CmpGauge {
		public UISprite uisFrame_;
		public UISprite uisBar_;

		public UISprite numC001_;
		public UISprite numC010_;
		public UISprite numC100_;
		public UISprite numM001_;
		public UISprite numM010_;
		public UISprite numM100_;

		/// <summary>
		/// Floored point value last drawn into the current-value digits, kept so unchanged values
		/// are not redrawn.
		/// </summary>
		private int	                currentNumSprite_;

		/// <summary>
		/// Indexed by a single digit 0..9 to pick the sprite name for the current-value readout.
		/// </summary>
		private static readonly string[] TableCurrentNum = new string[] {
			"mpsuuzi1_0",
			"mpsuuzi1_1",
			"mpsuuzi1_2",
			"mpsuuzi1_3",
			"mpsuuzi1_4",
			"mpsuuzi1_5",
			"mpsuuzi1_6",
			"mpsuuzi1_7",
			"mpsuuzi1_8",
			"mpsuuzi1_9",
		};

		/// <summary>
		/// Same digit-indexed lookup as TableCurrentNum, used for the maximum-value readout.
		/// </summary>
		private static readonly string[] TableMaxNum= new string[] {
			"mpsuuzi2_0",
			"mpsuuzi2_1",
			"mpsuuzi2_2",
			"mpsuuzi2_3",
			"mpsuuzi2_4",
			"mpsuuzi2_5",
			"mpsuuzi2_6",
			"mpsuuzi2_7",
			"mpsuuzi2_8",
			"mpsuuzi2_9",
		};

		// ゲーム終了時
		private void OnDestroy() {
			uisFrame_		= null;
			uisBar_			= null;
			frameObject		= null;
			barObject		= null;
			numC001_		= null;
			numC010_		= null;
			numC100_		= null;
			numM001_		= null;
			numM010_		= null;
			numC100_		= null;
		}

		private void Awake() {
		}

		// Use this for initialization
		private void Start() {
		}
	
		// Update is called once per frame
		private void Update() {
		if (updateFlag_) {
			nowBarScaleX_ = createBarScale();
			// fillAmount is a 0..1 ratio, so out-of-range scales are clamped here before use.
			if(nowBarScaleX_ < 0.0f) nowBarScaleX_ = 0.0f;
			else if(1.0f < nowBarScaleX_) nowBarScaleX_ = 1.0f;

			// ゲージのスケールを変更する
			if(barObject != null && uisBar_) {
				// The bar is updated only when both the cached barObject and the sprite exist, so
				// this is skipped before initSetting.
				uisBar_.fillAmount = nowBarScaleX_;
			}

			SetCurrentNumSprite(point_);

			// アップデートデリゲートの確認
			if(updateDelegate_ != null)updateDelegate_();
		}

		// アップデートフラグを戻す
		updateFlag_ = false;
		}

		// 初期化処理
		public override void initSetting(float _maxPoint) {
			frameObject	= uisFrame_.gameObject;
			barObject	= uisBar_.gameObject;

			maxPoint_		= _maxPoint;

			barScaleMax_	= 1.0f;

			SetMaxNumSprite(maxPoint_);
			// With the cache at 0, a first point value that floors to 0 hits the early return in
			// SetCurrentNumSprite and leaves the digits as they are.
			currentNumSprite_ = 0;

			if(settingDelegate_ != null)settingDelegate_();

			updateFlag_		= true;
		}

		/// <summary>
		/// 最大値のスプライトを表示するようにする
		/// </summary>
		/// <param name="_max"></param>
		//--------------------------------------------------------------------------------------
		private void SetMaxNumSprite(float _max) {
			// Example: 123.7 floors to 123, giving ones 3, tens 2 and hundreds 1, all shown. For
			// 7, the remainder drops to 0 after the ones digit, so the tens and hundreds sprites
			// are hidden. Values above 999 show only their lowest three digits.
			int max = Mathf.FloorToInt(_max);
			int num = 0;
			num = max % 10;
			SetNumSprite(ref numM001_, num);
			max /= 10;

			num = max % 10;
			SetNumSprite(ref numM010_, num);
			// A higher digit is hidden once the remaining value is zero, so there are no leading
			// zeros.
			if (max == 0) numM010_.enabled = false;
			else		  numM010_.enabled = true;
			max /= 10;

			num = max % 10;
			SetNumSprite(ref numM100_, num);
			if (max == 0) numM100_.enabled = false;
			else		  numM100_.enabled = true;
		}

		/// <summary>
		/// 現在値のスプライトを表示するようにする
		/// </summary>
		/// <param name="_point"></param>
		//--------------------------------------------------------------------------------------
		private void SetCurrentNumSprite(float _point) {
			int point = Mathf.FloorToInt(_point);

			// Floored value unchanged since the last draw, so there is nothing to update.
			if (currentNumSprite_ == point) return;
			currentNumSprite_ = point;

			int num = 0;
			num = point % 10;
			// false selects the current-value table instead of the default maximum table.
			SetNumSprite(ref numC001_, num, false);
			point /= 10;

			num = point % 10;
			SetNumSprite(ref numC010_, num, false);
			if (point == 0) numC010_.enabled = false;
			else			numC010_.enabled = true;
			point /= 10;

			num = point % 10;
			SetNumSprite(ref numC100_, num, false);
			if (point == 0) numC100_.enabled = false;
			else			numC100_.enabled = true;
		}

		/// <summary>
		/// 数字のスプライトを新たに指定して該当のスプライト名を設定する
		/// </summary>
		/// <param name="_uiSprite"></param>
		/// <param name="_num"></param>
		/// <param name="_isMax"></param>
		//--------------------------------------------------------------------------------------
		private void SetNumSprite(ref UISprite _uiSprite, int _num, bool _isMax = true) {
			// _num must be 0..9 because it indexes the ten-entry tables directly. The ref
			// parameter is only read, and the sprite's name is set.
			string spriteName = string.Empty;
			if (_isMax) {
				spriteName = TableMaxNum[_num];
			} else {
				spriteName = TableCurrentNum[_num];
			}

			if (spriteName != null) _uiSprite.spriteName = spriteName;
		}
	}
}
