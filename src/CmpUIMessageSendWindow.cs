/*
 * Lets the player pick a stock message and send it to one user. OpenWindow stores the target user
 * id, moves the window into view, destroys old rows and loads the master message table, which is
 * kept for later opens; Update then builds one CmpMessageSendItem per table entry and points each
 * click at ClickDelegate. A click sends the chosen message number to the server; on success the
 * window closes and a confirmation dialog is shown, with the window itself as that dialog's
 * listener. isConnect_ blocks overlapping sends and isOverlap_ blocks repeated close clicks.
 */
using System.Collections;
using System.Collections.Generic;
using Dialog;

public class CmpUIMessageSendWindow: CmpUIWindow, DialogCallbackListener
{
	public delegate void OnSuccessSendDelegate();

	public static readonly string PrefabPath = "Prefabs/Message/MessageSendWindow";
	/// <summary>
	/// Hidden windows are moved 1000 units up rather than deactivated.
	/// </summary>
	private static readonly UnityEngine.Vector3 InvisibleAnchor = new UnityEngine.Vector3(0.0f, 1000.0f, 0.0f);
	private static readonly UnityEngine.Vector3 VisibleAnchor	= UnityEngine.Vector3.zero;

	private bool isOverlap_ = false;

	public CmpBaseScene baseScene_;

	public UnityEngine.GameObject objMessageListParent_;
	public UIGrid gridMessageList_;
	private List<CmpMessageSendItem> messageItems_ = new List<CmpMessageSendItem>();

	private bool isConnect_ = false;

	private Dictionary<int, MasterChatMessageData> masterDataList_;
	public OnSuccessSendDelegate sendDelegate_;

	private bool isLoadedData_ = false;
	private bool isDrawInit_ = false;

	/// <summary>
	/// Target user for every send until the next OpenWindow; 0 until the first one.
	/// </summary>
	private int sendUserId_ = 0;

	//------------------------------------------------------------------------
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		baseScene_ = null;
		
		objMessageListParent_ = null;
		gridMessageList_ = null;
		ClearSelectItems();
		messageItems_ = null;
		
		masterDataList_ = null;
		sendDelegate_ = null;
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
	}
	
	//------------------------------------------------------------------------
	void Start()
	{
		transform.localPosition = InvisibleAnchor;
		
		if(tweenControl_) { tweenControl_.Skip(false); }
	}
	
	void Update()
	{
		if (isLoadedData_ && isDrawInit_ == false)
		{
			// An empty or missing table builds no rows, yet isDrawInit_ is still set so the check
			// does not repeat each frame.
			if ((masterDataList_ != null) && (masterDataList_.Count > 0))
			{
				foreach (int idx in masterDataList_.Keys)
				{
					MasterChatMessageData data = masterDataList_[idx];

					UnityEngine.GameObject to = (UnityEngine.GameObject)Instantiate(
						Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpMessageSendItem.PrefabPath),
						UnityEngine.Vector3.zero,
						UnityEngine.Quaternion.identity);
					
					to.transform.parent = objMessageListParent_.transform;
					to.transform.localPosition = UnityEngine.Vector3.zero;
					to.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
					// Rows are named from the running count, so the first becomes
					// MessageSendItem_0000.
					to.transform.name = "MessageSendItem_" + string.Format("{0:0000}", messageItems_.Count);
					
					CmpMessageSendItem item = to.GetComponent<CmpMessageSendItem>();
					if (item)
					{
						item.SetData(data);
						
						// Every row routes its click back here, so each send starts from
						// ClickDelegate.
						item.clickDelegate_ = ClickDelegate;
					}

					messageItems_.Add(item);
				}
				
				gridMessageList_.enabled = true;
				gridMessageList_.Reposition();
			}

			isDrawInit_ = true;
		}
	}
	
	//------------------------------------------------------------------------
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
		
		// Load has already returned the table; yielding it just waits one frame before Open.
		yield return masterDataList_;
		
		isLoadedData_ = true;

		Open();
	}

	public void OpenWindow(int _sendUserId, CmpBaseScene _baseScene)
	{
		// Replaced with an empty delegate so that a confirmation set up by an earlier successful
		// send is not shown again when this open is closed by hand.
		closeFinishDelegate_ = delegate(){
		};
		sendUserId_ = _sendUserId;
		baseScene_ = _baseScene;
		
		isLoadedData_	= false;
		isDrawInit_	= false;
		
		transform.localPosition = VisibleAnchor;

		ClearSelectItems();
		
		Load();
	}
	
	public void SetHide()
	{
		transform.localPosition = InvisibleAnchor;
	}

	public void ClearSelectItems()
	{
		if (messageItems_ != null)
		{
			foreach(CmpMessageSendItem item in messageItems_)
			{
				UnityEngine.GameObject obj = item.gameObject;
				UnityEngine.Object.Destroy(obj);
			}

			messageItems_.Clear();
		}
	}

	public void ConnectSendMessage(MasterChatMessageData _messageData)
	{
		// A click during a pending send is dropped rather than queued.
		if (isConnect_ == true)
		{
			return;
		}

		StartCoroutine(_ConnectSendMessage(_messageData));
	}

	IEnumerator _ConnectSendMessage(MasterChatMessageData _messageData)
	{
		TraceLogUtility.Log("ConnectSendMessage : start");
		
		if (baseScene_)
		{
			baseScene_.ShowLoadingDialog();
		}
		
		bool res = false;
		
		isConnect_ = true;
		
		int messageNumber = _messageData.GetMessageNumber();
		
		Singleton<API.Connector>.instance.SendMessage(
			delegate(API.Response _res)
			{
				if (baseScene_)
				{
					baseScene_.DismissLoadingDialgog(null);
				}
				
				if (_res.isSuccess())
				{
					TraceLogUtility.Log("ConnectSendMessage : success / " + _messageData.GetMessageNumber());
					res = true;
					isConnect_ = false;
					
					// The confirmation is deferred until the close finishes, so it appears after
					// the window has gone.
					closeFinishDelegate_ = delegate{
						DialogManager.CreateDialog("コメント送信", string.Empty, "コメントを送信しました。", null, "完了", true, this, false, UnityEngine.GameObject.Find("UI Root").transform).Show();
					};
					Close();
				}
				else
				{
					TraceLogUtility.Log("ConnectSendMessage : error");
					res = true;
					isConnect_ = false;
					// On failure the error dialog's positive button resends the same message;
					// isConnect_ was reset first so the retry passes the guard.
					Singleton<API.Connector>.instance.LaunchError(_res, UnityEngine.GameObject.Find("UI Root"), new API.Connector.RetryCommand(
						delegate(Dialog.DialogButtonType _type)
						{
							if (_type == Dialog.DialogButtonType.Positive)
							{
								ConnectSendMessage(_messageData);
							}
						}), false);
				}
			}, sendUserId_, messageNumber);
		
		// Polls each frame until the callback sets res, then lets the close button work again.
		while (res == false)
		{
			yield return 0;
		}
		
		isOverlap_ = false;
	}

	public void ClickDelegate(MasterChatMessageData _messageData)
	{
		TraceLogUtility.Log("ClickDelegate : " + _messageData.id_);
		ConnectSendMessage(_messageData);
	}

	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		return true;
	}
	
	public void OnDismissDialog(int _id)
	{
	}

	public void OnClickCloseButton()
	{
		// Further clicks are ignored until OpenSetup or a finished send clears the flag.
		if (isOverlap_) {
			return;
		}
		isOverlap_ = true;

		Close();
	}

}
