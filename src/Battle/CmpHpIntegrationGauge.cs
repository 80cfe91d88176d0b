/*
 * Extends the bar gauge with a second chase bar that trails the main bar when the value falls. The
 * main bar's X scale is the ratio times the bar scale captured in initSetting. When a dirty value
 * is applied, the chase bar starts from the old ratio and shrinks toward the new one over half a
 * second; when the value rises, it snaps at once. Immediate updates go through this class's
 * Update, so the chase state stays in step.
 */
using UnityEngine;

namespace Battle
{
	// ================================================>
	/**
	* @brief    HP統合ゲージComponent.
	* @date     2014.7.17
	*/
	// ================================================<
	public class CmpHpIntegrationGauge : CmpGauge
	{
		//-----------------------------.
		//　公開メンバ変数宣言.
		//-----------------------------.
        public SpriteRenderer chaseBar;	// 追跡用バー.

        /// <summary>
        /// True while the chase bar still has distance to cover.
        /// </summary>
        protected bool isChase_;	// 追跡時フラグ.

        /// <summary>
        /// Chase speed in ratio units per second. It is signed and negative when shrinking.
        /// </summary>
        protected float cCounter_;	// 追跡用カウンタ.
        protected float cScaleX_;	// 追跡用横方向スケール.

        /// <summary>
        /// The bar's localScale when initSetting ran, treated as the full-width scale.
        /// </summary>
        private Vector3 maxScale_;

		// ================================================>
		/**
		* @brief   破棄時Component呼び出し処理.
		*/
		// ================================================<
		protected override void _OnDestroy()
		{
		}

		// ================================================>
		/**
		* @brief   初期化前処理.
		*/
		// ================================================<
		void Awake()
		{
            // Throws at once when no bar is assigned, since initSetting and Update both use it.
            if (!bar) {
                throw new UnityException("CmpHpIntegrationGauge#Awake Error! Not Found Object. [Bar]");
            }
		}

		// ================================================>
		/**
		* @brief   初期化処理.
		*/
		// ================================================<
		void Start()
		{
		}

		// ================================================>
		/**
		* @brief   毎フレーム毎更新処理.
		*/
		// ================================================<
		void Update()
		{
            if (updateFlag_) {
                // The previous ratio becomes the chase start point before the new one is computed.
                cScaleX_ = nowBarScaleX_;

                nowBarScaleX_ = createBarScale();
                // バーのオブジェクトが設定されていたら.
                if (barObject) {
                    // スケールを操作.
                    Vector3 scale = barObject.transform.localScale;
                    // barScaleMax_ is 1 here, so the ratio scales the captured full width
                    // directly: a ratio of 0.6 with a full width of 2 gives X 1.2.
                    scale.x = maxScale_.x * nowBarScaleX_;
                    scale.y = barObject.transform.localScale.y;
                    scale.z = 1.0f;
                    barObject.transform.localScale = scale;
                }

                // 更新処理デリゲートが登録されていた時.
                if (updateDelegate_ != null) {
                    updateDelegate_();
                }

                // The distance is divided by 0.5 so the chase finishes in half a second. Going
                // from 1.0 to 0.6 gives a speed of -0.8 per second, and 0.8 after 0.25 s.
                cCounter_ = (nowBarScaleX_ - cScaleX_) / 0.5f;
                isChase_  = true;
            }

            // フラグを下す.
            updateFlag_ = false;

            if (isChase_) {
                // Advances by Time.deltaTime, so the chase follows the time scale.
                cScaleX_ += Time.deltaTime * cCounter_;
                // 加算の場合は即完了.
                if (0.0f < cCounter_) {
                    // A positive speed means the value rose, so the chase bar jumps to the main
                    // bar in the same frame.
                    cScaleX_ = nowBarScaleX_;
                    isChase_ = false;
                }
                // 減算の場合.
                else if (cScaleX_ <= nowBarScaleX_) {	// 完了.
                    // Stops exactly at the target so an overshoot from a long frame is not shown.
                    cScaleX_ = nowBarScaleX_;
                    isChase_ = false;
                }

                if (chaseBar) {
                    Vector3 scale = chaseBar.transform.localScale;
                    scale.x = maxScale_.x * cScaleX_;
                    chaseBar.transform.localScale = scale;
                }
            }
        }

        // ================================================>
        /**
        * @brief   ゲージの設定.
        */
        // ================================================<
        public override void initSetting(float _maxPoint)
        {
            // Calling this while the bar is already shrunk makes that shrunk width the new full
            // width.
            barObject = bar.gameObject;

            maxScale_ = CommonUtility.Vector3Copy(barObject.transform.localScale);

            // 最大値を設定する.
            maxPoint_  = _maxPoint;
            point_     = maxPoint_;
            magnification_ = 1.0f;

            // Set to 1 instead of the base 4, because the full width comes from maxScale_.
            barScaleMax_ = 1.0f;

            // 設定時処理デリゲートが登録されていた時.
            if (settingDelegate_ != null) { settingDelegate_(); }

            // 更新処理フラグを立てる.
            updateFlag_ = true;

            // 追跡処理初期化.
            isChase_ = false;
            // The next Update replaces cScaleX_ with the previous nowBarScaleX_. When that is
            // below the new full ratio, the chase bar snaps to full.
            cCounter_ = 0.0f;
            cScaleX_ = 0.0f;
        }


		// ================================================>
		/**
		* @brief   即時に値を更新する.
		*/
		// ================================================<
		protected override void ImmediateUpdate()
		{
			// Needed because the base ImmediateUpdate calls CmpGauge's private Update, which lacks
			// the chase step and the maxScale_ factor.
			this.Update();
		}

        // ================================================>
        /**
        * @brief   透明度を設定する.
        * @param[in] _alpha 透明度.
        */
        // ================================================<
        public override void SetAlpha(float _alpha)
        {
            // The base covers frame, bar and background; the chase bar gets the same alpha here.
            base.SetAlpha(_alpha);

            if (chaseBar) {
                Color col = chaseBar.color;
                col.a = _alpha;
                chaseBar.color = col;
            }
        }
	}
}
