/*
 * Drives the post-hunt reward window as a per-frame state machine. Once the opening animation
 * finishes, the gold label counts up, the drop-item slots are activated one after another and then
 * opened one after another. A mercenary level-up dialog may follow before the completion button is
 * allowed to close the window. SetAcquisition must be called with the rewards before this runs; it
 * binds each slot to its DropItem by position and writes the gained experience and level to the
 * user data at once. Presses on the skip filter switch the current phase to an instant version. An
 * optional gamble dice flow runs through dialogs and delegates to the outside, then replays the
 * slots as doubled or lost before returning to the end step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements DialogCallbackListener so that dismissals of the gamble, gamble result and level-up
/// dialogs all come back through OnDismissDialog.
/// </summary>
public class CmpHuntResultItemWindow : CmpUIWindow, Dialog.DialogCallbackListener
{
	public UIButton completionButton_;
	public UILabel goldLabel_;
	public UILabel expLabel_;
	public GameObject dropItemParent_;
	public GameObject dropItemListObj_;
	public GameObject noticeLabelObj_;
	public GameObject nonDropItemLabelObj_;

	public CmpWindowSkipFilter skipFilter_;
	public GameObject gambleDiceFilterPanel_;
	public GameObject gambleButtonObj_;
	public CmpUIDialog cmpGambleDiceDialog_;
	/// <summary>
	/// Confirmation dialog built once in Awake from cmpGambleDiceDialog_, shown by the gamble
	/// button and destroyed in OnDestroy.
	/// </summary>
	private Dialog.DialogItem gambleDialog_;

	public CmpUITweenControl itemNameTween_;
	public UILabel itemNameLabel_;

	/// <summary>
	/// Current step of the state machine run in Update. It starts at OpenAnim, which Update
	/// ignores, until OnAnimationFinish moves it to GetGoldSetup.
	/// </summary>
	private CmpHuntResultItemWindow.WindowState windowState_;
	/// <summary>
	/// Guards OnClickCompletionButton so Close is called only once; the setup steps reset it to
	/// false.
	/// </summary>
	private bool isOverlap_;
	/// <summary>
	/// Set at EndStep; until then the completion button does nothing.
	/// </summary>
	private bool isNext_;
	private bool isNonDropItem_;
	/// <summary>
	/// CmpDropItem slots found under dropItemParent_ in Awake; they are paired with itemDataList_
	/// entries by position.
	/// </summary>
	private ArrayList dropItemList_;
	/// <summary>
	/// Seconds elapsed in the current timed phase, reset to 0 by each setup step.
	/// </summary>
	private float counter_;
	private int maxGold_;
	private int maxMercenaryExp_;
	/// <summary>
	/// Level read in SetAcquisition before the new level is written, used to compare stamina caps
	/// in the level-up dialog.
	/// </summary>
	private int beforeMercenaryLevel_;
	private DropItem[] itemDataList_;
	/// <summary>
	/// These three flags mark which phases are done or skipped; ToSkip checks them in this order to
	/// pick what a press skips.
	/// </summary>
	private bool isGoldSkip_;
	private bool isActiveSkip_;
	private bool isItemSkip_;
	/// <summary>
	/// During OpenSkip these hold the slot of a new item being opened normally, and whether the
	/// skip loop is running (Skip), waiting for that slot to reach New, or waiting for the unit
	/// information to close (Information).
	/// </summary>
	private int openSkipIndex_;
	private CmpHuntResultItemWindow.OpneSkipState openSkipState_;
	private bool isGamble_;
	private Dialog.DialogItem gambleResultDialog_;
	private bool isGambleSuccess_;
	private DropItem[] gambleItemList_;
	private CmpDropItem currentNewItem_;
	/// <summary>
	/// True when no level-up dialog is pending. SetAcquisition sets it false only if the level
	/// rises, dismissing the level-up dialog sets it back to true, and the MercenaryLevelUp state
	/// waits on it.
	/// </summary>
	private bool isMercenaryLevelup_;
	private Dialog.DialogItem levelUpDialog_;
	/// <summary>
	/// Called with a unit id when a new unit is revealed; the open-skip loop then waits for
	/// OnCloseUnitInformation with that id.
	/// </summary>
	public CmpHuntResultItemWindow.RequestNewUnitDelegate requestNewUnitDelegate_;
	/// <summary>
	/// Invoked when the player confirms the gamble dialog; the outcome comes back through
	/// ShowGambleDiceResultDialog.
	/// </summary>
	public CmpHuntResultItemWindow.GambleDiceShowDelegate gambleDiceShowDelegate_;

	/// <summary>
	/// Releases references and destroys the two gamble dialogs this window created; the gamble item
	/// array is cleared entry by entry before being dropped.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		this.completionButton_ = null;
		this.goldLabel_ = null;
		this.expLabel_ = null;
		this.dropItemParent_ = null;
		this.dropItemListObj_ = null;
		this.noticeLabelObj_ = null;
		this.nonDropItemLabelObj_ = null;
		this.gambleButtonObj_ = null;
		this.cmpGambleDiceDialog_ = null;
		if (this.dropItemList_ != null)
		{
			this.dropItemList_.Clear();
			this.dropItemList_ = null;
		}
		if (this.gambleDialog_ != null)
		{
			this.gambleDialog_.Destroy();
			this.gambleDialog_ = null;
		}
		if (this.gambleResultDialog_ != null)
		{
			this.gambleResultDialog_.Destroy();
			this.gambleResultDialog_ = null;
		}
		if (this.gambleItemList_ != null)
		{
			for (int i = 0; i < this.gambleItemList_.Length; i++)
			{
				this.gambleItemList_[i] = null;
			}
			this.gambleItemList_ = null;
		}
		if (this.levelUpDialog_ != null)
		{
			this.levelUpDialog_ = null;
		}
		this.itemNameTween_ = null;
		this.itemNameLabel_ = null;
		this.currentNewItem_ = null;
		this.requestNewUnitDelegate_ = null;
		this.gambleDiceShowDelegate_ = null;
	}

	/// <summary>
	/// Collects the slot components, resets the gold label to 0, hooks the skip filter and builds
	/// the gamble dialog. The skip filter stays hidden until ViewSetup.
	/// </summary>
	protected override void Awake()
	{
		if (this.dropItemParent_ != null)
		{
			// The order returned here decides which slot later shows which DropItem.
			CmpDropItem[] componentsInChildren = this.dropItemParent_.GetComponentsInChildren<CmpDropItem>();
			this.dropItemList_ = new ArrayList();
			if (componentsInChildren != null)
			{
				foreach (CmpDropItem cmpDropItem in componentsInChildren)
				{
					if(!cmpDropItem)continue;
					this.dropItemList_.Add(cmpDropItem);
				}
			}
			componentsInChildren = null;
		}
		if (this.completionButton_)
		{
			this.completionButton_.gameObject.SetActive(true);
		}
		this.SetGold(0);
		base.Awake();
		if (this.skipFilter_ != null)
		{
			this.skipFilter_.pressEventDelegate_ = new CmpWindowSkipFilter.OnPressEvent(this.OnSkipPressEvent);
			this.skipFilter_.SetActive(false);
		}
		if (this.cmpGambleDiceDialog_)
		{
			this.gambleDialog_ = Dialog.DialogManager.CustomDialog(this.cmpGambleDiceDialog_, this);
		}
		this.maxGold_ = 0;
		this.isNonDropItem_ = false;
		// No level-up is pending until SetAcquisition finds one.
		this.isMercenaryLevelup_ = true;
	}

	/// <summary>
	/// Hides every slot, calls Skip(false) on the item-name tween and blanks the name, so nothing
	/// shows before the phases begin.
	/// </summary>
	private void Start()
	{
		if (this.dropItemList_ != null)
		{
			foreach (CmpDropItem cmpDropItem in this.dropItemList_)
			{
				if(!cmpDropItem)continue;
				cmpDropItem.SetVisible(false);
			}
		}
		if (this.itemNameTween_)
		{
			this.itemNameTween_.Skip(false);
		}
		if (this.itemNameLabel_)
		{
			this.itemNameLabel_.text = string.Empty;
		}
	}

	/// <summary>
	/// Advances the reward sequence one step per frame. Each Setup state resets counters and flags
	/// for a single frame and then hands over to its running state. Running states poll each slot's
	/// own state_ to decide when to move on.
	/// </summary>
	private void Update()
	{
		switch (this.windowState_)
		{
		case CmpHuntResultItemWindow.WindowState.GetGoldSetup:
			this.counter_ = 0f;
			this.windowState_ = CmpHuntResultItemWindow.WindowState.GetGold;
			break;
		case CmpHuntResultItemWindow.WindowState.GetGold:
		{
			this.counter_ += Time.deltaTime;
			// Gold counts up at 10,000 per second. With maxGold_ = 2500, num passes 2500 after
			// about 0.25 s, is clamped to 2500 and the phase ends.
			int num = Mathf.FloorToInt(this.counter_ * 10000f);
			if (this.maxGold_ < num)
			{
				num = this.maxGold_;
				// With no drop items there is nothing to activate or open, so the window goes
				// straight to the end step.
				if (this.isNonDropItem_)
				{
					this.windowState_ = CmpHuntResultItemWindow.WindowState.EndStep;
				}
				else
				{
					this.windowState_ = CmpHuntResultItemWindow.WindowState.DropItemActiveSetup;
				}
			}
			this.SetGold(num);
			break;
		}
		case CmpHuntResultItemWindow.WindowState.GetGoldSkipSetup:
			this.windowState_ = CmpHuntResultItemWindow.WindowState.GetGoldSkip;
			break;
		case CmpHuntResultItemWindow.WindowState.GetGoldSkip:
			this.SetGold(this.maxGold_);
			this.windowState_ = CmpHuntResultItemWindow.WindowState.DropItemActiveSetup;
			break;
		case CmpHuntResultItemWindow.WindowState.DropItemActiveSetup:
			// Setting isGoldSkip_ here makes later skip presses target the activation phase
			// instead.
			this.isGoldSkip_ = true;
			this.counter_ = 0f;
			this.isOverlap_ = false;
			this.windowState_ = CmpHuntResultItemWindow.WindowState.DropItemActive;
			break;
		case CmpHuntResultItemWindow.WindowState.DropItemActive:
		{
			this.counter_ += Time.deltaTime;
			if (this.dropItemList_ != null)
			{
				int num2 = 0;
				for (int i = 0; i < this.dropItemList_.Count; i++)
				{
					CmpDropItem cmpDropItem = (CmpDropItem)this.dropItemList_[i];
					if(!cmpDropItem)continue;
					// Slot i starts activating once counter_ exceeds (i + 1) / 10 s, so slot 0
					// starts after 0.1 s, slot 1 after 0.2 s, and so on. Slots already in Wait are
					// counted.
					if (cmpDropItem.state_ == CmpDropItem.State.Wait)
					{
						num2++;
					}
					else if (cmpDropItem.state_ == CmpDropItem.State.Start && (float)(i + 1) < this.counter_ * 10f)
					{
						cmpDropItem.StartActive();
					}
				}
				if (this.itemDataList_ != null)
				{
					// The phase ends once as many slots are in Wait as there are DropItems.
					if (num2 == this.itemDataList_.Length)
					{
						this.windowState_ = CmpHuntResultItemWindow.WindowState.DropItemOpenSetup;
					}
				}
				else
				{
					TraceLogUtility.ErrorLog("CmpHuntResultItemWindow#Update Error! itemDataList_=null");
					this.windowState_ = CmpHuntResultItemWindow.WindowState.DropItemOpenSetup;
				}
			}
			break;
		}
		case CmpHuntResultItemWindow.WindowState.ActiveSkipSetup:
			// Tells every slot to finish activation at once; ActiveSkip then waits until enough
			// slots reach Wait.
			if (this.dropItemList_ != null)
			{
				foreach (CmpDropItem cmpDropItem2 in this.dropItemList_)
				{
					if(!cmpDropItem2)continue;
					cmpDropItem2.ActiveSkip();
				}
			}
			this.windowState_ = CmpHuntResultItemWindow.WindowState.ActiveSkip;
			break;
		case CmpHuntResultItemWindow.WindowState.ActiveSkip:
			if (this.dropItemList_ != null)
			{
				int num3 = 0;
				foreach (CmpDropItem cmpDropItem3 in this.dropItemList_)
				{
					if(!cmpDropItem3)continue;
					if (cmpDropItem3.state_ == CmpDropItem.State.Wait)
					{
						num3++;
					}
				}
				if (this.itemDataList_ != null)
				{
					if (num3 == this.itemDataList_.Length)
					{
						this.windowState_ = CmpHuntResultItemWindow.WindowState.OpenSkipSetup;
					}
				}
				else
				{
					this.windowState_ = CmpHuntResultItemWindow.WindowState.OpenSkipSetup;
				}
			}
			break;
		case CmpHuntResultItemWindow.WindowState.DropItemOpenSetup:
			this.counter_ = 0f;
			this.isActiveSkip_ = true;
			this.isOverlap_ = false;
			this.windowState_ = CmpHuntResultItemWindow.WindowState.DropItemOpen;
			break;
		case CmpHuntResultItemWindow.WindowState.DropItemOpen:
		{
			this.counter_ += Time.deltaTime;
			if (this.dropItemList_ != null)
			{
				int num4 = 0;
				// flag records whether the previous slot checked has reached Contents. A waiting
				// slot other than the first starts opening only right after such a slot, so items
				// open one by one, each after the one before it. Slot 0 starts 0.1 s into the
				// phase.
				bool flag = false;
				for (int j = 0; j < this.dropItemList_.Count; j++)
				{
					CmpDropItem cmpDropItem = (CmpDropItem)this.dropItemList_[j];
					if(!cmpDropItem)continue;
					if (cmpDropItem.state_ == CmpDropItem.State.Contents)
					{
						num4++;
						flag = true;
					}
					else if (cmpDropItem.state_ == CmpDropItem.State.Wait)
					{
						if (j == 0)
						{
							if ((float)(j + 1) < this.counter_ * 10f)
							{
								cmpDropItem.StartOpen();
							}
						}
						else
						{
							if (flag)
							{
								cmpDropItem.StartOpen();
							}
							flag = false;
						}
					}
					else
					{
						flag = false;
					}
				}
				if (this.itemDataList_ != null)
				{
					// All DropItems are revealed, so the sequence moves to the end step.
					if (num4 == this.itemDataList_.Length)
					{
						this.windowState_ = CmpHuntResultItemWindow.WindowState.EndStep;
					}
				}
				else
				{
					TraceLogUtility.ErrorLog("CmpHuntResultItemWindow#Update Error! itemDataList_=null");
					this.windowState_ = CmpHuntResultItemWindow.WindowState.EndStep;
				}
			}
			break;
		}
		case CmpHuntResultItemWindow.WindowState.OpenSkipSetup:
			this.isActiveSkip_ = true;
			this.isOverlap_ = false;
			// -1 means no new item is being opened.
			this.openSkipIndex_ = -1;
			this.openSkipState_ = CmpHuntResultItemWindow.OpneSkipState.Skip;
			this.windowState_ = CmpHuntResultItemWindow.WindowState.OpenSkip;
			break;
		case CmpHuntResultItemWindow.WindowState.OpenSkip:
			if (this.dropItemList_ != null)
			{
				// A new item was opened with its normal animation. The loop waits until that slot
				// reports New, then waits in Information until OnCloseUnitInformation resumes the
				// skip loop.
				if (this.openSkipState_ == CmpHuntResultItemWindow.OpneSkipState.New)
				{
					if (this.openSkipIndex_ < this.dropItemList_.Count)
					{
						CmpDropItem cmpDropItem4 = (CmpDropItem)this.dropItemList_[this.openSkipIndex_];
						if (cmpDropItem4 != null && cmpDropItem4.state_ == CmpDropItem.State.New)
						{
							this.openSkipState_ = CmpHuntResultItemWindow.OpneSkipState.Information;
						}
					}
				}
				else if (this.openSkipState_ == CmpHuntResultItemWindow.OpneSkipState.Skip)
				{
					int num5 = 0;
					for (int k = 0; k < this.dropItemList_.Count; k++)
					{
						CmpDropItem cmpDropItem5 = (CmpDropItem)this.dropItemList_[k];
						if(!cmpDropItem5)continue;
						if (cmpDropItem5.state_ == CmpDropItem.State.Wait)
						{
							// Slots past the end of itemDataList_ hold no item and are left alone.
							if (this.itemDataList_.Length <= k)
							{
								continue;
							}
							// A new item is opened normally and the loop stops so its unit
							// information can be shown; other waiting slots are revealed
							// instantly.
							if (this.itemDataList_[k].isNew_)
							{
								this.openSkipIndex_ = k;
								this.openSkipState_ = CmpHuntResultItemWindow.OpneSkipState.New;
								cmpDropItem5.StartOpen();
								break;
							}
							cmpDropItem5.OpenSkip();
						}
						else if (cmpDropItem5.state_ == CmpDropItem.State.Contents)
						{
							num5++;
						}
					}
					if (this.itemDataList_ != null)
					{
						// Contents are counted in the same pass. A pass that breaks for a new item
						// cannot end the phase, because that item is not yet in Contents.
						if (num5 == this.itemDataList_.Length)
						{
							this.windowState_ = CmpHuntResultItemWindow.WindowState.EndStep;
						}
					}
					else
					{
						this.windowState_ = CmpHuntResultItemWindow.WindowState.EndStep;
					}
				}
			}
			break;
		// Entered from StartLostAnimation after a failed gamble; ends when as many slots as there
		// are DropItems report LostFinish.
		case CmpHuntResultItemWindow.WindowState.DropItemLost:
			if (this.dropItemList_ != null)
			{
				int num6 = 0;
				for (int l = 0; l < this.dropItemList_.Count; l++)
				{
					CmpDropItem cmpDropItem6 = (CmpDropItem)this.dropItemList_[l];
					if(!cmpDropItem6)continue;
					if (this.itemDataList_.Length <= l)
					{
						continue;
					}
					if (cmpDropItem6.state_ == CmpDropItem.State.LostFinish)
					{
						num6++;
					}
				}
				if (num6 == this.itemDataList_.Length)
				{
					this.windowState_ = CmpHuntResultItemWindow.WindowState.EndStep;
				}
			}
			break;
		// Entered from StartDoubleAnimation after a successful gamble; ends when as many slots as
		// there are DropItems report DoubleFinish.
		case CmpHuntResultItemWindow.WindowState.DropItemDouble:
			if (this.dropItemList_ != null)
			{
				int num7 = 0;
				for (int m = 0; m < this.dropItemList_.Count; m++)
				{
					CmpDropItem cmpDropItem7 = (CmpDropItem)this.dropItemList_[m];
					if(!cmpDropItem7)continue;
					if (this.itemDataList_.Length <= m)
					{
						continue;
					}
					if (cmpDropItem7.state_ == CmpDropItem.State.DoubleFinish)
					{
						num7++;
					}
				}
				if (num7 == this.itemDataList_.Length)
				{
					this.windowState_ = CmpHuntResultItemWindow.WindowState.EndStep;
				}
			}
			break;
		case CmpHuntResultItemWindow.WindowState.EndStep:
		{
			// Marks all phases done, lets the completion button work through isNext_, hides the
			// skip filter and starts the level-up coroutine, which does nothing when no level-up
			// is pending. The gamble animations can bring the window back here after End, and
			// these steps then run again.
			this.isItemSkip_ = true;
			this.isOverlap_ = false;
			this.isNext_ = true;
			if (this.skipFilter_)
			{
				this.skipFilter_.SetActive(false);
			}
			base.StartCoroutine(this.RequestMercenaryLevelUpDialog());
			this.windowState_ = CmpHuntResultItemWindow.WindowState.MercenaryLevelUp;
			break;
		}
		case CmpHuntResultItemWindow.WindowState.MercenaryLevelUp:
			// Waits for the level-up dialog to be dismissed, if one was opened.
			if (this.isMercenaryLevelup_)
			{
				this.windowState_ = CmpHuntResultItemWindow.WindowState.End;
			}
			break;
		}
	}

	/// <summary>
	/// Shows the level-up dialog when SetAcquisition detected a level gain. Stamina caps for the
	/// old and new level are looked up with the already-updated Exp. The cap change is shown only
	/// when it grew, and the full-recovery line appears in both cases. The dialog is created on one
	/// frame and shown on the next, then the level-up sound plays.
	/// </summary>
	private IEnumerator RequestMercenaryLevelUpDialog()
	{
		yield return 0;
		if (!this.isMercenaryLevelup_)
		{
			UserDataManager userData = Singleton<UserDataManager>.instance;
			string bigTitle = string.Format("傭兵団Lv{0}", userData.Level);
			MasterMercenaryExp beforeExpData = MasterMercenaryExp.GetData(userData.Exp, this.beforeMercenaryLevel_);
			MasterMercenaryExp afterExpData = MasterMercenaryExp.GetData(userData.Exp, userData.Level);
			int beforeStamina = beforeExpData.stamina_;
			int afterStamina = afterExpData.stamina_;
			string message = string.Empty;
			if (beforeStamina < afterStamina)
			{
				message = string.Format("スタミナ上限 {0}→{1}\nスタミナが全回復しました！", beforeStamina, afterStamina);
			}
			else
			{
				message = "\nスタミナが全回復しました！";
			}
			this.levelUpDialog_ = Dialog.DialogManager.CreateDialog("傭兵団Lvアップ!", bigTitle, message, null, "完了", true, this, false, base.transform);
			yield return 0;
			this.levelUpDialog_.Show();
			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.LV_UP1), 1f);
		}
		yield break;
	}

	/// <summary>
	/// Resets the phase flags each time the window opens, leaving windowState_ at OpenAnim until
	/// the opening animation finishes.
	/// </summary>
	protected override void OpenSetup()
	{
		base.OpenSetup();
		this.Initialize();
	}

	protected override void ViewSetup()
	{
		base.ViewSetup();
		// The skip filter becomes active only here, so presses before the view step are not
		// received.
		if (this.skipFilter_)
		{
			this.skipFilter_.SetActive(true);
		}
	}

	private void Initialize()
	{
		this.isGoldSkip_ = false;
		this.isItemSkip_ = false;
		this.isActiveSkip_ = false;
		this.isOverlap_ = false;
		this.isNext_ = false;
		this.openSkipIndex_ = -1;
		this.isGambleSuccess_ = false;
		this.windowState_ = CmpHuntResultItemWindow.WindowState.OpenAnim;
	}

	/// <summary>
	/// Must be called with the rewards before the gold phase starts. Experience is shown at once
	/// rather than counted up.
	/// </summary>
	public void SetAcquisition(int _gold, int _mercenaryExp, DropItem[] _dataList, bool _gamble)
	{
		this.maxGold_ = _gold;
		this.maxMercenaryExp_ = _mercenaryExp;
		this.isGamble_ = _gamble;
		this.SetMercenaryExp(this.maxMercenaryExp_);
		this.itemDataList_ = _dataList;
		// Null and an empty array are both treated as no drops.
		if (this.itemDataList_ == null || this.itemDataList_.Length == 0)
		{
			this.NonDropItem();
		}
		else
		{
			if (this.dropItemList_ != null)
			{
				int num = 0;
				for (int i = 0; i < this.dropItemList_.Count; i++)
				{
					CmpDropItem cmpDropItem = (CmpDropItem)this.dropItemList_[i];
					if (cmpDropItem == null)
					{
						continue;
					}
					cmpDropItem.iconTouchDelegate_ = new CmpDropItem.OnIconTouch(this.OnIconTouch);
					// Slots beyond the number of DropItems are cleared with null; num advances
					// only for slots that received an item.
					if (i < this.itemDataList_.Length)
					{
						cmpDropItem.SetDropItem(this.itemDataList_[num]);
						cmpDropItem.showNewUnitDelegate_ = new CmpDropItem.OnShowNewUnit(this.OnShowNewUnit);
						num++;
					}
					else
					{
						cmpDropItem.SetDropItem(null);
					}
				}
			}
			if (this.nonDropItemLabelObj_)
			{
				this.nonDropItemLabelObj_.SetActive(false);
			}
		}
		if (this.gambleButtonObj_ != null)
		{
			if (this.isGamble_)
			{
				this.gambleButtonObj_.SetActive(true);
			}
			else
			{
				this.gambleButtonObj_.SetActive(false);
			}
		}
		UserDataManager instance = Singleton<UserDataManager>.instance;
		this.beforeMercenaryLevel_ = instance.Level;
		// Looks up the master row for the total experience after the hunt. For example, moving
		// from level 4 to 5 leaves isMercenaryLevelup_ false, so a level-up dialog is shown at
		// EndStep.
		MasterMercenaryExp data = MasterMercenaryExp.GetData(instance.Exp + _mercenaryExp, -1);
		if (this.beforeMercenaryLevel_ < data.level_)
		{
			this.isMercenaryLevelup_ = false;
		}
		else
		{
			this.isMercenaryLevelup_ = true;
		}
		// The new experience and level go into the user data here, before any animation;
		// beforeMercenaryLevel_ keeps the old level for the dialog.
		instance.Exp += _mercenaryExp;
		instance.Level = data.level_;
	}

	private void SetGold(int _gold)
	{
		if (this.goldLabel_)
		{
			this.goldLabel_.text = _gold.ToString();
		}
	}

	private void SetMercenaryExp(int _exp)
	{
		if (this.expLabel_)
		{
			this.expLabel_.text = _exp.ToString();
		}
	}

	/// <summary>
	/// Switches the layout to the no-drop message and makes the gold phase end at EndStep.
	/// </summary>
	private void NonDropItem()
	{
		this.isNonDropItem_ = true;
		if (this.dropItemListObj_)
		{
			this.dropItemListObj_.SetActive(false);
		}
		if (this.noticeLabelObj_)
		{
			this.noticeLabelObj_.SetActive(false);
		}
		if (this.nonDropItemLabelObj_)
		{
			this.nonDropItemLabelObj_.SetActive(true);
		}
	}

	/// <summary>
	/// Picks the phase to skip from the first unset flag: gold, then slot activation, then slot
	/// opening. Once EndStep sets isItemSkip_, presses do nothing.
	/// </summary>
	private void ToSkip()
	{
		if (!this.isGoldSkip_)
		{
			this.windowState_ = CmpHuntResultItemWindow.WindowState.GetGoldSkipSetup;
		}
		else if (!this.isActiveSkip_)
		{
			this.windowState_ = CmpHuntResultItemWindow.WindowState.ActiveSkipSetup;
		}
		else if (!this.isItemSkip_)
		{
			this.windowState_ = CmpHuntResultItemWindow.WindowState.OpenSkip;
		}
	}

	private void ShowUnitInformation(int _unitId)
	{
		if (this.requestNewUnitDelegate_ != null)
		{
			this.requestNewUnitDelegate_(_unitId);
		}
	}

	/// <summary>
	/// Called when the unit information for a newly revealed unit closes. Only the slot whose unit
	/// id matches finishes its open, and the skip loop resumes if it was waiting. The unit's new
	/// flag is saved one frame later.
	/// </summary>
	public void OnCloseUnitInformation(int _unitId)
	{
		if (this.currentNewItem_ != null && this.currentNewItem_.dropItem_.id_ == _unitId)
		{
			this.currentNewItem_.OpenComplete();
		}
		this.currentNewItem_ = null;
		if (this.openSkipState_ == CmpHuntResultItemWindow.OpneSkipState.Information)
		{
			this.openSkipIndex_ = -1;
			this.openSkipState_ = CmpHuntResultItemWindow.OpneSkipState.Skip;
		}
		base.StartCoroutine(this.SaveUnitNewFlag(_unitId));
	}

	/// <summary>
	/// Stores the flag under the unit's image name from the master data; unknown ids or a null
	/// master table are ignored.
	/// </summary>
	private IEnumerator SaveUnitNewFlag(int _unitId)
	{
		yield return 0;
		Dictionary<int, MasterUnitData> master = MasterUnitData.Load();
		if (master != null && master.ContainsKey(_unitId))
		{
			string imgName = master[_unitId].imgName_;
			LocalSaveAccess.UpdateUnitNewData(imgName, 1);
		}
		yield break;
	}

	private void ShowDialogGambleDice()
	{
		if (this.gambleDialog_ != null)
		{
			this.gambleDialog_.Show();
		}
	}

	/// <summary>
	/// Runs after the gamble confirmation. It hands control to the outside through
	/// gambleDiceShowDelegate_ and blocks input with the filter panel. It also disables the gamble
	/// button, or hides it when it has no UIButton.
	/// </summary>
	private void ShowGambileDice()
	{
		if (this.gambleDiceShowDelegate_ != null)
		{
			this.gambleDiceShowDelegate_();
		}
		if (this.gambleDiceFilterPanel_ != null)
		{
			this.gambleDiceFilterPanel_.SetActive(true);
		}
		if (this.gambleButtonObj_ != null)
		{
			UIButton component = this.gambleButtonObj_.GetComponent<UIButton>();
			if (component)
			{
				component.isEnabled = false;
			}
			else
			{
				this.gambleButtonObj_.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Entry point for the gamble outcome. It keeps the result items for the doubling animation and
	/// lifts the filter panel. The success or failure sound plays while the result dialog opens a
	/// frame later.
	/// </summary>
	public void ShowGambleDiceResultDialog(bool _success, DropItem[] _resultItemList)
	{
		this.gambleItemList_ = _resultItemList;
		if (this.gambleDiceFilterPanel_ != null)
		{
			this.gambleDiceFilterPanel_.SetActive(false);
		}
		base.StartCoroutine(this._ShowGambleResultDailog(_success));
		SoundResource.SE_COMMON_TYPE type = SoundResource.SE_COMMON_TYPE.SUCCESS;
		if (!_success)
		{
			type = SoundResource.SE_COMMON_TYPE.FAILURE;
		}
		Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(type), 1f);
	}

	private IEnumerator _ShowGambleResultDailog(bool _success)
	{
		yield return 0;
		string subTitle = string.Empty;
		string subMessage = string.Empty;
		// The outcome is stored so that OnDismissDialog can choose the double or lost animation
		// when this dialog is confirmed.
		this.isGambleSuccess_ = _success;
		if (_success)
		{
			subTitle = "成功しました！";
			subMessage = "ドロップ報酬が2倍になります！";
		}
		else
		{
			subTitle = "失敗しました・・・";
			subMessage = "今回のドロップ報酬は失われます。";
		}
		this.gambleResultDialog_ = Dialog.DialogManager.CreateDialog("ギャンブルダイス", subTitle, subMessage, null, "完了", false, this, false, base.transform);
		yield return 0;
		this.gambleResultDialog_.Show();
		yield break;
	}

	/// <summary>
	/// Starts every slot's lost animation, then one frame later switches Update to DropItemLost to
	/// wait for them, whatever state it was in.
	/// </summary>
	private IEnumerator StartLostAnimation()
	{
		yield return 0;
		for (int i = 0; i < this.dropItemList_.Count; i++)
		{
			CmpDropItem item = (CmpDropItem)this.dropItemList_[i];
			if(!item)continue;
			item.StartLostAnimation();
		}
		yield return 0;
		this.windowState_ = CmpHuntResultItemWindow.WindowState.DropItemLost;
		yield break;
	}

	/// <summary>
	/// Slot i gets gambleItemList_[i], and slots without a matching non-null entry are not
	/// animated. DropItemDouble ends only when as many slots as itemDataList_ entries reach
	/// DoubleFinish.
	/// </summary>
	private IEnumerator StartDoubleAnimation()
	{
		yield return 0;
		int i = 0;
		while (i < this.dropItemList_.Count)
		{
			CmpDropItem item = (CmpDropItem)this.dropItemList_[i];
			if (item)
			{
				DropItem gambleItem = null;
				if (i < this.gambleItemList_.Length && this.gambleItemList_[i] != null)
				{
					gambleItem = this.gambleItemList_[i];
					item.StartDoubleAnimation(gambleItem);
				}
			}
			i++;
		}
		yield return 0;
		this.windowState_ = CmpHuntResultItemWindow.WindowState.DropItemDouble;
		yield break;
	}

	/// <summary>
	/// The end of the opening animation (window state Open) starts the gold phase.
	/// </summary>
	public override void OnAnimationFinish(CmpUITweenControl _uiControl)
	{
		if (this.state_ == CmpUIWindow.State.Open)
		{
			this.windowState_ = CmpHuntResultItemWindow.WindowState.GetGoldSetup;
		}
		base.OnAnimationFinish(_uiControl);
	}

	/// <summary>
	/// Closes the window only after EndStep has set isNext_, and only once because of isOverlap_.
	/// </summary>
	public void OnClickCompletionButton()
	{
		if (!this.isNext_)
		{
			return;
		}
		if (this.isOverlap_)
		{
			return;
		}
		base.Close();
		this.isOverlap_ = true;
	}

	public void OnClickGambleButton()
	{
		this.ShowDialogGambleDice();
	}

	public void OnSkipPressEvent(bool _isPressed)
	{
		if (_isPressed)
		{
			this.ToSkip();
		}
	}

	/// <summary>
	/// Returns true for every dialog and button; the outcome is handled in OnDismissDialog instead.
	/// </summary>
	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		return true;
	}

	/// <summary>
	/// One listener serves three dialogs, told apart by id. A positive dismissal of the gamble
	/// confirmation starts the dice, and one of the gamble result starts the double or lost
	/// animation. Any dismissal of the level-up dialog releases the MercenaryLevelUp state.
	/// </summary>
	public void OnDismissDialog(int _id)
	{
		if (this.gambleDialog_ != null && _id == this.gambleDialog_.id_ && this.gambleDialog_.lastButtonType_ == Dialog.DialogButtonType.Positive)
		{
			this.ShowGambileDice();
		}
		if (this.gambleResultDialog_ != null && _id == this.gambleResultDialog_.id_ && this.gambleResultDialog_.lastButtonType_ == Dialog.DialogButtonType.Positive)
		{
			if (this.isGambleSuccess_)
			{
				base.StartCoroutine(this.StartDoubleAnimation());
			}
			else
			{
				base.StartCoroutine(this.StartLostAnimation());
			}
		}
		if (this.levelUpDialog_ != null && _id == this.levelUpDialog_.id_)
		{
			this.isMercenaryLevelup_ = true;
		}
	}

	/// <summary>
	/// One frame later, sets the name and plays the tween in or out. It then places the tween on
	/// the touched item's world x and y, keeping its own z, and raises it 60 local units above the
	/// icon.
	/// </summary>
	private IEnumerator ShowItemName(CmpDropItem _item, bool _show)
	{
		yield return 0;
		if (this.itemNameLabel_)
		{
			DropItem drop = _item.dropItem_;
			this.itemNameLabel_.text = drop.iconName_;
		}
		if (this.itemNameTween_)
		{
			this.itemNameTween_.Play(_show);
			Vector3 pos = _item.transform.position;
			Vector3 namePos = this.itemNameTween_.transform.position;
			namePos.x = pos.x;
			namePos.y = pos.y;
			this.itemNameTween_.transform.position = namePos;
			Vector3 local = this.itemNameTween_.transform.localPosition;
			local.y += 60f;
			this.itemNameTween_.transform.localPosition = local;
		}
		yield break;
	}

	/// <summary>
	/// _isDown is passed on as the show flag of the name tween.
	/// </summary>
	public void OnIconTouch(CmpDropItem _item, bool _isDown)
	{
		base.StartCoroutine(this.ShowItemName(_item, _isDown));
	}

	/// <summary>
	/// Called by a slot revealing a new unit; the slot is kept so OnCloseUnitInformation can finish
	/// its open.
	/// </summary>
	public void OnShowNewUnit(CmpDropItem _item)
	{
		this.currentNewItem_ = _item;
		this.ShowUnitInformation(_item.dropItem_.id_);
	}

	public enum OpneSkipState
	{
		Skip,
		New,
		Information
	}

	/// <summary>
	/// Update handles these by name; the order of values does not set the order of phases.
	/// </summary>
	public enum WindowState
	{
		OpenAnim,
		GetGoldSetup,
		GetGold,
		GetGoldSkipSetup,
		GetGoldSkip,
		DropItemActiveSetup,
		DropItemActive,
		ActiveSkipSetup,
		ActiveSkip,
		DropItemOpenSetup,
		DropItemOpen,
		OpenSkipSetup,
		DropItemLost,
		DropItemDouble,
		OpenSkip,
		EndStep,
		MercenaryLevelUp,
		End
	}

	public delegate void RequestNewUnitDelegate(int _unitId);

	public delegate void GambleDiceShowDelegate();
}
