using UnityEngine;
using Dialog;

/// <summary>
/// ダイアログ-依頼キャンセル
/// </summary>
public class CmpUIGuildCancelRequestWindow : CmpUIWindow
{
	/// <summary>
	/// Set by the first button pressed and cleared only in OpenSetup, so each open accepts one
	/// button.
	/// </summary>
	bool isOverlap_ = false;

	//--- 設定値 ---
	/// <summary>
	/// Prefabのパス
	/// </summary>
	public static readonly string 	PrefabPath 		= "Prefabs/Guild/GuildCancelRequestWindow";

	/// <summary>
	/// 非表示位置
	/// </summary>
	private static readonly Vector3	InvisibleAnchor	= new Vector3(0f, 1000f, 0f);
	/// <summary>
	/// 表示位置
	/// </summary>
	private static readonly Vector3	VisibleAnchor	= new Vector3(0f, 00f, 0f);

	/// <summary>
	/// キャンセルボタン押下時処理.
	/// </summary>
	public OnClickCancelButtonDelegate cancelButtonDelegate_ = null;

	/// <summary>
	/// 破棄時処理
	/// </summary>
	protected override void OnDestroy () 
	{
		base.OnDestroy();
		this.cancelButtonDelegate_ = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// 開く前の処理
	/// </summary>
	protected override void OpenSetup () 
	{
		base.OpenSetup();
		this.isOverlap_ = false;
	}

	// Use this for initialization
	void Start()
	{
		// 非表示化.
		this.transform.localPosition = InvisibleAnchor;

		// 画面外に移動させておく.
		if(this.tweenControl_) { this.tweenControl_.Skip(false); }
	}

	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// Objectのパス設定
	/// </summary>
	public void Load()
	{
	}

	/// <summary>
	/// ウィンドウを開く
	/// </summary>
	public void OpenWindow ()
	{
		// Moved down from the hidden position 1000 units above before opening.
		this.transform.localPosition = VisibleAnchor;
		this.Open();
	}

	/// <summary>
	/// 画面外に隠す
	/// </summary>
	public void SetHide()
	{
		this.transform.localPosition = InvisibleAnchor;
	}

	/// <summary>
	/// 「中止する」押下時
	/// </summary>
	public void OnClickStopButton()
	{
		if(this.isOverlap_) { return; }

		this.isOverlap_ = true;
		this.closeFinishDelegate_ = delegate {
		};
		this.Close();
	}

	/// <summary>
	/// 「解除する」押下時
	/// </summary>
	public void OnClickCancelButton()
	{
		if(this.isOverlap_) { return; }
		
		this.isOverlap_ = true;
		
		// The handler runs only after the close finishes. If none is set, the window just closes.
		this.closeFinishDelegate_ = delegate {
			if(this.cancelButtonDelegate_ != null)
			{
				this.cancelButtonDelegate_();
			}
		};
		this.Close();

	}

	/// <summary>
	/// バツボタン押下時
	/// </summary>
	public void OnClickCloseButton()
	{
		if(this.isOverlap_) { return; }

		this.isOverlap_ = true;
		this.closeFinishDelegate_ = delegate {
		};
		this.Close();
	}

	/// <summary>
	/// Takes no arguments. The caller keeps whatever context it needs itself.
	/// </summary>
	public delegate void OnClickCancelButtonDelegate();
}
