// Stand-in for part of the NGUI plug-in: UIToggle, a checkbox / tab: a click flips its value and its
// onChange delegates run (also once at Start with the starting value, as NGUI does). Tabs of one group
// (a number the scene file sets) act as one: the one turned on turns the others off, and a click on the
// one that is on leaves it on.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>The group the scene file puts the toggle in; 0 is none.</summary>
	public int group = 0;

	/// <summary>The enabled toggles (those a group turns off).</summary>
	static readonly List<UIToggle> list_ = new List<UIToggle>();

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

	void OnEnable()
	{
		list_.Add(this);
	}

	void OnDisable()
	{
		list_.Remove(this);
	}

	void OnClick()
	{
		if (enabled && UICamera.currentTouchID != -2 && (group == 0 || !value))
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
		if (state && group != 0)
		{
			foreach (UIToggle other in list_.ToArray())
			{
				if (other != this && other.group == group)
				{
					if (!other.mStarted)
					{
						other.startsActive = false;
					}
					else if (other.mIsActive)
					{
						other.Set(false);
					}
				}
			}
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
