// Stand-in for part of the NGUI plug-in: UIButtonColor, which tints the button's widget by its state
// (normal, hover, pressed, disabled); the base of UIButton.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	[System.NonSerialized] protected State mState = State.Normal;
	[System.NonSerialized] protected bool mInitDone = false;
	[System.NonSerialized] protected UIWidget mWidget;
	[System.NonSerialized] protected Color mDefaultColor = Color.white;

	/// <summary>The widget's color in the normal state.</summary>
	public Color defaultColor
	{
		get
		{
			if (!mInitDone)
			{
				OnInit();
			}
			return mDefaultColor;
		}
		set
		{
			if (!mInitDone)
			{
				OnInit();
			}
			mDefaultColor = value;
			State st = mState;
			mState = State.Disabled;
			SetState(st, false);
		}
	}

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	/// <summary>Whether the button takes clicks.</summary>
	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		mWidget = GetComponent<UIWidget>();
		if (mWidget != null)
		{
			mDefaultColor = mWidget.color;
		}
	}

	protected virtual void Start()
	{
		if (!mInitDone)
		{
			OnInit();
		}
		if (!isEnabled)
		{
			SetState(State.Disabled, true);
		}
	}

	protected virtual void OnEnable()
	{
		if (mInitDone)
		{
			SetState(isEnabled ? State.Normal : State.Disabled, true);
		}
	}

	/// <summary>Changes the state and tints the widget for it.</summary>
	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone)
		{
			OnInit();
		}
		if (mState != state)
		{
			mState = state;
			UpdateColor();
		}
	}

	void UpdateColor()
	{
		if (mWidget == null)
		{
			return;
		}
		switch (mState)
		{
			case State.Hover: mWidget.color = hover; break;
			case State.Pressed: mWidget.color = pressed; break;
			case State.Disabled: mWidget.color = disabledColor; break;
			default: mWidget.color = mDefaultColor; break;
		}
	}
}
