/*
 * Drives the endless dungeon panel, which shows the chosen stage's picture and description through
 * a stage info view, a topic line, the player's challenge, kill and deepest-floor records, and a
 * stamina cost. A caller supplies the stage with SetSubHuntingData before SetVisible(true),
 * because becoming visible builds the info view from stageData_. SetEndlessData fills the record
 * labels and moves the state to Setting. Hiding moves the panel off screen and shows the story,
 * weekly and period buttons again, while showing it hides them. The challenge and back buttons
 * only forward to delegates set by the caller.
 */
using UnityEngine;









/// <summary>
/// エンドレスダンジョン画面コンポーネント.
/// </summary>
public class CmpEndlessDungeonWindow : MonoBehaviour
{
	/// <summary>
	/// 状態.
	/// </summary>
	public enum State
	{
		Idle,


		Setting,
		ViewSetup,
		View,
	}


	/// <summary>
	/// ウインドウの状態.
	/// </summary>
	public State state_
	{
		get;
		private set;
	}
	/// <summary>
	/// 表示中か.
	/// </summary>
	public bool isVisible_
	{
		get;
		private set;
	}


	/// <summary>
	/// ステージ情報ビュー.
	/// </summary>
	public CmpStageInfo stageInfoView_;
	/// <summary>
	/// トピック.
	/// </summary>
	public UILabel topicLabel_;
	/// <summary>
	/// 攻略回数.
	/// </summary>
	public UILabel challengeCountLabel_;
	/// <summary>
	/// 撃破数.
	/// </summary>
	public UILabel enemyKillCountLabel_;
	/// <summary>
	/// 最高到達階.
	/// </summary>
	public UILabel ReachingFloorCountLabel_;
	/// <summary>
	/// 消費数.
	/// </summary>
	public UILabel costStaminaLabel_;
	/// <summary>
	/// 帰還石スプライト.
	/// </summary>
	public UI2DSprite returnGateSprite_;


	/// <summary>
	/// ストーリーボタン.
	/// </summary>
	public GameObject buttonStory_;
	/// <summary>
	/// ウィークリーボタン.
	/// </summary>
	public GameObject buttonWeekly_;
	/// <summary>
	/// 期間限定ボタン.
	/// </summary>
	public GameObject buttonPeriod_;


	//----------------------------


	/// <summary>
	/// 戻るボタンを押した時のデリゲータ.
	/// </summary>
	public OnCloseBackDelegate closeBackDelegate_ = null;
	/// <summary>
	/// 戻るボタンを押した時のデリゲータ.
	/// </summary>
	public delegate void OnCloseBackDelegate();

	/// <summary>
	/// チャレンジボタンを押した時のデリゲータ.
	/// </summary>
	public OnChallengeDelegate challengeDelegate_ = null;
	/// <summary>
	/// チャレンジボタンを押した時のデリゲータ.
	/// </summary>
	public delegate void OnChallengeDelegate();


	/// <summary>
	/// 攻略回数最大値.
	/// </summary>
	private readonly int MAX_CHALLENGE_COUNT		= 99999;
	/// <summary>
	/// 撃破した敵最大値.
	/// </summary>
	private readonly int MAX_ENEMY_KELL_COUNT		= 99999999;
	/// <summary>
	/// 最高到達階最大値.
	/// </summary>
	private readonly int MAX_REACHING_FLOOR_COUNT	= 99999;

	//各種テキスト設定用
	private readonly string CHALLENGE_COUNT_TEXT		= "{0}回";
	/// <summary>
	/// These format strings are filled by SetEndlessData with either the capped count or the
	/// placeholder text.
	/// </summary>
	private readonly string ENEMY_KELL_COUNT_TEXT		= "{0}体";
	private readonly string REACHING_FLOOR_COUNT_TEXT	= "地下{0}階";
	private readonly string NON_HISTORY_TEXT			= "---";


	/// <summary>
	/// ステージ情報.
	/// </summary>
	public HuntingStage.SubHuntStage stageData_
	{
		get;
		private set;
	}
	/// <summary>
	/// トピックのベース文.
	/// </summary>
	public string baseTopicText_
	{
		get;
		private set;
	}


	/// <summary>
	/// 設定完了したか.
	/// </summary>
	public bool isSetHistory_
	{
		get;
		private set;
	}



	/// <summary>
	/// 破棄時処理.
	/// </summary>
	void OnDestroy()
	{
		stageInfoView_		= null;
		topicLabel_			= null;
		challengeCountLabel_ = null;
		enemyKillCountLabel_ = null;
		ReachingFloorCountLabel_ = null;
		returnGateSprite_	= null;
		buttonStory_		= null;
		buttonWeekly_		= null;
		buttonPeriod_		= null;
		closeBackDelegate_	= null;
	}



	// Use this for initialization
	void Start()
	{
		state_ = State.Idle;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Only ViewSetup advances by itself, turning into View on the next frame. The other states
		// change only through outside calls.
		switch (state_)
		{
		case State.Idle:
			break;
		case State.Setting:
			break;
		case State.ViewSetup:
			state_ = State.View;
			break;
		case State.View:
			break;
		}
	}


	/// <summary>
	/// 表示設定.
	/// </summary>
	public void SetVisible(bool _visible)
	{
		isVisible_ = _visible;


		if(isVisible_ == true)
		{
			// The panel is hidden by moving it to y = -1000 rather than by deactivating it, so the
			// GameObject and its Update keep running. While visible it sits at y = -20.
			transform.localPosition = new Vector3(0f, -20f, 0f);


			// stageData_ must already be set through SetSubHuntingData, because the info view is
			// rebuilt from it on every show.
			SetStageInfoView();
		}
		else
		{
			transform.localPosition = new Vector3(0f, -1000f, 0f);
		}


		// Each mode button is active exactly while this panel is hidden.
		if(buttonStory_)
		{
			buttonStory_.SetActive(!_visible);
		}
		if(buttonWeekly_)
		{
			buttonWeekly_.SetActive(!_visible);
		}
		if(buttonPeriod_)
		{
			buttonPeriod_.SetActive(!_visible);
		}
	}


	/// <summary>
	/// ステージ情報をビューに設定する.
	/// </summary>
	private void SetStageInfoView()
	{
		if(stageInfoView_)
		{
			int id = stageData_.id_;
			string imgPath = stageData_.image_;
			string descriptionText = stageData_.description_;

			// The image name is split on underscores. A name with exactly one underscore and a
			// numeric suffix maps to a bg name: for example, bg_03 gives bg3. A non-numeric
			// suffix, or any other number of parts, falls back to bg1.
			string[] arrays = imgPath.Split('_');
			if (arrays != null && arrays.Length == 2)
			{
				string arrNumber = arrays[1];
				try
				{
					int num = int.Parse(arrNumber);
					imgPath = string.Format("bg{0}", num);
				}
				catch (System.FormatException)
				{
					imgPath = string.Format("bg1");
				}
			}
			else
			{
				imgPath = string.Format("bg1");
			}

			stageInfoView_.SetInformation(id, imgPath, descriptionText);
		}
	}


	/// <summary>
	/// お題を設定する.
	/// </summary>
	public void SetTopic(string _stageName, string _areaName)
	{
		if (topicLabel_)
		{
			string stage = _stageName;
			string area = _areaName;

			// With no area name, the topic is just the stage name. Otherwise the stage and area
			// are joined by a ">" wrapped in NGUI color markup, so stage A and area B give
			// A[ff9900]>[-]B.
			if (string.IsNullOrEmpty(area))
			{
				topicLabel_.text = stage;
			}
			else
			{
				topicLabel_.text = string.Format("{0}[ff9900]>[-]{1}", stage, area);
			}
		}

		baseTopicText_ = topicLabel_.text;
	}

	/// <summary>
	/// データを設定する.
	/// </summary>
	public void SetSubHuntingData(HuntingStage.SubHuntStage _stageData)
	{
		// A null argument is replaced with a new empty stage object, so stageData_ itself is not
		// null after this call.
		if (_stageData != null)
		{
			stageData_ = _stageData;
		}
		else
		{
			stageData_ = new HuntingStage.SubHuntStage();
		}
	}


	/// <summary>
	/// 履歴の表示設定.
	/// </summary>	
	public void SetEndlessData(int _challengeCount, int _enemyKillCount, int _reachingFloorCount)
	{
		//攻略回数
		if (challengeCountLabel_)
		{
			//上限を設定
			if (_challengeCount > MAX_CHALLENGE_COUNT)
				_challengeCount = MAX_CHALLENGE_COUNT;

			//受け取ったものが0だったら非表記で
			string challengeText = _challengeCount == 0 ? NON_HISTORY_TEXT : "" + _challengeCount;

			// Example: 123456 is capped to 99999, and 0 shows the dash placeholder instead of a
			// number. Negative values are not capped and print as they are.
			challengeCountLabel_.text = string.Format(CHALLENGE_COUNT_TEXT, challengeText);
		}

		//撃破数
		if (enemyKillCountLabel_)
		{
			//そんな数いかないはず(弱音)だけど対策だけ済ましておく
			if (_enemyKillCount > MAX_ENEMY_KELL_COUNT)
				_enemyKillCount = MAX_ENEMY_KELL_COUNT;

			string enemyKillText = _enemyKillCount == 0 ? NON_HISTORY_TEXT : "" + _enemyKillCount;

			enemyKillCountLabel_.text = string.Format(ENEMY_KELL_COUNT_TEXT, enemyKillText);
		}

		//最高到達階
		if (ReachingFloorCountLabel_)
		{
			//これもたぶんいかないよね
			if (_reachingFloorCount > MAX_REACHING_FLOOR_COUNT)
				_reachingFloorCount = MAX_REACHING_FLOOR_COUNT;

			string reachingFloorText = _reachingFloorCount == 0 ? NON_HISTORY_TEXT : "" + _reachingFloorCount;

			ReachingFloorCountLabel_.text = string.Format(REACHING_FLOOR_COUNT_TEXT, reachingFloorText);
		}


		// The history is marked as set and the state moves to Setting even when some of the labels
		// are not assigned.
		isSetHistory_ = true;
		state_ = State.Setting;
	}


	/// <summary>
	/// 帰還石の消費数を設定する.
	/// </summary>
	public void SetCostText()
	{
		if(costStaminaLabel_ && stageData_ != null)
		{
			// The cost shown is the stamina of the stage's first area only.
			costStaminaLabel_.text = "" + stageData_.area_[0].stamina_;
		}
	}


	/// <summary>
	/// チャレンジボタンを押した時.
	/// </summary>
	public void OnChallengeButton()
	{
		// The button does nothing until the caller assigns challengeDelegate_.
		if(challengeDelegate_ != null)
		{
			challengeDelegate_();
		}
	}


	/// <summary>
	///戻るボタンを押した時.
	/// </summary>
	public void OnCloseBackButton()
	{
		if (closeBackDelegate_ != null)
		{
			closeBackDelegate_();
		}
	}
}
