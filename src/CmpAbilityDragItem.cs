/*
 * NGUI drag item for an ability icon that forwards its press and drag events to the attached
 * CmpPlayerAbility. OnPress tracks the press per touch. For a horizontally restricted item,
 * OnDragStart abandons the drag when the finger moved more vertically than horizontally. On
 * release, finishDelegate_ runs first, and then the item goes to the base release handling or, if
 * it is a drag clone, is destroyed.
 */
using UnityEngine;
using Battle;

public class CmpAbilityDragItem : UIDragDropItem
{
	public CmpPlayerAbility abilityControl_;

	//アビリティドラッグ時の終了デリゲート.
	public delegate void OnDragFinish();

	// 終了デリゲート.
    public OnDragFinish finishDelegate_ { get; set; }

	/// <summary>
	/// Gets the ability.
	/// </summary>
	/// <returns>The ability.</returns>
	public PlayerAbility GetAbility()
	{
		return ( abilityControl_.abilityData_ );
	}

	/// <summary>
	/// 開放.
	/// </summary>
	void OnDestroy()
	{
		finishDelegate_ = null;
		abilityControl_ = null;
	}

    // ドラッグ開始
    public override void StartDragging()
    {
        base.StartDragging();

        if ( abilityControl_)
        {
            abilityControl_.OnDragStart();
        }
        else
        {
            TraceLogUtility.ErrorLog( "Not" );
        }
    }

	// ドラッグ＆ドロップ開始.
	protected override void OnDragDropStart()
	{
		base.OnDragDropStart();

        if (abilityControl_)
        {
            abilityControl_.OnDragDropStart( gameObject );
        }
	}

	// ドラッグドロップ終了.
	protected override void OnDragDropRelease( GameObject surface )
	{
		if( finishDelegate_ != null )
		{
			// Runs before any release handling, so the listener is called before a clone is
			// destroyed.
			finishDelegate_();
		}
		
		if ( !cloneOnDrag )
		{
			base.OnDragDropRelease( surface );
		}
		else
		{
			// An item created by cloneOnDrag is destroyed instead of being dropped.
			NGUITools.Destroy( gameObject );
			OnDragDropEnd();
		}
	}

	/// <summary>
	/// Raises the drag drop end event.
	/// </summary>
	override protected void OnDragDropEnd() {}

	/// <summary>
	/// ドラック中かどうか.
	/// </summary>
	/// <returns>The dragging.</returns>
	public bool IsDragging()
	{
		return ( mDragging );
	}

	/// <summary>
	/// キャンセル処理.
	/// </summary>
	public void Cancel()
	{
		// Clears the press state without sending PressEvent.
		mPressed = false;
		mTouch = null;
	}

	// Press.
	protected override void OnPress( bool isPressed )
	{        
        if ( HuntingGameManager.instance.isTouchDisable_ )
        {
            return;
        }

		// NGUI uses touch IDs -2 and -3 for the right and middle mouse buttons, so only other
		// touches can press the icon.
		if ( !interactable
		    || UICamera.currentTouchID == -2
		    || UICamera.currentTouchID == -3 )
		{
			return;
		}

		if ( isPressed)
		{
			if ( !mPressed )
			{
				mTouch = UICamera.currentTouch;
				// The press-and-hold delay is counted from this press, in real time.
				mDragStartTime = RealTime.time + pressAndHoldDelay;
				
				mPressed = true;
			}
		}
		else if ( mPressed && mTouch == UICamera.currentTouch )
		{
			// A release counts only when it comes from the touch that started the press.
			mPressed = false;
			mTouch = null;
		}

        if ( abilityControl_)
        {
            // Sent for every press or release that gets this far, even when mPressed did not
            // change.
            abilityControl_.PressEvent( mPressed, true );
        }
	}

	//  移動検知
    protected override void OnDragStart()
    {
        if (!interactable)
        {
            return;
        }

        if (!enabled || mTouch != UICamera.currentTouch)
        {
            return;
        }

        // フリック操作のチェック.
        if (restriction != Restriction.None)
        {
            if (restriction == Restriction.Horizontal)
            {
                Vector2 v = mTouch.totalDelta;

                // The movement is more vertical than horizontal, so the press is reported as ended
                // and no drag starts.
                if (Mathf.Abs(v.x) < Mathf.Abs(v.y))
                {
                    abilityControl_.PressEvent(false, false);
                    return;
                }
            }
        }

        base.OnDragStart();
    }
}
