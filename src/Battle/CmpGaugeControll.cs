/*
 * Groups the gauges shown for one battle unit, places the group at that unit and forwards value,
 * alpha and visibility changes to its gauges. InitSetting moves this transform to the unit's local
 * centre and initialises every assigned gauge from the unit's status according to its gauge type.
 * It then redraws the hit-point gauges at full. Later calls select gauges by type: the setters
 * affect every gauge of that type, while GetGuage returns only the first. Null entries in the
 * gauges array are skipped throughout.
 */
using UnityEngine;

namespace Battle
{
	// ================================================>
	/**
	* @brief    ゲージコントロールComponent.
	* @date     2014.6.30
	*/
	// ================================================<
	public class CmpGaugeControll : MonoBehaviour
	{
		//-----------------------------.
		//　公開メンバ変数宣言.
		//-----------------------------.
		public SpriteRenderer background_;

		/// <summary>
		/// Assigned from outside. Entries may be null, and several gauges may share a type.
		/// </summary>
		public CmpGauge[] gauges;

		/// <summary>
		/// Parallel to gauges and filled in InitSetting. The slot of a null gauge stays null.
		/// </summary>
		private GameObject[] gaugesObj_;

		// ================================================>
		/**
		* @brief   破棄時処理.
		*/
		// ================================================<
		private void OnDestroy()
		{
			background_ = null;

			// Each entry is cleared before the array reference itself is dropped.
			if (gauges != null) {
				for (int i = 0; i < gauges.Length; i++) {
					gauges[i] = null;
				}
				gauges = null;
			}

			if (gaugesObj_ != null) {
				for (int i = 0; i < gaugesObj_.Length; i++) {
					gaugesObj_[i] = null;
				}
				gaugesObj_ = null;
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
		}

        // ================================================>
        /**
        * @brief   ゲージの初期化処理.
        * @param[in] _unit バトルキャラクター.
        */
        // ================================================<
        public void InitSetting(CmpBattleUnitBase _unit, bool _isFirst = true)
        {
            // status_ is read before any check. InitGauge skips every gauge when it is null.
            CmpCharacterStatus status = _unit.status_;

            Vector3 pos = _unit.GetLocalCenterPos();
            // The transform's current local position acts as an offset on top of the unit's local
            // centre. For example, centre (0, 1.2) with offset (0, 0.5) gives (0, 1.7). Z comes
            // from the unit's centre.
            pos.x += this.transform.localPosition.x;
			pos.y += this.transform.localPosition.y;
            this.transform.localPosition = pos;

            //----------.
            // ゲージ.
            //----------.
            if (gauges != null) {
                // Rebuilt on each call with the same length as gauges, so the indexes line up.
                gaugesObj_ = new GameObject[gauges.Length];

                int index = 0;
                foreach (var gauge in gauges) {
                    if (gauge) {
                        gaugesObj_[index] = gauge.gameObject;

                        InitGauge(gauge, _unit, status, _isFirst);
                    }
                    // Advanced for null entries too, which keeps gaugesObj_ aligned with gauges.
                    index++;
                }
                // Redraws the hit-point gauges at full in this frame instead of waiting for their
                // next Update.
                SetGaugePointMax(GaugeType.HitPoint);
            }
        }
        private void InitGauge(CmpGauge _gaugeComp, CmpBattleUnitBase _unit, CmpCharacterStatus _status, bool _isFirst = true)
        {
            // On the first setup the hit-point gauge takes the hitPoint field as its maximum;
            // later setups use GetHitPoint(). Action gauges take actionPoint. Any other gauge type
            // is left uninitialised.
            if (_status) {
                // ゲージの種類で分岐.
                if (_gaugeComp.gaugeType == GaugeType.HitPoint) {
                    if(_isFirst) _gaugeComp.initSetting(_status.hitPoint);
                    else _gaugeComp.initSetting(_status.GetHitPoint());
                }
                else if (_gaugeComp.gaugeType == GaugeType.Action) {
                    _gaugeComp.initSetting(_status.actionPoint);
                }
            }
        }

        // ================================================>
        /**
        * @brief   ゲージの値を設定する.
        * @param[in] _gaugeType ゲージの種類.
        * @param[in] _point 値. 
        */
        // ================================================<
        public void SetGaugePoint(GaugeType _gaugeType, float point)
        {
            // Logs and returns when no gauges are assigned. Every matching gauge, not only the
            // first, gets the value, which is drawn on its next Update.
            if (gauges == null) {
                TraceLogUtility.ErrorLog("CmpGaugeControll#setGaugePoint / 'gauges' Not Found.");
                return;
            }

            foreach (var gauge in gauges) {
                if (gauge == null) { continue; }

                if (gauge.gaugeType == _gaugeType) {
                    gauge.setPoint(point);
                }
            }
        }

		// ================================================>
		/**
		* @brief   ゲージの値を設定する.
		* @param[in] _gaugeType ゲージの種類.
		* @param[in] _point 値. 
		*/
		// ================================================<
		public void SetImmediateGaugePoint(GaugeType _gaugeType, float point)
		{
			// Matches gauges the same way as SetGaugePoint, but each gauge redraws in this frame
			// through setImmediatePoint.
			if (gauges == null) {
				TraceLogUtility.ErrorLog("CmpGaugeControll#setGaugePoint / 'gauges' Not Found.");
				return;
			}

			foreach (var gauge in gauges) {
				if (gauge == null) { continue; }

				if (gauge.gaugeType == _gaugeType) {
					gauge.setImmediatePoint(point);
				}
			}
		}

        // ================================================>
        /**
        * @brief   ゲージの値を最大値に設定する.
        * @param[in] _gaugeType ゲージの種類.
        */
        // ================================================<
        public void SetGaugePointMax(GaugeType _gaugeType)
        {
            if (gauges == null) {
				TraceLogUtility.ErrorLog("GaugeControllComponent#setGaugePoint \"gauges\" Not Found.");
                return;
            }

            foreach (var gauge in gauges) {
                if (gauge == null) { continue; }

                // Matching gauges are set to full and redrawn at once.
                if (gauge.gaugeType == _gaugeType) {
                    gauge.SetMaxPoint();
                }
            }
        }

		// ================================================>
		/**
		* @brief   ゲージコンポーネントを取得する.
		* @param[in] _gaugeType ゲージの種類.
		*/
		// ================================================<
		public CmpGauge GetGuage(GaugeType _gaugeType)
		{
			if (gauges == null) {
				TraceLogUtility.ErrorLog("GaugeControllComponent#getGuage \"gauges\" Not Found.");
				return null;
			}

			// Stays null when no non-null gauge has the type. With duplicates, the first in array
			// order wins.
			CmpGauge gauge = null;

			// ゲージから種類に合うゲージを取得する.
			foreach (var g in gauges) {
				if (g == null) { continue; }

				if (g.gaugeType == _gaugeType) {
					gauge = g;
					break;
				}
			}

			return gauge;
		}

        // ================================================>
        /**
         * @brief   行動値ゲージのアイコンスプライトを設定する.
         * @param[in] _sprite スプライト情報.
         */
        // ================================================<
        public void SetIconATBGauge(Sprite _sprite)
        {
            if (gauges != null) {
                foreach (var gauge in gauges) {
                    // The type test is false for null entries, so they are skipped. Only
                    // CmpOctagonalGauge instances receive the sprite.
                    if (gauge is CmpOctagonalGauge) {
                        ((CmpOctagonalGauge)gauge).SetIconSprite(_sprite);
                    }
                }
            }
        }

        // ================================================>
        /**
        * @brief   透明度を設定する.
        * @param[in] _alpha 透明度.
        */
        // ================================================<
        public void SetAlpha(float _alpha)
        {
            // Only alpha changes. Each gauge then applies the alpha to its own renderers.
            if (background_) {
                Color col = background_.color;
                col.a = _alpha;
                background_.color = col;
            }
            if (gauges != null) {
                for (int i = 0; i < gauges.Length; i++) {
                    if (gauges[i] == null) { continue; }

                    gauges[i].SetAlpha(_alpha);
                }
            }
        }

        // ================================================>
        /**
        * @brief   表示状態を設定する.
        * @param[in] _visible   表示するかどうか.
        */
        // ================================================<
        public void SetVisible(bool _visible)
        {
            if (background_) {
                // Toggles the background's and gauges' GameObjects. The GameObject this component
                // sits on is not toggled.
                background_.gameObject.SetActive(_visible);
            }

            if (gauges != null) {
                for (int i = 0; i < gauges.Length; i++) {
                    if (gauges[i] == null) { continue; }

                    gauges[i].gameObject.SetActive(_visible);
                }
            }
        }
	}
}
