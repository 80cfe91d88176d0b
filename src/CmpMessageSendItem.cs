/*
 * Shows one selectable stock message in the send list. SetData stores the master entry and sets
 * Init; Update then starts CreateItem, which shows the body as text, or for type 4 as a sprite
 * named by the body minus its image extension. OnItemClick passes the entry to whatever
 * clickDelegate_ holds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

public class CmpMessageSendItem: UnityEngine.MonoBehaviour
{
	private enum State
	{
		Idle		= 0x0,
		Init		= 0x1,
		Setting		= 0x2,
		View		= 0x3,
		Gone		= 0x4,
	};

	public delegate void OnItemClickDelegate(MasterChatMessageData _messageData);
	
	public static readonly string PrefabPath = "Prefabs/Message/MessageSendItem";
	public static readonly string IMAGE_EXTENSIONS = "\\.(jpg|jpeg|gif|png)$";
	
	private State state_;

	public MasterChatMessageData messageData_;
	public UILabel labelMessage_;
	public UnityEngine.GameObject frameIcon_;
	public UISprite icon_;

	/// <summary>
	/// Set by the owning window; while it is null, clicks do nothing.
	/// </summary>
	public OnItemClickDelegate clickDelegate_;

	void OnDestory()
	{
		messageData_		= null;
		labelMessage_		= null;
		frameIcon_			= null;
		icon_				= null;
		clickDelegate_		= null;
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
			if (messageData_.type_ != 4)
			{
				frameIcon_.SetActive(false);
				
				labelMessage_.text = messageData_.body_;
			}
			else
			{
				labelMessage_.text = string.Empty;
				
				frameIcon_.SetActive(true);
				try
				{
					string fileName = messageData_.body_;
					// "hello.gif" yields the sprite name "hello"; an exception while assigning the
					// sprite is logged and the icon frame is hidden instead.
					fileName = Regex.Replace(fileName, IMAGE_EXTENSIONS, string.Empty, RegexOptions.Singleline);
					
					icon_.spriteName = fileName;
				}catch(System.Exception e)
				{
					TraceLogUtility.Log(e.ToString());
					frameIcon_.SetActive(false);
				}
			}
		}
		// Waits one frame before settling the state; with no data the row goes Gone and is
		// deactivated on a later Update.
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

	public void SetData(MasterChatMessageData _messageData)
	{
		messageData_	= _messageData;
		gameObject.SetActive(true);
		
		state_ = State.Init;
	}

	public void OnItemClick()
	{
		if (clickDelegate_ != null)
		{
			clickDelegate_(messageData_);
		}
	}
	
}
