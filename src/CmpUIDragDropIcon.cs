/*
 * Extends NGUI's UIDragDropItem with trace logging and lets callers query whether a drag is in
 * progress.
 */
using UnityEngine;

public class CmpUIDragDropIcon : UIDragDropItem
{
	public CmpUIDragDropIcon()
	{
	}

	protected override void Start()
	{
		base.Start();
	}

	private void OnDestroy()
	{
	}

	public override void StartDragging ()
	{
		base.StartDragging ();

		TraceLogUtility.Log("CmpUIDragDropIcon#StartDragging");

	}

	protected override void OnDragDropStart()
	{
		base.OnDragDropStart();

		TraceLogUtility.Log("CmpUIDragDropIcon#OnDragDropStart");
	}

	protected override void OnDragDropRelease(GameObject surface)
	{
		TraceLogUtility.Log("CmpUIDragDropIcon#OnDragDropRelease");

		// A cloned icon is destroyed on release instead of going through the base drop handling.
		// This class's logging-only OnDragDropEnd is called in its place.
		if(!cloneOnDrag)
		{
			base.OnDragDropRelease(surface);
		}
		else
		{
			NGUITools.Destroy(gameObject);
			OnDragDropEnd();
		}
	}

	protected override void OnDragDropEnd()
	{
		TraceLogUtility.Log("CmpUIDragDropIcon#onDragDropEnd ");
	}
	
	public bool IsDragging()
	{
		return mDragging;
	}
}
