/*
 * Lets the player drag the battle camera across the field and, on release, eases it back to a home
 * position. In Awake the component registers with CmpTouchManager, which then calls OnTouchDown,
 * OnTouchDrag and OnTouchUp. Start leaves it inactive, so touches do nothing until SetActive(true)
 * is called, and Setting must run first to supply the home position and the party area. Update
 * keeps the collider and the cached view size in step with the camera's orthographic size, and it
 * also runs the return animation. A drag that starts inside the party area does not scroll, and
 * the clamps in OnTouchDrag keep the view inside size_ and the party area inside the collider.
 */
using UnityEngine;
using Battle;

namespace Battle
{
	public class CmpCameraScroll : CmpTouchManager.CmpTarget 
	{
		public Camera targetCamera_;
		public BoxCollider2D myCollider_;
		public Vector2 size_;
		/// <summary>
		/// Scales how fast counter_ counts down in Update. With a value of 1 the 90-step return
		/// lasts one second of unscaled time, and with 0.5 it lasts two.
		/// </summary>
		public float backSpeed_;                         // 戻る時の補正値(値が小さい方が速く動く)
		
		private Vector2 cameraSize_;				// カメラの大きさ.
		private Vector3 cameraPos_;					// カメラの位置.
		
		private Vector3 partyAreaPos_;				// 味方エリアの座標.
		private Vector2 areaSize_;					// エリアの大きさ.



		/// <summary>
		/// Orthographic size last applied to the collider. Update compares against it so that it
		/// resizes only when the camera zoom changes.
		/// </summary>
		private float currentSize_;

		private bool isScroll_;						// スクロール可能か.
		private bool isGoBack_;						// 戻っている途中か.
		private Vector3 startTouchPos_;				// 検知開始位置.
		private Vector3 endTouchPos_;				// 検知終了位置.
		private Vector3 tempCameraPos_;				// 計算の一部.
		private Vector3 vector;						// タッチ位置からのカメラ移動量.
		private Vector3 endCameraPos_;				// 戻るときに取る座標位置.
		private float counter_;						// 戻るときのカウンター.

		//外部操作可能フラグ
		private bool isActive_ = false;

		// 破棄.
		void OnDestroy()
		{
			// Unregisters from the touch manager so that it stops calling into the destroyed
			// component.
			CmpTouchManager.Detach( this );
			targetCamera_ = null;
			myCollider_ = null;
		}

		// 初期化.
		private void Awake()
		{
			// フックする.
			CmpTouchManager.Attach( (CmpTouchManager.CmpTarget)this, 101, true );

			// 受け取る状態にする.
			CmpTouchManager.SetTouchable( true );

			// The camera is required, and Awake throws rather than letting the touch handlers
			// dereference null later.
			if( !targetCamera_ )
			{
				throw new UnityException( "CmpCameraScroll#Awake Error! Not Attach \"Camera\"." );
			}

			// Reuses a collider on the same object or adds one, because Update resizes it and
			// OnTouchDrag reads its size and offset.
			if( !myCollider_ )
			{
				myCollider_ = gameObject.GetComponent< BoxCollider2D >();
				if( !myCollider_ )
				{
					myCollider_ = gameObject.AddComponent< BoxCollider2D >();
				}
			}
		}
		
		// Use this for initialization
		void Start()
		{
			currentSize_ = 1;				// カメラの初期の大きさは1.
			cameraSize_ = new Vector2( 0,0 );
			cameraPos_ = new Vector3( 0,0,0 );
			startTouchPos_ = new Vector3( 0,0,0 );
			tempCameraPos_ = new Vector3( 0,0,0 );
			endTouchPos_ = new Vector3( 0,0,0 );
			endCameraPos_ = new Vector3( 0,0,0 );

			// Starts inactive, so every touch handler returns at once until SetActive(true).
			SetActive( false );
		}

		// Update is called once per frame
		void Update() 
		{
			// カメラのサイズが前フレームのと違う場合、設定し直す.
			if( targetCamera_ )
			{
				float newSize = targetCamera_.orthographicSize;
				if( currentSize_ != newSize )
				{
					// サイズ変更.
					currentSize_ = newSize;

					Vector2 newColSize = myCollider_.size;
					float fieldSq = currentSize_ * 2;
					newColSize.y = fieldSq - 0.6f;
					newColSize.x = fieldSq * 1.5f;
					myCollider_.size = newColSize;

					Vector2 colOffset = myCollider_.offset;

					// Example with orthographicSize 5: fieldSq is 10, the collider becomes 15 ×
					// 9.4, and the 16:9 view is 17.78 wide. So offset.x = -(17.78 - 15) / 2 ≈
					// -1.39, and cameraSize_ becomes 17.78 × 10.
					colOffset.x = - ( ( ( fieldSq ) * ( 16.0f / 9.0f ) ) - newColSize.x ) / 2;
					colOffset.y = -0.5f;
					myCollider_.offset = colOffset;

					// Visible area in world units for a fixed 16:9 aspect, used by the drag
					// clamps.
					cameraSize_.y = currentSize_ * 2;
					cameraSize_.x = cameraSize_.y * ( 16.0f / 9.0f );
				}
			}

			// カメラを元座標まで戻す.
			if( !isScroll_ && isGoBack_ )
			{
				float backSpeed = backSpeed_;

				//端に近づいたら摩擦をかけて減速する
				float distance = Vector3.Distance(endCameraPos_, cameraPos_);
				if ( distance < 1.0f )
				{
					backSpeed *= 0.3f;
				}

				// Uses unscaled time, so the return still runs while Time.timeScale is 0.
				counter_ -= 90 * backSpeed * Time.unscaledDeltaTime;				// 近づける率.
				if( counter_ < 0 )
				{
					counter_ = 0;
					isGoBack_ = false;
				}

	            float animRate = CommonUtility.MyCos( CommonUtility.Ragian( counter_ ) );

				// Blends from the release position toward the home stored by Setting. Lerp clamps
				// the rate to the range 0..1.
				targetCamera_.transform.position = Vector3.Lerp( endCameraPos_, cameraPos_, animRate );
			}
		}

		/// <summary>
		/// 操作機能を使うかどうか.
		/// </summary>
		public void SetActive( bool _act )
		{
			isActive_ = _act;

			// Clearing both flags also stops any return in progress and leaves the camera where it
			// is.
			isScroll_ = false;
			isGoBack_ = false;
		}
		
		/// <summary>
		/// カメラ位置と味方エリアの設定.
		/// </summary>
		public void Setting( CmpSquares _squares )
		{
			// The camera position at this moment becomes the home that the return animation heads
			// for.
			CommonUtility.Vector3Copy( ref cameraPos_, targetCamera_.transform.position );

			SquaresPosition area = _squares.partyAreaPos_;
			SquareStayInfo areaInfo = _squares.GetSquareInfo( area );
			partyAreaPos_ = areaInfo.square_.transform.position;		// エリアの座標を取得.
			areaSize_ = _squares.GetWorldSquareSize() * 3;				// 幅をだしたいので、3倍する.
		}

		public override void OnTouchDown( Vector3 _touchPos )
		{
			if( !isActive_ )
			{
				return;
			}

			// カメラにおいて、画面の座標に変換.
			CommonUtility.Vector3Copy( ref startTouchPos_, targetCamera_.WorldToScreenPoint( _touchPos ) );
			// The camera position at touch start. OnTouchDrag adds the total drag to it each frame
			// instead of accumulating per frame.
			CommonUtility.Vector3Copy( ref tempCameraPos_, targetCamera_.transform.position );

			isScroll_ = true;

			// 味方エリア内だったら、スクロール動作を許可しない.
			float areaW = areaSize_.x / 2;
			float areaH = areaSize_.y / 2;
			// The bounds are inclusive. A touch here leaves isScroll_ false, so the drag and
			// release are ignored, and a return that was still pending resumes.
			if( partyAreaPos_.x - areaW <= _touchPos.x && _touchPos.x <= partyAreaPos_.x + areaW
			   && partyAreaPos_.y - areaH <= _touchPos.y && _touchPos.y <= partyAreaPos_.y + areaH )
			{
				isScroll_ = false;
			}
		}

		public override void OnTouchDrag( Vector3 _touchPos )
		{
			if( !isActive_ )
			{
				return;
			}

			if( !isScroll_ )
			{
				return;
			}

			// 押しているところの座標、カメラに変換.
			Vector3 screenTouchPos = targetCamera_.WorldToScreenPoint( _touchPos );

			// カメラにおいて、押している位置と、押していた位置の移動量.
			vector = -( screenTouchPos - startTouchPos_ );

			// Converts screen pixels to world units. On a 720-pixel-tall screen rate is 100, so a
			// 200-pixel drag to the right moves the camera 2 units left; on a 1440-pixel screen
			// the same drag moves it 1 unit.
			float rate = 100 * ( Screen.height / 720.0f );
			vector.x /= rate;
			vector.y /= rate;

			Vector3 move = tempCameraPos_ + vector;

			float colX = size_.x / 2;		// カメラのスクロールの大きさ.
			float colY = size_.y / 2;
			float cameraX = cameraSize_.x / 2;		// カメラのサイズ.
			float cameraY = cameraSize_.y / 2;
			float colliderX = myCollider_.size.x / 2;		// コライダのサイズ.
			float colliderY = myCollider_.size.y / 2;
			float offsetX = myCollider_.offset.x;		// コライダとカメラのオフセット位置.
			float offsetY = myCollider_.offset.y;
			
			// カメラの座標.
			float nowX = move.x;
			float nowY = move.y;
			float retX = move.x + offsetX;
			float retY = move.y + offsetY;
			
			// カメラのスクロールのサイズ + カメラのサイズの大きさまで.
			nowX = ( ( retX - colliderX ) < -colX ) ? -colX + colliderX - offsetX : retX - offsetX;
			nowX = ( ( nowX + cameraX ) > colX ) ? colX - cameraX : nowX;
			nowY = ( ( retY - colliderY ) < -colY ) ? -colY + colliderY - offsetY : retY - offsetY;
			nowY = ( ( nowY + cameraY ) > colY ) ? colY - cameraY : nowY;
			
			// 味方エリアの座標.
			float partyX = areaSize_.x / 2;
			float partyY = areaSize_.y / 2;
			// These party-area clamps run after the field clamps and override them. Horizontally,
			// the collider must keep both edges of the party area inside it. Vertically, the view
			// bottom may not rise above the area's bottom, and the collider top may not drop below
			// the area's top.
			nowX = ( ( nowX - colliderX + offsetX ) > ( partyAreaPos_.x - partyX ) ) ? partyAreaPos_.x - partyX + colliderX - offsetX : nowX;
			nowX = ( ( nowX + colliderX + offsetX ) < ( partyAreaPos_.x + partyX ) ) ? partyAreaPos_.x + partyX - colliderX - offsetX : nowX;
			nowY = ( ( nowY - cameraY ) > ( partyAreaPos_.y - partyY ) ) ? partyAreaPos_.y - partyY + cameraY : nowY;
			nowY = ( ( nowY + colliderY + offsetY ) < ( partyAreaPos_.y + partyY ) ) ? partyAreaPos_.y + partyY - colliderY - offsetY : nowY;
			
			move.x = nowX;
			move.y = nowY;
			
			targetCamera_.transform.position = move;
		}

		public override void OnTouchUp( Vector3 _touchPos )
		{
			if( !isActive_ )
			{
				return;
			}

			// スクロールできる状態でなければ、リターン.
			if( !isScroll_ )
			{
				return;
			}

			// 画面上で、タッチした場所の座標に変換.
			CommonUtility.Vector3Copy( ref endTouchPos_, targetCamera_.WorldToScreenPoint( _touchPos ) );
			// The final camera position of the drag is where the return starts. Setting counter_
			// to 90 begins the countdown that Update runs.
			CommonUtility.Vector3Copy( ref endCameraPos_, targetCamera_.transform.position );

			isScroll_ = false;
			isGoBack_ = true;
			counter_ = 90;
		}
	}
}
