/*
 * Lets the player choose a join condition, a policy and a name fragment, then searches for guilds.
 * OpenWindow stores the starting values, and OpenSetup copies them into the working state on each
 * opening. The arrow buttons step cyclically through the option positions, and Update redraws the
 * two labels from those positions every frame. A search sends the matching numeric values and the
 * name. On success it closes the window and passes the results and the chosen filters to
 * searchDelegate_.
 */
using UnityEngine;
using System.Collections;

public class CmpUIGuildSearchWindow : CmpUIWindow {
	
	public static readonly string PrefabPath = "Prefabs/Guild/GuildSearchWindow";
	
	private static readonly Vector3 InvisibleAnchor = new Vector3(0.0f, 1000, 0.0f);
	private static readonly Vector3 VisibleAnchor = Vector3.zero;
	
	public CmpGuildScene baseScene_;
	
	public UILabel labelJoinCondition_;
	public UILabel labelPolicy_;
	public UIInput inputGuildName_;
	public UILabel inputGuildNameHint_;
	
	private bool isOverlap_ = false;
	
	private bool isConnect_ = false;
	
	/// <summary>
	/// Current positions in the parallel GUILD_*_STR and GUILD_*_INT arrays. The text array gives
	/// the label and the numeric array gives the value sent to the server.
	/// </summary>
	private int valueJoinConditionPos_ = 0;
	private int valuePolicyPos_ = 0;
	
	/// <summary>
	/// Starting values from OpenWindow. They are restored on every OpenSetup, so edits made before
	/// an earlier close are discarded.
	/// </summary>
	private int initJoinConditionPos_ = 0;
	private int initPolicyPos_ = 0;
	private string initGuildName_ = string.Empty;
	
	public delegate void OnSuccessSearchDelegate(API.Guild[] _guildDatas, int _joinConditionPos, int _policyPos, string _guildName);
	
	public OnSuccessSearchDelegate searchDelegate_ = null;
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		baseScene_ = null;
		
		labelJoinCondition_ = null;
		labelPolicy_ = null;
		inputGuildName_ = null;
		inputGuildNameHint_ = null;
		
		searchDelegate_ = null;
	}
	
	protected override void Awake() {
		base.Awake();
	}
	
	protected override void OpenSetup() {
		base.OpenSetup();
		
		isConnect_ = false;
		
		isOverlap_ = false;
		
		valueJoinConditionPos_ = initJoinConditionPos_;
		valuePolicyPos_ = initPolicyPos_;
		inputGuildName_.value = initGuildName_;
		
		// Brings the hint in line with the restored name, because setting value here is not a
		// typed input.
		UpdateInputGuildName();
	}
	
	// Use this for initialization.
	void Start() {
		transform.localPosition = InvisibleAnchor;
		if(tweenControl_) {
			tweenControl_.Skip(false);
		}
	}
	
	// Update is called once per frame.
	void Update() {
		// Labels are rewritten every frame instead of in each arrow handler, so any change to a
		// position shows up by the next frame.
		labelJoinCondition_.text = GuildData.Statics.GUILD_JOIN_CONDITION_STR[valueJoinConditionPos_];
		labelPolicy_.text = GuildData.Statics.GUILD_POLICY_STR[valuePolicyPos_];
	}
	
	public void Load() {
	}
	
	public void SetBaseScene(CmpGuildScene _baseScene) {
		baseScene_ = _baseScene;
	}
	
	public void OpenWindow(int _initJoinConditionPos, int _initPolicyPos, string _initGuildName) {
		initJoinConditionPos_ = _initJoinConditionPos;
		initPolicyPos_ = _initPolicyPos;
		initGuildName_ = _initGuildName;
		
		transform.localPosition = VisibleAnchor;
		Open();
	}
	
	public void SetHide() {
		transform.localPosition = InvisibleAnchor;
	}
	
	//================================================================================
	// イベントコールバック.
	//================================================================================
	
	public void OnInputGuildName() {
		UpdateInputGuildName();
	}
	
	private void UpdateInputGuildName() {
		// The hint shows only while the name field is null or empty.
		if(string.IsNullOrEmpty(inputGuildName_.value)) {
			inputGuildNameHint_.gameObject.SetActive(true);
		}
		else {
			inputGuildNameHint_.gameObject.SetActive(false);
		}
	}
	
	public void ConnectSearch() {
		if(isConnect_) {
			return;
		}
		
		StartCoroutine(
				_ConnectSearch()
		);
	}
	
	private IEnumerator _ConnectSearch() {
		TraceLogUtility.Log("ConnectSearch: start");
		
		// Positions are converted to the numeric values the server expects at send time.
		int joinCondition = GuildData.Statics.GUILD_JOIN_CONDITION_INT[valueJoinConditionPos_];
		int policy = GuildData.Statics.GUILD_POLICY_INT[valuePolicyPos_];
		string name = inputGuildName_.value;
		// A null input value is sent as an empty string; the same string is later passed to
		// searchDelegate_.
		if(name == null) {
			name = string.Empty;
		}
		
		TraceLogUtility.Log("joinCondition : " + joinCondition);
		TraceLogUtility.Log("policy : " + policy);
		TraceLogUtility.Log("name : " + name);
		
		if(baseScene_) {
			baseScene_.ShowLoadingDialog();
		}
		
		bool res = false;
		isConnect_ = true;
		
		Singleton<API.Connector>.instance.SearchGuild(delegate(API.Response _res){
			if(baseScene_) {
				baseScene_.DismissLoadingDialgog(null);
			}
			
			if(_res.isSuccess()) {
				// 成功.
				TraceLogUtility.Log("ConnectSearch: success");
				
				res = true;
				isConnect_ = false;
				
				API.Guild[] guildDatas = _res.ReadGuilds();
				
				closeFinishDelegate_ = delegate() {
					if(searchDelegate_ != null) {
						// The positions are read when the close callback runs, while the name is
						// the value captured at send time.
						searchDelegate_(guildDatas, valueJoinConditionPos_, valuePolicyPos_, name);
					}
				};
				Close();
			}
			else {
				// 失敗.
				TraceLogUtility.Log("ConnectSearch: error");
				
				res = true;
				isConnect_ = false;
				
				Singleton<API.Connector>.instance.LaunchError(_res,
						GameObject.Find("UI Root"),
						delegate(Dialog.DialogButtonType _type) {
					if(_type == Dialog.DialogButtonType.Positive) {
						ConnectSearch();
					}
				}, false);
			}
		}, joinCondition, policy, name);
		
		while(res == false) {
			yield return 0;
		}
		
		isOverlap_ = false;
	}
	
	public void OnClickStopButton() {
		if(isOverlap_) {
			return;
		}
		isOverlap_ = true;
		
		closeFinishDelegate_ = delegate() {
			// 何もしない.
		};
		Close();
	}
	
	public void OnClickSearchButton() {
		if(isOverlap_) {
			return;
		}
		isOverlap_ = true;
		
		// ConnectSearch returns at once while isConnect_ is true, so quick repeated clicks send
		// only one request.
		ConnectSearch();
		
		isOverlap_ = false;
	}
	
	public void OnClickJoinConditionLeft() {
		valueJoinConditionPos_--;
		if(valueJoinConditionPos_ < 0) {
			// Stepping left from 0 wraps to the last index. With three options, 0 goes to 2.
			valueJoinConditionPos_ = GuildData.Statics.GUILD_JOIN_CONDITION_INT.Length - 1;
		}
	}
	
	public void OnClickJoinConditionRight() {
		valueJoinConditionPos_++;
		// Stepping right past the end wraps to 0. With three options, 2 goes to 0. The numeric
		// array's length bounds the index that is also used on the text array, so the two arrays
		// must be the same length.
		if(valueJoinConditionPos_ >= GuildData.Statics.GUILD_JOIN_CONDITION_INT.Length) {
			valueJoinConditionPos_ = 0;
		}
	}
	
	public void OnClickPolicyLeft() {
		valuePolicyPos_--;
		if(valuePolicyPos_ < 0) {
			// The same cyclic stepping applies to the policy position, bounded by
			// GUILD_POLICY_INT.
			valuePolicyPos_ = GuildData.Statics.GUILD_POLICY_INT.Length - 1;
		}
	}
	
	public void OnClickPolicyRight() {
		valuePolicyPos_++;
		if(valuePolicyPos_ >= GuildData.Statics.GUILD_POLICY_INT.Length) {
			valuePolicyPos_ = 0;
		}
	}
	
	public void OnClickCloseButton() {
		if(isOverlap_) {
			return;
		}
		isOverlap_ = true;
		
		closeFinishDelegate_ = delegate() {
			// 何もしない.
		};
		Close();
	}
}
