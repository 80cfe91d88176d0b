/*
 * Shows one received chat message as a list row. SetData stores the message and sets Init; the
 * next Update starts CreateItem, which fills the name, the date and either text or an image
 * sprite. After one frame it marks the row View, or Gone when no message was given, and Gone
 * deactivates the object on the following Update.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

public class CmpMessageHistoryItem: UnityEngine.MonoBehaviour
{
	private enum State
	{
		Idle		= 0x0,
		Init		= 0x1,
		Setting		= 0x2,
		View		= 0x3,
		Gone		= 0x4,
	};
	
	public static readonly string PrefabPath = "Prefabs/Message/MessageHistoryItem";
	/// <summary>
	/// Matches a trailing image extension case-sensitively, so "smile.png" becomes the sprite name
	/// "smile" while "smile.PNG" is left unchanged.
	/// </summary>
	public static readonly string IMAGE_EXTENSIONS = "\\.(jpg|jpeg|gif|png)$";
	
	private State state_;

	public API.ChatMessage messageData_;
	public string messageBody_;
	public UILabel labelSendUserName_;
	public UILabel labelMessage_;
	public UILabel labelSendDate_;
	public UISprite spriteFrame_;
	public UnityEngine.GameObject frameIcon_;
	public UISprite icon_;

	private int position_;

	void OnDestory()
	{
		messageData_ = null;
		labelSendUserName_ = null;
		labelMessage_ = null;
		labelSendDate_ = null;
		spriteFrame_ = null;
		frameIcon_ = null;
		icon_ = null;
	}

	// Use this for initialization
	void Awake ()
	{
		Init();
	}

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch (state_)
		{
		case State.Init:
			StartCoroutine(CreateItem());
			state_ = State.Setting;
			break;

		case State.Gone:
			gameObject.SetActive(false);
			state_ = State.Idle;
			break;
		}
	}

	void Init()
	{
		state_ = State.Idle;
	}

	IEnumerator CreateItem()
	{
		if (messageData_ != null)
		{
			labelSendUserName_.text = messageData_.fromUserName_;
			
			var dateFormatInfo = new System.Globalization.CultureInfo("ja-JP", false);
			dateFormatInfo.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
			
			// Formats with the ja-JP culture on the Japanese calendar; tt inserts that culture's
			// AM/PM designator before the 24-hour H:mm.
			labelSendDate_.text = messageData_.sendDate_.ToString("M/d ttH:mm", dateFormatInfo);
			
			// Even positions draw the frame opaque and odd ones at 0.75, which stripes the list.
			if (position_ % 2 == 0)
			{
				spriteFrame_.alpha = 1.0f;
			}
			else
			{
				spriteFrame_.alpha = 0.75f;
			}
			
			// The message number is zero-padded to five digits and its first two digits are taken
			// as the type: 4012 gives "04012", then 4, the image type, while 12345 gives 12.
			int messageType = int.Parse(string.Format("{0:00000}", messageData_.messageNumber_).Substring(0, 2));
			if (messageType != 4)
			{
				frameIcon_.SetActive(false);
				
				labelMessage_.text = messageBody_;
			}
			else
			{
				labelMessage_.text = string.Empty;
				
				frameIcon_.SetActive(true);
				try
				{
					string fileName = messageBody_;
					fileName = Regex.Replace(fileName, IMAGE_EXTENSIONS, string.Empty, RegexOptions.Singleline);
					
					icon_.spriteName = fileName;
				}catch(System.Exception e)
				{
					TraceLogUtility.Log(e.ToString());
					frameIcon_.SetActive(false);
				}
			}
		}
		yield return 0;
		
		if (messageData_ != null)
		{
			state_ = State.View;
		}
		else
		{
			SetGone();
		}
	}

	public void SetGone()
	{
		state_ = State.Gone;
	}

	public void SetData(API.ChatMessage _messageData, int _position, string _messageBody)
	{
		messageData_	= _messageData;
		position_	= _position;
		messageBody_ = _messageBody;
		gameObject.SetActive(true);
		
		state_ = State.Init;
	}
}
