// Stand-in for part of the NGUI plug-in: UIProgressBar, a 0..1 value shown as a bar; setting it runs onChange.
// The base of UISlider and UIScrollBar.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public delegate void OnDragFinished();

	/// <summary>The bar whose onChange is running.</summary>
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>Called when a drag of the bar ends.</summary>
	public OnDragFinished onDragFinished;

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { Set(value, true); }
	}

	protected virtual void Start()
	{
		if (current == null && onChange.Count > 0)
		{
			Notify();
		}
	}

	protected void Set(float val, bool notify)
	{
		val = Mathf.Clamp01(val);
		if (mValue == val)
		{
			return;
		}
		mValue = val;
		if (notify && gameObject.activeInHierarchy && EventDelegate.IsValid(onChange))
		{
			Notify();
		}
	}

	void Notify()
	{
		UIProgressBar before = current;
		current = this;
		try
		{
			EventDelegate.Execute(onChange);
		}
		finally
		{
			current = before;
		}
	}
}
