// Stand-in for part of the NGUI plug-in: UIDragDropItem, an item that can be dragged (or a copy of it, with
// cloneOnDrag) and dropped. It follows the OnPress / OnDragStart / OnDrag / OnDragEnd events NGUI's camera
// sends; while dragged it is held by the drag-drop root (UIDragDropRoot.root) when the scene has one, and the
// touch's dragged object is the item (or its copy); the object under the touch at release is not known here,
// so the drop surface is null.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	public enum Restriction
	{
		None,
		Horizontal,
		Vertical,
		PressAndHold,
	}

	public Restriction restriction = Restriction.None;
	public bool cloneOnDrag = false;
	public float pressAndHoldDelay = 1f;
	public bool interactable = true;

	[System.NonSerialized] protected Transform mTrans;
	[System.NonSerialized] protected bool mPressed = false;
	[System.NonSerialized] protected bool mDragging = false;
	[System.NonSerialized] protected UICamera.MouseOrTouch mTouch;
	[System.NonSerialized] protected float mDragStartTime = 0f;

	protected virtual void Start()
	{
		mTrans = transform;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!interactable || UICamera.currentTouchID == -2 || UICamera.currentTouchID == -3)
		{
			return;
		}
		if (isPressed)
		{
			if (!mPressed)
			{
				mTouch = UICamera.currentTouch;
				mDragStartTime = RealTime.time + pressAndHoldDelay;
				mPressed = true;
			}
		}
		else if (mPressed && mTouch == UICamera.currentTouch)
		{
			mPressed = false;
			mTouch = null;
		}
	}

	protected virtual void Update()
	{
		if (restriction == Restriction.PressAndHold && mPressed && !mDragging && mDragStartTime < RealTime.time)
		{
			StartDragging();
		}
	}

	protected virtual void OnDragStart()
	{
		if (!interactable || !enabled || mTouch != UICamera.currentTouch)
		{
			return;
		}
		if (restriction != Restriction.None)
		{
			if (restriction == Restriction.PressAndHold)
			{
				return;
			}
			Vector2 delta = mTouch != null ? mTouch.totalDelta : Vector2.zero;
			if (restriction == Restriction.Horizontal && Mathf.Abs(delta.x) < Mathf.Abs(delta.y))
			{
				return;
			}
			if (restriction == Restriction.Vertical && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
			{
				return;
			}
		}
		StartDragging();
	}

	/// <summary>Starts dragging this item, or a copy of it beside it when cloneOnDrag is set.</summary>
	public virtual void StartDragging()
	{
		if (!interactable || mDragging)
		{
			return;
		}
		if (cloneOnDrag)
		{
			mPressed = false;
			GameObject clone = NGUITools.AddChild(transform.parent != null ? transform.parent.gameObject : null, gameObject);
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localRotation = transform.localRotation;
			clone.transform.localScale = transform.localScale;
			UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
			if (item != null)
			{
				if (mTouch != null)
				{
					mTouch.dragged = clone;
				}
				item.mTouch = mTouch;
				item.mPressed = true;
				item.mDragging = true;
				item.Start();
				item.OnDragDropStart();
			}
		}
		else
		{
			if (mTouch != null)
			{
				mTouch.dragged = gameObject;
			}
			mDragging = true;
			OnDragDropStart();
		}
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (!interactable || !mDragging || !enabled || mTouch != UICamera.currentTouch)
		{
			return;
		}
		OnDragDropMove(delta);
	}

	protected virtual void OnDragEnd()
	{
		if (!interactable || !enabled || mTouch != UICamera.currentTouch)
		{
			return;
		}
		StopDragging(null);
	}

	/// <summary>Ends the drag: drops the item on the surface.</summary>
	public void StopDragging(GameObject surface)
	{
		if (mDragging)
		{
			mDragging = false;
			OnDragDropRelease(surface);
		}
	}

	protected virtual void OnDragDropStart()
	{
		if (mTrans == null)
		{
			mTrans = transform;
		}
		if (UIDragDropRoot.root != null)
		{
			mTrans.parent = UIDragDropRoot.root;
		}
	}

	protected virtual void OnDragDropMove(Vector2 delta)
	{
		mTrans.localPosition = mTrans.localPosition + new Vector3(delta.x, delta.y, 0f);
	}

	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (!cloneOnDrag)
		{
			mTouch = null;
			mPressed = false;
			OnDragDropEnd();
		}
		else
		{
			NGUITools.Destroy(gameObject);
		}
	}

	protected virtual void OnDragDropEnd()
	{
	}
}
