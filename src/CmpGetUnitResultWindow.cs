/*
 * Reveals a list of acquired units one at a time on a result window, using a state machine that
 * Update advances every frame. SetData fills the grid's item components from the present data and
 * the master unit data. It then opens the window, and once opening finishes it enters UnitOpen.
 * Each item's tween callback moves the state to UnitOpened, which then shows a separate new-unit
 * window, moves to the next item or shows the end buttons. Skip finishes the remaining tweens at
 * once until it reaches the next new unit, and the new-unit window's close callback resumes the
 * sequence. A tutorial flag read from the "Gatsha" intent hides the present-box button and starts
 * an adventure at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpGetUnitResultWindow : CmpUIWindow
{
	public delegate void FirstUnitIconSeted();
	private enum State
	{
		Wait,
		UnitOpen,
		UnitOpened,
		NewUnit,
		Skip,
		End,
		Tutorial,
	};
	//---------------------------
	public CmpGatshaResultSceneMain cmpMain_;
	/// <summary>
	/// Invoked after SetData has filled the result items and cleared the icon list, if a handler is
	/// set.
	/// </summary>
	public FirstUnitIconSeted firstUnitIconSeted_;
	public UIGrid grid_ = null;
	public UILabel label_title_ = null;
	/// <summary>
	/// Picks the scene and analytics labels for the end and present buttons: true leads to
	/// GatshaScene, false to UnitMixScene.
	/// </summary>
	private bool gachaEffectFlag_ = true;
	public GameObject preNewUnitItem_ = null;
	private int frameExeNumber_ = 0;
	/// <summary>
	/// Index into cmpResultItem_ of the item being revealed; UnitOpened, Skip and the new-unit
	/// window's close callback advance it.
	/// </summary>
	private int unitExeNumber_ = 0;
	public CmpGetUnitResultItem[] cmpResultItem
	{
		get { return cmpResultItem_; }
		set { cmpResultItem_ = value; }
	}
	/// <summary>
	/// Sized to the present count. An entry stays null when its present is null, when its unit id
	/// is missing from master data, or when its index is past the grid's item count.
	/// </summary>
	private CmpGetUnitResultItem[] cmpResultItem_;
	//=====================
	State proState_;
	/// <summary>
	/// Set while a skip runs. While set, UnitOpen plays no tween and TapSkip is ignored; the
	/// new-unit window's close callback clears it.
	/// </summary>
	private bool nowSkip_ = false;
	private bool tutorialFlag_ = false;
	private GameObject endButton_;
	public GameObject toPresentButton_ = null;
	//----------------------------------
	void Start()
	{
		// Both buttons stay hidden until the last item has been handled.
		endButton_ = transform.FindChild("Window/EndButton").gameObject;
		endButton_.SetActive(false);
		toPresentButton_.SetActive(false);
	}
	void Update ()
	{
		switch(proState_)
		{
		case State.Wait:
			break;
		case State.UnitOpen:
			TraceLogUtility.Log("unitOpen:"+unitExeNumber_);
			if(!nowSkip_)
			{
				// The finish delegate replaces any earlier one on this item, and it is what moves
				// the state to UnitOpened and plays the reward sound.
				cmpResultItem_[unitExeNumber_].tweenControl.Play();
				cmpResultItem_[unitExeNumber_].tweenControl.finishDelegate_ = (_component) => {
					SetProState(State.UnitOpened);
				};
			}
			if(!tutorialFlag_)
			{
				if(unitExeNumber_ == cmpResultItem_.Length)
				{
					proState_ = State.End;
				}
				else
				{
					// Dropping to Wait makes Update idle until the tween callback fires, and Wait
					// is the only state in which TapSkip starts a skip.
					proState_ = State.Wait;
				}
			}	
			else
			{
				proState_ = State.Wait;
			}			
			break;
		case State.UnitOpened:
			TraceLogUtility.Log("unitOpened:"+unitExeNumber_);
			// 新規作成の必要があるかのチェック
			if(cmpResultItem_[unitExeNumber_].objNew_.activeSelf && !CheckSameUnit(unitExeNumber_))
			{
				// CheckSameUnit excludes an id already shown at an earlier index, so a repeated
				// unit gets the window only once.
				CreateNewUnitWindow(cmpResultItem_[unitExeNumber_].unit);
			}
			else if(unitExeNumber_ < cmpResultItem_.Length - 1)
			{
				unitExeNumber_++;
				SetProState(State.UnitOpen);
			}
			else
			{
				//終了時の処理
				endButton_.SetActive(true);
				if(!tutorialFlag_)
				{
					toPresentButton_.SetActive(true);
				}
				SetProState(State.End);
			}
			break;
		case State.NewUnit:
			break;
		case State.Skip:
			TraceLogUtility.Log("skip");
			// Prevents a second skip and stops later UnitOpen states from playing tweens while
			// this skip is active.
			nowSkip_ = true;
			bool isSkip = false;
			while(unitExeNumber_ < cmpResultItem_.Length)
			{
					// Emptying the finish delegate before Skip(true) keeps the finished tween from
					// pushing the state to UnitOpened.
					cmpResultItem_[unitExeNumber_].tweenControl.finishDelegate_ = (_component) => {
				};
					cmpResultItem_[unitExeNumber_].tweenControl.Skip(true);
					// The loop stops at the first new unit not seen earlier. CreateNewUnitWindow
					// switches to NewUnit, and the remaining items resume from that window's close
					// callback.
					if(cmpResultItem_[unitExeNumber_].objNew_.activeSelf && !CheckSameUnit(unitExeNumber_))
					{
						CreateNewUnitWindow(cmpResultItem_[unitExeNumber_].unit);
						break;
					}
					unitExeNumber_++;
			}
			{
				if(unitExeNumber_ >= cmpResultItem_.Length - 1 && !isSkip)
				{
					//終了時の処理
					endButton_.SetActive(true);
					if (!tutorialFlag_)
					{
						toPresentButton_.SetActive(true);
					}
					SetProState(State.End);
				}
			}
			break;
		case State.End:
			// In a tutorial the adventure is started once, and switching to Tutorial keeps the
			// next frame from starting it again. Outside a tutorial, End waits for a button tap.
			if(tutorialFlag_)
			{
				CreateTutorialAdv();
				SetProState(State.Tutorial);
			}
			break;
		case State.Tutorial:
			break;
		}
	}
	/// <summary>
	/// 引数に渡された状態をセットする.
	/// 必要ならばSEへの通知も行う.
	/// </summary>
	/// <param name="_state"></param>
	private void SetProState(State _state)
	{
		// Only UnitOpened plays the reward sound. Places that assign proState_ directly skip it.
		switch(_state)
		{
		case State.UnitOpened:
			SoundManager.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.GET_REWARD));
			break;
		default:
			break;
		}
		proState_ = _state;
	}
	public void SetData(string _title, string _sceneName, bool _gachaEffect, API.PresentData[] _present, int[] _openIds)
	{
		label_title_.text = _title;
		gachaEffectFlag_ = _gachaEffect;
		proState_ = State.Wait;
		nowSkip_ = false;
		frameExeNumber_ = 0;
		unitExeNumber_ = 0;
		// Grid items are matched to presents by index. Presents beyond the grid's item count are
		// ignored.
		CmpGetUnitResultItem[] cmpResultItem = grid_.GetComponentsInChildren<CmpGetUnitResultItem>();
		cmpResultItem_ = new CmpGetUnitResultItem[_present.Length];
		//=============================
		//今回出たユニットのmasterを取得
		Dictionary<int, MasterUnitData> unitMasterList = MasterUnitData.Load();
		//==============================
		for(int i = 0; i < cmpResultItem.Length;i++)
		{
			if(_present.Length <= i || _present[i] == null)
			{
				// Grid slots with no present are hidden.
				cmpResultItem[i].gameObject.SetActive(false);
			}
			else
			{
				// openIds : 新規登録ユニット : id
				// present : 今回登録したユニット
				bool isNew = true;
				// 新規作成ユニットではないものをチェック
				if(_openIds != null)
				{
					// An id found in _openIds marks the item as not new.
					for(int j = 0;j < _openIds.Length;j++)
					{
						if(_present[i] == null) break;
						if(_openIds[j] == _present[i].reward_.id_)
						{
							isNew = false;
							break;
						}
					}
				}
				// An id seen earlier in _present is not new either. With ids [3,7,3], index 2
				// matches index 0 and gets isNew false.
				for(int k = 0;k < i;k++)
				{
					if(_present[i].reward_.id_ == _present[k].reward_.id_)
					{
						isNew = false;
						break;
					}
				}
				Sprite icon = null;
				if(!unitMasterList.ContainsKey(_present[i].reward_.id_))
				{
					// Such an item keeps whatever it showed before, and its cmpResultItem_ entry
					// stays null.
					continue;
				}
				MasterUnitData unitMaster = unitMasterList[_present[i].reward_.id_];
				//===============================
				string picName = unitMaster.imgName_;
				if(cmpMain_.unitIconList.ContainsKey(picName))
				{
					icon = cmpMain_.unitIconList[picName];
				}
				// The rarity label is "lea_" plus rarity+1: a rarity whose enum value is 2 gives
				// "lea_3".
				cmpResultItem[i].SetData(icon, isNew, _present[i], "lea_"+((int)unitMaster.rarity_+1), unitMaster);
				cmpResultItem_[i] = cmpResultItem[i];
			}
		}
		// Cleared once every item has taken its icon sprite.
		cmpMain_.unitIconList.Clear();
		if(firstUnitIconSeted_ != null)
		{
			firstUnitIconSeted_();
		}
		// チュートリアルかどうかのフラグを保団員
		IntentManager intentManager = IntentManager.instance;
		// The intent is created when missing, so the flag read below defaults to false.
		IntentManager.Intent intent = intentManager.getIntent("Gatsha");
		if(intent == null)
		{
			intent = new IntentManager.Intent();
			intentManager.putIntent("Gatsha", intent);
			intent = intentManager.getIntent("Gatsha");
		}
		tutorialFlag_ = intent.getBool("TutorialFlag", false);
		this.Open();
		// The reveal sequence starts only when the window's open completes, through this delegate.
		openFinishDelegate_ = () => {
			SetProState(State.UnitOpen);
		};
	}
	/// <summary>
	/// Switches to NewUnit so Update idles and TapSkip is ignored. It also decides whether this
	/// unit's sprites may be removed from the main caches after use. If the id is missing from
	/// master data, nothing happens and the state is left unchanged.
	/// </summary>
	private void CreateNewUnitWindow(API.PresentData _unit)
	{
		Dictionary<int, MasterUnitData> unitMasterList = MasterUnitData.Load();
		if(unitMasterList.ContainsKey(_unit.reward_.id_))
		{
			MasterUnitData unitMaster = unitMasterList[_unit.reward_.id_];
			proState_ = State.NewUnit;
			bool res = true;
			int size = 0;
			// スキップしてても新規を出さないように
			for(int i = unitExeNumber_ + 1;i < cmpResultItem_.Length;i++)
 			{
				if(cmpResultItem_[i] == null) continue;
				if(cmpResultItem_[i].objNew_.activeSelf && !CheckSameUnit(i))
				{
					int id = cmpResultItem_[i].unit.reward_.id_;
					if(!unitMasterList.ContainsKey(id))
					{
						continue;
					}
					MasterUnitData master = unitMasterList[id];
					bool result = false;
					foreach(string picName in cmpMain_.unitBigList.Keys)
					{
						if(master.imgName_ == picName)
						{
							if(picName == unitMaster.imgName_)
							{
								size++;
							}
							result = true;
							break;
						}
					}
					if(!result)
					{
						break;
					}
				}
			}
			if(size > 0)
			{
				res = false;
			}
			//------------------------
			StartCoroutine(_CreateNewUnitWindow(_unit, res, unitMaster));
		}
	}
	/// <summary>
	/// After half a second, hides the result window and adds the new-unit prefab under "UI Root"
	/// with this unit's big and front sprites. When _removeSprite is true it drops them from the
	/// main caches.
	/// </summary>
	private IEnumerator _CreateNewUnitWindow(API.PresentData _unit, bool _removeSprite, MasterUnitData _master)
	{
		yield return new WaitForSeconds(0.5f);
		GameObject windowObj = transform.FindChild("Window").gameObject;
		windowObj.SetActive(false);
		GameObject window = NGUITools.AddChild(GameObject.Find("UI Root"), preNewUnitItem_) as GameObject;
		CmpGetNewUnit cmpWindow = window.GetComponent<CmpGetNewUnit>();
		Sprite front = null;
		Sprite big = null;
		if(cmpMain_.unitFrontList.ContainsKey(_master.imgName_))
		{
			front = cmpMain_.unitFrontList[_master.imgName_];
			if(_removeSprite)
			{// ここでスプライトの削除
				cmpMain_.unitFrontList.Remove(_master.imgName_);
			}
		}
		if(cmpMain_.unitBigList.ContainsKey(_master.imgName_))
		{
			big = cmpMain_.unitBigList[_master.imgName_];
			if(_removeSprite)
			{// ここでスプライトの削除
				cmpMain_.unitBigList.Remove(_master.imgName_);
			}
		}
		cmpWindow.SetData(_unit, big, front);
		// On close, clears the skip and advances the index. It then restores the result window and
		// either ends or returns to UnitOpen, which plays the next tween because nowSkip_ is now
		// false.
		cmpWindow.finished_delegate_ = () => {
			nowSkip_ = false;
			proState_ = State.Wait;
			unitExeNumber_++;
			if(unitExeNumber_ >= cmpResultItem_.Length)
			{
				endButton_.SetActive(true);
				if(!tutorialFlag_)
				{
					toPresentButton_.SetActive(true);
				}
				windowObj.SetActive(true);
				proState_ = State.End;
			}
			else
			{
				windowObj.SetActive(true);
				SetProState(State.UnitOpen);
			}
		};
		
	}
	/// <summary>
	/// Linear scan of the entries before _number comparing reward ids. Index 0 always returns
	/// false.
	/// </summary>
	public bool CheckSameUnit(int _number)
	{
		for(int i = 0;i < _number;i++)
		{
			if(cmpResultItem_[i].unit.reward_.id_ == cmpResultItem_[_number].unit.reward_.id_)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Runs the adventure under "UI Root". When it ends, the cleared tutorial flag is written back
	/// to the "Gatsha" intent so the next result screen runs normally, and then cmpMain_ moves on
	/// to the next tutorial scene.
	/// </summary>
	private void CreateTutorialAdv()
	{
		CmpAdventureMain advRoot = AdventureCall.CallAdventure(GameObject.Find("UI Root"), "9039", cmpMain_);
		advRoot.endDelegate_ = () => {
			tutorialFlag_ = false;
			IntentManager intentManager = IntentManager.instance;
			IntentManager.Intent intent = intentManager.getIntent("Gatsha");
			if(intent == null)
			{// gatsha → gatsharesult → unitexplain → gatsha → gatsharesult
				intent = new IntentManager.Intent();
				intentManager.putIntent("Gatsha", intent);
				intent = intentManager.getIntent("Gatsha");
			}
			intent.putBool("TutorialFlag", tutorialFlag_);
			cmpMain_.TutorialNextScene();
		};
	}
	public void TapEndButton()
	{
		// Before End, and outside Tutorial, the same button acts as a skip.
		if(proState_ == State.End) 
		{
			if(gachaEffectFlag_)
			{
				FadeManager.instance.LoadLevel ("GatshaScene");
				GoogleAnalyticsManager.Instance.LogEvent("行動検証","ガチャリザルト画面","OKボタン",1);
			}
			else
			{
				FadeManager.instance.sceneFadeOutOptional_ = true;
				FadeManager.instance.LoadLevel ("UnitMixScene");
				GoogleAnalyticsManager.Instance.LogEvent("行動検証","配合リザルト画面","OKボタン",1);
			}
		}
		else if(proState_ != State.Tutorial)
		{
			TapSkip();
		}
	}
	
	public void TapSkip()
	{
		// A skip starts only from Wait, which includes while a tween is playing, and only when no
		// skip is already running.
		if(!nowSkip_ && proState_ == State.Wait)
		{
			proState_ = State.Skip;
		}
	}
	
	public void TapPresentButton()
	{
		// Stores the ItemBox and Gatsha intent values before loading PresentBoxScene, for use by
		// the next scene.
		if(proState_ == State.End) 
		{
			IntentManager intentManager = IntentManager.instance;
			IntentManager.Intent intentItem = intentManager.getIntent("ItemBox");
			if(intentItem == null)
			{
				intentItem = new IntentManager.Intent();
				intentManager.putIntent("ItemBox", intentItem);
				intentItem = intentManager.getIntent("ItemBox");
			}
			intentItem.putInt("DefaultTag", 1);
			IntentManager intentManager2 = IntentManager.instance;
			IntentManager.Intent intent = intentManager2.getIntent("Gatsha");
			if(intent == null)
			{
				intent = new IntentManager.Intent();
				intentManager2.putIntent("Gatsha", intent);
				intent = intentManager2.getIntent("Gatsha");
			}
			
			intent.putInt("FirstTab", 0);
			intent.putInt("FirstId", -1);
			FadeManager.instance.LoadLevel("PresentBoxScene");
			if(gachaEffectFlag_)
			{
				GoogleAnalyticsManager.Instance.LogEvent("行動検証","ガチャリザルト画面","プレゼントボックスへ",1);
			}
			else
			{
				GoogleAnalyticsManager.Instance.LogEvent("行動検証","配合リザルト画面","プレゼントボックスへ",1);
			}
		}
	}
}
