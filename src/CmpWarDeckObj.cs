/*
 * Base class for a draggable deck piece. It pops in from 0.2 scale, slides sideways onto its
 * parent's x, then waits to be dropped. While it waits, its trigger callbacks collect overlapping
 * stock slots, the change button and unfixed battlefield cells into fitObj_, and OnTouchUp settles
 * the drop against the first of these only. A cell that the subclass's CheckAndUse accepts fixes
 * the piece, unparents it and shrinks it to 0.2; the scene's RunUnit then gets it and it is
 * destroyed. Other outcomes go to the scene's RemoveUnit or StockUnit, or snap the piece home.
 */
using UnityEngine;
using System.Collections;

public abstract class CmpWarDeckObj : CmpTouchManager.CmpTargetDraggable
{
	/// <summary>
	/// These are per-second rates. SPEED_POP grows scale from 0.2 to 1 in about 0.27 s,
	/// SPEED_RELEASE shrinks it back in about 0.13 s, and SPEED_ARRIVE is the sideways slide speed.
	/// </summary>
	private float SPEED_ARRIVE = 8.0f;
	private float SPEED_POP = 3.0f;
	private float SPEED_RELEASE = 6.0f;
	

    protected enum STATE
    {
        CREATE, //エフェクトと共に出現
        MOVE,   //設置まで移動
        WAIT,   //操作可能
        DESTROY //エフェクトと共に消滅
    }

    protected enum DIRECTION
    {
        NON,
        LEFT,
        RIGHT
    }

    private enum TOUCH_UP_ACTION
    {
        NON = -1,
        HIT_BATTLE_FIELD = 1,   //バトルフィールドへ配置
		NON_HIT_BATTLE_FIELD,   //バトルフィールドにヒットしていない
        HIT_BTN_CHANGE,         //交換ボタンにヒット
        HIT_STOCK,              //ストックにヒット
        NON_HIT_STOCK,          //ストックではない
    }

    protected STATE state_;
	/// <summary>
	/// Colliders overlapped while in WAIT, in the order they entered. OnTouchUp reads only index 0.
	/// </summary>
	protected ArrayList fitObj_;

	private bool changeOnly_;
	
	
	/// <summary>
	/// The parent captured before the piece leaves it. It is handed to the scene's RunUnit,
	/// RemoveUnit and StockUnit.
	/// </summary>
	private Transform parentObj_;
	private DIRECTION moveDirection_;
	
	private bool isNotHitAnim_;
	protected float notHitAnimCounter_;

    // Use this for initialization
    void Start()
	{
		fitObj_ = new ArrayList();
		
		Vector3 scale = new Vector3( 0.2f, 0.2f, 1.0f );
		transform.localScale = scale;
        state_ = STATE.CREATE;
		
		isNotHitAnim_ = false;
		notHitAnimCounter_ = 0.0f;
		
		
		// The slide direction is fixed once from the spawn point: a piece spawned right of its
		// parent moves left, and one spawned left moves right.
		if(transform.position.x == transform.parent.position.x)
		{
			moveDirection_ = DIRECTION.NON;
		}
		else if(transform.position.x > transform.parent.position.x)
		{
			moveDirection_ = DIRECTION.LEFT;
		}
		else
		{
			moveDirection_ = DIRECTION.RIGHT;
		}
		
		
		CmpTouchManager.Attach(this);
	}
	
	// Update is called once per frame
	void Update()
	{
		switch(state_)
		{
		case STATE.CREATE:{
			Vector3 scale = transform.localScale;
			// This exact check holds because the clamp below sets scale to exactly 1.0.
			if(1.0f == scale.x)
			{
				state_ = STATE.MOVE;
                Singleton< WarSound >.instance.Play(SoundResource.SE_WAR_TYPE.ADD_UNIT);
			}
			else
			{
				if(scale.x < 1.0f)
				{
					float add = SPEED_POP * Time.deltaTime;
					scale.x += add;
					scale.y += add;
				}
				
				if(scale.x > 1.0f)
				{
					scale.x = 1.0f;
					scale.y = 1.0f;
				}
				
				transform.localScale = scale;
			}
			break;}

		case STATE.MOVE:{
			Vector3 parentPos = transform.parent.position;
			Vector3 pos = transform.position;
			// Each direction case clamps to parentPos.x, so equality is reached. SetDefaultPos
			// then records the spot that failed drops snap back to.
			if(pos.x == parentPos.x)
			{
				SetDefaultPos(transform.localPosition);
				state_ = STATE.WAIT;
			} else {
				switch(moveDirection_)
				{
				default:
				case DIRECTION.NON:
					pos.x = parentPos.x;
					break;
					
				case DIRECTION.LEFT:
					if( pos.x > parentPos.x )
					{
						pos.x -= SPEED_ARRIVE * Time.deltaTime;
					}
			
					if( pos.x < parentPos.x )
					{
						pos.x = parentPos.x;
					}
					break;
					
				case DIRECTION.RIGHT:
					if( pos.x < parentPos.x )
					{
						pos.x += SPEED_ARRIVE * Time.deltaTime;
					}
			
					if( pos.x > parentPos.x )
					{
						pos.x = parentPos.x;
					}
					break;
				}
				
				transform.position = pos;
			}
			break;}
			
		case STATE.WAIT:
			// After a rejected battlefield drop, OnNotHitAnimation runs each frame until it
			// returns false.
			if(isNotHitAnim_)
			{
				isNotHitAnim_ = OnNotHitAnimation();
			}
			break;
			
			
		case STATE.DESTROY:{
			Vector3 scale = transform.localScale;
			// Shrinks to the 0.2 floor. Once there, the scene receives the unit with its saved
			// parent and this object is destroyed.
			if(0.2f >= scale.x)
			{
				CmpWarScene scene = GameObject.Find("SceneScript").GetComponent<CmpWarScene>();
				scene.RunUnit(gameObject, parentObj_ );
				
				Destroy( this.gameObject );
			}
			else
			{
				float sub = SPEED_RELEASE * Time.deltaTime;
				scale.x -= sub;
				scale.y -= sub;
				if(scale.x < 0.2f)
				{
					scale.x = 0.2f;
					scale.y = 0.2f;
				}
				
				transform.localScale = scale;
			}
			break;}
		}
	}

	// デストロイ内のタイミングが分からないので明示的に呼ぶ！！
	public void OnDestroy()
	{
		CmpTouchManager.Detach(this);
	}
	
	void OnTriggerEnter2D(Collider2D c)
	{
		// Overlaps are tracked only while waiting and unfixed, so a piece that is still sliding in
		// or already placed collects nothing.
		if(IsFixed() || state_ != STATE.WAIT)
		{
			return;
		}
		
		CmpWarUnitPosition unitPosition = c.GetComponent< CmpWarUnitPosition >();

		if (unitPosition != null)
		{
			fitObj_.Add(c);
		}
		else if(c.gameObject.name == "btn_change")
		{
			fitObj_.Add(c);
		}
		else if(!changeOnly_)
		{
			CmpWarBattleFieldAttribute battleField = c.GetComponent< CmpWarBattleFieldAttribute >();
			if(battleField != null && !battleField.IsFixed())
			{
				fitObj_.Add(c);
			}
		}
	}
	
	void OnTriggerExit2D( Collider2D c)
	{
		if(IsFixed() || state_ != STATE.WAIT)
		{
			return;
		}
		
		if(!changeOnly_)
		{
			CmpWarBattleFieldAttribute battleField = c.GetComponent< CmpWarBattleFieldAttribute >();
			if(battleField != null && !battleField.IsFixed())
			{
				battleField.Fit(false);
			}
		}

		// ArrayList.Remove does nothing for a collider that was never added.
		fitObj_.Remove(c);
	}
	
	
	#region methods

	public void SetChangeOnly( bool _only ){
		changeOnly_ = _only;
	}
	
	public bool IsChangeOnly()
	{
		return changeOnly_;
	}

	public override void OnTouchDown(Vector3 _touchPos)
	{
		base.OnTouchDown( _touchPos );
		Singleton< WarSound >.instance.Play(SoundResource.SE_WAR_TYPE.UNIT_GRAB);
	}

	public override void OnTouchUp(Vector3 _touchPos)
	{
		TOUCH_UP_ACTION action = TOUCH_UP_ACTION.NON;
		//バトルフィールド上か
		if (fitObj_.Count > 0)
		{
			// Only the earliest overlap decides the drop, even when several colliders overlap.
			Collider2D cb = (Collider2D)fitObj_[0];
			CmpWarBattleFieldAttribute battleField = cb.GetComponent< CmpWarBattleFieldAttribute >();
			
			CmpWarScene scene = GameObject.Find("SceneScript").GetComponent<CmpWarScene>();

			if(battleField != null && !battleField.IsFixed() )//バトルフィールドにヒットした
			{
				if(CheckAndUse(battleField))
				{
					action = TOUCH_UP_ACTION.HIT_BATTLE_FIELD;
				}
				else {
					action = TOUCH_UP_ACTION.NON_HIT_BATTLE_FIELD;
				}
				
			}else if(cb.gameObject.name == "btn_change")//交換ボタンにヒットした
			{
				action = TOUCH_UP_ACTION.HIT_BTN_CHANGE;
			}else//ストックにヒットした
			{
				CmpWarUnitPosition unitPosition = cb.GetComponent< CmpWarUnitPosition >();

				// A stock slot counts only while it is empty, so a slot that already holds a child
				// rejects the drop.
				if(unitPosition != null && cb.transform.childCount == 0) // 子が一匹もいないとき
				{
					action = TOUCH_UP_ACTION.HIT_STOCK;
				}
				else
				{
					action = TOUCH_UP_ACTION.NON_HIT_STOCK;
				}
			}

			// During the listed tutorial steps only battlefield drops are allowed. Any other
			// result becomes NON and the piece snaps back, and a successful placement is reported
			// through HitTutorialDeckObj.
			if (scene.localTutorialStatus_ != CmpWarScene.TUTORIAL_STATUS.NON)
			{
				switch (scene.state_)
				{
					case CmpWarScene.STATE.TUTORIAL_FIRST_TRHOW:
					case CmpWarScene.STATE.TUTORIAL_SECOND_TRHOW:
					case CmpWarScene.STATE.TUTORIAL_THIRD_TRHOW:
					case CmpWarScene.STATE.TUTORIAL_FIRST_COMBO:
					case CmpWarScene.STATE.TUTORIAL_SECOND_COMBO:
					case CmpWarScene.STATE.TUTORIAL_ABILITY_TRHOW:
					case CmpWarScene.STATE.TUTORIAL_FEVER_RULE:
					case CmpWarScene.STATE.TUTORIAL_FEVER_TRHOW:
					{
						if (action != TOUCH_UP_ACTION.HIT_BATTLE_FIELD &&
						    action != TOUCH_UP_ACTION.NON_HIT_BATTLE_FIELD)
						{
							action = TOUCH_UP_ACTION.NON;
						}
						else if (action == TOUCH_UP_ACTION.HIT_BATTLE_FIELD)
						{
							scene.HitTutorialDeckObj();
						}
						break;
					}
				}
			}

			switch(action)
			{
			case TOUCH_UP_ACTION.HIT_BATTLE_FIELD:
				
				// Snaps onto the cell and marks the piece fixed so triggers stop collecting. It
				// then unparents the piece for the DESTROY shrink and removes its collider.
				transform.position = cb.transform.position;
				SetFixed(true);
				
				state_ = STATE.DESTROY;
				parentObj_ = transform.parent;
				transform.parent = null;
				
				Destroy(gameObject.GetComponent<BoxCollider2D>());
				break;
				
			case TOUCH_UP_ACTION.NON_HIT_BATTLE_FIELD:
				// Forgets the rejected cell and returns home. isNotHitAnim_ starts the feedback
				// that Update plays in WAIT.
				fitObj_.Remove( cb );
				transform.localPosition = GetDefaultPos();
				isNotHitAnim_ = true;
				notHitAnimCounter_ = 0.0f;
                Singleton< WarSound >.instance.Play(SoundResource.SE_WAR_TYPE.UNIT_REMOVE);
				break;
				
            case TOUCH_UP_ACTION.HIT_BTN_CHANGE:
				parentObj_ = transform.parent;
				scene.RemoveUnit(gameObject, parentObj_ );
                Singleton< WarSound >.instance.Play(SoundResource.SE_WAR_TYPE.UNIT_BACK);
                break;
				
            case TOUCH_UP_ACTION.HIT_STOCK:
				// Moves the piece into the slot at its local origin, at full scale and with a new
				// default position. The scene is told which parent it left.
				parentObj_ = transform.parent;
				Vector3 pos = Vector3.zero;
				Transform target = cb.transform;
				transform.parent = target;

				transform.localPosition = pos;
				SetDefaultPos();
				Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);
				transform.localScale = scale;
				
				scene.StockUnit( parentObj_ );
                Singleton< WarSound >.instance.Play(SoundResource.SE_WAR_TYPE.UNIT_STOCK);
                break;
				
			case TOUCH_UP_ACTION.NON_HIT_STOCK:
				fitObj_.Remove( cb );
				transform.localPosition = GetDefaultPos();
                Singleton< WarSound >.instance.Play(SoundResource.SE_WAR_TYPE.UNIT_REMOVE);
                break;
				
			default:
				transform.localPosition = GetDefaultPos();
                Singleton< WarSound >.instance.Play(SoundResource.SE_WAR_TYPE.UNIT_REMOVE);
                break;
			}
		}
		else
		{
			// With no overlap at all, the drop simply returns the piece home.
			transform.localPosition = GetDefaultPos();
            Singleton< WarSound >.instance.Play(SoundResource.SE_WAR_TYPE.UNIT_REMOVE);
        }

        base.OnTouchUp( _touchPos );
	}

    protected abstract bool CheckAndUse(CmpWarBattleFieldAttribute _col);

	

	
	/// <summary>
	/// Returns true while the animation should go on. In this base version it ends once 0.25 s have
	/// accumulated, and subclasses may override it to animate.
	/// </summary>
	protected virtual bool OnNotHitAnimation()
	{
		notHitAnimCounter_ += Time.deltaTime;
		
		if(0.25f < notHitAnimCounter_)
        {
			return false;
		}
		
		return true;
	}
	

	#endregion
}
