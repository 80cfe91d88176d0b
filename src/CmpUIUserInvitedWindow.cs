/*
 * Shows a guild notice window that sits off-screen until OpenWindow moves it to the origin, and
 * closes once on the first close press, running an empty close-finish action.
 */
using UnityEngine;

//傭兵団への参加リクエストが送信済みだった場合に出てくる窓
public class CmpUIUserInvitedWindow : CmpUIWindow 
{
	//Update UI Setup
	public static readonly string PrefabPath = "Prefabs/Guild/UserInvitedWindow";
	private static readonly Vector3 InvisibleAnchor = new Vector3( 0, 1000, 0 );
	private static readonly Vector3 VisibleAnchor = new Vector3( 0, 0, 0 );
	
	/// <summary>
	/// Ignores further close presses until OpenSetup resets it on the next opening.
	/// </summary>
	bool	isOverlap_	= false;

	protected override void OnDestroy()
	{
		base.OnDestroy();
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
