// Stand-in for part of the NGUI plug-in: UIButton, a clickable widget: on OnClick (sent by the UI camera,
// here by the console player) it executes its onClick delegates; it swaps its sprite by state.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] string mNormalSprite;
	[SerializeField] Sprite mNormalSprite2D;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	[System.NonSerialized] UISprite mSprite;
	[System.NonSerialized] UI2DSprite mSprite2D;

	/// <summary>Takes clicks when enabled and its collider (if it has one) is enabled.</summary>
	public override bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				return col.enabled;
			}
			Collider2D col2D = GetComponent<Collider2D>();
			return col2D == null || col2D.enabled;
		}
		set
		{
			if (isEnabled == value)
			{
				return;
			}
			Collider col = GetComponent<Collider>();
			Collider2D col2D = GetComponent<Collider2D>();
			if (col != null)
			{
				col.enabled = value;
			}
			else if (col2D != null)
			{
				col2D.enabled = value;
			}
			else
			{
				enabled = value;
			}
			foreach (UIButton btn in GetComponents<UIButton>())
			{
				btn.SetState(value ? State.Normal : State.Disabled, false);
			}
		}
	}

	/// <summary>Sprite name shown in the normal state.</summary>
	public string normalSprite
	{
		get
		{
			if (!mInitDone)
			{
				OnInit();
			}
			return mNormalSprite;
		}
		set
		{
			if (!mInitDone)
			{
				OnInit();
			}
			if (mSprite != null && !string.IsNullOrEmpty(mNormalSprite) && mNormalSprite == mSprite.spriteName)
			{
				mNormalSprite = value;
				SetSprite(value);
			}
			else
			{
				mNormalSprite = value;
				if (mState == State.Normal)
				{
					SetSprite(value);
				}
			}
		}
	}

	/// <summary>Unity sprite shown in the normal state (for a UI2DSprite button).</summary>
	public Sprite normalSprite2D
	{
		get
		{
			if (!mInitDone)
			{
				OnInit();
			}
			return mNormalSprite2D;
		}
		set
		{
			if (!mInitDone)
			{
				OnInit();
			}
			if (mSprite2D != null && mNormalSprite2D == mSprite2D.sprite2D)
			{
				mNormalSprite2D = value;
				SetSprite(value);
			}
			else
			{
				mNormalSprite2D = value;
				if (mState == State.Normal)
				{
					SetSprite(value);
				}
			}
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		mSprite = mWidget as UISprite;
		mSprite2D = mWidget as UI2DSprite;
		if (mSprite != null && string.IsNullOrEmpty(mNormalSprite))
		{
			mNormalSprite = mSprite.spriteName;
		}
		if (mSprite2D != null && mNormalSprite2D == null)
		{
			mNormalSprite2D = mSprite2D.sprite2D;
		}
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		if (mSprite != null)
		{
			switch (state)
			{
				case State.Normal: SetSprite(mNormalSprite); break;
				case State.Hover: SetSprite(string.IsNullOrEmpty(hoverSprite) ? mNormalSprite : hoverSprite); break;
				case State.Pressed: SetSprite(string.IsNullOrEmpty(pressedSprite) ? mNormalSprite : pressedSprite); break;
				case State.Disabled: SetSprite(string.IsNullOrEmpty(disabledSprite) ? mNormalSprite : disabledSprite); break;
			}
		}
		else if (mSprite2D != null && state == State.Normal)
		{
			SetSprite(mNormalSprite2D);
		}
	}

	void SetSprite(string sp)
	{
		if (mSprite != null && !string.IsNullOrEmpty(sp) && mSprite.spriteName != sp)
		{
			mSprite.spriteName = sp;
		}
	}

	void SetSprite(Sprite sp)
	{
		if (sp != null && mSprite2D != null && mSprite2D.sprite2D != sp)
		{
			mSprite2D.sprite2D = sp;
		}
	}

	/// <summary>A click: runs the onClick delegates (with UIButton.current set) when the button is enabled.</summary>
	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}
}
