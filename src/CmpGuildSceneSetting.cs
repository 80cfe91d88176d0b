/*
 * Provides the form for creating a guild or changing the current guild's join condition, policy
 * and name. SetMenuType picks the mode: Create resets the form, while Setting loads the guild's
 * current values from scene_ and keeps a copy for comparison. The arrow handlers cycle the two
 * positions with wraparound, Update shows them as text, and the name input turns on the hint and
 * disables the buttons when the name is empty. Create sends the form and re-initializes the scene
 * with the returned guild. Setting sends only when something changed and on success writes the new
 * values back to scene_. scene_.isConnect_ blocks edits and requests while one is pending.
 */
using UnityEngine;
using System.Collections;
using API;
using GuildData;
using Dialog;	// DialogCallbackListener, DialogItem, DialogManager

public class CmpGuildSceneSetting : MonoBehaviour
{
	public enum MenuType
	{
		None,
		Create,
		Setting,
	}
	public MenuType menuType_ { get; private set; }
	
	public CmpGuildScene scene_;
	
	public GameObject menuSetting_;
	public UIButton buttonCreate_;
	public UIButton buttonSetting_;
	
	public UILabel labelJoinCondition_;
	public UILabel labelPolicy_;
	public UIInput inputGuildName_;
	public UILabel inputGuildNameHint_;
	
	/// <summary>
	/// Positions in the Statics tables: Update reads the _STR tables with them, requests read the
	/// _INT tables, and the arrow handlers wrap using the _INT lengths, so each string table needs
	/// at least as many entries.
	/// </summary>
	private int valueJoinConditionPos_;
	private int valuePolicyPos_;

	/// <summary>
	/// Snapshot taken in Setting mode; IsChangedSetting compares the form against it.
	/// </summary>
	private int beforeJoinConditionPos_;
	private int beforePolicyPos_;
	private string beforeGuildName_ = string.Empty;

	//------------------------------------------------
	// Use this for initialization
	//------------------------------------------------
	private void Awake()
	{
		SetMenuType(MenuType.None);
	}

	//------------------------------------------------
	// Use this for initialization
	//------------------------------------------------
	private void Start()
	{
	
	}

	//------------------------------------------------
	// Update is called once per frame
	//------------------------------------------------
	private void Update()
	{
		// Labels are refreshed every frame from the current positions.
		labelJoinCondition_.text = Statics.GUILD_JOIN_CONDITION_STR[valueJoinConditionPos_];
		labelPolicy_.text = Statics.GUILD_POLICY_STR[valuePolicyPos_];
	}

	private void OnDestroy()
	{
		scene_ = null;

		menuSetting_ = null;
		buttonCreate_ = null;
		buttonSetting_ = null;
		
		labelJoinCondition_ = null;
		labelPolicy_ = null;
		inputGuildName_ = null;
		inputGuildNameHint_ = null;
	}

	public void SetMenuType(MenuType _setMenuType)
	{
		// Everything is hidden and disabled first, so the None mode leaves only this reset.
		menuSetting_.SetActive(false);
		buttonCreate_.gameObject.SetActive(false);
		buttonSetting_.gameObject.SetActive(false);
		buttonCreate_.isEnabled = false;
		buttonSetting_.isEnabled = false;

		switch(_setMenuType)
		{
		case MenuType.None:
			break;
		case MenuType.Create:
			// Create mode starts from position 0 in both tables and an empty name.
			valueJoinConditionPos_ = 0;
			valuePolicyPos_ = 0;
			inputGuildName_.value = string.Empty;
			menuSetting_.SetActive(true);
			buttonCreate_.gameObject.SetActive(true);
			// UpdateInputGuildName enables both buttons when the name is non-empty, but only the
			// button activated just above is visible.
			UpdateInputGuildName();
			break;
		case MenuType.Setting:
			// Setting mode loads positions, not server values, from the scene and records them as
			// the snapshot.
			valueJoinConditionPos_ = scene_.GetJoinConditionPos();
			valuePolicyPos_ = scene_.GetPolicyPos();
			inputGuildName_.value = scene_.GetGuildName();
			beforeJoinConditionPos_ = valueJoinConditionPos_;
			beforePolicyPos_ = valuePolicyPos_;
			beforeGuildName_ = inputGuildName_.value;
			menuSetting_.SetActive(true);
			buttonSetting_.gameObject.SetActive(true);
			UpdateInputGuildName();
			break;
		}
		menuType_ = _setMenuType;
	}

	//------------------------------------------------
	// テキストが更新され終わった時に呼び出される
	//------------------------------------------------
	public void OnInputGuildName()
	{
		UpdateInputGuildName();
	}

	private void UpdateInputGuildName()
	{
		// An empty name shows the hint and disables both buttons; Create mode starts empty, so
		// Create stays disabled until a name is typed.
		if(string.IsNullOrEmpty(inputGuildName_.value))
		{
			inputGuildNameHint_.gameObject.SetActive(true);
			buttonCreate_.isEnabled = false;
			buttonSetting_.isEnabled = false;
		}
		else
		{
			inputGuildNameHint_.gameObject.SetActive(false);
			buttonCreate_.isEnabled = true;
			buttonSetting_.isEnabled = true;
		}
	}

	private void ConnectionCreate()
	{
		if(scene_.isConnect_)
			return;
		
		StartCoroutine(_ConnectionCreate());
	}	
	private IEnumerator _ConnectionCreate()
	{
		TraceLogUtility.Log("ConnectionCreate : start");

		// Positions are turned into server values when the request starts; a retry goes back
		// through ConnectionCreate and reads the form again.
		int joinCondition = Statics.GUILD_JOIN_CONDITION_INT[valueJoinConditionPos_];
		int policy = Statics.GUILD_POLICY_INT[valuePolicyPos_];
		string name = inputGuildName_.value;

		TraceLogUtility.Log("joinCondition : " + joinCondition);
		TraceLogUtility.Log("policy : " + policy);
		TraceLogUtility.Log("name : " + name);
		
		scene_.ShowLoadingDialog();

		bool res = false;
		scene_.isConnect_ = true;

		Connector.APICallback apiCallback = delegate(API.Response _res)
		{
			scene_.DismissLoadingDialgog(null);

			if(_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectionCreate : success");

				res = true;
				scene_.isConnect_ = false;

				JsonData jsonDataGuild = _res.json_.GetJson("guild");
				// When the response has no guild data the scene's guild info is cleared; the scene
				// is re-initialized in either case.
				if(jsonDataGuild.JsonValue != null)
				{
					scene_.SetGuildInfoData(new API.Guild(jsonDataGuild));
				}
				else
				{
					scene_.SetGuildInfoData(null);
				}
				TraceLogUtility.Log("ConnectionCreate Get Guild Info? : " + (jsonDataGuild.JsonValue != null));
				scene_.Initialize(false);
			}
			else
			{
				TraceLogUtility.Log("ConnectionCreate : error");
				
				res = true;
				scene_.isConnect_ = false;
				
				int err_code = 0;
				if(_res.resultInfo_ != null)
				{
					err_code = _res.resultInfo_.err_code_;
				}
				
				// If the player already belongs to a guild, the scene is restarted instead of
				// offering a retry.
				if(err_code == (int)ErrorCode.ERR_GUILD_ALREADY_MEMBER)
				{
					scene_.ReStartGuildScene();
				}
				else
				{
					Connector.RetryCommand retryCommand = delegate(DialogButtonType _type)
					{
						if(_type == DialogButtonType.Positive)
						{
							ConnectionCreate();
						}
					};
					Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), retryCommand, false);
				}
			}
		};
		
		Singleton<Connector>.instance.CreateGuild(apiCallback, joinCondition, policy, name);
		
		while (res == false)
		{
			yield return 0;
		}
	}

	private void ConnectionSetting()
	{
		if(scene_.isConnect_)
			return;
		
		StartCoroutine(_ConnectionSetting());
	}	
	private IEnumerator _ConnectionSetting()
	{
		TraceLogUtility.Log("ConnectionSetting : start");
		
		int joinCondition = Statics.GUILD_JOIN_CONDITION_INT[valueJoinConditionPos_];
		int policy = Statics.GUILD_POLICY_INT[valuePolicyPos_];
		string name = inputGuildName_.value;
		
		TraceLogUtility.Log("joinCondition : " + joinCondition);
		TraceLogUtility.Log("policy : " + policy);
		TraceLogUtility.Log("name : " + name);
		
		scene_.ShowLoadingDialog();
		
		bool res = false;
		scene_.isConnect_ = true;

		Connector.APICallback apiCallback = delegate(API.Response _res)
		{
			scene_.DismissLoadingDialgog(null);
			
			if(_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectionSetting : success");
				
				res = true;
				scene_.isConnect_ = false;

				// The scene is updated only after success and receives the server values, not the
				// positions; then it switches to the Master view.
				scene_.SetJoinCondition(joinCondition);
				scene_.SetPolicy(policy);
				scene_.SetGuildName(name);
				scene_.ChangeDrawType(CmpGuildScene.DrawType.Master);
			}
			else
			{
				TraceLogUtility.Log("ConnectionSetting : error");

				res = true;
				scene_.isConnect_ = false;

				// Every error here offers a retry, which reads the form again.
				Connector.RetryCommand retryCommand = delegate(DialogButtonType _type)
				{
					if(_type == DialogButtonType.Positive)
					{
						ConnectionSetting();
					}
				};
				Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), retryCommand, false);
			}
		};
		
		Singleton<Connector>.instance.SettingGuild(apiCallback, joinCondition, policy, name);
		
		while (res == false)
		{
			yield return 0;
		}
	}

	private bool IsChangedSetting()
	{
		// For example, if only the name changed from "A" to "B", this returns true.
		if(beforeJoinConditionPos_ != valueJoinConditionPos_
		   || beforePolicyPos_ != valuePolicyPos_
		   || !beforeGuildName_.Equals(inputGuildName_.value))
		{
			return true;
		}
		return false;
	}

	public void OnClickJoinConditionLeft()
	{
		if(scene_.isConnect_)
			return;
		
		// With 3 entries, Left from 0 wraps to 2, and Right from 2 wraps to 0.
		valueJoinConditionPos_--;
		if(valueJoinConditionPos_ < 0){ valueJoinConditionPos_ = Statics.GUILD_JOIN_CONDITION_INT.Length-1; }
	}
	
	public void OnClickJoinConditionRight()
	{
		if(scene_.isConnect_)
			return;

		valueJoinConditionPos_++;
		if(valueJoinConditionPos_ >= Statics.GUILD_JOIN_CONDITION_INT.Length) { valueJoinConditionPos_ = 0; }
	}
	
	
	public void OnClickPolicyLeft()
	{
		if(scene_.isConnect_)
			return;
		
		valuePolicyPos_--;
		if(valuePolicyPos_ < 0){ valuePolicyPos_ = Statics.GUILD_POLICY_INT.Length-1; }
	}
	
	public void OnClickPolicyRight()
	{
		if(scene_.isConnect_)
			return;
		
		valuePolicyPos_++;
		if(valuePolicyPos_ >= Statics.GUILD_POLICY_INT.Length) { valuePolicyPos_ = 0; }
	}
	
	public void OnClickButtonCreate()
	{
		if(scene_.isConnect_)
			return;

		ConnectionCreate();
	}
	
	public void OnClickButtonSetting()
	{
		if(scene_.isConnect_)
			return;
		
		// An unchanged form sends nothing and gives no feedback.
		if(IsChangedSetting())
		{
			ConnectionSetting();
		}
	}
	
}
