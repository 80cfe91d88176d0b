/*
 * Routes touch input for the hunting scene by registering with CmpTouchManager on Start and
 * passing down, drag and up events to the gesture helper chosen by TouchType. Because TouchType is
 * fixed at 2, only DragTouchAssist is built, so drags reach scene_.DragActionToMove and
 * DragActionToEnd; the flick path exists only for TouchType 1. On touch down the scene's
 * TouchActionDown result becomes the target's osmosis_ flag. While HuntingGameManager reports a
 * menu, the touch handlers return early, using a flag copied in Update. OnDestroy detaches from
 * the manager and clears every helper delegate.
 */
using UnityEngine;

public class CmpHuntingTouchAction : CmpTouchManager.CmpTarget
{

    /// <summary>
    /// Receives all gesture results; when it is unset, touch down leaves osmosis at true and the
    /// OnFlick/OnDragMove/OnDragEnd callbacks do nothing.
    /// </summary>
    public CmpHuntingScene scene_ = null;

    private FlickAssist flickAssist_ = null;
    private DragTouchAssist dragTouchAssist_ = null;
    private CmpTouchManager.Target touchTarget_ = null;

    private bool isMenu_ = false;

    /// <summary>
    /// 1 builds FlickAssist, 2 builds DragTouchAssist; any other value builds neither, so touch
    /// events would only update osmosis.
    /// </summary>
    private static readonly int TouchType = 2;

    // Use this for initialization
    void Start ()
    {
        // The returned Target is kept so that SetTouchOsmosis can change its osmosis_ flag on each
        // touch down.
        touchTarget_ = CmpTouchManager.Attach(this, 100, true);
        CmpTouchManager.SetTouchable(true);

        if (TouchType == 1){
            flickAssist_ = new FlickAssist();
            flickAssist_.flickDelegate_ = OnFlick;
        } else if (TouchType == 2){
            dragTouchAssist_ = new DragTouchAssist();
            dragTouchAssist_.dragMoveDelegate_ = OnDragMove;
            dragTouchAssist_.dragEndDelegate_ = OnDragEnd;
        }
	}

	// Update is called once per frame
	void Update ()
    {
        // The touch handlers read this cached copy rather than asking HuntingGameManager
        // themselves, so a menu change takes effect from the next Update.
        if (HuntingGameManager.instance.isMenu_)
        {
            isMenu_ = true;
        }
        else
        {
            isMenu_ = false;
        }
	}

	private void OnDestroy(){
		scene_ = null;
		// Detaching comes before the helpers are cleared, and their delegates are set to null so
		// they hold no reference back to this component.
		CmpTouchManager.Detach(this);
		touchTarget_ = null;
		if (flickAssist_ != null){
			flickAssist_.flickDelegate_ = null;
			flickAssist_ = null;
		}
		if (dragTouchAssist_ != null){
			dragTouchAssist_.dragMoveDelegate_ = null;
			dragTouchAssist_.dragEndDelegate_ = null;
			dragTouchAssist_ = null;
		}
	}

    //-------------------------------------------
    #region Touch Event
    //-------------------------------------------
    public void SetTouchOsmosis(bool _isOsmosis){
        // Before Start or after OnDestroy touchTarget_ is null and the call does nothing.
        if (touchTarget_ != null){
            touchTarget_.osmosis_ = _isOsmosis;
        }
    }
    
    // -------------------------------
    /// <summary>
    /// 指定座標をタッチした.
    /// </summary>
    public override void OnTouchDown(Vector3 _touchPos){

        // Returning here skips both the scene call and SetTouchOsmosis, so osmosis_ keeps whatever
        // the last handled touch set.
        if (isMenu_)
        {
            return;
        }

        // With no scene the touch defaults to osmosis true.
        bool b = true;
        if (scene_){
            b = scene_.TouchActionDown(_touchPos);
        }

        if (flickAssist_ != null){
            flickAssist_.StartCheck(_touchPos);
        }
        if (dragTouchAssist_ != null){
            dragTouchAssist_.StartCheck(_touchPos);
        }

        SetTouchOsmosis(b);
    }
    // -------------------------------
    /// <summary>
    /// 指定座標上でドラッグ移動した.
    /// </summary>
    public override void OnTouchDrag(Vector3 _touchPos){

        if (isMenu_)
        {
            return;
        }

        if (flickAssist_ != null){
            flickAssist_.MoveCheck(_touchPos);
        }
        if (dragTouchAssist_ != null){
            dragTouchAssist_.MoveCheck(_touchPos);
        }
    }
    // -------------------------------
    /// <summary>
    /// 指定座標でタッチを離した.
    /// </summary>
    public override void OnTouchUp(Vector3 _touchPos){

        if (isMenu_)
        {
            return;
        }

        if (flickAssist_ != null){
            flickAssist_.EndCheck(_touchPos);
        }
        if (dragTouchAssist_ != null){
            dragTouchAssist_.EndCheck(_touchPos);
        }
    }
    
    public void OnFlick(FlickAssist.Direction _dir, Vector3 _touchPos){
        if (scene_){
            scene_.FlickActionToMove(_dir);
        }
    }
    
    public void OnDragMove(Vector3 _dragPos){
        if (scene_){
            scene_.DragActionToMove(_dragPos);
        }
    }
    public void OnDragEnd(Vector3 _dragPos){
        if (scene_){
            scene_.DragActionToEnd(_dragPos);
        }
    }
    
    // -------------------------------
    /// <summary>
    /// Flick検出アシスタント.
    /// </summary>
    public class FlickAssist{
        /// <summary>
        /// None is returned by flickDirection when neither axis offset reaches 0.7.
        /// </summary>
        public enum Direction {
            None,
            Left,
            Up,
            Right,
            Down,
        }
        public delegate void OnFlick(Direction _dir, Vector3 _touchPos);
        
        public OnFlick flickDelegate_;
        
        private bool isFlickCheck_ = false;
        private Vector3 firstPos_;
        private float firstTime_ = 0;
        private Vector3 currentPos_;
        private float tapTime_ = 0;
        private Vector3 mag_;
        
        // -------------------------------
        /// <summary>
        /// Flickチェック開始.
        /// </summary>
        public void StartCheck(Vector3 _touchPos){
            firstPos_ = CommonUtility.Vector3Copy(_touchPos);
            firstTime_ = Time.time;
            tapTime_ = firstTime_;
            isFlickCheck_ = true;
        }
        // -------------------------------
        /// <summary>
        /// Flickチェック中の移動中.
        /// </summary>
        public void MoveCheck(Vector3 _touchPos){
            // Elapsed time is summed from Time.deltaTime once per drag event, so it advances only
            // while drag events arrive, not while the finger rests still.
            tapTime_ += Time.deltaTime;
            currentPos_ = _touchPos;
            mag_ = currentPos_ - firstPos_;
            // A slow, moving gesture cancels the flick: after 0.6 s with an offset of 0.3 the
            // check is turned off, so EndCheck fires nothing.
            if (0.5f < (tapTime_ - firstTime_) && 0.25f < mag_.magnitude){
                isFlickCheck_ = false;
            }
        }
        // -------------------------------
        /// <summary>
        /// Flickを走らせる！.
        /// </summary>
        public void EndCheck(Vector3 _touchPos){
            // The distance test below uses mag_ from the last MoveCheck, not the release position.
            if (isFlickCheck_ == true){
                float time = tapTime_ - firstTime_;
                if (time <= 0.5f){
                    if (0.7f <= mag_.magnitude){
                        // The direction comes from the release position, so it can be None even
                        // after the 0.7 test passed: a release offset of (0.5, 0.5) has length
                        // about 0.71 yet neither axis reaches 0.7, and the delegate receives None.
                        Direction dir = flickDirection(_touchPos);
                        if (flickDelegate_ != null){
                            flickDelegate_(dir, _touchPos);
                        }
                    }
                }
            }
            isFlickCheck_ = false;
        }

        private Direction flickDirection(Vector3 pos){
            float x = pos.x - firstPos_.x;
            float y = pos.y - firstPos_.y;
            
            var d = Direction.None;
            
            if (0.7f <= x){
                d = Direction.Right;
            } else if (x <= -0.7f){
                d = Direction.Left;
            } else {
                d = Direction.None;
            }
            // The vertical test runs after the horizontal one and overrides it: an offset of (1.0,
            // 0.8) first gives Right, then Up, and Up is returned.
            if (0.7f <= y){
                d = Direction.Up;
            } else if (y <= -0.7f){
                d = Direction.Down;
            }
            
            return d;
        }
    }
    
    // -------------------------------
    /// <summary>
    /// ドラッグ検出アシスタント.
    /// </summary>
    public class DragTouchAssist{
        public delegate void OnDragMove(Vector3 _dragPos);
        public delegate void OnDragEnd(Vector3 _dragPos);
        
        public OnDragMove dragMoveDelegate_;
        public OnDragEnd dragEndDelegate_;
        
        /// <summary>
        /// Set by StartCheck and cleared by EndCheck, so move and end callbacks fire only between a
        /// touch down and its release.
        /// </summary>
        private bool isDrag_ = false;
        
        public DragTouchAssist(){
            isDrag_ = false;
        }
        
        public void StartCheck(Vector3 _touchPos){
            isDrag_ = true;
        }
        
        public void MoveCheck(Vector3 _touchPos){
            if (isDrag_){
                if (dragMoveDelegate_ != null){
                    dragMoveDelegate_(_touchPos);
                }
            }
        }
        
        public void EndCheck(Vector3 _touchPos){
            if (isDrag_){
                if (dragEndDelegate_ != null){
                    dragEndDelegate_(_touchPos);
                }
                // Cleared after the callback, so a second EndCheck without a new StartCheck fires
                // nothing.
                isDrag_ = false;
            }
        }
    }
    #endregion
}
