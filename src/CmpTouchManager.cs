/*
 * Dispatches single-touch input to registered CmpTarget components, with a draggable base class
 * for targets that follow the finger. Targets sit in a static list kept sorted by ascending order.
 * Update reads the first touch, converts it to a world point, and derives Began, Moved and Ended
 * by comparing it with the previous frame, using Vector3.zero to mean no touch. On Began,
 * hit-testing against each target's BoxCollider2D or BoxCollider selects receivers of OnTouchDown,
 * and later phases go only to targets marked hit. A target's osmosis_ flag decides whether targets
 * after it also receive the event.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * @class CmpTouchManager
 * @brief タッチ管理
 */
public class CmpTouchManager : MonoBehaviour
{
    /**
     * @class CmpTarget
     * @brief このコンポーネントを使用したいクラスに配置するコンポーネント
     */
    public abstract class CmpTarget : MonoBehaviour
    {
        /**
         * @brief タッチ開始時イベント
         */
        public abstract void OnTouchDown( Vector3 _touchPos );
        
        /**
         * @brief OnTouch中でドラッグ情報取れたよイベント
         */
        public abstract void OnTouchDrag( Vector3 _touchPos );
        
        /**
         * @brief タッチ終了時イベント
         */
        public abstract void OnTouchUp( Vector3 _touchPos );
    };
    
    /**
     * @class CmpTargetDraggable
     * @brief 引きずれるコンポーネント
     */
    public abstract class CmpTargetDraggable : CmpTarget
    {
        /**
         * @brief OnTouchDownのハンドラ
         */
        public override void OnTouchDown( Vector3 _touchPos )
        {
            // A fixed target ignores the press entirely, so no layer change, offset or dragging
            // flag is recorded.
            if( fixed_ )
            {
                // 固定されているから引きずれないよ
                return;
            }
            
            lastLayer_ = gameObject.layer;
            SetLayer( 9 );
            // Keeping the offset between the object and the grab point lets the drag move the
            // object without snapping its origin to the finger.
            offset_ = transform.localPosition - _touchPos;
            dragging_ = true;
        }
        
        /**
         * @brief OnTouchDragのハンドラ
         */
        public override void OnTouchDrag( Vector3 _touchPos )
        {
            if( fixed_ )
            {
                // 固定されているから引きずれないよ
                return;
            }
            
            var pos = _touchPos + offset_;
            transform.localPosition = pos;
        }
        
        /**
         * @brief OnTouchUpのハンドラ
         */
        public override void OnTouchUp( Vector3 _touchPos )
        {
            // Restores the layer saved at touch down on every child object that has a
            // SpriteRenderer.
            SetLayer( lastLayer_ );
            dragging_ = false;
        }
        
        /**
         * @brief レイヤーを設定
         * @param _layer レイヤー
         */
        private void SetLayer( int _layer )
        {
            // Only objects carrying a SpriteRenderer, including this one if it has one, are moved
            // to the layer; other children keep their own layer.
            SpriteRenderer[] renderers = this.transform.GetComponentsInChildren<SpriteRenderer>();
            foreach( var renderer in renderers )
            {
                renderer.gameObject.layer = _layer;
            }
        }
        
        /**
         * @brief defaultPos_ のgetter
         */
        public Vector3 GetDefaultPos()
        {
            return defaultPos_;
        }
        
        /**
         * @brief defaultPos_ のsetter
         * 現在の位置から保持。
         */
        public void SetDefaultPos()
        {
            // defaultPos_ is only stored and returned by these accessors; this class never moves
            // the object back to it.
            defaultPos_ = transform.localPosition;
        }
        
        /**
         * @brief defaultPos_ のsetter
         * 引数の位置から保持。
         */
        public void SetDefaultPos( Vector3 _defaultPos )
        {
            defaultPos_ = _defaultPos;
        }
        
        /**
         * @brief fixed_ のgetter
         * @retval true 動かせない
         * @retval false 動かせる
         */
        public bool IsFixed()
        {
            return fixed_;
        }
        
        /**
         * @brief fixed_ のsetter
         * @param _fixed 動かせない場合はtrue
         */
        public void SetFixed( bool _fixed )
        {
            fixed_ = _fixed;
        }
        
        /**
         * @brief dragging_ のgetter
         * @retval true 現在ドラッグ中
         * @retval false ドラッグ中ではない
         */
        public bool IsDragging()
        {
            return dragging_;
        }
        
        
        // 変数宣言
        private Vector3 defaultPos_;
        private bool fixed_;
        private bool dragging_;
        
        private int lastLayer_;
        private Vector3 offset_ = Vector3.zero;
    };
    
    /**
     * @class Target
     * @brief 当たり判定に使用
     */
    public class Target
    {
        /// <summary>
        /// This is the default registration, with order 100 and no osmosis, matching the
        /// one-argument Attach.
        /// </summary>
        public Target( CmpTarget _target )
        {
            target_ = _target;
            hit_ = false;
            order_ = 100;
            osmosis_ = false;
        }
        
        public Target( CmpTarget _target, int _order, bool _osmosis )
        {
            target_ = _target;
            hit_ = false;
            order_ = _order;
            osmosis_ = _osmosis;
        }
        
        
        /**
         * @brief オーダーを返す
         */
        public int order_
        {
            get; private set;
        }
        
        /**
         * @brief 浸透させるか。trueだった場合後方Komponentに通達
         */
        public bool osmosis_
        {
            get; set;
        }
        
        /**
         * @brief コンポーネント返す
         */
        public CmpTarget GetTarget()
        {
            return target_;
        }
        
        /**
         * @brief コンポーネントチェック
         */
        public bool CheckTarget( CmpTarget _check )
        {
            return  target_ == _check;
        }
        
        /**
         * @brief 中にあるかどうか返す
         */
        public bool GetHit()
        {
            return hit_;
        }
        
        /**
         * @brief 中にあるかどうか設定
         */
        public void SetHit( bool _hit )
        {
            hit_ = _hit;
        }
        
        // 変数宣言
        private CmpTarget target_;
        /// <summary>
        /// hit_ is set when the target receives OnTouchDown and cleared when it receives OnTouchUp,
        /// so Moved and Ended reach only targets that were pressed at Began.
        /// </summary>
        private bool hit_;
    };
    
    // スタートでUICameraにこれつけたGameObjectを最終的に渡す
	void Start()
	{
        // Registers this object as UICamera's fall-through receiver. OnPress and OnDrag then mark
        // isPressed_, which Update checks when isTouchUiCamera_ is set.
        UICamera.fallThrough = this.gameObject;
	}
    
	void OnClick()
	{
		TraceLogUtility.Log( "OnClick" );
	}
    
	void OnPress( bool _pressed )
	{
		TraceLogUtility.Log( "OnPress : " + _pressed );
        // The flag is set regardless of the pressed argument, so a release event also counts for
        // the current frame.
        isPressed_ = true;
	}
    
	void OnDrag( Vector2 _delta )
	{
		TraceLogUtility.Log( "OnDrag : " + _delta );
        isPressed_ = true;
	}
    
    // Updateでタッチ情報を保存
	void Update()
	{
        Vector3 currentTouchPos = Vector3.zero;
    
        // タッチ入ってるかどうか・・マルチタッチは対応しないよ。
        if( 0 < Input.touchCount )
        {
            // 入った時点でロックはずれるはず
            if( lock_ == false || Input.GetTouch(0).phase == UnityEngine.TouchPhase.Began )
            {
                // After a touch reports Ended or Canceled, lock_ makes later frames that still
                // have touches read as no touch. This lasts until a new Began phase arrives or
                // until no touches remain.
                lock_ = false;
                if( Input.GetTouch(0).phase == UnityEngine.TouchPhase.Ended ||
                    Input.GetTouch(0).phase == UnityEngine.TouchPhase.Canceled )
                {
                    lock_ = true;
                }
                else
                {
                    Vector3 tapPoint = Input.GetTouch(0).position;
                    // The screen point is projected at depth 1 in front of Camera.main to get the
                    // world touch position.
                    currentTouchPos = Camera.main.ScreenToWorldPoint( new Vector3( tapPoint.x, tapPoint.y, 1 ) );
                }
            }
        }
        else
        {
            // タッチなくなったらロック解除
            lock_ = false;
        }
        
        // 触れるかどうかの要素と、touchable_controlを一致させる動作は、タッチが無くなった場合のみ実行する。
        if( touchable_control_ != touchable_ )
        {
            // A change requested through SetTouchable is applied only on frames with no current
            // touch, so a gesture in progress is not cut off. While touch is disabled and no
            // change is pending, the rest of Update is skipped.
            if( currentTouchPos == Vector3.zero )
            {
                touchable_ = touchable_control_;
            }
        }
        else if( touchable_ == false )
        {
            return;
        }
        
        // UiCameraを触った状態じゃない場合はここで抜ける
        if( isPressed_ == false && isTouchUiCamera_ ){
            // While SetTouchUiCamera(true) is in effect, touches are handled only on frames where
            // a UICamera press or drag was reported.
            return;
        }
        
        // Moved is the default phase, so a held touch sends OnTouchDrag every frame even if it did
        // not move.
        TouchPhase currentPhase = TouchPhase.Moved;
        
        // タッチあるかどうか
        if( currentTouchPos != Vector3.zero )
        {
            // 前フレームあったかどうか
            if( touchPos_ == Vector3.zero )
            {
                currentPhase = TouchPhase.Began;
            }
            
            touchPos_ = currentTouchPos;
        }
        else
        {
            // 前フレームあったかどうか
            if( touchPos_ != Vector3.zero )
            {
                // On release, touchPos_ still holds the last position, so the switch below runs
                // and OnTouchUp receives the point where the finger was lifted.
                currentPhase = TouchPhase.Ended;
            }
        }
        
        // 何かしらのタッチの場合
        if( touchPos_ != Vector3.zero )
        {
            switch(currentPhase)
            {
                case TouchPhase.Began:
                    // Targets are visited from the lowest order up. Targets not under the touch
                    // are skipped, and the first hit target without osmosis stops the search.
                    // Example: with orders 10 (no osmosis) and 20 both under the finger, only
                    // order 10 gets OnTouchDown.
                    foreach( var t in target_ )
                    {
                        if( false == CheckTouch( t ) )
                        {
                            continue;
                        }
                        
                        t.SetHit( true );
                        t.GetTarget().OnTouchDown( touchPos_ );
                        
                        if( false == t.osmosis_ )
                        {
                            break;
                        }
                        
                    }
                    break;
                    
                case TouchPhase.Moved:
                    foreach( var t in target_ )
                    {
                        if( false == t.GetHit())
                        {
                            continue;
                        }
                        
                        t.GetTarget().OnTouchDrag( touchPos_ );
                        
                        if( false == t.osmosis_ )
                        {
                            break;
                        }
                    }
                    break;
                    
                case TouchPhase.Ended:
                    foreach( var t in target_ )
                    {
                        if( false == t.GetHit() )
                        {
                            continue;
                        }

                        t.SetHit( false );
                        t.GetTarget().OnTouchUp( touchPos_ );
                        
                        if( false == t.osmosis_ )
                        {
                            break;
                        }
                        
                    }
                    
                    // Clearing the position makes the next touch start with Began.
                    touchPos_ = Vector3.zero;
                    break;
            }
            
            
        }
        
        isPressed_ = false;
	}
    
    /**
     * @brief isTouchUiCameraのセッター
     * @param isTouchUiCamera UiCameraはnullか「つかないよ」
     */
    public static void SetTouchUiCamera( bool _isTouchUiCamera )
    {
        isTouchUiCamera_ = _isTouchUiCamera;
    }
    
    /**
     * @brief CmpTargetの継承Komponentを保持しているGameObjectの親のOnTouch系処理を実行する
     * @param _target CmpTargetの継承Komponentを保持しているGameObjectの親
     */
    public static CmpTouchManager.Target Attach( CmpTarget _target )
    {
        return Attach( _target, 100, false );
    }
    
    /**
     * @brief CmpTargetの継承Komponentを保持しているGameObjectの親のOnTouch系処理を実行する。必要オーダー指定できるよ。
     * @param _target タッチ系情報を取りたいCmpTargetの継承Komponentを持っているGameObjectの親
     * @param _order オーダー指定。0～自由。0だと動かない場合アリ
     * @param _osmosis TouchManager制御時、_target以降のOnTouchHandlingを続けて実行可能にするbool
     */
    public static CmpTouchManager.Target Attach( CmpTarget _target, int _order, bool _osmosis )
    {
        var t = new Target( _target, _order, _osmosis );
        // Attaching the same CmpTarget more than once adds a separate entry each time. List.Sort
        // is not stable, so entries with equal order may change their relative position.
        target_.Add( t );
        
        // 優先度順にソート
        target_.Sort( CompareIDAsc );
        
        // The returned entry lets the caller change osmosis_ later.
        return t;
    }
    
    /**
     * @brief CmpTargetの継承Komponentを保持しているGameObjectの親のOnTouch系処理を実行するのをやめる
     * @param _target タッチ系情報をやめさせたいCmpTargetの継承Komponentを持っているGameObjectの親
     */
    public static void Detach( CmpTarget _target )
    {
        try
        {
            // Entries are matched by reference to the CmpTarget component.
            foreach( var t in target_ )
            {
                // 削除した。
                if( t.CheckTarget( _target ) )
                {
                    target_.Remove( t );
                }
            }
        }
        catch
        {
        }
    }
    
    /**
     * @brief touchable_だセッター
     */
    public static void SetTouchable( bool _touchable )
    {
        touchable_control_ = _touchable;
        TraceLogUtility.Log( "SetTouchable : " + touchable_control_ );
    }
    
    /**
     * @brief Orderを使って比較メソッド
     */
    public static int CompareIDAsc( CmpTouchManager.Target _a, CmpTouchManager.Target _b )
    {
        if (_a == null)
        {
            // Null entries sort before any real entry; otherwise lower order_ values come first.
            return (_b == null) ? 0 : -1;
        }

        if (_b == null)
        {
            return 1;
        }

        return _a.order_.CompareTo( _b.order_ );
    }
    
    /**
     * @brief 指定したTargetに対してTouch系の処理可能だよ
     */
    private bool CheckTouch( CmpTouchManager.Target _target )
    {
        if( _target == null )
        {
            return false;
        }
        
        var target = _target.GetTarget();
        
        if( target == null )
        {
            return false;
        }
        
        Vector3 leftUpPos;
        Vector3 rightDownPos;
        
        // BoxCollider2dを持っているかどうかチェック
        var box2d = target.GetComponent<BoxCollider2D>();
        
        if( box2d != null )
        {
            // The bounds use only position, lossy scale and offset, so rotation is not taken into
            // account. Example: position x 2, size 1, scale 2 and offset 0 give left 1 and right
            // 3.
            Vector3 scale2d = box2d.transform.lossyScale;
            float leftX = box2d.transform.position.x - Mathf.Abs( box2d.size.x * scale2d.x ) / 2f + box2d.offset.x * scale2d.x;
            float downY = box2d.transform.position.y - Mathf.Abs( box2d.size.y * scale2d.y ) / 2f + box2d.offset.y * scale2d.y;
            float rightX = box2d.transform.position.x + Mathf.Abs( box2d.size.x * scale2d.x ) / 2f + box2d.offset.x * scale2d.x;
            float upY = box2d.transform.position.y + Mathf.Abs( box2d.size.y * scale2d.y ) / 2f + box2d.offset.y * scale2d.y;
            
            // ワールド座標からスクリーン座標に変更
            leftUpPos = Camera.main.WorldToScreenPoint( new Vector3(leftX,  downY, 1f ) );
            // Despite the names, leftUpPos holds the left-bottom corner and rightDownPos the
            // right-top corner, both in screen space.
            rightDownPos = Camera.main.WorldToScreenPoint( new Vector3(rightX,  upY, 1f ) );
        }
        else
        {
            // BoxCollider2dを持っていない場合BoxColliderを持っていないかチェック
            var box = target.GetComponent<BoxCollider>();
            if( box != null )
            {
                // A 3D BoxCollider's size and center are multiplied by the scale of the object
                // named "UI Root" (dividing by 1/scale). Its corners are then projected with the
                // camera on the object named "Camera" instead of Camera.main.
                var cent = GameObject.Find("UI Root").transform.localScale;
                
                float sizeX = box.size.x / ( 1 / cent.x );     // UI Rootのスケールに合わせる
                float sizeY = box.size.y  / ( 1 / cent.y );
                float offsetX = box.center.x / ( 1 / cent.x );
                float offsetY = box.center.y / ( 1 / cent.y );
                
                float leftX = box.transform.position.x - sizeX / 2f + offsetX;
                float downY = box.transform.position.y - sizeY / 2f + offsetY;
                float rightX = box.transform.position.x + sizeX / 2f + offsetX;
                float upY = box.transform.position.y + sizeY / 2f + offsetY;
                
                // ワールド座標からスクリーン座標に変更
                var camera = GameObject.Find("Camera").GetComponent<Camera>();
                leftUpPos = camera.WorldToScreenPoint( new Vector3(leftX,  downY, 1f ) );
                rightDownPos = camera.WorldToScreenPoint( new Vector3(rightX,  upY, 1f ) );
            }
            else
            {
                //どっちも持ってなかったら対象外
                return false;
            }
        }
        
        // タッチしているか判定
        Vector3 touchPos = Camera.main.WorldToScreenPoint( touchPos_ );
        // The touch point must lie strictly inside the rectangle, so a touch exactly on an edge
        // misses.
        if( ( touchPos != Vector3.zero )&&
            (leftUpPos.x < touchPos.x) && (rightDownPos.x > touchPos.x) &&
            ( leftUpPos.y < touchPos.y ) && ( rightDownPos.y > touchPos.y ) )
        {
            return true;
        }
        
        return false;
        
    }
    
    // staticな変数
    static List<Target> target_ = new List<Target>();
    /// <summary>
    /// These statics are shared by every CmpTouchManager instance and by the static Attach, Detach
    /// and setter methods.
    /// </summary>
    static bool touchable_ = true;
    static bool touchable_control_ = true;
    static bool isTouchUiCamera_;
    
    // 変数宣言
    bool lock_;
    
    bool isPressed_;            // 触れているかどうか
    
    /// <summary>
    /// Vector3.zero here means no touch is active, and Update relies on this to detect Began and
    /// Ended.
    /// </summary>
    Vector3 touchPos_ = Vector3.zero;    // タッチ座標
}
