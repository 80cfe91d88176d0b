/*
 * Shows the chat messages sent to one user, newest first. OpenWindow resets the flags, moves the
 * window into view, destroys old rows and loads the master message table, which is kept for later
 * opens; Load then calls Open, and OpenSetup sets the header and requests the message list from
 * the server. Update waits until the table is loaded and the list has arrived, then builds one
 * CmpMessageHistoryItem per message in a single pass and lays them out with the grid. isConnect_
 * blocks overlapping requests and isOverlap_ blocks repeated close clicks.
 */
using System.Collections;
using System.Collections.Generic;

public class CmpUIMessageHistoryWindow: CmpUIWindow
{
	public static readonly string PrefabPath = "Prefabs/Message/MessageHistoryWindow";
	/// <summary>
	/// Hiding parks the window 1000 units up rather than deactivating it, so Start and SetHide move
	/// it off screen and OpenWindow moves it back to the origin.
	/// </summary>
	private static readonly UnityEngine.Vector3 InvisibleAnchor = new UnityEngine.Vector3(0.0f, 1000.0f, 0.0f);
	private static readonly UnityEngine.Vector3 VisibleAnchor	= UnityEngine.Vector3.zero;

	private bool isOverlap_ = false;

	public CmpBaseScene baseScene_;
	public UILabel labelHeader_;

	public UnityEngine.GameObject objListParent_;
	public UIGrid gridMessageList_;
	private List<CmpMessageHistoryItem> messageItems_ = new List<CmpMessageHistoryItem>();
	
	private bool isConnect_ = false;

	private API.ChatMessage[] messagesData_;
	private Dictionary<int, MasterChatMessageData> masterDataList_;
	/// <summary>
	/// These three flags gate Update: rows are built only when the table is loaded and the list
	/// fetched, and isDrawInit_ makes that happen once per OpenWindow.
	/// </summary>
	private bool isLoadedData_ = false;
	private bool isConnectGetList_ = false;
	private bool isDrawInit_ = false;

	private string userName_ = string.Empty;

	//------------------------------------------------------------------------
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		baseScene_ = null;
		labelHeader_ = null;
		
		objListParent_ = null;
		gridMessageList_ = null;
		ClearMessageItems();
		messageItems_ = null;
		
		masterDataList_ = null;
		messagesData_ = null;
	}
	
	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake();
	}

	protected override void OpenSetup()
	{
		base.OpenSetup();
		
		isConnect_ = false;
		isOverlap_ = false;
		labelHeader_.text = userName_ + "宛の挨拶";
		ConnectGetMessageHistory();
	}

	//------------------------------------------------------------------------
	void Start()
	{
		transform.localPosition = InvisibleAnchor;

		if(tweenControl_) { tweenControl_.Skip(false); }
	}

	void Update()
	{
		if (isLoadedData_ && isConnectGetList_ && isDrawInit_ == false)
		{
			// If either source is still null the pass is skipped but isDrawInit_ is still set, so
			// the window stays empty until it is reopened.
			if ((masterDataList_ != null) && (messagesData_ != null))
			{
				for (int i = 0; i < messagesData_.Length; i++)
				{
					API.ChatMessage messageData = messagesData_[i];
					
					if (messageData != null)
					{
						UnityEngine.GameObject obj = (UnityEngine.GameObject)Instantiate(
							Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpMessageHistoryItem.PrefabPath),
							UnityEngine.Vector3.zero,
							UnityEngine.Quaternion.identity);
						
						obj.transform.parent = objListParent_.transform;
						obj.transform.localPosition = UnityEngine.Vector3.zero;
						obj.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
						// Names are zero-padded from the current row count, so the fourth row
						// becomes MessageHistoryItem_0003.
						obj.transform.name = "MessageHistoryItem_" + string.Format("{0:0000}", messageItems_.Count);
						
						string messageBody = GetMessageBody(messageData.messageNumber_);
						
						TraceLogUtility.Log("messageData.messageNumber_ : " + messageData.messageNumber_ + " / messgeBody : " + messageBody);
						
						CmpMessageHistoryItem item = obj.GetComponent<CmpMessageHistoryItem>();
						if (item)
						{
							// Null messages are skipped before this, so positions stay consecutive
							// and the odd/even shading keeps alternating.
							item.SetData(messageData, messageItems_.Count, messageBody);
						}
						
						messageItems_.Add(item);
					}
				}
				
				gridMessageList_.enabled = true;
				gridMessageList_.Reposition();
			}

			isDrawInit_ = true;
		}
	}

	//------------------------------------------------------------------------
	public string GetMessageBody(int _messageNumber)
	{
		// Linear search over every master entry comparing GetMessageNumber; a number with no match
		// yields an empty body.
		if (masterDataList_ != null)
		{
			foreach (int idx in masterDataList_.Keys)
			{
				MasterChatMessageData data = masterDataList_[idx];
				if (data != null)
				{
					if (data.GetMessageNumber() == _messageNumber)
					{
						return data.body_;
					}
				}
			}
		}
		
		return string.Empty;
	}
	
	public void Load()
	{
		if (masterDataList_ == null)
		{
			StartCoroutine(_Load());
		}
		else
		{
			isLoadedData_ = true;
			
			Open();
		}
	}

	IEnumerator _Load()
	{
		masterDataList_ = MasterChatMessageData.Load();
		
		// MasterChatMessageData.Load has already returned; yielding the dictionary only waits one
		// frame before opening.
		yield return masterDataList_;
		
		isLoadedData_ = true;
		
		Open();
	}

	public void OpenWindow(string _userName, CmpBaseScene _baseScene)
	{
		userName_ = _userName;
		baseScene_ = _baseScene;
		
		isLoadedData_	= false;
		isDrawInit_	= false;
		isConnectGetList_	= false;
		
		transform.localPosition = VisibleAnchor;
		
		ClearMessageItems();
		
		Load();
	}

	public void SetHide()
	{
		transform.localPosition = InvisibleAnchor;
	}

	public void ClearMessageItems()
	{
		if (messageItems_ != null)
		{
			foreach(CmpMessageHistoryItem item in messageItems_)
			{
				UnityEngine.GameObject obj = item.gameObject;
				UnityEngine.Object.Destroy(obj);
			}
			
			messageItems_.Clear();
		}
	}
	
	public void ConnectGetMessageHistory()
	{
		if (isConnect_ == true)
		{
			return;
		}
		
		StartCoroutine(_ConnectGetMessageHistory());
	}

	IEnumerator _ConnectGetMessageHistory()
	{
		TraceLogUtility.Log("ConnectGetMessageHistory : start");

		if (baseScene_)
		{
			baseScene_.ShowLoadingDialog();
		}
		
		bool res = false;
		
		isConnect_ = true;
		
		// Cleared so the list from a previous open cannot be drawn before the new one arrives.
		messagesData_ = null;
		
		Singleton<API.Connector>.instance.GetMessageList(
			delegate(API.Response _res)
			{
				if (baseScene_)
				{
					baseScene_.DismissLoadingDialgog(null);
				}
				
				if (_res.isSuccess())
				{
					TraceLogUtility.Log("ConnectGetMessageHistory : success");
					res = true;
					isConnect_ = false;
					
					messagesData_ = _res.ReadChatMessageList();
					System.Array.Sort(messagesData_, new SortMessageList());
					
					isConnectGetList_ = true;
				}
				else
				{
					TraceLogUtility.Log("ConnectGetMessageHistory : error");
					res = true;
					isConnect_ = false;
					// On failure an error dialog is shown; its positive button calls
					// ConnectGetMessageHistory again, which passes the guard because isConnect_
					// was already reset.
					Singleton<API.Connector>.instance.LaunchError(_res, UnityEngine.GameObject.Find("UI Root"), new API.Connector.RetryCommand(
						delegate(Dialog.DialogButtonType _type)
						{
							if (_type == Dialog.DialogButtonType.Positive)
							{
								ConnectGetMessageHistory();
							}
						}), false);
				}
			});
		
		// The response callback sets res; the coroutine polls each frame until then and only
		// afterwards lets the close button work again.
		while (res == false)
		{
			yield return 0;
		}
		
		isOverlap_ = false;
	}

	public void OnClickCloseButton()
	{
		if (isOverlap_) {
			return;
		}
		isOverlap_ = true;
		
		// Rows are destroyed only once the close has finished.
		closeFinishDelegate_ = delegate {
			ClearMessageItems();
		};
		Close();
	}

	public class SortMessageList : IComparer<API.ChatMessage>
	{
		public int Compare(API.ChatMessage t1, API.ChatMessage t2)
		{
			// Arguments are reversed so later send dates sort first.
			return t2.sendDate_.CompareTo(t1.sendDate_);
		}
	}
}
