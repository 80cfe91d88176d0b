// Stand-in for part of the NGUI plug-in: UIScrollView, content moved inside a clipping panel. Moving it shifts
// the object and the panel's clip offset the opposite way, as NGUI does; a drag (of an item that hands it on) moves
// it with the finger, and it stops where it is let go (no momentum).
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	[System.NonSerialized] UIPanel mPanel;
	[System.NonSerialized] bool mStartKept = false;
	[System.NonSerialized] Vector3 mStartPos;
	[System.NonSerialized] Vector2 mStartOffset;
	[System.NonSerialized] bool mDragging;

	/// <summary>The clipping panel on the same object.</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
				if (mPanel == null)
				{
					mPanel = gameObject.AddComponent<UIPanel>();
				}
			}
			return mPanel;
		}
	}

	internal bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || movement == Movement.Custom; }
	}

	internal bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || movement == Movement.Custom; }
	}

	void Awake()
	{
		KeepStart();
	}

	// The position the content starts at: ResetPosition returns there.
	void KeepStart()
	{
		if (!mStartKept)
		{
			mStartKept = true;
			mStartPos = transform.localPosition;
			mStartOffset = panel.clipOffset;
		}
	}

	/// <summary>Moves the content by the given amount (and the clip region the opposite way).</summary>
	public void MoveRelative(Vector3 relative)
	{
		KeepStart();
		transform.localPosition = transform.localPosition + relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
	}

	/// <summary>Scrolls back to the start (the top / left of the content).</summary>
	public void ResetPosition()
	{
		KeepStart();
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(mStartPos.x, mStartPos.y, pos.z);
		panel.clipOffset = mStartOffset;
	}

	/// <summary>Brings the scroll bars in line with the content's position (the content stays where it is).</summary>
	public void UpdatePosition()
	{
		UpdateScrollbars(true);
	}

	/// <summary>Sets the scroll bars from the content's position: the stand-in's scroll views have no scroll bars.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
	}

	/// <summary>A press on the content (or an item on it): let go after a drag, the drag is finished and the content stops.</summary>
	public void Press(bool pressed)
	{
		if (!pressed && mDragging)
		{
			mDragging = false;
			if (onDragFinished != null)
			{
				onDragFinished();
			}
			if (onStoppedMoving != null)
			{
				onStoppedMoving();
			}
		}
	}

	/// <summary>A drag by a finger that moved delta pixels on the screen: the content follows it along the axes it may move on.</summary>
	public void Drag(Vector2 delta)
	{
		if (!mDragging)
		{
			mDragging = true;
			if (onDragStarted != null)
			{
				onDragStarted();
			}
		}
		UICamera ui = UICamera.first;
		Camera cam = ui != null && ui.GetComponent<Camera>() != null ? ui.GetComponent<Camera>() : Camera.main;
		if (cam == null)
		{
			return;
		}
		Vector3 world = cam.ScreenToWorldPoint(new Vector3(delta.x, delta.y, 0f)) - cam.ScreenToWorldPoint(Vector3.zero);
		Vector3 local = transform.parent != null ? transform.parent.InverseTransformPoint(world) - transform.parent.InverseTransformPoint(Vector3.zero) : world;
		MoveRelative(new Vector3(canMoveHorizontally ? local.x : 0f, canMoveVertically ? local.y : 0f, 0f));
	}
}
