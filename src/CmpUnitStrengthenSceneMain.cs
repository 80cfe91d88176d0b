/*
 * Drives the unit-strengthen scene. _Start takes or creates the shared UnitStrengthen intent,
 * clears the material choices and reads TutorialFlag and InfoIndex. LoadUnitList then fetches the
 * units, and LoadHuntingParty fetches the decks before the scroll view is built. Once scrolling is
 * set, the scene either starts the tutorial or reopens the select window for the unit whose party
 * id matches InfoIndex. The tutorial is a step machine in SetTutorialScene, advanced by adventure
 * end callbacks, by SetWindow and by the select window's enter tap.
 */
using UnityEngine;

public class CmpUnitStrengthenSceneMain : CmpBaseScene
{
	private enum TutorialScene
	{
		Scenario1,
		UnitSelect,
		Scenario2,
		Enter,
		End
	}

	private IntentManager.Intent intent_;

	public CmpFooterMenu cmpFooter_;

	public CmpUnitScrollView unitScrollView_;

	public CmpUnitStrengthenSelectWindow cmpSelectWindow_;

	private int isInfoIndex_;

	private bool tutorialFlag_;

	private BoxCollider drawChangeButton_;

	private BoxCollider sortButton_;

	private UIDragScrollView dragScrollView_;

	private BoxCollider materialTapButton_;

	private BoxCollider windowCloseButton_;

	public GameObject objTutorial_;

	private GameObject objTutorial_UnitSelect_;

	private GameObject objTutorial_Enter_;

	private TutorialScene tutorialScene_;

	/// <summary>
	/// Compared with master ids to choose the single tappable unit, and also passed to
	/// GetUnitSpeSwitch to set the initial toggle.
	/// </summary>
	private readonly int tutorial_selectItemIndex = 315;

	private readonly string TUTORIAL_STORY1_ID = "9034";

	private readonly string TUTORIAL_STORY2_ID = "9035";

	public bool tutorialFlag => tutorialFlag_;

	public override void _Awake()
	{
	}

	public override void _OnDestroy()
	{
	}

	public override void _Start()
	{
		IntentManager instance = Singleton<IntentManager>.instance;
		intent_ = instance.getIntent("UnitStrengthen");
		if (intent_ == null)
		{
			intent_ = new IntentManager.Intent();
			instance.putIntent("UnitStrengthen", intent_);
			intent_ = instance.getIntent("UnitStrengthen");
		}
		intent_.putObject("MaterialsUnitData", null);
		intent_.putObject("SelectMaterial", null);
		tutorialFlag_ = intent_.getBool("TutorialFlag", false);
		isInfoIndex_ = intent_.getInt("InfoIndex", 0);
		// Tutorial state 18 turns tutorial mode on even when the intent flag is false.
		if (Singleton<UserDataManager>.instance.IsTutorial() && Singleton<UserDataManager>.instance.tutorial.State == TutorialState.State_18)
		{
			tutorialFlag_ = true;
		}
		CmpTouchManager.SetTouchable(true);
		LoadUnitList();
	}

	private void LoadHuntingParty(AllInOneUnitData[] _allUnits)
	{
		Singleton<API.Connector>.instance.GetHuntingParty_server(delegate(API.Response _res)
		{
			if (_res.isSuccess())
			{
				API.DeckData[] array = _res.ReadDeck(_allUnits);
				// Each deck becomes one row of units for SetDrawState.
				AllInOneUnitData[][] array2 = new AllInOneUnitData[array.Length][];
				for (int i = 0; i < array2.Length; i++)
				{
					array2[i] = array[i].allInOneUnits_;
				}
				if (tutorialFlag_)
				{
					unitScrollView_.SetFirstRightToggle(unitScrollView_.GetUnitSpeSwitch(tutorial_selectItemIndex));
				}
				unitScrollView_.SetSortSaveName(SaveData.SD_STR.filter_unitlist_strengthen);
				unitScrollView_.AddUnitLoadEndDelegate(cmpSelectWindow_.SetFaceSprite);
				unitScrollView_.MakeList(_allUnits, false);
				unitScrollView_.SetDrawState(true, array2, true);
				// Runs after the list is placed. The matching unit's window opens once, and
				// InfoIndex is then reset to 0 in the intent so a later visit does not reopen it.
				// BGM playback and the loading dismissal happen on every path.
				unitScrollView_.ScrollSeted = delegate
				{
					if (tutorialFlag_)
					{
						StartTutorial();
					}
					else if (isInfoIndex_ > 0)
					{
						CmpUnitItem[] array3 = unitScrollView_.GetItemList().ToArray();
						CmpUnitItem[] array4 = array3;
						foreach (CmpUnitItem cmpUnitItem in array4)
						{
							if (!(cmpUnitItem == null) && cmpUnitItem.data_.partyId_ == isInfoIndex_)
							{
								SetWindow(cmpUnitItem.data_);
								isInfoIndex_ = 0;
								intent_.putInt("InfoIndex", isInfoIndex_);
								break;
							}
						}
					}
					PlaySceneBGM();
					DismissLoadingDialgog();
				};
			}
			else
			{
				DismissLoadingDialgog();
				// On failure the loading dialog is hidden and an error is shown. A positive answer
				// retries with the units already parsed, and any other answer does nothing
				// further.
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
				{
					if (_type == Dialog.DialogButtonType.Positive)
					{
						ShowLoadingDialog();
						LoadHuntingParty(_allUnits);
					}
				});
			}
		});
	}

	private void LoadUnitList()
	{
		ShowLoadingDialog();
		Singleton<API.Connector>.instance.GetUnitList_server(delegate(API.Response _res)
		{
			if (_res.isSuccess())
			{
				AllInOneUnitData[] array = AllInOneUnitData.Parse(_res.ReadUnits());
				LoadHuntingParty(array);
			}
			else
			{
				DismissLoadingDialgog();
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
				{
					if (_type == Dialog.DialogButtonType.Positive)
					{
						ShowLoadingDialog();
						LoadUnitList();
					}
				});
			}
		});
	}

	/// <summary>
	/// Caches the controls found by fixed child paths. This must happen before SetTutorialScene,
	/// because the UnitSelect and End steps switch those colliders.
	/// </summary>
	public void StartTutorial()
	{
		tutorialFlag_ = true;
		drawChangeButton_ = unitScrollView_.transform.FindChild("btn_change").GetComponent<BoxCollider>();
		sortButton_ = unitScrollView_.transform.FindChild("btn_sort").GetComponent<BoxCollider>();
		dragScrollView_ = unitScrollView_.transform.FindChild("draggable").GetComponent<UIDragScrollView>();
		materialTapButton_ = cmpSelectWindow_.transform.FindChild("Window/Button/MaterialButton").GetComponent<BoxCollider>();
		windowCloseButton_ = cmpSelectWindow_.transform.FindChild("Window/Close").GetComponent<BoxCollider>();
		objTutorial_UnitSelect_ = objTutorial_.transform.FindChild("UnitSelect").gameObject;
		objTutorial_Enter_ = objTutorial_.transform.FindChild("Enter").gameObject;
		tutorialScene_ = TutorialScene.Scenario1;
		SetTutorialScene();
	}

	private void CreateTutorialAdv()
	{
		// Story 2 plays only in Scenario2; every other step plays story 1.
		string advId = TUTORIAL_STORY1_ID;
		if (tutorialScene_ == TutorialScene.Scenario2)
		{
			advId = TUTORIAL_STORY2_ID;
		}
		CmpAdventureMain cmpAdventureMain = AdventureCall.CallAdventure(GameObject.Find("UI Root"), advId, this);
		// The end of the story moves the tutorial on by one step.
		cmpAdventureMain.endDelegate_ = delegate
		{
			tutorialScene_++;
			SetTutorialScene();
		};
	}

	private void SetTutorialScene()
	{
		switch (tutorialScene_)
		{
		// Leaves only the unit with the tutorial master id tappable by destroying every other
		// item's collider. It places the pointer on that unit and unhooks all items from scroll
		// dragging before playing story 1.
		case TutorialScene.Scenario1:
		{
			unitScrollView_.draggable_.SetActive(value: false);
			CmpUnitItem[] array = unitScrollView_.GetItemList().ToArray();
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].data_.master_.id_ != tutorial_selectItemIndex)
				{
					array[i].GetComponent<BoxCollider>().Destroy();
				}
				else
				{
					objTutorial_UnitSelect_.transform.position = array[i].transform.position;
				}
				array[i].dragScrollView_.scrollView = null;
			}
			CreateTutorialAdv();
			break;
		}
		// Locks the remaining controls and shows the pointer. SetWindow advances the tutorial from
		// here to Scenario2.
		case TutorialScene.UnitSelect:
			unitScrollView_.SetRightToggleEnabled(false);
			drawChangeButton_.enabled = false;
			sortButton_.enabled = false;
			dragScrollView_.enabled = false;
			materialTapButton_.enabled = false;
			windowCloseButton_.enabled = false;
			objTutorial_UnitSelect_.SetActive(value: true);
			break;
		case TutorialScene.Scenario2:
			objTutorial_UnitSelect_.SetActive(value: false);
			CreateTutorialAdv();
			break;
		// Tapping enter in the select window advances the tutorial to End.
		case TutorialScene.Enter:
			objTutorial_Enter_.SetActive(value: true);
			cmpSelectWindow_.tapEnterDelegate_ = delegate
			{
				tutorialScene_++;
				SetTutorialScene();
			};
			break;
		// Unlocks the controls and stores TutorialFlag as true in the intent.
		case TutorialScene.End:
			objTutorial_Enter_.SetActive(value: false);
			drawChangeButton_.enabled = true;
			sortButton_.enabled = true;
			dragScrollView_.enabled = true;
			materialTapButton_.enabled = true;
			windowCloseButton_.enabled = true;
			intent_.putBool("TutorialFlag", true);
			break;
		}
	}

	public override void _Update()
	{
	}

	public bool NotTouchTutorial()
	{
		// True only during the two steps that wait for a tap.
		if (tutorialFlag_ && (tutorialScene_ == TutorialScene.UnitSelect || tutorialScene_ == TutorialScene.Enter))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// During the tutorial, opening a window also advances the tutorial by one step.
	/// </summary>
	public void SetWindow(AllInOneUnitData _data)
	{
		cmpSelectWindow_.SetData(_data, unitScrollView_.GetUnitSprite(_data.master_.imgName_), unitScrollView_.GetUnitPieceSprite(_data.master_.rarity_));
		if (tutorialFlag_)
		{
			tutorialScene_++;
			SetTutorialScene();
		}
	}
}
