// Stand-in for part of the NGUI plug-in: UIScrollView, content moved inside a clipping panel. Moving it shifts
// the object and the panel's clip offset the opposite way, as NGUI does; there is no dragging in the console.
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
}
