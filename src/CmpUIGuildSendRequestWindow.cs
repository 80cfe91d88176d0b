/*
 * Holds the input window for sending a guild request; it waits off-screen at y 1000 until
 * OpenWindow moves it to the origin and opens it. Each button closes it once, and only the request
 * button sets requestButtonDelegate_ to run as the close-finish action.
 */
using UnityEngine;

//Requestを送信する際に必要な情報の入力はここで行う
public class CmpUIGuildSendRequestWindow : CmpUIWindow
{
	public delegate void OnClickRequestButtonDelegate();

	//Update UI Setup
	public static readonly string PrefabPath = "Prefabs/Guild/GuildSendRequestWindow";
	private static readonly Vector3 InvisibleAnchor = new Vector3( 0, 1000, 0 );
	private static readonly Vector3 VisibleAnchor = new Vector3( 0, 0, 0 );
	
	public OnClickRequestButtonDelegate requestButtonDelegate_ = null;
	
	/// <summary>
	/// Blocks repeated button presses after the first one; OpenSetup clears it for the next
	/// opening.
	/// </summary>
	bool	isOverlap_	= false;


	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Cleared so the window keeps no reference to the caller's handler after destruction.
		requestButtonDelegate_ = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OpenSetup()
	{
		base.OpenSetup();

		isOverlap_			= false;
	}

	void Start()
	{
		// Start parks the window off-screen, so it stays hidden until OpenWindow.
		transform.localPosition = InvisibleAnchor;
		if( tweenControl_ != null )
		{
			tweenControl_.Skip(false);
		}
	}
	
	void Update()
	{
	}

	public void Load()
	{
				
	}

	public void OpenWindow()
	{
		transform.localPosition = VisibleAnchor;
		Open();
	}

	public void SetHide()
	{
		transform.localPosition = InvisibleAnchor;
	}

	//クローズ
	public void OnClickStopButton()
	{
		if( isOverlap_ ) { return; }
		isOverlap_ = true;

		closeFinishDelegate_ = delegate()
		{
		};

		Close();
	}

	//リクエスト送信
	public void OnClickRequestButton()
	{
		if( isOverlap_ ) { return; }
		isOverlap_ = true;

		// The delegate is set before Close() and only calls the handler if one is assigned.
		closeFinishDelegate_ = delegate()
		{
			if( requestButtonDelegate_ != null )
			{
				requestButtonDelegate_();
			}
		};
		
		Close();
	}
	
	public void OnClickCloseButton()
	{
		if( isOverlap_ ) { return; }
		isOverlap_ = true;
		
		closeFinishDelegate_ = delegate()
		{
		};
		
		Close();
	}
}
