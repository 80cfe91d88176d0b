// Stand-in for part of the NGUI plug-in: UIInput, a text field: its value (cut to characterLimit) is shown
// in its label, or the label's own starting text (the hint) while the value is empty; a change of the value runs
// its onChange delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>The label that shows the text.</summary>
	public UILabel label;

	/// <summary>Most characters the value may hold; 0 for no limit.</summary>
	public int characterLimit = 0;

	/// <summary>Run when the value changes.</summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";

	[System.NonSerialized] bool mInitDone = false;
	[System.NonSerialized] string mDefaultText = "";

	public string value
	{
		get
		{
			if (!mInitDone)
			{
				Init();
			}
			return mValue;
		}
		set
		{
			if (!mInitDone)
			{
				Init();
			}
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit)
			{
				v = v.Substring(0, characterLimit);
			}
			if (mValue != v)
			{
				mValue = v;
				UpdateLabel();
				EventDelegate.Execute(onChange);
			}
		}
	}

	void Start()
	{
		if (!mInitDone)
		{
			Init();
		}
		UpdateLabel();
	}

	void Init()
	{
		mInitDone = true;
		if (label != null)
		{
			mDefaultText = label.text;
		}
	}

	void UpdateLabel()
	{
		if (label != null)
		{
			label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
		}
	}
}
