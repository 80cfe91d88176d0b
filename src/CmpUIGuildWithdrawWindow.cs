/*
 * Confirms leaving a guild. A guild master is sent to the can't-withdraw window after this one
 * closes; other users start a withdraw request in a coroutine. Success or a not-a-member error
 * closes the window and restarts the guild scene, and other errors show an error dialog that can
 * retry.
 */
using UnityEngine;
using System.Collections;

//傭兵団からの脱退の際の最終確認窓
public class CmpUIGuildWithdrawWindow : CmpUIWindow 
{
	//Update UI Setup
	public static readonly string PrefabPath = "Prefabs/Guild/GuildWithdrawWindow";
	private static readonly Vector3 InvisibleAnchor = new Vector3( 0, 1000, 0 );
	private static readonly Vector3 VisibleAnchor = new Vector3( 0, 0, 0 );
	
	public CmpUIGuildCantWithdrawWindow windowCantWithdraw_ = null;

	bool	isOverlap_	= false;
	public	CmpGuildScene baseScene_ = null;
	/// <summary>
	/// True while a withdraw request is pending, so ConnectWithdraw starts no second one.
	/// </summary>
	bool	isConnect_	= false;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		baseScene_ = null;
		windowCantWithdraw_ = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void OpenSetup()
	{
		base.OpenSetup();
		
		isConnect_			= false;		
		isOverlap_			= false;
	}

	void Start()
	{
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

	public void SetBaseScene( CmpGuildScene _baseScene )
	{
		baseScene_ = _baseScene;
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

	public void ConnectWithdraw()
	{
		if( isConnect_ ) { return; } 
		StartCoroutine( _ConnectWithdraw() );
	}

	IEnumerator _ConnectWithdraw()
	{
		TraceLogUtility.Log( "ConnectWithdraw: start" );

		if( baseScene_ ) { baseScene_.ShowLoadingDialog(); }

		// Set in both callback branches, so the coroutine loop below ends once any response
		// arrives and then clears isOverlap_.
		bool res = false;
		isConnect_ = true;
		Singleton<API.Connector>.instance.GuildWithdraw(delegate(API.Response _res)
		{
			if( baseScene_ ) { baseScene_.DismissLoadingDialgog( null ); }

		    if ( _res.isSuccess() )
			{
				TraceLogUtility.Log( "ConnectWithdraw: success" );

				res = true;
				isConnect_ = false;
				closeFinishDelegate_ = delegate()
				{
					if( baseScene_ ) { baseScene_.ReStartGuildScene(); }
				};
				Close();
			}
			else
			{
				TraceLogUtility.Log( "ConnectWithdraw: error" );
				res = true;
				isConnect_ = false;
				
				int error_code = 0;
				if (_res.resultInfo_ != null)
					error_code = _res.resultInfo_.err_code_;
				
				// A missing resultInfo_ leaves the code 0, which goes to the generic error dialog.
				if (error_code == (int)API.ErrorCode.ERR_GUILD_NOT_MEMBER)
				{
					// 傭兵団に所属していない場合、傭兵団画面は出せないので、安全の為に最初の画面に戻る
					closeFinishDelegate_ = delegate()
					{
						if( baseScene_ ) { baseScene_.ReStartGuildScene(); }
					};
					Close();
				}
				else
				{
					// isConnect_ is already false here, so the Positive-button retry can start a
					// new request.
					Singleton<API.Connector>.instance.LaunchError(_res,
					GameObject.Find("UI Root"),
					delegate(Dialog.DialogButtonType _type)
					{
						if(_type == Dialog.DialogButtonType.Positive)
						{
							ConnectWithdraw();
							// リトライ
						}
					},
					false);
				}
			}
		});
		
		while( !res ) 
		{ 
			yield return 0; 
		}

		isOverlap_ = false;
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
	
	public void OnClickWithdrawButton()
	{
		if( isOverlap_ ) { return; }
		isOverlap_ = true;

		// baseScene_ must be given through SetBaseScene before this button is used.
		if( baseScene_.IsGuildMaster() )
		{
			closeFinishDelegate_ = delegate()
			{
				windowCantWithdraw_.OpenWindow();
			};
			
			Close();
		}
		else
		{
			ConnectWithdraw();
			// Cleared at once because the window stays open during the request; isConnect_ guards
			// against a second request meanwhile.
			isOverlap_ = false;
		}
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
