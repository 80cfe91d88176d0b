/*
 * Fills an NGUI dialog window from a Dialog.DialogItem and forwards its button clicks and its
 * dismissal to delegates keyed by the item's id. Setting stores the item and, unless the item is
 * marked custom, lays out the title, texts, buttons, close button and footer. Clicks reach
 * clickDelegate_ only while the window is in the View state, and dismissDelegate_ fires when an
 * animation finishes with the window in the Close state.
 */
using UnityEngine;

/// <summary>
/// Dialog
/// </summary>
public class CmpUIDialog : CmpUIWindow
{
	public UILabel bigTextLabel_;
	public UILabel textLabel_;
	public UIButton negativeButton_;
	public UILabel negativeLabel_;
	public UIButton positiveButton_;
	public UILabel positiveLabel_;
	public UIButton closeButton_;
	public UILabel footerLabel_;

	public delegate void OnClickDelegate(int _id, Dialog.DialogButtonType _type);
	public OnClickDelegate clickDelegate_;
	public delegate void OnDismissFinish(int _id);
	public OnDismissFinish dismissDelegate_;

	private Dialog.DialogItem dialogItem_;

	public CmpUIDialog()
	{
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		bigTextLabel_ = null;
		textLabel_ = null;
		negativeButton_ = null;
		positiveButton_ = null;
		closeButton_ = null;
		dialogItem_ = null;
		clickDelegate_ = null;
		dismissDelegate_ = null;
		footerLabel_ = null;
	}

	void Start()
	{
	}
	
	
	// Update is called once per frame
	void Update()
	{
	}

	public void Setting(Dialog.DialogItem _item)
	{
		dialogItem_ = _item;

		// Custom items keep whatever the prefab shows; only the item reference is stored, for its
		// id.
		if(!dialogItem_.isCustom_)
		{
			SettingTitle();
			SettingTextArea();
			SettingButtonArea();
			SettingCloseButton();
			SettingFooterText();
		}
	}

	protected virtual void SettingFooterText()
	{
		if(dialogItem_ != null)
		{
			if(footerLabel_ != null)
			{
				footerLabel_.text = dialogItem_.footerText_;
			}
		}
	}

	/// <summary>
	/// タイトル
	/// </summary>
	protected virtual void SettingTitle()
	{
		if(dialogItem_ != null)
		{
			SetTitle(dialogItem_.title_);

		}
	}

	/// <summary>
	/// テキストエリア
	/// </summary>
	protected virtual void SettingTextArea()
	{
		if(dialogItem_ != null)
		{
			if(string.IsNullOrEmpty(dialogItem_.bigText_))
			{
				// With no big text, the big label is emptied and the body label's top is anchored
				// to it with zero offsets, so the body moves up into its place.
				if(textLabel_ && bigTextLabel_)
				{
					bigTextLabel_.text = string.Empty;
					textLabel_.topAnchor.Set(bigTextLabel_.transform, 0, 0);
				}
			}
			else
			{
				if(bigTextLabel_)
				{
					bigTextLabel_.text = dialogItem_.bigText_;
				}
			}

			// A null text leaves the label's prefab text unchanged, while an empty string clears
			// it.
			if(dialogItem_.text_ != null)
			{
				if(textLabel_)
				{
					textLabel_.text = dialogItem_.text_;
				}
			}
		}
	}

	/// <summary>
	/// ボタンエリア
	/// </summary>
	protected virtual void SettingButtonArea()
	{
		if(dialogItem_ != null)
		{
			bool nottext = false;
			// Only null hides a button; an empty string still shows it, with a blank label.
			if(dialogItem_.negativeText_ == null)
			{
				if(negativeButton_)
				{
					negativeButton_.gameObject.SetActive(false);
				}
				nottext = true;
			}
			else
			{
				if(negativeButton_)
				{
					negativeButton_.gameObject.SetActive(true);
					if(negativeLabel_)
					{
						negativeLabel_.text = dialogItem_.negativeText_;
					}
				}
			}

			// positiveボタン
			if(dialogItem_.positiveText_ == null)
			{
				if(positiveButton_)
				{
					positiveButton_.gameObject.SetActive(false);
				}
			}
			else
			{
				if(positiveButton_)
				{
					positiveButton_.gameObject.SetActive(true);
					if(positiveLabel_)
					{
						positiveLabel_.text = dialogItem_.positiveText_;
					}

					// negativeボタンがnullだったら、真ん中に来るように移動
					if(nottext)
					{
						Vector3 pos = positiveButton_.transform.localPosition;
						pos.x = 0;
						positiveButton_.transform.localPosition = pos;
					}
				}
			}
		}

	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	protected virtual void SettingCloseButton()
	{
		// The close button is hidden only when an item is set and its isClose_ is false. With no
		// item, the button is shown.
		if(dialogItem_ != null && dialogItem_.isClose_ == false)
		{
			if(closeButton_)
			{
				closeButton_.gameObject.SetActive(false);
			}
		}
		else
		{
			if(closeButton_)
			{
				closeButton_.gameObject.SetActive(true);
			}
		}
	}

    protected override void OpenSetup()
    {
        base.OpenSetup();
    }

    protected override void CloseSetup()
    {
        base.CloseSetup();
    }

	public override void OnAnimationFinish(CmpUITweenControl _uiControl)
	{
		base.OnAnimationFinish(_uiControl);

		// 終了アニメーション完了
		if(state_ == State.Close && dismissDelegate_ != null)
		{
			if(dialogItem_ != null)
			{
				dismissDelegate_(dialogItem_.id_);
			}
		}
	}

	private void ClickButton(Dialog.DialogButtonType _type)
	{
		// Clicks in any state other than View are dropped, and forwarding a click does not close
		// the dialog here.
		if(state_ != State.View)
		{
			return;
		}

		if(clickDelegate_ != null)
		{
			if(dialogItem_ != null)
			{
				clickDelegate_(dialogItem_.id_, _type);
			}
		}
	}

	public void OnNegativeButton()
	{
		ClickButton(Dialog.DialogButtonType.Negative);
	}

	public void OnPositiveButton()
	{
		ClickButton(Dialog.DialogButtonType.Positive);
	}

	public void OnCloseButton()
	{
		ClickButton(Dialog.DialogButtonType.Close);
	}
}
