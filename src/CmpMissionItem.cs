/*
 * Drives one row of a mission list. SetData stores the scene, mission type and mission data, shows
 * the row and starts the CreateItem coroutine, which fills the title, progress bar, progress text,
 * cleared frame, remaining-time label and reward icon. A unit reward may wait for an asynchronous
 * asset load, whose result is cached in the scene's unitAssetList_. Update runs a small state
 * machine (Init starts a build, Gone hides the row) and slides the row right while it is moving.
 * Clicking a cleared row plays a slide animation, then after half a second reports the mission
 * data and list position through clickDelegate_.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpMissionItem : MonoBehaviour {
	public static readonly string PrefabPath  = "Prefabs/Mission/ListItem/MissionItem";

	/// <summary>
	/// Raised after a cleared row's slide-out ends, with the row's mission data and the position
	/// set by SetListPos.
	/// </summary>
	public delegate void OnItemClickDelegate(API.MissionStatusList _missionData, int _listPos);
	public OnItemClickDelegate clickDelegate_;

	/// <summary>
	/// Notified each time the row starts or stops its per-frame slide, so the owner can react while
	/// the row is in motion.
	/// </summary>
	public delegate void ChangeItemtMovingDelegate(bool _isMoving);
	public ChangeItemtMovingDelegate movingDelegate_;

	/// <summary>
	/// Setting means CreateItem is running. CreateItem ends in View, or in Gone when no data was
	/// given, and Update turns Gone into a hidden, Idle row.
	/// </summary>
	private enum State {
		Idle,
		Init,
		Setting,
		View,
		Gone,
	}
	private State state_;

	public Mission.MissionType missionType_  { get; private set; }

	public API.MissionStatusList missionData_;
	public UISlider progressAchievement_;
	public GameObject frameCleared_;
	public UILabel labelLimitDaysNum_;
	public UILabel LabelProgress_;
	public GameObject frameLimitDate_;
	public UILabel LabelLimitDate_;
	public UILabel LabelTitle_;
	public UILabel LabelRewardNum_;
	public UISprite spriteBG_;
	public CmpMissionItemIcon icon_;
	public Animation anime_;
	public UIPlayAnimation uiPlayAnime_;
	public BoxCollider coll_;

    /// <summary>
    /// Drops every reference the row holds, including both delegates and the scene.
    /// </summary>
    private void OnDestory()
    {
        clickDelegate_ = null;
        movingDelegate_ = null;
        missionData_ = null;
        progressAchievement_ = null;
        frameCleared_ = null;
        labelLimitDaysNum_ = null;
        LabelProgress_ = null;
        frameLimitDate_ = null;
        LabelLimitDate_ = null;
        LabelTitle_ = null;
        LabelRewardNum_ = null;
        spriteBG_ = null;
        icon_ = null;
        anime_ = null;
        uiPlayAnime_ = null;
        coll_ = null;
        scene_ = null;
    }

	private void Awake() {
	}

	private void Start () {
	}
	
	private void Update () {
		// Init starts a build with no atlas. SetData starts CreateItem directly and never passes
		// through this branch.
		switch(state_) {
		case State.Init:
			StartCoroutine(CreateItem());
			state_ = State.Setting;
			break;
		case State.Gone:
			this.gameObject.SetActive(false);
			state_ = State.Idle;
			break;
		}
		// While moving, the row shifts 60 local units right every frame, about 1800 units across
		// the half-second slide at 60 frames per second.
		if(isMoving_) {
			this.gameObject.transform.localPosition += new Vector3(60f, 0f, 0f);
		}
	}

	private void Init() {
		state_ = State.Idle;
	}

	/// <summary>
	/// Builds the row's display from missionData_. The atlas is passed on to the icon only for
	/// non-unit rewards.
	/// </summary>
	private IEnumerator CreateItem(UIAtlas _atlas = null) {
		if(missionData_ != null) {
			int currentClearNum = 0;
			int needClearNum = 0;
			int? currentNum = missionData_.currentNum_;
			int? status = missionData_.status_;
			// Progress stays at 0/0 unless both the mission info and the current count exist.
			if(missionData_.missionInfo_ != null && currentNum.HasValue) {
				if(missionData_.missionInfo_.ruleNum_ != null) {
					currentClearNum = (int)missionData_.currentNum_;
					needClearNum = missionData_.missionInfo_.ruleNum_;
				}
			}
			// A status of 2 marks the mission cleared and enables the collider, so only cleared
			// rows take clicks. A null status leaves isCleared_ and the collider as they were.
			if(status != null) {
				if(status == 2) {
					isCleared_ = true;
					coll_.enabled = true;
				} else {
					isCleared_ = false;
					coll_.enabled = false;
				}
			}

			// The date frame and labels are reset first, so non-limited missions, and missions
			// without an end date, show no countdown.
			frameLimitDate_.SetActive(false);
			labelLimitDaysNum_.text = string.Empty;
			LabelLimitDate_.text = string.Empty;
			if(missionType_ == Mission.MissionType.Limited) {
				if(missionData_.missionInfo_ != null) {
					if(missionData_.missionInfo_.endDate_ != null) {
						frameLimitDate_.SetActive(true);
						System.DateTime nowTime = System.DateTime.Now;
						System.DateTime? endDate = missionData_.missionInfo_.endDate_;
						// An end date that has already passed shows a dash instead of a countdown.
						if(endDate != null && endDate < nowTime) {
							LabelLimitDate_.text = "ー";
						} else {
							System.TimeSpan checkTime = missionData_.missionInfo_.endDate_ - nowTime;
							// Picks the largest whole unit. With 30 hours left, TotalDays is 1.25
							// and shows as 1 day. With 50 minutes left, days and hours are both 0,
							// so it shows 50 minutes.
							if(0 < (int)checkTime.TotalDays) {
								int day = (int)checkTime.TotalDays;
								LabelLimitDate_.text = "あと " + day + " 日";
							} else if(0 < (int)checkTime.TotalHours) {
								int hour = (int)checkTime.TotalHours;
								LabelLimitDate_.text = "あと " + hour + " 時間";
							} else {
								int min = (int)checkTime.TotalMinutes;
								LabelLimitDate_.text = "あと " + min + " 分";
							}
						}
					}
				}
			}
			if(missionData_.missionInfo_ != null && !string.IsNullOrEmpty(missionData_.missionInfo_.name_)) {
				LabelTitle_.text = missionData_.missionInfo_.name_;
			} else {
				LabelTitle_.text = string.Empty;
			}

			// Example: 3 of 5 done gives a bar value of 0.6.
			progressAchievement_.value = (float)currentClearNum/(float)needClearNum;
			if(isCleared_) {
				LabelProgress_.text = "達成済";
			} else {
				LabelProgress_.text = currentClearNum + "/" + needClearNum;
			}
			if(isCleared_) {
				frameCleared_.SetActive(true);
				spriteBG_.spriteName = "av_frame_001";
			} else {
				frameCleared_.SetActive(false);
				spriteBG_.spriteName = "frame_011";
			}

			if(missionData_.missionInfo_ != null) {
				RewardData item = new RewardData(missionData_.missionInfo_.rewardType_, missionData_.missionInfo_.rewardId_, missionData_.missionInfo_.rewardVolume_);
				string spriteName = string.Empty;
				string itemName = string.Empty;
				RewardData.GetIconName(item, ref spriteName, ref itemName);
				// Reward type 1 is a unit. Its icon comes from the unit's asset bundle, found by
				// the image name in the unit master data.
				if(missionData_.missionInfo_.rewardType_ == 1) {
					Dictionary<int, MasterUnitData> unitMasterList = MasterUnitData.Load();
					MasterUnitData unit = unitMasterList[missionData_.missionInfo_.rewardId_];
					string name = unit.imgName_;

					TraceLogUtility.Log("load unit image name from MasterUnitData : " + missionData_.missionInfo_.rewardId_ + " / " + name);

					Sprite readSprite = null;
					bool res = false;
					TraceLogUtility.Log("is added unit image? : " + scene_.unitAssetList_.ContainsKey(name));
					// A cached asset is used at once. Otherwise the bundle is loaded, its icon
					// read, the bundle closed, and the asset cached in the scene for later rows.
					if(scene_.unitAssetList_.ContainsKey(name)) {
						readSprite = scene_.unitAssetList_[name].GetIconSprite();
						res = true;
					} else {
						UnitAsset.Load(name, delegate(UnitAsset _data) {
							if(_data.isSuccess()) {
								_data.ReadIconSprite();
								_data.CloseBundle();
								res = true;
								readSprite = _data.GetIconSprite();
								scene_.unitAssetList_.Add(name, _data);

								TraceLogUtility.Log("add unit image : " + name);
							}
							// res is set even when the load fails, so the wait loop below ends.
							// readSprite then stays null, and SetDataUnit treats that as no
							// sprite.
							res = true;
						});
					}

					// Waits one frame at a time until the load callback has run.
					while(!res) {yield return 0;}

					icon_.SetDataUnit(readSprite, itemName, 100f, missionData_.missionInfo_.rewardVolume_, null, unit);
				} else {
					icon_.SetDataOthers(spriteName, itemName, 100f, missionData_.missionInfo_.rewardVolume_, null, _atlas);
				}
			}
		}

		// One frame passes before the final state is chosen.
		yield return 0;

		if(missionData_ != null) {
			state_ = State.View;
		} else {
			SetGone();
		}
	}

	public void SetGone() {
		state_ = State.Gone;
	}

	/// <summary>
	/// Entry point for showing a row. Data may be null, which makes CreateItem send the row to
	/// Gone.
	/// </summary>
	public void SetData(CmpMissionScene _scene, API.MissionStatusList _missionData, Mission.MissionType _missionType, UIAtlas _atlas = null) {
		scene_ = _scene;
		missionType_ = _missionType;
		missionData_ = _missionData;
		this.gameObject.SetActive(true);
		StartCoroutine(CreateItem(_atlas));
		state_ = State.Setting;
	}

	/// <summary>
	/// Acts only when a click listener is set and the row is cleared and has data. The scale is set
	/// to 1 before the SlideToRight clip plays.
	/// </summary>
	public void OnItemClick() {
		if(clickDelegate_ != null) {
			if(isCleared_ && missionData_ != null) {
				SetMoving(true);
				Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.GET_REWARD));
				uiPlayAnime_.trigger = AnimationOrTween.Trigger.OnClick;
				this.transform.localScale = new Vector3(1f, 1f, 1f);
				anime_.clip = anime_["SlideToRight"].clip;
				anime_.Play();
				StartCoroutine(_OnSlideToRightEnd());
			}
		}
	}

	/// <summary>
	/// Stops the slide after 0.5 seconds, then reports the mission and list position. The listener
	/// is checked again because it may have been cleared during the wait.
	/// </summary>
	private IEnumerator _OnSlideToRightEnd() {
		TraceLogUtility.Log("_OnSlideToRightEnd()");
		yield return new WaitForSeconds(0.5f);
		SetMoving(false);
		if(clickDelegate_ != null) {
			TraceLogUtility.Log("clickDelegate_");
			clickDelegate_(missionData_, listPos_);
		}
	}

	public void SetListPos(int _listPos) {
		listPos_ = _listPos;
	}
	private int listPos_;

	/// <summary>
	/// Each change is forwarded to movingDelegate_ when one is set.
	/// </summary>
	private void SetMoving(bool _isMoving) {
		isMoving_ = _isMoving;
		if(movingDelegate_ != null) {
			movingDelegate_(isMoving_);
		}
	}

	public bool isCleared_;
	private bool isMoving_;

	private CmpMissionScene scene_;
}
