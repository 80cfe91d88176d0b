/*
 * Shows a notice that a guild invitation was sent to a friend. OpenWindow stores the friend's name
 * and moves the window on-screen before calling Open(). OpenSetup then puts that name into the {0}
 * slot of BASE_TEXT. The close button closes the window only once per opening.
 */
using UnityEngine;

public class CmpUIGuildInviteSendWindow : CmpUIWindow {
	
	public static readonly string PREFAB_PATH = "Prefabs/Guild/GuildInviteSendWindow";
	
	private static readonly string BASE_TEXT = "{0}にギルドへの招待状を送りました。";
	
	/// <summary>
	/// Hiding moves the window 1000 units up rather than deactivating it. Start and SetHide use
	/// this anchor, and the Open methods put the window back at VisibleAnchor.
	/// </summary>
	private static readonly Vector3 InvisibleAnchor = new Vector3(0.0f, 1000, 0.0f);
	private static readonly Vector3 VisibleAnchor = Vector3.zero;
	
	public UILabel label_;
	
	private bool isOverlap_ = false;
	
	private string friendName_ = string.Empty;
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		label_ = null;
	}
	
	protected override void Awake() {
		base.Awake();
	}
	
	protected override void OpenSetup() {
		base.OpenSetup();
		
		isOverlap_ = false;
		
		label_.text = string.Format(BASE_TEXT, friendName_);
	}
	
	void Start() {
		transform.localPosition = InvisibleAnchor;
		if(tweenControl_) {
			tweenControl_.Skip(false);
		}
	}
	
	void Update() {
	}
	
	public void Load() {
	}
	
	public void OpenWindow(string _friendName) {
		friendName_ = _friendName;
		if(friendName_ == null) {
			friendName_ = string.Empty;
		}
		
		transform.localPosition = VisibleAnchor;
		Open();
	}
	
	public void SetHide() {
		transform.localPosition = InvisibleAnchor;
	}
	
	public void OnClickCloseButton() {
		if(isOverlap_) {
			return;
		}
		// isOverlap_ stays true until the next OpenSetup, so further clicks during or after
		// closing are ignored. An empty delegate replaces any earlier close callback.
		isOverlap_ = true;
		
		closeFinishDelegate_ = delegate() {
			// 何もしない.
		};
		Close();
	}
}
