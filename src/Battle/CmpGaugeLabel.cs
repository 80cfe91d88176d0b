/*
 * Shows a gauge's current and maximum values as whole numbers in two labels. In Awake it installs
 * itself as the watched gauge's setting and update callbacks. After that, the gauge's initSetting
 * refreshes the maximum label and each applied value refreshes the current label. initSetting and
 * SetPoint can also be called directly.
 */
using UnityEngine;

namespace Battle
{
    // ================================================>
    /**
    * @brief    ゲージラベルComponent.
    * @date     2014.7.5
    */
    // ================================================<
    public class CmpGaugeLabel : MonoBehaviour
    {
        //-----------------------------.
        //　公開メンバ変数宣言.
        //-----------------------------.
        public UILabel currentLabel_;
        public UILabel maxLabel_;
        /// <summary>
        /// When set, Awake replaces this gauge's callbacks with the label's handlers. The label's
        /// Awake must run before the gauge's initSetting for the maximum to be shown.
        /// </summary>
        public CmpGauge gauge_;

        protected float maxPoint_;
        protected float currentPoint_;

        // ================================================>
        /**
        * @brief   破棄時処理.
        */
        // ================================================<
        void OnDestroy()
        {
            currentLabel_ = null;
            maxLabel_     = null;
            gauge_        = null;
        }

		// ================================================>
		/**
		* @brief   初期化前処理.
		*/
		// ================================================<
        void Awake()
        {
            if (gauge_ != null) {
                // Plain assignment replaces any callback already registered, so a gauge drives at
                // most one label this way.
                gauge_.settingDelegate_ = new CmpGauge.OnGaugeSettig(OnGaugeSetting);
                gauge_.updateDelegate_  = new CmpGauge.OnGaugeUpdate(OnGaugeUpdate);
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
        * @brief   更新処理.
        */
        // ================================================<
        void Update()
        {
        }

        // ================================================>
        /**
        * @brief   初期設定を行う.
        * @param[in] _maxPoint 最大値
        */
        // ================================================<
        public void initSetting(float _maxPoint)
        {
            //----------.
            // 最大値.
            //----------.
            maxPoint_ = _maxPoint;
            // FloorToInt rounds down: 99.9 shows 99 and -0.5 shows -1. maxLabel_ and currentLabel_
            // must be assigned.
            int maxVal = Mathf.FloorToInt(maxPoint_);
            maxLabel_.text = maxVal.ToString();

            // Also rewrites the current label from the stored currentPoint_, which may still hold
            // an earlier value.
            _SetText();
        }

        // ================================================>
        /**
        * @brief   現在値制御.
        * @param[in] _point 現在値.
        */
        // ================================================<
        public void SetPoint(float _point)
        {
            currentPoint_ = _point;

            // Only the current label is rewritten. The maximum label changes only in initSetting.
            _SetText();
        }

        // ================================================>
        /**
        * @brief   表示テキストを上書きする.
        */
        // ================================================<
        protected virtual void _SetText()
        {
            //----------.
            // 現在値.
            //----------.
            int currentVal = Mathf.FloorToInt(currentPoint_);
            currentLabel_.text = currentVal.ToString();
        }

        // ================================================>
        /**
        * @brief   設定されたゲージの設定時に呼ばれる.
        */
        // ================================================<
        public void OnGaugeSetting()
        {
            if (gauge_) {
                // Called from the gauge's initSetting after its maxPoint_ is stored.
                initSetting(gauge_.maxPoint_);
            }
        }
        // ================================================>
        /**
        * @brief   設定されたゲージの更新処理時に呼ばれる.
        */
        // ================================================<
        public void OnGaugeUpdate()
        {
            if (gauge_) {
                // Called after the gauge applies a new scale, so point_ is the value just drawn.
                SetPoint(gauge_.point_);
            }
        }
    }
}
