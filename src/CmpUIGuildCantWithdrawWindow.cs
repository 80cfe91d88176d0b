using UnityEngine;
using Dialog;

/// <summary>
/// ダイアログ-ギルド脱退不可
/// </summary>
public class CmpUIGuildCantWithdrawWindow : CmpUIWindow
{
	/// <summary>
	/// Set by the first button pressed and cleared only in OpenSetup, so each open accepts one
	/// button.
	/// </summary>
	bool isOverlap_ = false;

	/// <summary>
	/// ギルドシーン
	/// </summary>
	public CmpGuildScene baseScene_ = null;

	//--- 設定値 ---
	/// <summary>
	/// Prefabのパス
	/// </summary>
	public static readonly string 	PrefabPath 		= "Prefabs/Guild/GuildCantWithdrawWindow";

	/// <summary>
	/// 非表示位置
	/// </summary>
	private static readonly Vector3	InvisibleAnchor	= new Vector3(0f, 1000f, 0f);
	/// <summary>
	/// 表示位置
	/// </summary>
	private static readonly Vector3	VisibleAnchor	= new Vector3(0f, 00f, 0f);

	/// <summary>
	/// 破棄時処理
	/// </summary>
	protected override void OnDestroy () 
	{
		base.OnDestroy();

		this.baseScene_ = null;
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
	/// ギルドシーン設定
	/// </summary>
	/// <param name="_baseScene"></param>
	public void SetBaseScene(CmpGuildScene _baseScene)
	{
		this.baseScene_ = _baseScene;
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

	public void OnClickButtonToMasterTop()
	{
		if(this.isOverlap_) { return; }

		this.isOverlap_ = true;
		// Runs after the close finishes. baseScene_ must have been set through SetBaseScene,
		// because it is used here without a check.
		this.closeFinishDelegate_ = delegate {
			this.baseScene_.ChangeDrawType(CmpGuildScene.DrawType.Master);
		};
		this.Close();
	}

}
