/*
 * Shows a yes/no age confirmation window. It is hidden by moving it 1000 units up and shown by
 * moving it back to the origin before Open(). Each button accepts only the first click per
 * opening, stores the caller's callback as the close-finish action and closes the window.
 */
using UnityEngine;

/// <summary>
/// 年齢確認ウインドウ
/// </summary>
public class CmpUIAgeConfirmWindow : CmpUIWindow
{
	public CmpUIAgeConfirmWindow()
	{
	}

	public static readonly string PrefabPath = "Prefabs/CommonUI/AgeConfirmWindow";

	/// <summary>
	/// Blocks repeated button clicks until OpenSetup clears it on the next opening.
	/// </summary>
	private bool isOverlap_ = false;

	private static readonly Vector3 InvisibleAnchor = new Vector3(0,1000,0);
	private static readonly Vector3 VisibleAnchor = Vector3.zero;

	public OnClickYesButtonDelegate clickYesDelegate_;
	public delegate void OnClickYesButtonDelegate();
	public OnClickNoButtonDelegate clickNoDelegate_;
	public delegate void OnClickNoButtonDelegate();

	protected override void OnDestroy()
	{
		base.OnDestroy();
		clickYesDelegate_ = null;
		clickNoDelegate_ = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OpenSetup()
	{
		base.OpenSetup();

		isOverlap_ = false;
	}

	void Start()
	{
		transform.localPosition = InvisibleAnchor;

		if(tweenControl_)
		{
			tweenControl_.Skip(false);
		}
	}

	// Update is called once per frame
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

	/// <summary>
	/// 余計なオブジェクトを非表示にする用
	/// </summary>
	public void SetHide()
	{
		transform.localPosition = InvisibleAnchor;
	}

	public void OnClickNoButton()
	{
		if(isOverlap_)
		{
			return;
		}
		isOverlap_ = true;

		closeFinishDelegate_ = () => {
			if(clickNoDelegate_ != null)
			{
				clickNoDelegate_();
			}
		};
		
		Close();
	}

	public void OnClickYesButton()
	{
		if(isOverlap_)
		{
			return;
		}
		isOverlap_ = true;

		closeFinishDelegate_ = () => {
			if(clickYesDelegate_ != null)
			{
				clickYesDelegate_();
			}
		};
		
		Close();
	}

	public void OnClickCloseButton()
	{
		if(isOverlap_)
		{
			return;
		}
		isOverlap_ = true;

		// The close button stores an empty action, so neither the yes delegate nor the no delegate
		// runs.
		closeFinishDelegate_ = () => {
			
		};
		
		Close();
	}
}
