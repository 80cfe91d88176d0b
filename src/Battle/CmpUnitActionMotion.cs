/*
 * Plays a short lunge of a battle unit sprite, along with a few related visual effects.
 * StartAttackMotion records the current local position and a unit vector for the unit's facing.
 * While the parent CmpBattleUnitBase is in the Action state, Update advances UpdateAttackMotion
 * each frame until the lunge ends. Once the unit leaves that state, the recorded position is
 * restored one time. The remaining public methods set the child "koma" sprite, set the alpha of
 * both renderers, and apply a sideways offset for the death shake, each writing its values
 * directly.
 */
using UnityEngine;

namespace Battle
{
    public class CmpUnitActionMotion:MonoBehaviour
    {
        /// <summary>
        /// Found on the parent object in Awake; Update does nothing while this reference is
        /// missing.
        /// </summary>
        CmpBattleUnitBase   myUnit_     = null;
        SpriteRenderer      unitRenderer_  = null;
        /// <summary>
        /// Stays null when no child named "koma" exists, and SetKoma and SetAlpha then skip it.
        /// </summary>
        SpriteRenderer      komaRenderer_ = null;
        // アクションモーション用
        UnitDirection       unitDirection_;
        float               timeCounter_    = 0.0f;
        /// <summary>
        /// Local position captured when the lunge starts; both the lunge offset and the later reset
        /// are measured from it.
        /// </summary>
        Vector3             stayPos_;
        Vector3             directionVec_;
        bool                isAttackMotion_ = false;
        /// <summary>
        /// Set by StartAttackMotion so that Update snaps back to stayPos_ once after the Action
        /// state ends, even if the lunge was cut short.
        /// </summary>
        bool                isResetPos_     = false;

        void    OnDestroy()
        {
            myUnit_         = null;
            unitRenderer_   = null;
            komaRenderer_   = null;
        }

        void Awake()
        {
            myUnit_ = transform.parent.GetComponent<CmpBattleUnitBase>();
            unitRenderer_ = this.transform.GetComponent<SpriteRenderer>();
            Transform   chield  = this.transform.FindChild("koma");
            if ( chield != null )
            {   komaRenderer_ = chield.GetComponent<SpriteRenderer>();}
            this.isAttackMotion_    = false;
            isResetPos_     = false;
        }
        
        // Use this for initialization
        void Start()
        {   }
        
        // Update is called once per frame
        void Update()
        {
            if (!myUnit_)
            {   return; }
            // 攻撃行動中
            if (myUnit_.unitState_ == UnitState.Action)
            {
                if (isAttackMotion_)
                {   UpdateAttackMotion(); }
            }
            else
            {
                if ( isResetPos_ )
                {
                    this.transform.localPosition    = stayPos_;
                    isResetPos_     = false;
                }
            }
        }
        // アタックモーションを更新.
        void    UpdateAttackMotion()
        {
            const float frameMax = 120;
            // speed = 10 / (120 / 60) = 5, so the counter rises by 360 * 5 = 1800 per second. It
            // hits the 180 cap after about 0.1 s, which is about 6 frames at 60 fps with 30 added
            // per frame.
            const float speed = 10.0f / (frameMax / 60.0f);
            timeCounter_ += 360.0f * speed * Time.deltaTime;
            if ((360.0f / 2f) < timeCounter_)
            {
                timeCounter_ = (360.0f / 2f);
                isAttackMotion_ = false;
            }
            // At the cap the sine value is forced to 0 instead of being computed.
            float sin = (timeCounter_ == (360.0f / 2f)) ? 0f : Mathf.Sin(CommonUtility.Ragian(timeCounter_));
            // The offset is the facing vector scaled by 0.2 and by the sine value.
            Vector3 pos = stayPos_ + (directionVec_ * 0.2f * sin);
            // Once the cap is reached isAttackMotion_ is already false, so the last frame writes
            // stayPos_ itself.
            if (isAttackMotion_)
            {   this.transform.localPosition = pos; }
            else
            {   this.transform.localPosition = stayPos_; }
        }

        //=====================================================================.
        // 攻撃モーションをスタートさせる.
        public void StartAttackMotion()
        {
            this.unitDirection_ = myUnit_.GetUnitDirection();
            this.timeCounter_ = 0.0f;
            // Calling this again mid-lunge takes the current, displaced position as the new
            // stayPos_.
            stayPos_ = CommonUtility.Vector3Copy(this.transform.localPosition);
            this.isAttackMotion_ = true;
            this.isResetPos_ = true;

            // A direction not among these four cases leaves directionVec_ as it was from the
            // previous call.
            switch ( this.unitDirection_ )
            {
            case UnitDirection.Left:    directionVec_ = Vector3.left;break;
            case UnitDirection.Right:   directionVec_ = Vector3.right;break;
            case UnitDirection.Down:    directionVec_ = Vector3.down;break;
            case UnitDirection.Up:      directionVec_ = Vector3.up;break;
            }
        }

        //---------------------------------------------------------------------.
        // コマを設定する.
        public void    SetKoma(Sprite _sprite, int _order)
        {
            if (komaRenderer_)
            {
                komaRenderer_.sprite = _sprite;
                // The order is offset by 100: _order 3 gives sortingOrder 103.
                komaRenderer_.sortingOrder = 100 + _order;
            }
        }
        //---------------------------------------------------------------------.
        // アルファを設定.
        public void     SetAlpha(float _alpha)
        {
            Color color;
            if (unitRenderer_)
            {
                // Color is a struct, so it is read, changed and assigned back; setting only .a on
                // the property itself would not compile.
                color = unitRenderer_.color;
                color.a = _alpha;
                unitRenderer_.color = color;
            }

            if (komaRenderer_)
            {
                color = komaRenderer_.color;
                color.a = _alpha;
                komaRenderer_.color = color;
            }
        }
        //---------------------------------------------------------------------.
        //! 死亡の震えるモーション.
        public void     DeathVibrationMotion(float _rate)
        {
            const float amount = 0.04f * 4.0f;
            // amount is 0.16, so _rate 0.5 puts the sprite at x = -0.08. The position is absolute
            // and does not add stayPos_.
            Vector3 pos = Vector3.left * amount * _rate;
            this.transform.localPosition = pos;
        }
        //! 死亡の震えるモーション終了.
        public void     DeathVibrationMotionFinish()
        {
            // Resets to the parent's origin, not to stayPos_.
            this.transform.localPosition = Vector3.zero;
        }
    }
}
