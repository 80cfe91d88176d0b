// Stand-in for part of the NGUI plug-in: UICamera, the camera component that turns touches into events
// (OnClick, OnPress, OnDrag… sent to the touched object). The console player sends those messages itself;
// this keeps the event state NGUI exposes (current camera, touch and touch id, fall-through object).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>One touch (or the mouse): how far it has moved since it was pressed.</summary>
	public class MouseOrTouch
	{
		public Vector2 totalDelta;
		/// <summary>The object being dragged by this touch (a drag-drop item or its copy).</summary>
		public GameObject dragged;
	}

	static readonly List<UICamera> list_ = new List<UICamera>();
	static Camera currentCamera_;

	/// <summary>Id of the touch that sent the current event: -1 the left mouse button / a tap, -2 right, -3 middle.</summary>
	public static int currentTouchID = -1;

	/// <summary>The touch that sent the current event (null when none is held).</summary>
	public static MouseOrTouch currentTouch = null;

	/// <summary>The object that receives events that hit nothing.</summary>
	public static GameObject fallThrough;

	/// <summary>The first live UI camera of the scene.</summary>
	public static UICamera first
	{
		get
		{
			foreach (UICamera cam in list_)
			{
				if (cam != null && cam.enabled)
				{
					return cam;
				}
			}
			return null;
		}
	}

	/// <summary>The camera that sent the current event: the first UI camera's, else the main camera.</summary>
	public static Camera currentCamera
	{
		// NGUI leaves this null unless an event or code sets it; this stub falls back to the first
		// UI camera, else Camera.main.
		get
		{
			if (currentCamera_ != null)
			{
				return currentCamera_;
			}
			UICamera ui = first;
			Camera cam = ui != null ? ui.GetComponent<Camera>() : null;
			return cam != null ? cam : Camera.main;
		}
		set
		{
			currentCamera_ = value;
		}
	}

	void OnEnable()
	{
		if (!list_.Contains(this))
		{
			list_.Add(this);
		}
	}

	void OnDisable()
	{
		list_.Remove(this);
	}
}
