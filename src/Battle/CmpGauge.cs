/*
 * Draws a bar gauge from three sprites and keeps the bar's horizontal scale in step with a current
 * value relative to a maximum. initSetting must run first. It caches the bar object, stores the
 * maximum, resets the value to full and raises the setting callback. setPoint and its variants
 * only record a new ratio and raise a dirty flag. The next Update, or an immediate call through
 * ImmediateUpdate, turns that ratio into an X scale on the bar and then raises the update
 * callback. Subclasses hook destruction through _OnDestroy and can replace initialization,
 * immediate updates and alpha handling.
 */
using UnityEngine;

namespace Battle
{
	// ================================================>
	/**
	* @brief    ゲージComponent.
	* @date     2014.6.30
	*/
	// ================================================<
	public class CmpGauge : MonoBehaviour
	{
        //-----------------------------.
        // ゲージ管理用デリゲート定義.
        //-----------------------------.
        public delegate void OnGaugeSettig();
        /// <summary>
        /// OnGaugeSettig is raised from initSetting after maxPoint_ is stored. OnGaugeUpdate is
        /// raised after the bar scale is applied, when point_ already holds the new value.
        /// </summary>
        public delegate void OnGaugeUpdate();

		//-----------------------------.
		//　公開メンバ変数宣言.
		//-----------------------------.
		public GaugeType gaugeType;

        //-----------------------------.
		//　フレーム　バー　背景
		//-----------------------------.
        public SpriteRenderer frame;	// フレーム
        public SpriteRenderer bar;		// バー
        public SpriteRenderer background;	// 背景

        public float maxPoint_{get;protected set;}
        public float point_{get;protected set;}

        /// <summary>
        /// Bar X scale at a ratio of 1. initSetting sets it to 4 here, so the bar spans X scale 0
        /// to 4.
        /// </summary>
        public float barScaleMax_{get;protected set;}	// バー倍率

        protected GameObject frameObject;	// フレームオブジェクト
        protected GameObject barObject;		// バーオブジェクト

        /// <summary>
        /// point_ divided by maxPoint_, clamped below at 0 but not above.
        /// </summary>
        protected float magnification_;		// 倍率
        protected float nowBarScaleX_;		// バーのX軸スケール

        /// <summary>
        /// Set whenever the ratio changes. Update consumes it and clears it at the end of every
        /// frame.
        /// </summary>
        protected bool updateFlag_;			// アップデート処理用フラグ

        /// <summary>
        /// Each field holds a single listener, so assigning to it replaces any earlier one.
        /// </summary>
        public CmpGauge.OnGaugeSettig settingDelegate_;
        public CmpGauge.OnGaugeUpdate updateDelegate_;

		// ================================================>
		/**
		* @brief   破棄時処理.
		*/
		// ================================================<
		private void OnDestroy()
		{
			frame      = null;
			bar        = null;
			background = null;

			frameObject = null;
			barObject   = null;

			settingDelegate_ = null;
			updateDelegate_  = null;

			// Runs after the shared references are nulled, so an override that reads frame, bar or
			// the delegates sees null.
			_OnDestroy();
		}
		protected virtual void _OnDestroy(){}

		// ================================================>
		/**
		* @brief   初期化前処理.
		*/
		// ================================================<
		void Awake()
		{
			// Background, bar and frame get orders 0, 1 and 2 on one sorting layer, so the frame
			// draws over the bar and the bar over the background. Missing renderers are skipped.
			string sortingLayer = "SpriteUI";

			if (background) {
				background.sortingLayerName = sortingLayer;
				background.sortingOrder     = 0;
			}

			if (bar) {
				bar.sortingLayerName = sortingLayer;
				bar.sortingOrder     = 1;
			}

			if (frame) {
				frame.sortingLayerName = sortingLayer;
				frame.sortingOrder     = 2;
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
                // Example: 30 of 120 points gives a ratio of 0.25, so the X scale is 0.25 * 4 =
                // 1.0. Y keeps its current value and Z is forced to 1.
                nowBarScaleX_ = createBarScale();
                // バーのオブジェクトが設定されていたら.
                if (barObject) {
                    // スケールを操作.
                    Vector3 scale = barObject.transform.localScale;
                    scale.x = nowBarScaleX_;
                    scale.z = 1.0f;
                    barObject.transform.localScale = scale;
                }

                // 更新処理デリゲートが登録されていた時.
                if (updateDelegate_ != null) {
                    // Called after the scale is applied, so listeners read the new point_.
                    updateDelegate_();
                }
            }

            // フラグを下す.
            updateFlag_ = false;
		}

        // ================================================>
        /**
        * @brief   ゲージの設定.
        */
        // ================================================<
        public virtual void initSetting(float _maxPoint)
        {
            // frame and bar must be assigned before this call. Their GameObjects are cached here
            // for Update.
            frameObject = frame.gameObject;
            barObject   = bar.gameObject;

            // 最大値を設定する.
            maxPoint_ = _maxPoint;
            // The gauge starts full: point_ equals the maximum and the ratio is 1.
            point_    = maxPoint_;
            magnification_ = 1.0f;

            // Full-width X scale for the bar. createBarScale multiplies the ratio by this value.
            barScaleMax_ = 4.0f;

            // 設定時処理デリゲートが登録されていた時.
            if (settingDelegate_ != null) { settingDelegate_(); }

            // 更新処理フラグを立てる.
            updateFlag_ = true;
        }

        // ================================================>
        /**
        * @brief   ゲージの値を変更できるようにする.
        * @param[in] _point 現在値 
        */
        // ================================================<
        public void setPoint(float _point)
        {
            // An unchanged value leaves the flag as it is. This divides by maxPoint_, so
            // initSetting must come first. Example: 150 of 120 gives a ratio of 1.25 and an X
            // scale of 5, while -10 clamps to 0.
            if (point_ != _point) {
                point_ = _point;
                magnification_ = point_ / maxPoint_;

                // 0以下にならないように修正.
                if (magnification_ < 0.0f) { magnification_ = 0.0f; }

                // 更新処理フラグを立てる.
                updateFlag_ = true;
            }
        }

        // ================================================>
		/**
		* @brief   ゲージの値を変更できるようにする.
		* @param[in] _point 現在値 
		*/
		// ================================================<
		public void setImmediatePoint(float _point)
		{
			if (point_ != _point) {
				point_ = _point;
				magnification_ = point_ / maxPoint_;

				// 0以下にならないように修正.
				if (magnification_ < 0.0f) { magnification_ = 0.0f; }

				// 更新処理フラグを立てる.
				updateFlag_ = true;
			}

			// Runs Update now, so the scale is applied in this frame instead of the next. When the
			// value was unchanged and no flag is pending, Update only clears the flag.
			ImmediateUpdate();
		}


		// ================================================>
		/**
		* @brief   ゲージを最大値に設定する.
		*/
		// ================================================<
		public void SetMaxPoint()
		{
			// Equals 1 for any nonzero maximum. Unlike setPoint, this always flags and applies at
			// once, even when the gauge is already full.
			magnification_ = maxPoint_ / maxPoint_;
			point_ = maxPoint_;

			// 更新処理フラグを立てる.
			updateFlag_ = true;

			ImmediateUpdate();
		}

        // ================================================>
        /**
         * @brief   バーのスケールを生成する.
         * @return  生成したスケール量 
         */
        // ================================================<
        protected float createBarScale()
        {
            // The ratio times the full-width scale. Subclasses change the result by setting
            // barScaleMax_.
            return magnification_ * barScaleMax_;
        }

        // ================================================>
        /**
        * @brief   即時に値を更新する.
        */
        // ================================================<
        protected virtual void ImmediateUpdate()
        {
            // Calls this class's private Update. A subclass with its own Update must override this
            // method for immediate updates to use it.
            this.Update();
        }

        // ================================================>
        /**
        * @brief   透明度を設定する.
        * @param[in] _alpha 透明度.
        */
        // ================================================<
        public virtual void SetAlpha(float _alpha)
        {
            // Only alpha changes; each renderer keeps its RGB. Missing renderers are skipped.
            if (frame) {
                Color col = frame.color;
                col.a = _alpha;
                frame.color = col;
            }

            if (bar) {
                Color col = bar.color;
                col.a = _alpha;
                bar.color = col;
            }

            if (background) {
                Color col = background.color;
                col.a = _alpha;
                background.color = col;
            }
        }
	}
}
