/*
 * Tracks timed status effects on one battle unit and shows them as a row of sliding icons above
 * it. Each effect an ability applies first passes a chance roll, lowered by the unit's resistance.
 * It then takes over its slot in condition_, gets a BuffControl ticked from Update, and is given
 * an icon that drops in while older icons slide right. A BuffControl's timer fires periodic
 * actions, makes its icon blink near the end and runs the finish chain: the slot is emptied, the
 * control leaves buffControlList_, and its icon is freed and pulls later icons back. Call
 * LoadPrefab, then Load, then Setup, and wait for Start before adding effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle;
using System;

public class CmpBuffManager : MonoBehaviour
{
	/// <summary>
	/// Runs one active Buff against a timer. Update advances counter_ each frame and, from there,
	/// drives blinking, periodic ticks and the finish chain. The manager supplies finishAction_ and
	/// continuationAction_; the icon showing this control supplies iconFinishAction_.
	/// </summary>
	public class BuffControl
	{
		public Buff buff_;
		/// <summary>
		/// Total duration in seconds, copied from addEffect_.time_ by SetBuff.
		/// </summary>
		float time_;
		/// <summary>
		/// Seconds between periodic ticks. Any value of zero or below disables ticking; SetBuff
		/// gives a positive value only to poison and regenerating.
		/// </summary>
		float interval_;
		/// <summary>
		/// Seconds elapsed since SetBuff.
		/// </summary>
		float counter_;
		/// <summary>
		/// Number of the next periodic tick, starting at 1, so tick n fires once counter_ passes
		/// interval_ * n.
		/// </summary>
		int intervalCount_;
		/// <summary>
		/// Becomes true once 70% of time_ has passed; BuffIconControl.Update reads it to start
		/// blinking the icon.
		/// </summary>
		public bool isFlash_;
		/// <summary>
		/// Share of the final 30% still left, falling from 1; BuffIconControl multiplies its 0.3 s
		/// blink period by it.
		/// </summary>
		public float limitRate_;

		public System.Action<BuffControl> finishAction_;
		public System.Action<BuffControl> continuationAction_;
		public System.Action iconFinishAction_;

		/// <summary>
		/// Only interval_ is set here; the other counters get their working values from SetBuff or
		/// Clear.
		/// </summary>
		public BuffControl()
		{
			interval_ = -1;
		}

		/// <summary>
		/// Deletes the buff's effect, destroys the buff and resets every field, including all three
		/// callbacks. A caller that reuses the control must assign the callbacks again after
		/// calling this, as CreateDurationBuffEffect does.
		/// </summary>
		public void Clear()
		{
			if (buff_ != null)
			{
				if (buff_.effect_ != null)
				{
					buff_.effect_.Delete();
				}
				buff_.Destroy();
				buff_ = null;
			}

			isFlash_ = false;
			time_ = 0.0f;
			interval_ = -1.0f;

			counter_ = 0.0f;
			intervalCount_ = 1;
			limitRate_ = 1.0f;

			finishAction_ = null;
			continuationAction_ = null;
			iconFinishAction_ = null;
		}

		/// <summary>
		/// Starts timing a new buff from zero. The callbacks are left untouched, so set them before
		/// or after this call.
		/// </summary>
		public void SetBuff(Buff _buff)
		{
			buff_ = _buff;
			isFlash_ = false;

			if (buff_ != null)
			{
				time_ = buff_.addEffect_.time_;
				AddEffectData effect = buff_.addEffect_;
				// param1_ is read as a tick interval only for the two interval types; for other
				// types the same field holds other values, such as the percent chance used by
				// CheckParalysis.
				if (IsInterval(effect.type_) == true)
				{
					interval_ = effect.param1_;
				}
				else
				{
					interval_ = -1.0f;
				}
			}

			counter_ = 0.0f;
			intervalCount_ = 1;
			limitRate_ = 1.0f;
		}

		/// <summary>
		/// With time_ = 10, blinking starts once counter_ passes 7. At counter_ 8.5, limitRate_ =
		/// (10 - 8.5) / 3 = 0.5. limitRate_ stops being recomputed once it reaches 0.3 or less, so
		/// the blink period bottoms out near 0.09 s.
		/// </summary>
		public void Update()
		{
			if (buff_ == null)
			{
				return;
			}

			counter_ += Time.deltaTime;
			if (time_ * 0.7f < counter_)
			{
				if (0.3f < limitRate_)
				{
					limitRate_ = (time_ - counter_) / (time_ * 0.3f);
				}

				if (isFlash_ == false)
				{
					isFlash_ = true;
				}
			}

			// Ticks need an effect object and a positive interval, and at most one fires per
			// frame. With interval 2 and time 10, ticks fire after 2, 4, 6, 8 and 10 seconds; the
			// last one falls in the same frame as the finish.
			if (buff_.effect_ != null && 0.0f < interval_)
			{
				if (interval_ * intervalCount_ < counter_)
				{
					IntervalAction();
					intervalCount_++;
				}
			}

			if (time_ < counter_)
			{
				FinishAction();
			}
		}

		/// <summary>
		/// Plays the effect and calls continuationAction_. Reached from periodic ticks, and also
		/// directly from CheckParalysis and CheckConfusion when their roll succeeds.
		/// </summary>
		public void IntervalAction()
		{
			if (buff_ != null && buff_.effect_ != null)
			{
				buff_.effect_.Play();
			}

			if (continuationAction_ != null)
			{
				continuationAction_.Invoke(this);
			}
		}

		/// <summary>
		/// The order matters. The manager's finishAction_ runs before iconFinishAction_, so the
		/// control is already out of buffControlList_ when the icon asks CheckBackIcon to refill
		/// the row. Both callbacks still read buff_, so Clear, which nulls it, must come last.
		/// </summary>
		public void FinishAction()
		{
			counter_ = time_ + 1.0f;

			if (buff_ != null && buff_.effect_ != null)
			{
				buff_.effect_.Stop();
			}

			if (finishAction_ != null)
			{
				finishAction_.Invoke(this);
			}

			if (iconFinishAction_ != null)
			{
				iconFinishAction_.Invoke();
			}

			Clear();
		}

		bool IsContinuation(AddEffectData.TYPE _type)
		{
			if (NeedEffectTypeList != null)
			{
				for (int i = 0; i < NeedEffectTypeList.Length; i++)
				{
					if (NeedEffectTypeList[i] == _type)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// True only for poison and regenerating, the two types that tick on a timer.
		/// </summary>
		bool IsInterval(AddEffectData.TYPE _type)
		{
			if (_type == AddEffectData.TYPE.BAD_POISON || _type == AddEffectData.TYPE.GOOD_REGENERATING)
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// One icon sprite in the row above the unit. posIndex_ 0, 1 and 2 sit at x = 0, 0.32 and 0.64,
	/// and gonePos_ at 0.96 lies past the end of the row. The Gone state means the icon is free to
	/// take a new control.
	/// </summary>
	[System.Serializable]
	public class BuffIconControl
	{
		public SpriteRenderer renderer_;

		public delegate void OnBuffIconFinish(BuffIconControl _iconControl);

		public BuffControl buffControl_;

		/// <summary>
		/// Animation step; NewAnim, SlideAnim and Idle are the states the manager's calls lead to.
		/// </summary>
		State state_;

		/// <summary>
		/// Animation progress in degrees, always restarted at 90 and clamped at 180. counter_ - 90
		/// is passed through CommonUtility to get the lerp rate from currentPos_ to slidePos_.
		/// </summary>
		float counter_;
		/// <summary>
		/// Seconds since the blink last toggled.
		/// </summary>
		float flashCouter_;

		/// <summary>
		/// While true the renderer is disabled, hiding the icon during blinking.
		/// </summary>
		bool isWink_;

		/// <summary>
		/// Start point 0.4 above the first position; new icons fall from here to the origin.
		/// </summary>
		Vector3 newStartPos_;
		Vector3 secondPos_;
		Vector3 thirdPos_;
		Vector3 gonePos_;
		Vector3 currentPos_;
		Vector3 slidePos_;

		/// <summary>
		/// Position in the row, from 0 (newest, leftmost) to 2. RequestSlide turns index 3 into an
		/// immediate Reset.
		/// </summary>
		public int posIndex_;

		/// <summary>
		/// Set to the manager's OnBuffIconFinish in Awake; called after this icon frees itself when
		/// its buff ends.
		/// </summary>
		public OnBuffIconFinish iconFinishDelegate_;

		private enum State
		{
			NewAnim,
			SlideAnim,
			Idle,
			GoneAnim,
			Gone,
		}

		// =============================

		public BuffIconControl()
		{
			renderer_ = null;
			buffControl_ = null;
			state_ = State.Gone;

			newStartPos_ = new Vector3(0.0f, 0.4f, 0.0f);
			// Row spacing: index 1 is at 0.32, index 2 at 0.64 and the gone position at 0.96.
			float s = 0.32f;
			secondPos_ = new Vector3(s * 1, 0.0f, 0.0f);
			thirdPos_ = new Vector3(s * 2, 0.0f, 0.0f);
			gonePos_ = new Vector3(s * 3, 0.0f, 0.0f);
		}

		// -----------------------------

		public bool IsFree
		{
			get
			{
				return state_ == State.Gone;
			}
		}

		/// <summary>
		/// Unhooks the control so that its later finish no longer reaches this icon, marks the icon
		/// free and hides its object. posIndex_ is kept, and OnBuffFinish relies on that.
		/// </summary>
		public void Reset()
		{
			if (buffControl_ != null)
			{
				buffControl_.iconFinishAction_ = null;
				buffControl_ = null;
			}

			state_ = State.Gone;
			currentPos_ = gonePos_;

			if (renderer_)
			{
				renderer_.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Angles advance at 720 deg/s for a new icon and 1080 deg/s for a slide, so they cover
		/// their 90 degrees in about 0.125 s and 0.083 s.
		/// </summary>
		public void Update()
		{
			switch (state_)
			{
				case State.NewAnim:
					{
						counter_ += Time.deltaTime * 90.0f * 8.0f;
						if (180.0f < counter_)
						{
							counter_ = 180.0f;
							// NewAnim does not copy slidePos_ into currentPos_; RequestSlide(1)
							// sets currentPos_ to zero itself.
							state_ = State.Idle;
						}

						float rate = CommonUtility.MySin(CommonUtility.Ragian(counter_ - 90.0f));
						if (renderer_)
						{
							Vector3 nextPos = Vector3.Lerp(currentPos_, slidePos_, rate);
							renderer_.transform.localPosition = nextPos;
						}

					}
					break;
				case State.SlideAnim:
					{
						counter_ += Time.deltaTime * 90.0f * 12.0f;
						if (180.0f < counter_)
						{
							counter_ = 180.0f;
							state_ = State.Idle;
							// Storing the reached position lets the next RequestBackSlide start
							// from where the icon rests, since that overload leaves currentPos_
							// unchanged.
							currentPos_ = slidePos_;
						}

						float rate = CommonUtility.MySin(CommonUtility.Ragian(counter_ - 90.0f));
						Vector3 nextPos = Vector3.Lerp(currentPos_, slidePos_, rate);
						Vector3 prePos = nextPos;
						nextPos = prePos;
						if (renderer_)
						{
							renderer_.transform.localPosition = nextPos;
						}

					}
					break;
				case State.Idle:
					break;
				case State.GoneAnim:
					{
						counter_ += Time.deltaTime * 90.0f * 10.0f;
						if (180.0f < counter_)
						{
							counter_ = 180.0f;
							counter_ = 90.0f;
							posIndex_ = 0;
							Reset();
						}

						float rate = CommonUtility.MySin(CommonUtility.Ragian(counter_ - 90.0f));
						if (renderer_)
						{
							Vector3 nextPos = Vector3.Lerp(currentPos_, slidePos_, rate);
							renderer_.transform.localPosition = nextPos;
						}

					}
					break;
				case State.Gone:
					break;
			}

			// -----------

			if (buffControl_ != null)
			{
				// Blinking toggles every 0.3 * limitRate_ seconds: every 0.3 s at limitRate_ 1,
				// every 0.15 s at 0.5.
				if (buffControl_.isFlash_ == true)
				{
					flashCouter_ += Time.deltaTime;
					if (0.3f * buffControl_.limitRate_ < flashCouter_)
					{
						flashCouter_ = 0.0f;
						isWink_ = !isWink_;
					}

					if (renderer_)
					{
						renderer_.enabled = !isWink_;
					}
				}
			}

		}

		/// <summary>
		/// Reached through BuffControl.iconFinishAction_ during FinishAction. After Reset,
		/// posIndex_ still holds the spot being vacated, and the manager uses it to pull icons
		/// further right back one step.
		/// </summary>
		public void OnBuffFinish()
		{
			Reset();

			if (iconFinishDelegate_ != null)
			{
				iconFinishDelegate_.Invoke(this);
			}
		}

		/// <summary>
		/// Binds the icon to a control and starts it at index 0, falling from newStartPos_ to the
		/// origin. Hooking iconFinishAction_ ensures the control's finish frees this icon.
		/// </summary>
		public void RequestNew(BuffControl _buffControl)
		{
			buffControl_ = _buffControl;
			buffControl_.iconFinishAction_ = OnBuffFinish;

			isWink_ = false;
			flashCouter_ = 0.0f;

			counter_ = 90.0f;
			posIndex_ = 0;
			currentPos_ = newStartPos_;
			slidePos_ = Vector3.zero;
			state_ = State.NewAnim;
			renderer_.transform.localPosition = currentPos_;

			if (renderer_)
			{
				// The sprite and visibility are set only when the control holds a buff.
				if (buffControl_.buff_ != null)
				{
					renderer_.sprite = buffControl_.buff_.iconSprite_;
					renderer_.gameObject.SetActive(true);
					renderer_.enabled = true;
				}
			}
		}

		/// <summary>
		/// Shifts one step right, used when a new icon takes index 0.
		/// </summary>
		public void RequestSlide()
		{
			RequestSlide(posIndex_ + 1);
		}

		/// <summary>
		/// Index 3 means the icon is pushed off the row. It is reset at once with no animation,
		/// which unhooks it from its control; that control keeps running without an icon until
		/// CheckBackIcon gives it one again.
		/// </summary>
		public void RequestSlide(int _posIndex)
		{
			counter_ = 90.0f;
			posIndex_ = _posIndex;

			if (posIndex_ == 3)
			{
				Reset();
			}
			else
			{
				if (posIndex_ == 1)
				{
					// Slides from the origin to 0.32.
					currentPos_ = Vector3.zero;
					slidePos_ = secondPos_;
				}
				else if (posIndex_ == 2)
				{
					// Slides from 0.32 to 0.64.
					currentPos_ = secondPos_;
					slidePos_ = thirdPos_;
				}
				else if (posIndex_ == 3)
				{
					currentPos_ = thirdPos_;
					slidePos_ = gonePos_;
				}
				state_ = State.SlideAnim;
			}
		}

		/// <summary>
		/// Gives an icon to a still-running control that lost its icon by being pushed off. The
		/// icon appears at gonePos_ and slides left into index 2.
		/// </summary>
		public void RequestBackSlide(BuffControl _buffControl)
		{
			buffControl_ = _buffControl;
			buffControl_.iconFinishAction_ = OnBuffFinish;

			isWink_ = false;
			flashCouter_ = 0.0f;

			counter_ = 90.0f;
			posIndex_ = 2;
			currentPos_ = gonePos_;
			renderer_.transform.localPosition = currentPos_;

			if (renderer_)
			{
				if (buffControl_.buff_ != null)
				{
					renderer_.sprite = buffControl_.buff_.iconSprite_;
					renderer_.gameObject.SetActive(true);
					renderer_.enabled = true;
				}
			}

			RequestBackSlide(posIndex_);
		}

		/// <summary>
		/// Moves the icon left to the target index, starting from currentPos_ as it stands. For
		/// example, index 2 to 1 slides from 0.64 to 0.32.
		/// </summary>
		public void RequestBackSlide(int _posIndex)
		{
			counter_ = 90.0f;
			posIndex_ = _posIndex;

			if (posIndex_ == 0)
			{
				slidePos_ = Vector3.zero;
			}
			else if (posIndex_ == 1)
			{
				slidePos_ = secondPos_;
			}
			else if (posIndex_ == 2)
			{
				slidePos_ = thirdPos_;
			}
			state_ = State.SlideAnim;
		}
	}

	// ==================================================

	private static readonly string ResourceIconPath = "Image/Sprite/BattleParts/UI/add_effect_icon";

	/// <summary>
	/// Prefab names paired by index with NeedEffectTypeList, because Setup builds
	/// effectObjectList_[i] from effectPrefabs_[i]. Keep both arrays in the same length and order.
	/// </summary>
	private static readonly string[] PrefabNameList = new string[] {
		"efid_033",
		"efid_034",
		"efid_035",
		"efid_027",
	};

	/// <summary>
	/// Sound effects loaded by LoadPrefab; a repeated name is loaded only once.
	/// </summary>
	private static readonly string[] SoundSeList = new string[] {
		"se020",
		"se046",
		"se046",
		"se047",
	};

	/// <summary>
	/// Types that use one of the shared effect objects, and whose actions OnBuffControlAction
	/// forwards to HpStatusDamage.
	/// </summary>
	private static readonly AddEffectData.TYPE[] NeedEffectTypeList = {
		AddEffectData.TYPE.BAD_POISON,
		AddEffectData.TYPE.BAD_PARALYSIS,
		AddEffectData.TYPE.BAD_CONFUSION,
		AddEffectData.TYPE.GOOD_REGENERATING,
	};

	/// <summary>
	/// Coroutine that must finish before Load. For each prefab that GetPrefab does not already
	/// return, it starts EffectAsset.Load and waits a frame at a time until the callback runs. The
	/// prefab is registered only on success, so a failed load leaves a null entry for Load. After
	/// the prefabs it loads sounds and then the icon sprite sheet.
	/// </summary>
	public static IEnumerator LoadPrefab()
	{
		yield return 0;

		for (int i = 0; i < PrefabNameList.Length; i++)
		{
			string effectName = PrefabNameList[i];

			if (Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.Hunting, effectName) != null)
			{
				continue;
			}

			bool ret = false;
			EffectAsset.Load(effectName, (EffectAsset _data) =>
			{
				if (_data.isSuccess() == true)
				{
					Singleton<ResourceLoader>.instance.AddPrefab(RCATEGORY.Hunting, effectName, _data.GetEffect());
				}
				ret = true;
			}
			);
			while (ret == false)
			{
				yield return 0;
			}

			yield return 0;
		}


		// Guards against duplicate names, so the second "se046" is skipped; the stored bool values
		// are never read.
		Dictionary<string, bool> seCheckList = new Dictionary<string, bool>();
		for (int i = 0; i < SoundSeList.Length; i++)
		{
			string seName = SoundSeList[i];

			if (seCheckList.ContainsKey(seName) == true)
			{
				continue;
			}

			SoundAsset sound = null;
			SoundAsset.Load(SoundType.SE, seName,
				(SoundAsset _data) =>
				{
					if (_data.isSuccess() == true)
					{

					}
					// sound is assigned whether or not the load succeeded, so the wait loop below
					// also ends on failure.
					sound = _data;
				}
			);
			while (sound == null)
			{
				yield return 0;
			}

			seCheckList.Add(seName, false);

			bool res = false;

			// The clip reader runs on the ResourceLoader singleton, and this coroutine waits on
			// res. A null clip is not passed to SoundManager.
			Singleton<ResourceLoader>.instance.StartCoroutine(sound.ReadSound(RCATEGORY.Hunting, seName, (AudioClip _clip, string _name) =>
			{
				if (_clip != null)
				{
					Singleton<SoundManager>.instance.SetData(SoundType.SE, RCATEGORY.Hunting, _name, _clip);
				}
				res = true;
			}
			));

			while (res == false)
			{
				yield return 0;
			}

			if (sound != null)
			{
				// Clears the asset after its clip has been handed to SoundManager.
				sound.Clear();
			}
		}

		Singleton<ResourceLoader>.instance.LoadSpriteAll(RCATEGORY.Hunting, ResourceIconPath);
	}

	/// <summary>
	/// Copies the cached prefabs into effectPrefabs_ in PrefabNameList order. Run it after
	/// LoadPrefab and before Setup.
	/// </summary>
	public void Load()
	{
		effectPrefabs_ = new GameObject[PrefabNameList.Length];
		for (int i = 0; i < PrefabNameList.Length; i++)
		{
			effectPrefabs_[i] = Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.Hunting, PrefabNameList[i]);
		}
	}

	private GameObject[] effectPrefabs_;

	/// <summary>
	/// Four icons for three row positions. When a new icon enters, the one pushed past index 2 is
	/// reset, so a spare icon remains for the next new buff.
	/// </summary>
	private static readonly int ICON_MAX = 4;

	/// <summary>
	/// Slot number to the control now holding that slot, one buff per slot. Finished entries are
	/// set to null rather than removed, which is why every lookup checks both ContainsKey and
	/// non-null.
	/// </summary>
	private Dictionary<int, BuffControl> condition_;

	/// <summary>
	/// One reusable effect object per NeedEffectTypeList entry, handed to whichever buff of that
	/// type is newest.
	/// </summary>
	private CmpDurationBuff[] effectObjectList_;
	private GameObject effectObject_;
	private GameObject effectIconObject_;

	private BuffIconControl[] buffIconList_;

	/// <summary>
	/// Running controls in creation order. CheckBackIcon scans it from the newest end for one
	/// without an icon. It is created in Start, so no effect can be added before Start has run.
	/// </summary>
	private List<BuffControl> buffControlList_;

	private CmpBattleUnitBase myUnit_;

	ArrayList hasBuffList_;

	/// <summary>
	/// Clears every control, which deletes its effect and destroys its buff, then drops the
	/// remaining references.
	/// </summary>
	private void OnDestroy()
	{
		myUnit_ = null;

		if (condition_ != null)
		{
			foreach (BuffControl buff in condition_.Values)
			{
				if (buff != null)
				{
					buff.Clear();
				}
			}

			condition_.Clear();
			condition_ = null;
		}

		if (effectObjectList_ != null)
		{
			for (int i = 0; i < effectObjectList_.Length; i++)
			{
				effectObjectList_[i] = null;
			}
		}

		effectObject_ = null;
		effectIconObject_ = null;

		if (buffIconList_ != null)
		{
			for (int i = 0; i < buffIconList_.Length; i++)
			{
				buffIconList_[i] = null;
			}
		}

		if (buffControlList_ != null)
		{
			buffControlList_.Clear();
			buffControlList_ = null;
		}

		if (effectPrefabs_ != null)
		{
			for (int i = 0; i < effectPrefabs_.Length; i++)
			{
				effectPrefabs_[i] = null;
			}
			effectPrefabs_ = null;
		}

		if (hasBuffList_ != null)
		{
			hasBuffList_.Clear();
			hasBuffList_ = null;
		}
	}

	void Awake()
	{
		condition_ = new Dictionary<int, BuffControl>();

		effectObject_ = new GameObject();
		effectObject_.name = "BuffEffect";
		effectObject_.transform.parent = this.transform;
		// The effect parent sits at z = -0.002; Setup keeps this z and replaces only x and y.
		effectObject_.transform.localPosition = new Vector3(0.0f, 0.0f, -0.002f);
		effectIconObject_ = new GameObject();
		effectIconObject_.name = "BuffIcon";
		effectIconObject_.transform.parent = this.transform;
		effectIconObject_.transform.localPosition = new Vector3(0.0f, 1.5f, 0.0f);

		// Icons are children of effectIconObject_, 1.5 above the unit, drawn on the "SpriteUI"
		// layer with order 11.
		buffIconList_ = new BuffIconControl[ICON_MAX];
		for (int i = 0; i < buffIconList_.Length; i++)
		{
			GameObject obj = new GameObject();
			obj.transform.parent = effectIconObject_.transform;
			obj.transform.localPosition = Vector3.zero;
			buffIconList_[i] = new BuffIconControl();
			buffIconList_[i].renderer_ = obj.AddComponent<SpriteRenderer>();
			buffIconList_[i].renderer_.sortingLayerName = "SpriteUI";
			buffIconList_[i].renderer_.sortingOrder = 11;
			buffIconList_[i].iconFinishDelegate_ = OnBuffIconFinish;
		}

		hasBuffList_ = new ArrayList();
	}

	/// <summary>
	/// Needs Load to have filled effectPrefabs_, because one effect object is built per
	/// NeedEffectTypeList entry. Each object starts with no buff assigned.
	/// </summary>
	public void Setup(CmpBattleUnitBase _unit, Vector3 _localCenterPos)
	{
		myUnit_ = _unit;

		float localPosZ = effectObject_.transform.localPosition.z;
		Vector3 myPos = new Vector3(_localCenterPos.x, _localCenterPos.y, localPosZ);
		effectObject_.transform.localPosition = myPos;

		effectObjectList_ = new CmpDurationBuff[NeedEffectTypeList.Length];

		for (int i = 0; i < effectObjectList_.Length; i++)
		{
			CmpDurationBuff buff = CreateEffect(effectPrefabs_[i]);
			buff.Set(null);
			effectObjectList_[i] = buff;

			// The prefab paired with GOOD_REGENERATING gets ORANGE as its effect color.
			if (PrefabNameList[i].Equals("efid_027") == true)
			{
				buff.SetEffectColor(UnitParam.ATTRIBUTE.ORANGE);
			}
		}
	}

	// Use this for initialization
	void Start()
	{
		buffControlList_ = new List<BuffControl>();
	}

	// Update is called once per frame
	void Update()
	{
		if (buffIconList_ != null)
		{
			for (int i = 0; i < buffIconList_.Length; i++)
			{
				if (buffIconList_[i] == null)
				{
					continue;
				}
				buffIconList_[i].Update();
			}
		}

		if (buffControlList_ != null)
		{
			for (int i = 0; i < buffControlList_.Count; i++)
			{
				if (buffControlList_[i] == null)
				{
					continue;
				}
				buffControlList_[i].Update();
			}
		}
	}

	/// <summary>
	/// Maps an effect type and its direction to an index into the icon sheet. For example,
	/// CHANGE_ATK gives 22 when UP and 8 otherwise; types not listed return null. The sheet must
	/// therefore hold at least 56 sprites, since the highest index is 55.
	/// </summary>
	public Sprite GetIcon(AddEffectData.TYPE _type, ParamCondition _con)
	{
		int num = -1;

		switch (_type)
		{
			case AddEffectData.TYPE.BAD_POISON:
				{
					num = 0;
				}
				break;
			case AddEffectData.TYPE.BAD_SLEEP:
				{
					num = 1;
				}
				break;
			case AddEffectData.TYPE.BAD_PARALYSIS:
				{
					num = 2;
				}
				break;
			case AddEffectData.TYPE.BAD_SWOON:
				{
					num = 3;
				}
				break;
			case AddEffectData.TYPE.BAD_CONFUSION:
				{
					num = 4;
				}
				break;
			case AddEffectData.TYPE.BAD_SILENCE:
				{
					num = 5;
				}
				break;
			case AddEffectData.TYPE.BAD_SEALED:
				{
					num = 6;
				}
				break;
			case AddEffectData.TYPE.BAD_RESTRAINT:
				{
					num = 7;
				}
				break;
			case AddEffectData.TYPE.BAD2_RESILIENCE:
				{
					num = 37;
				}
				break;
			case AddEffectData.TYPE.GOOD_REGENERATING:
				{
					num = 21;
				}
				break;
			case AddEffectData.TYPE.CHANGE_ATK:
				{
					if (_con == ParamCondition.UP)
					{
						num = 22;
					}
					else
					{
						num = 8;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_DEF:
				{
					if (_con == ParamCondition.UP)
					{
						num = 23;
					}
					else
					{
						num = 9;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_INT:
				{
					if (_con == ParamCondition.UP)
					{
						num = 24;
					}
					else
					{
						num = 10;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_HIT:
				{
					if (_con == ParamCondition.UP)
					{
						num = 25;
					}
					else
					{
						num = 11;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_EVA:
				{
					if (_con == ParamCondition.UP)
					{
						num = 35;
					}
					else
					{
						num = 36;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_SPD_MOVE:
				{
					if (_con == ParamCondition.UP)
					{
						num = 26;
					}
					else
					{
						num = 12;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_SPD_ACTION:
				{
					if (_con == ParamCondition.UP)
					{
						num = 27;
					}
					else
					{
						num = 13;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_ATTDEF_1:
				{
					if (_con == ParamCondition.UP)
					{
						num = 28;
					}
					else
					{
						num = 14;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_ATTDEF_2:
				{
					if (_con == ParamCondition.UP)
					{
						num = 30;
					}
					else
					{
						num = 16;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_ATTDEF_3:
				{
					if (_con == ParamCondition.UP)
					{
						num = 29;
					}
					else
					{
						num = 15;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_ATTDEF_4:
				{
					if (_con == ParamCondition.UP)
					{
						num = 31;
					}
					else
					{
						num = 17;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_ATTDEF_5:
				{
					if (_con == ParamCondition.UP)
					{
						num = 32;
					}
					else
					{
						num = 18;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_ATTDEF_6:
				{
					if (_con == ParamCondition.UP)
					{
						num = 33;
					}
					else
					{
						num = 19;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_ATTDEF_7:
				{
					if (_con == ParamCondition.UP)
					{
						num = 34;
					}
					else
					{
						num = 20;
					}
				}
				break;


			case AddEffectData.TYPE.CHANGE_BADDEF_1:
				{
					if (_con == ParamCondition.UP)
					{
						num = 38;
					}
					else
					{
						num = 47;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_BADDEF_2:
				{
					if (_con == ParamCondition.UP)
					{
						num = 39;
					}
					else
					{
						num = 48;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_BADDEF_3:
				{
					if (_con == ParamCondition.UP)
					{
						num = 40;
					}
					else
					{
						num = 49;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_BADDEF_4:
				{
					if (_con == ParamCondition.UP)
					{
						num = 41;
					}
					else
					{
						num = 50;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_BADDEF_5:
				{
					if (_con == ParamCondition.UP)
					{
						num = 42;
					}
					else
					{
						num = 51;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_BADDEF_6:
				{
					if (_con == ParamCondition.UP)
					{
						num = 43;
					}
					else
					{
						num = 52;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_BADDEF_7:
				{
					if (_con == ParamCondition.UP)
					{
						num = 44;
					}
					else
					{
						num = 53;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_BADDEF_8:
				{
					if (_con == ParamCondition.UP)
					{
						num = 45;
					}
					else
					{
						num = 54;
					}
				}
				break;
			case AddEffectData.TYPE.CHANGE_BADDEF_9:
				{
					if (_con == ParamCondition.UP)
					{
						num = 46;
					}
					else
					{
						num = 55;
					}
				}
				break;
		}

		Sprite iconImg = null;

		if (num != -1)
		{
			iconImg = Singleton<ResourceLoader>.instance.LoadSpriteAll(RCATEGORY.Hunting, ResourceIconPath)[num];
		}

		return iconImg;
	}

	/// <summary>
	/// Returns the control in the slot of this type, which may hold a different type that shares
	/// the slot.
	/// </summary>
	private BuffControl GetCurrentBuff(AddEffectData.TYPE _type)
	{
		int slotNum = AddEffectData.SlotTable_[_type];
		BuffControl ret = null;

		if (condition_.ContainsKey(slotNum) == true
			&& condition_[slotNum] != null)
		{
			ret = condition_[slotNum];
		}

		return ret;
	}

	/// <summary>
	/// Returns param1_ of whatever buff fills the slot, or 1.0 when the slot is empty. The type is
	/// not checked, so call HasBuff first when the type matters, as CheckBadState_RateOfOccurrence
	/// does.
	/// </summary>
	public float GetValue(AddEffectData.TYPE _type)
	{
		int slotNum = AddEffectData.SlotTable_[_type];
		if (condition_.ContainsKey(slotNum) == true
			&& condition_[slotNum] != null
			&& condition_[slotNum].buff_ != null
			)
		{
			return condition_[slotNum].buff_.addEffect_.param1_;
		}

		return 1.0f;
	}

	/// <summary>
	/// Unlike GetCurrentBuff and GetValue, this requires the stored buff's type to match exactly.
	/// </summary>
	public bool HasBuff(AddEffectData.TYPE _type)
	{
		int slotNum = AddEffectData.SlotTable_[_type];
		if (condition_.ContainsKey(slotNum) == true
			&& condition_[slotNum] != null
			&& condition_[slotNum].buff_ != null
			&& condition_[slotNum].buff_.addEffect_.type_ == _type
			)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Counts active buffs classed UP by GetCondition.
	/// </summary>
	public int HasBuff()
	{
		int ret = 0;

		foreach (BuffControl buffIcon in condition_.Values)
		{
			if (buffIcon == null)
			{
				continue;
			}

			if (buffIcon.buff_ != null && buffIcon.buff_.type_ == ParamCondition.UP)
			{
				ret++;
			}
		}

		return ret;
	}

	/// <summary>
	/// Counts active buffs classed Down.
	/// </summary>
	public int HasDeBuff()
	{
		int ret = 0;

		foreach (BuffControl buffIcon in condition_.Values)
		{
			if (buffIcon == null)
			{
				continue;
			}

			if (buffIcon.buff_ != null && buffIcon.buff_.type_ == ParamCondition.Down)
			{
				ret++;
			}
		}

		return ret;
	}

	/// <summary>
	/// True only when every effect of the ability finds its slot filled, by any type. A null
	/// ability or effect list gives false; an empty list gives true.
	/// </summary>
	public bool HasType(AbilityBase _ability)
	{
		if (_ability != null && _ability.addEffect_ != null)
		{
			foreach (AddEffectData addEffectData in _ability.addEffect_)
			{
				int slotNum = addEffectData.GetSlot();
				if (condition_.ContainsKey(slotNum) == false ||
					condition_[slotNum] == null)
				{
					return false;
				}
			}
		}
		else
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// True as soon as one effect of the ability finds its own type already in its slot.
	/// </summary>
	public bool HasEqualBuff(AbilityBase _ability)
	{
		bool ret = false;

		if (_ability != null && _ability.addEffect_ != null)
		{
			foreach (AddEffectData addEffectData in _ability.addEffect_)
			{
				int slotNum = addEffectData.GetSlot();
				if (condition_ != null &&
					condition_.ContainsKey(slotNum) == true &&
					condition_[slotNum] != null
					&& condition_[slotNum].buff_ != null
					&& condition_[slotNum].buff_.addEffect_ != null
					&& condition_[slotNum].buff_.addEffect_.type_ == addEffectData.type_)
				{
					ret = true;
					break;
				}
			}
		}
		else
		{
			ret = false;
		}

		return ret;
	}

	/// <summary>
	/// The continuation callback. Every source of a tick is in NeedEffectTypeList: poison and
	/// regenerating timers, and successful paralysis and confusion rolls. Each tick therefore
	/// reaches HpStatusDamage with the buff.
	/// </summary>
	public void OnBuffControlAction(BuffControl _buffControl)
	{
		if (_buffControl == null || _buffControl.buff_ == null)
		{
			return;
		}

		AddEffectData addEffectData = _buffControl.buff_.addEffect_;

		if (IsNeedEffect(addEffectData.type_) == true)
		{
			myUnit_.HpStatusDamage(_buffControl.buff_);
		}
	}

	/// <summary>
	/// The finish callback. It runs before the icon's finish, so the control is already gone from
	/// buffControlList_ when CheckBackIcon looks for controls without an icon.
	/// </summary>
	public void OnBuffControlFinish(BuffControl _buffControl)
	{
		Buff buff = _buffControl.buff_;

		DeleteBuff(buff);

		if (buffControlList_ != null)
		{
			buffControlList_.Remove(_buffControl);
		}
	}

	/// <summary>
	/// Applies each effect of the ability on its own; each one rolls and can fail independently.
	/// </summary>
	public void CreateDurationBuffEffect(AbilityBase _ability)
	{
		foreach (AddEffectData addEffectData in _ability.addEffect_)
		{
			CreateDurationBuffEffect(_ability, addEffectData);
		}
	}

	public void CreateDurationBuffEffect(AddEffectData[] addEffectList)
	{
		if (addEffectList != null)
		{
			foreach (AddEffectData addEffectData in addEffectList)
			{
				CreateDurationBuffEffect(null, addEffectData);
			}
		}
	}

	/// <summary>
	/// Builds a Buff from one effect, rolls whether it applies, and handles removal requests. It
	/// then installs the buff in its slot, reusing the slot's control and icon when there is one.
	/// condition_ is updated last.
	/// </summary>
	private void CreateDurationBuffEffect(AbilityBase _ability, AddEffectData _addEffect)
	{
		int slotNum = _addEffect.GetSlot();

		Buff buff = new Buff();
		buff.interval_ = 0.0f;

		buff.addEffect_ = _addEffect;
		ParamCondition condition = GetCondition(buff);

		// A failed roll leaves the unit's current state untouched.
		if (CheckBadState_RateOfOccurrence(buff) == false)
		{
			return;
		}

		BuffControl preBuffControl = GetCurrentBuff(_addEffect.type_);
		// When the same type is already active and classed Down, a new effect with time_ 0 is a
		// cure. For example, an incoming poison with time_ 0 ends the current poison through
		// FinishAction, and nothing new is added.
		if (preBuffControl != null && preBuffControl.buff_ != null && preBuffControl.buff_.addEffect_.type_ == _addEffect.type_)
		{
			if (preBuffControl.buff_.type_ == ParamCondition.Down)
			{
				if (CheckStatusRemove(buff, slotNum) == true)
				{
					return;
				}
			}
		}
		else
		{
			// Without a matching active type, a zero-duration effect has nothing to remove and is
			// dropped.
			if (_addEffect.time_ == 0)
			{
				return;
			}
		}

		// Hands the shared effect object for this type to the new buff. Poison and regenerating
		// also copy param1_ into buff.interval_.
		if (IsNeedEffect(_addEffect.type_) == true)
		{
			int useEffectIndex = IsNeedEffectIndex(_addEffect.type_);
			buff.effect_ = effectObjectList_[useEffectIndex];
			buff.effect_.Set(buff);
			if (buff.addEffect_.type_ == AddEffectData.TYPE.BAD_POISON
				|| buff.addEffect_.type_ == AddEffectData.TYPE.GOOD_REGENERATING)
			{
				buff.interval_ = buff.addEffect_.param1_;
			}

			buff.effect_.transform.localScale = new Vector3(0.6f, 0.6f);
			Vector3 localPos = buff.effect_.transform.localPosition;
			localPos.x = 0.0f;
			buff.effect_.transform.localPosition = localPos;
		}

		buff.type_ = condition;
		buff.iconSprite_ = GetIcon(_addEffect.type_, condition);

		BuffControl control = null;
		// Reusing the slot's control means its Clear resets the old timer and callbacks; the
		// callbacks are assigned again just below.
		if (condition_.ContainsKey(slotNum) == true && condition_[slotNum] != null)
		{
			control = condition_[slotNum];
			control.Clear();
		}
		else
		{
			control = new BuffControl();
			buffControlList_.Add(control);
		}

		control.finishAction_ = OnBuffControlFinish;
		control.continuationAction_ = OnBuffControlAction;

		control.SetBuff(buff);

		// If the control already has an icon, that icon restarts at index 0 and only the icons
		// left of it move right. Otherwise a free icon is taken and every busy icon moves right
		// one step.
		BuffIconControl buffIcon = GetSameTypeIconControl(control);
		if (buffIcon == null)
		{
			buffIcon = GetFreeIconControl();
		}
		buffIcon.RequestNew(control);

		condition_[slotNum] = control;
	}

	/// <summary>
	/// A time_ of 0 is treated as a removal request: the occupant of the slot is finished through
	/// the full chain, callbacks included.
	/// </summary>
	private bool CheckStatusRemove(Buff _buff, int _slotNum)
	{
		if (_buff != null && _buff.addEffect_ != null && _buff.addEffect_.time_ == 0
			&& condition_ != null
			&& condition_.ContainsKey(_slotNum) == true
			&& condition_[_slotNum] != null)
		{
			BuffControl buffControl = condition_[_slotNum];
			buffControl.FinishAction();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Maps an attribute to its CHANGE_ATTDEF type. Attributes not listed fall back to
	/// CHANGE_ATTDEF_1.
	/// </summary>
	static public AddEffectData.TYPE ConvertAttribute(UnitParam.ATTRIBUTE _attType)
	{
		AddEffectData.TYPE convertBuff = AddEffectData.TYPE.CHANGE_ATTDEF_1;
		switch (_attType)
		{
			case UnitParam.ATTRIBUTE.RED:
				convertBuff = AddEffectData.TYPE.CHANGE_ATTDEF_1;
				break;
			case UnitParam.ATTRIBUTE.GREEN:
				convertBuff = AddEffectData.TYPE.CHANGE_ATTDEF_2;
				break;
			case UnitParam.ATTRIBUTE.BLUE:
				convertBuff = AddEffectData.TYPE.CHANGE_ATTDEF_3;
				break;
			case UnitParam.ATTRIBUTE.ORANGE:
				convertBuff = AddEffectData.TYPE.CHANGE_ATTDEF_4;
				break;
			case UnitParam.ATTRIBUTE.PURPLE:
				convertBuff = AddEffectData.TYPE.CHANGE_ATTDEF_5;
				break;
			case UnitParam.ATTRIBUTE.YELLOW:
				convertBuff = AddEffectData.TYPE.CHANGE_ATTDEF_6;
				break;
			case UnitParam.ATTRIBUTE.BLACK:
				convertBuff = AddEffectData.TYPE.CHANGE_ATTDEF_7;
				break;
		}
		return convertBuff;
	}

	/// <summary>
	/// Classifies a buff as UP or Down. Ailments are always Down. BAD2_RESILIENCE and the
	/// CHANGE_BADDEF types are UP when param1_ &gt;= 0, and regenerating when param2_ &gt;= 1. All
	/// other types are UP when param1_ &gt;= 1: for example, 1.2 is UP and 0.8 is Down. A null buff
	/// counts as UP.
	/// </summary>
	public ParamCondition GetCondition(Buff _buff)
	{
		ParamCondition ret = ParamCondition.UP;

		if (_buff == null)
		{
			return ret;
		}

		AddEffectData addEffect = _buff.addEffect_;
		switch (addEffect.type_)
		{
			case AddEffectData.TYPE.BAD_POISON:
			case AddEffectData.TYPE.BAD_SLEEP:
			case AddEffectData.TYPE.BAD_PARALYSIS:
			case AddEffectData.TYPE.BAD_SWOON:
			case AddEffectData.TYPE.BAD_CONFUSION:
			case AddEffectData.TYPE.BAD_SILENCE:
			case AddEffectData.TYPE.BAD_SEALED:
			case AddEffectData.TYPE.BAD_RESTRAINT:
				ret = ParamCondition.Down;
				break;
			case AddEffectData.TYPE.BAD2_RESILIENCE:
				ret = 0.0f <= addEffect.param1_ ? ParamCondition.UP : ParamCondition.Down;
				break;
			case AddEffectData.TYPE.GOOD_REGENERATING:
				ret = 1.0f <= addEffect.param2_ ? ParamCondition.UP : ParamCondition.Down;
				break;
			case AddEffectData.TYPE.CHANGE_BADDEF_1:
			case AddEffectData.TYPE.CHANGE_BADDEF_2:
			case AddEffectData.TYPE.CHANGE_BADDEF_3:
			case AddEffectData.TYPE.CHANGE_BADDEF_4:
			case AddEffectData.TYPE.CHANGE_BADDEF_5:
			case AddEffectData.TYPE.CHANGE_BADDEF_6:
			case AddEffectData.TYPE.CHANGE_BADDEF_7:
			case AddEffectData.TYPE.CHANGE_BADDEF_8:
			case AddEffectData.TYPE.CHANGE_BADDEF_9:
				ret = 0.0f <= addEffect.param1_ ? ParamCondition.UP : ParamCondition.Down;
				break;
			default:
				ret = 1.0f <= addEffect.param1_ ? ParamCondition.UP : ParamCondition.Down;
				break;
		}

		return ret;
	}

    /// <summary>
    /// Rolls whether an effect applies. For ailments with positive time_, the rate is lowered by
    /// the unit's resistance and by the param1_ of a matching CHANGE_BADDEF buff, truncated to int,
    /// then clamped to 0..100. For example, 60 - 15 - 10 = 35 applies when Random.Range(0, 100)
    /// &lt;= 35. Other types roll against rate_ as given.
    /// </summary>
    private bool CheckBadState_RateOfOccurrence(Buff _buff)
    {
        AddEffectData addEffect = _buff.addEffect_;
        float rate = addEffect.rate_;

        AddEffectData.TYPE attackType = addEffect.type_;

        switch (attackType)
        {
            case AddEffectData.TYPE.BAD_POISON:
            case AddEffectData.TYPE.BAD_SLEEP:
            case AddEffectData.TYPE.BAD_PARALYSIS:
            case AddEffectData.TYPE.BAD_SWOON:
            case AddEffectData.TYPE.BAD_CONFUSION:
            case AddEffectData.TYPE.BAD_SILENCE:
            case AddEffectData.TYPE.BAD_SEALED:
            case AddEffectData.TYPE.BAD_RESTRAINT:
            case AddEffectData.TYPE.BAD2_RESILIENCE:
                {
                    // A zero or negative duration skips the roll, so removal requests always reach
                    // CheckStatusRemove.
                    if (addEffect.time_ <= 0)
                    {
                        return true;
                    }

                    if (myUnit_ != null)
                    {
                        int addDef = 0;
                        AddEffectData.TYPE convertBuff = ConvertBadDeff(attackType);

                        if (HasBuff(convertBuff) == true)
                        {
                            addDef = (int)GetValue(convertBuff);
                        }

                        rate = rate - myUnit_.GetStatusBadDef(attackType) - addDef;

                        if (rate < 0.0f)
                        {
                            rate = 0.0f;
                        }
                        else if (100.0f < rate)
                        {
                            rate = 100.0f;
                        }
                    }
                }
                break;
            default:
                {

                }
                break;
        }

        bool ret = false;

        // A rate of exactly 100 applies without drawing a random number.
        if (rate == 100.0f)
        {
            ret = true;
        }
        else
        {
            if (UnityEngine.Random.Range(0.0f, 100.0f) <= rate)
            {
                ret = true;
            }
        }

        return ret;
    }

	/// <summary>
	/// Returns the last free icon in array order, or null. With _isSlide true, every busy icon is
	/// also shifted right one step as a side effect, whether or not a free icon was found.
	/// </summary>
	private BuffIconControl GetFreeIconControl(bool _isSlide = true)
	{
		BuffIconControl ret = null;

		if (buffIconList_ != null)
		{
			for (int i = 0; i < buffIconList_.Length; i++)
			{
				if (buffIconList_[i] == null)
				{
					continue;
				}

				if (buffIconList_[i].IsFree == true)
				{
					ret = buffIconList_[i];
				}
				else
				{
					if (_isSlide == true)
					{
						buffIconList_[i].RequestSlide();
					}
				}
			}
		}

		return ret;
	}

	private BuffIconControl GetMyBuffIcon(BuffControl _control)
	{
		BuffIconControl ret = null;

		if (buffIconList_ != null)
		{
			for (int i = 0; i < buffIconList_.Length; i++)
			{
				if (buffIconList_[i] == null)
				{
					continue;
				}

				if (buffIconList_[i].buffControl_ == null)
				{
					continue;
				}

				if (buffIconList_[i].buffControl_.Equals(_control) == true)
				{
					ret = buffIconList_[i];
					break;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Finds the icon already showing this control and moves right, one step each, the busy icons
	/// left of its spot. For example, with A at 0, B at 1 and C at 2, refreshing C moves A to 1 and
	/// B to 2, and C restarts at 0. When no icon is found, index stays 0, nothing moves and null is
	/// returned.
	/// </summary>
	private BuffIconControl GetSameTypeIconControl(BuffControl _control)
	{
		BuffIconControl ret = null;

		if (buffIconList_ != null)
		{
			int index = 0;

			for (int i = 0; i < buffIconList_.Length; i++)
			{
				if (buffIconList_[i] == null)
				{
					continue;
				}

				if (buffIconList_[i].buffControl_ == null)
				{
					continue;
				}

				if (buffIconList_[i].buffControl_.Equals(_control) == true)
				{
					ret = buffIconList_[i];
					index = ret.posIndex_;
					break;
				}
			}

			for (int i = 0; i < buffIconList_.Length; i++)
			{
				if (buffIconList_[i] == null)
				{
					continue;
				}

				if (buffIconList_[i].buffControl_ == null)
				{
					continue;
				}

				if (buffIconList_[i].buffControl_.Equals(_control) == true)
				{
					continue;
				}

				if (buffIconList_[i].IsFree == true)
				{
					continue;
				}

				int preIndex = buffIconList_[i].posIndex_;

				if (preIndex < index)
				{
					buffIconList_[i].RequestSlide(preIndex + 1);
				}
			}
		}

		return ret;
	}

	private bool IsNeedEffect(AddEffectData.TYPE _type)
	{
		for (int i = 0; i < NeedEffectTypeList.Length; i++)
		{
			if (NeedEffectTypeList[i] == _type)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Gives the position in NeedEffectTypeList, which is also the index into effectObjectList_, or
	/// -1 when the type is absent. Callers check IsNeedEffect first.
	/// </summary>
	private int IsNeedEffectIndex(AddEffectData.TYPE _type)
	{
		for (int i = 0; i < NeedEffectTypeList.Length; i++)
		{
			if (NeedEffectTypeList[i] == _type)
			{
				return i;
			}
		}

		return -1;
	}

	private CmpDurationBuff CreateEffect(GameObject _prefab)
	{
		CmpDurationBuff ret = CmpDurationBuff.Create(effectObject_, _prefab);

		return ret;
	}

	/// <summary>
	/// Called by an icon after it has reset because its buff ended.
	/// </summary>
	public void OnBuffIconFinish(BuffIconControl _iconControl)
	{
		if (_iconControl == null)
		{
			return;
		}

		CheckBackIcon(_iconControl.posIndex_);
	}

	/// <summary>
	/// Closes the gap left at _clearIndex by sliding every icon further right one step left. Then,
	/// when a free icon exists and three or more controls remain, it brings back the newest control
	/// that has no icon, sliding it in at index 2. For example, with four buffs running and three
	/// shown, one ending leaves three controls, so the hidden one reappears.
	/// </summary>
	private void CheckBackIcon(int _clearIndex)
	{
		BuffIconControl freeIcon = null;

		if (buffIconList_ != null)
		{
			for (int i = 0; i < buffIconList_.Length; i++)
			{
				if (buffIconList_[i] == null)
				{
					continue;
				}

				if (buffIconList_[i].buffControl_ == null)
				{
					continue;
				}

				if (_clearIndex < buffIconList_[i].posIndex_)
				{
					buffIconList_[i].RequestBackSlide(buffIconList_[i].posIndex_ - 1);
				}
			}

			freeIcon = GetFreeIconControl(false);
			if (freeIcon != null && buffControlList_ != null && 3 <= buffControlList_.Count)
			{
                TraceLogUtility.Log("//////////////////////////// CheckBackIcon");

				for (int i = buffControlList_.Count - 1; 0 <= i; i--)
				{
					bool isExist = false;

					foreach (BuffIconControl buffIconControl in buffIconList_)
					{
						if (buffIconControl == null || buffIconControl.buffControl_ == null)
						{
							continue;
						}

						if (buffIconControl.buffControl_.Equals(buffControlList_[i]) == true)
						{
							isExist = true;
						}
					}

					if (isExist == true)
					{
						continue;
					}

					if (0 <= i)
					{
						freeIcon.RequestBackSlide(buffControlList_[i]);
                        TraceLogUtility.Log("//////////////////////////// OK");
						break;
                    }
				}
			}
			else
			{
                TraceLogUtility.Log("//////////////////////////// CheckBackIcon NO");
            }
		}
	}

	/// <summary>
	/// Deletes every effect, empties every slot, frees every icon and clears every control without
	/// running any finish callbacks.
	/// </summary>
	public void Cleanup()
	{
		if (condition_ != null)
		{
			foreach (BuffControl condition in condition_.Values)
			{
				if (condition != null && condition.buff_ != null && condition.buff_.effect_ != null)
				{
					condition.buff_.effect_.Delete();
				}
			}
			condition_.Clear();
		}

		if (buffIconList_ != null)
		{
			foreach (BuffIconControl buffIcon in buffIconList_)
			{
				if (buffIcon == null)
				{
					continue;
				}
				buffIcon.Reset();
			}
		}

		if (buffControlList_ != null)
		{
			foreach (BuffControl buffControl in buffControlList_)
			{
				if (buffControl == null)
				{
					continue;
				}

				buffControl.Clear();
			}
			buffControlList_.Clear();
		}
	}

	/// <summary>
	/// Nulls the slot entry that holds this buff, leaving the key in place. The break right after
	/// the write stops the enumeration from going on past a changed dictionary.
	/// </summary>
	private void DeleteBuff(Buff _buff)
	{
		if (condition_ != null)
		{
			foreach (KeyValuePair<int, BuffControl> condition in condition_)
			{
				if (condition.Value == null)
				{
					continue;
				}

				if (condition.Value.buff_ == _buff)
				{
					condition_[condition.Key] = null;
					break;
				}
			}
		}
	}

	/// <summary>
	/// param1_ is a percent chance per call. With 30, a roll of Random.Range(0, 100) of 30 or less
	/// reports paralysis and fires IntervalAction, which plays the effect and reaches
	/// HpStatusDamage.
	/// </summary>
	public bool CheckParalysis()
	{
		BuffControl buffControl = null;

		int slotNum = AddEffectData.SlotTable_[AddEffectData.TYPE.BAD_PARALYSIS];
		if (condition_.ContainsKey(slotNum) == true
			&& condition_[slotNum] != null)
		{
			buffControl = condition_[slotNum];
		}

		bool ret = false;

		if (buffControl != null && buffControl.buff_ != null)
		{
			if (buffControl.buff_.addEffect_.type_ == AddEffectData.TYPE.BAD_PARALYSIS)
			{
				ret = true;
			}

			if (ret == true)
			{
				float probability = buffControl.buff_.addEffect_.param1_;
				if (probability < UnityEngine.Random.Range(0.0f, 100.0f))
				{
					ret = false;
				}
				else
				{
					buffControl.IntervalAction();
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Looks in the BAD_SLEEP slot and reports true if it holds either BAD_SLEEP or BAD_SWOON. No
	/// roll is made.
	/// </summary>
	public bool CheckObstructAction()
	{
		BuffControl buffControl = null;

		int slotNum = AddEffectData.SlotTable_[AddEffectData.TYPE.BAD_SLEEP];
		if (condition_.ContainsKey(slotNum) == true
			&& condition_[slotNum] != null)
		{
			buffControl = condition_[slotNum];
		}

		bool ret = false;

		if (buffControl != null && buffControl.buff_ != null)
		{
			if (buffControl.buff_.addEffect_.type_ == AddEffectData.TYPE.BAD_SLEEP)
			{
				ret = true;
			}
			else if (buffControl.buff_.addEffect_.type_ == AddEffectData.TYPE.BAD_SWOON)
			{
				ret = true;
			}
		}

		return ret;
	}

	/// <summary>
	/// Ends sleep through the full finish chain. Other types found in that slot, swoon included,
	/// are left running.
	/// </summary>
	public void CancelSleep()
	{
		BuffControl buffControl = null;

		int slotNum = AddEffectData.SlotTable_[AddEffectData.TYPE.BAD_SLEEP];
		if (condition_.ContainsKey(slotNum) == true
			&& condition_[slotNum] != null)
		{
			buffControl = condition_[slotNum];
		}

		if (buffControl != null && buffControl.buff_ != null)
		{
			if (buffControl.buff_.addEffect_.type_ == AddEffectData.TYPE.BAD_SLEEP)
			{
				buffControl.FinishAction();
			}
		}
	}

	/// <summary>
	/// Works like CheckParalysis: param1_ is the percent chance, and a success plays the effect
	/// through IntervalAction.
	/// </summary>
	public bool CheckConfusion()
	{
		BuffControl buffControl = null;

		int slotNum = AddEffectData.SlotTable_[AddEffectData.TYPE.BAD_CONFUSION];
		if (condition_.ContainsKey(slotNum) == true
			&& condition_[slotNum] != null)
		{
			buffControl = condition_[slotNum];
		}

		bool ret = false;

		if (buffControl != null && buffControl.buff_ != null)
		{
			if (buffControl.buff_.addEffect_.type_ == AddEffectData.TYPE.BAD_CONFUSION)
			{
				ret = true;
			}

			if (ret == true)
			{
				float probability = buffControl.buff_.addEffect_.param1_;
				if (probability < UnityEngine.Random.Range(0.0f, 100.0f))
				{
					ret = false;
				}
				else
				{
					buffControl.IntervalAction();
					ret = true;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// True while BAD_SILENCE holds its slot; no roll is made.
	/// </summary>
	public bool CheckSilence()
	{
		BuffControl buffControl = null;

		int slotNum = AddEffectData.SlotTable_[AddEffectData.TYPE.BAD_SILENCE];
		if (condition_.ContainsKey(slotNum) == true
			&& condition_[slotNum] != null)
		{
			buffControl = condition_[slotNum];
		}

		bool ret = false;

		if (buffControl != null && buffControl.buff_ != null)
		{
			if (buffControl.buff_.addEffect_.type_ == AddEffectData.TYPE.BAD_SILENCE)
			{
				ret = true;
			}
		}

		return ret;
	}

	/// <summary>
	/// True while BAD_SEALED holds its slot; no roll is made.
	/// </summary>
	public bool CheckSealed()
	{
		BuffControl buffControl = null;

		int slotNum = AddEffectData.SlotTable_[AddEffectData.TYPE.BAD_SEALED];
		if (condition_.ContainsKey(slotNum) == true
			&& condition_[slotNum] != null)
		{
			buffControl = condition_[slotNum];
		}

		bool ret = false;

		if (buffControl != null && buffControl.buff_ != null)
		{
			if (buffControl.buff_.addEffect_.type_ == AddEffectData.TYPE.BAD_SEALED)
			{
				ret = true;
			}
		}

		return ret;
	}

	/// <summary>
	/// True while BAD_RESTRAINT holds its slot; no roll is made.
	/// </summary>
	public bool CheckRestraint()
	{
		BuffControl buffControl = null;

		int slotNum = AddEffectData.SlotTable_[AddEffectData.TYPE.BAD_RESTRAINT];
		if (condition_.ContainsKey(slotNum) == true
			&& condition_[slotNum] != null)
		{
			buffControl = condition_[slotNum];
		}

		bool ret = false;

		if (buffControl != null && buffControl.buff_ != null)
		{
			if (buffControl.buff_.addEffect_.type_ == AddEffectData.TYPE.BAD_RESTRAINT)
			{
				ret = true;
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns param1_ of an active BAD2_RESILIENCE buff, or 1.0 when none holds its slot.
	/// </summary>
	public float CheckResilience()
	{
		BuffControl buffControl = null;

		int slotNum = AddEffectData.SlotTable_[AddEffectData.TYPE.BAD2_RESILIENCE];
		if (condition_.ContainsKey(slotNum) == true
			&& condition_[slotNum] != null)
		{
			buffControl = condition_[slotNum];
		}

		bool isResilience = false;

		if (buffControl != null && buffControl.buff_ != null)
		{
			if (buffControl.buff_.addEffect_.type_ == AddEffectData.TYPE.BAD2_RESILIENCE)
			{
				isResilience = true;
			}
		}

		float ret = 1.0f;

		if (isResilience == true && buffControl != null && buffControl.buff_ != null)
		{
			ret = buffControl.buff_.addEffect_.param1_;
		}

		return ret;
	}

	/// <summary>
	/// Maps each ailment to the CHANGE_BADDEF type that resists it, which
	/// CheckBadState_RateOfOccurrence subtracts from the rate. Other types come back unchanged.
	/// </summary>
	private AddEffectData.TYPE ConvertBadDeff(AddEffectData.TYPE _badType)
	{
		AddEffectData.TYPE ret = _badType;

		switch (_badType)
		{
			case AddEffectData.TYPE.BAD_POISON:
				ret = AddEffectData.TYPE.CHANGE_BADDEF_1;
				break;
			case AddEffectData.TYPE.BAD_SLEEP:
				ret = AddEffectData.TYPE.CHANGE_BADDEF_2;
				break;
			case AddEffectData.TYPE.BAD_PARALYSIS:
				ret = AddEffectData.TYPE.CHANGE_BADDEF_3;
				break;
			case AddEffectData.TYPE.BAD_SWOON:
				ret = AddEffectData.TYPE.CHANGE_BADDEF_4;
				break;
			case AddEffectData.TYPE.BAD_CONFUSION:
				ret = AddEffectData.TYPE.CHANGE_BADDEF_5;
				break;
			case AddEffectData.TYPE.BAD_SILENCE:
				ret = AddEffectData.TYPE.CHANGE_BADDEF_6;
				break;
			case AddEffectData.TYPE.BAD_SEALED:
				ret = AddEffectData.TYPE.CHANGE_BADDEF_7;
				break;
			case AddEffectData.TYPE.BAD_RESTRAINT:
				ret = AddEffectData.TYPE.CHANGE_BADDEF_8;
				break;
			case AddEffectData.TYPE.BAD2_RESILIENCE:
				ret = AddEffectData.TYPE.CHANGE_BADDEF_9;
				break;
		}

		return ret;
	}
}
