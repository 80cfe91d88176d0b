// Stand-in for part of the NGUI plug-in: UIToggle, a checkbox / tab: a click flips its value and its
// onChange delegates run (also once at Start with the starting value, as NGUI does).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool startsActive = false;

	[System.NonSerialized] bool mIsActive = true;
	[System.NonSerialized] bool mStarted = false;

	/// <summary>Whether the toggle is on; setting it runs onChange when it changes.</summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
			{
				startsActive = value;
			}
			else
			{
				Set(value);
			}
		}
	}

	void Start()
	{
		if (mStarted)
		{
			return;
		}
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled && UICamera.currentTouchID != -2)
		{
			value = !value;
		}
	}

	void Set(bool state)
	{
		if (mIsActive == state)
		{
			return;
		}
		mIsActive = state;
		if (current == null)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = null;
			}
		}
	}
}
