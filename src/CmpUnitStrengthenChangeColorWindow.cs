/*
 * A popup that shows an attribute change, with the old and new attribute sprites side by side. It
 * is hidden by moving it far off-screen rather than by deactivating it. Start moves it to
 * InvisibleAnchor and skips the open/close tween, OpenWindow sets both sprites, centres it and
 * opens it, and SetHide moves it off-screen again. isOverlap_ lets the close button act once per
 * opening.
 */
using UnityEngine;

/// <summary>
/// ユニット強化の属性変更画面を管理するコンポーネント.
/// 変更前と変更後の属性を表示します.
/// </summary>
public class CmpUnitStrengthenChangeColorWindow : CmpUIWindow 
{
	#region Constant
	/// <summary>プレハブのパス.</summary>
	public static readonly string PrefabPath = "Prefabs/UnitCustom/ChangeColorWindow";
	/// <summary>非表示時の位置.</summary>
	private static readonly Vector3 InvisibleAnchor = new Vector3(0, 1000, 0);
	/// <summary>表示時の位置.</summary>
	private static readonly Vector3 VisibleAnchor = Vector3.zero;
	#endregion Constant

	#region Variable
	/// <summary>属性UIオーバーラップ防止用.</summary>
	private bool isOverlap_ = false;
	/// <summary>属性変更前.</summary>
	public UISprite spriteBeforeAttribute_ = null;
	/// <summary>属性変更後.</summary>
	public UISprite spriteAfterAttribute_ = null;
	#endregion Variable
	
	#region Function
	
	/// <summary>デストロイ</summary>
	protected override void OnDestroy() 
	{
		base.OnDestroy();

		spriteBeforeAttribute_ = null;
		spriteAfterAttribute_ = null;
	}

	/// <summary>初期化。一回のみ呼ばれます.</summary>
	protected override void Awake () 
	{
		base.Awake();
	}
	
	/// <summary>開いた時に呼ばれます.</summary>
	protected override void OpenSetup()
	{
		base.OpenSetup();
		// Cleared on every open so the close button works again after an earlier close.
		isOverlap_ = false;
	}
	
	/// <summary>初期化処理</summary>
	void Start () 
	{
		// 位置を画面外に設定する
		transform.localPosition = InvisibleAnchor;
		
		// 開閉処理初期化
		if(tweenControl_)
		{
			tweenControl_.Skip(false);
		}
	}
	
	/// <summary>更新処理</summary>
	void Update () 
	{
	}
	
	public void Load()
	{
	}
	
	/// <summary>
	/// ウィンドウを開く場合に呼ぶ.
	/// </summary>
	/// <param name="_beforeAttributeName">前属性</param>
	/// <param name="_afterAttributeName">後属性</param>
	public void OpenWindow(string _beforeAttributeName, string _afterAttributeName)
	{
		// The arguments are sprite names, applied as given to the before and after tiles.
		spriteBeforeAttribute_.spriteName = _beforeAttributeName;
		spriteAfterAttribute_.spriteName = _afterAttributeName;
		// 位置を画面内に設定する
		transform.localPosition = VisibleAnchor;
		Open();
	}

	/// <summary>
	/// ウィンドウの表示をさせないように画面外に移動する。
	/// </summary>
	public void SetHide()
	{
		transform.localPosition = InvisibleAnchor;
	}

	/// <summary>
	/// 完了ボタンクリック.
	/// </summary>
	public void OnClickCloseButton()
	{
		// Ignores repeated taps so Close runs only once per opening.
		if(isOverlap_) return;
		isOverlap_ = true;
		Close();
	}
	#endregion Function
	
}
