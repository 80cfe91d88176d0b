/*
 * Shows a unit's strengthening result and animates it. SetData fills the before and after labels,
 * builds the level-up effect and calls Open. When opening finishes, its callback arms the sequence
 * that Update runs frame by frame: the result sprite shrinks into place, the exp bar sweeps from
 * the old exp to the new exp, and a level change starts a looping pulse. A tap or the end of the
 * bar reaches EndProduction, which invokes endProDelegate_ once per opening.
 */
using UnityEngine;

public class CmpUnitStrengthenResultWindow : CmpUIWindow
{
	public enum LEVEL_PRODUCTION
	{
		NONE = 0,
		START,
		BIG,
		SMALL
	}

	public delegate void EndProductionDelegate();

	/// <summary>
	/// Fired from EndProduction at most once per opening, whether the bar finished or the user
	/// skipped.
	/// </summary>
	public EndProductionDelegate endProDelegate_;

	public GameObject objResultData_;

	public GameObject objLevelUp_;

	public UILabel level_;

	public UISprite bar_;

	public UILabel exp_;

	public UISprite resutlSprite_;

	public UILabel resultText_;

	private UI2DSprite levelUpScaleSprite_;

	private UI2DSprite levelUpRotSprite_;

	private CmpUnitStrengthenEffectMain cmpEffect_;

	private AllInOneUnitData beforData_;

	private AllInOneUnitData afterData_;

	private int[] exeTable_;

	/// <summary>
	/// Bar length in pixels handed to GetUnitState. The open callback also counts it as the length
	/// of one gained level when it computes second_.
	/// </summary>
	private float barWidrh_ = 225f;

	private bool pro_bar_;

	private int pro_lv_;

	private float befor_bar_;

	private float after_bar_;

	/// <summary>
	/// NONE means no pulse. START grows the sprite once, and after that BIG and SMALL alternate for
	/// as long as the window stays open.
	/// </summary>
	private LEVEL_PRODUCTION pro_level_ = LEVEL_PRODUCTION.NONE;

	private bool pro_text_;

	private bool callEndDelegate_;

	/// <summary>
	/// True blocks tap-to-skip. Taps are ignored until opening finishes, and again once the bar
	/// ends or a skip has happened.
	/// </summary>
	private bool isSkip_ = true;

	private float text_actionStartTime_;

	private float level_actionStartTime_;

	private float bar_actionStartTime_;

	private float second_;

	public AllInOneUnitData afterData => afterData_;

	protected override void OpenSetup()
	{
		base.OpenSetup();
		Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.LV_UP1));
	}

	private void Start()
	{
	}

	private void Update()
	{
		// While skipping is allowed, a new touch skips. When no touch exists, a left click skips
		// instead.
		if (!isSkip_)
		{
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					Skip();
				}
			}
			else if (Input.GetMouseButtonDown(0))
			{
				Skip();
			}
		}
		if (pro_text_)
		{
			// The result sprite scales from 2.5 down to 1 over 0.2 s, and Lerp's clamping keeps it
			// at 1 after that. After a further 0.3 s the bar phase takes over.
			float num = 0.2f;
			float num2 = Mathf.Lerp(2.5f, 1f, text_actionStartTime_ / num);
			text_actionStartTime_ += Time.deltaTime;
			if (text_actionStartTime_ >= num + 0.3f)
			{
				pro_bar_ = true;
				pro_text_ = false;
			}
			resutlSprite_.transform.localScale = new Vector3(num2, num2, 1f);
		}
		if (pro_bar_)
		{
			// Exp is interpolated between the old and new totals: with old 100 and new 400,
			// halfway through second_ gives 250. The level follows from the exp gained so far and
			// is capped at the new level cap. GetUnitState then gives the label values [0] and [1]
			// and the bar width [2].
			float num3 = Mathf.Lerp(beforData_.exp_, afterData_.exp_, bar_actionStartTime_ / second_);
			int num4 = beforData_.CheckLevel((int)num3 - beforData_.exp_);
			if (num4 > afterData_.lvCap_)
			{
				num4 = afterData_.lvCap_;
			}
			int[] unitState = CmpUnitStrengthenExeBaseUnit.GetUnitState(num4, afterData_.lvCap_, exeTable_, (int)num3, (int)barWidrh_);
			bar_.SetDimensions(unitState[2], bar_.height);
			bar_actionStartTime_ += Time.deltaTime;
			// The exp sound restarts whenever it is not playing, so it repeats for as long as the
			// bar moves.
			if (!Singleton<SoundManager>.instance.isPlaying(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.EXP_UP)))
			{
				Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.EXP_UP));
			}
			// The final frame snaps to the exact after-data level and bar, and turns skipping off.
			if (bar_actionStartTime_ >= second_)
			{
				pro_bar_ = false;
				isSkip_ = true;
				EndProduction();
				num4 = afterData_.lv_;
				unitState = CmpUnitStrengthenExeBaseUnit.GetUnitState(afterData_.lv_, afterData_.lvCap_, exeTable_, afterData_.exp_, (int)barWidrh_);
				bar_.SetDimensions(unitState[2], bar_.height);
			}
			level_.text = num4.ToString() + string.Empty;
			exp_.text = unitState[0] + "/" + unitState[1] + " exp";
			// The effect, sound and pulse start on the first frame where the shown level differs
			// from the old one. Because pro_level_ has then left NONE, they do not start again.
			if (num4 != beforData_.lv_ && pro_level_ == LEVEL_PRODUCTION.NONE)
			{
				pro_level_ = LEVEL_PRODUCTION.START;
				objLevelUp_.SetActive(value: true);
				cmpEffect_.StartEffect();
				Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.GRADE_UP));
			}
		}
		if (pro_level_ != LEVEL_PRODUCTION.NONE)
		{
			float num5 = 0f;
			float num6 = 0f;
			// Every phase lasts 1 s, since both branches give 1. BIG shrinks the sprite from 1.2
			// to 0.8, while START and SMALL grow it from 0.8 to 1.2. When a phase ends, the timer
			// resets and START moves to BIG, BIG to SMALL, and SMALL back to BIG.
			num6 = ((pro_level_ == LEVEL_PRODUCTION.START) ? 1f : 1f);
			num5 = ((pro_level_ != LEVEL_PRODUCTION.BIG) ? Mathf.Lerp(0.8f, 1.2f, level_actionStartTime_ / num6) : Mathf.Lerp(1.2f, 0.8f, level_actionStartTime_ / num6));
			level_actionStartTime_ += Time.deltaTime;
			if (level_actionStartTime_ >= num6)
			{
				level_actionStartTime_ = 0f;
				pro_level_ = ((pro_level_ != LEVEL_PRODUCTION.SMALL) ? (pro_level_ + 1) : LEVEL_PRODUCTION.BIG);
			}
			levelUpScaleSprite_.transform.localScale = new Vector3(num5, num5, 1f);
		}
	}

	/// <summary>
	/// Calls Open itself, so this is the way to show this window. The new data goes into the shared
	/// UnitStrengthen intent as BaseUnitData, and the intent is created first if it is absent.
	/// </summary>
	public void SetData(AllInOneUnitData _beforData, AllInOneUnitData _AfterData, CmpUnitStrengthenExeBaseUnit _cmpBaseUnit, SpriteAsset _asset, int _successPat)
	{
		IntentManager instance = Singleton<IntentManager>.instance;
		IntentManager.Intent intent = instance.getIntent("UnitStrengthen");
		if (intent == null)
		{
			intent = new IntentManager.Intent();
			instance.putIntent("UnitStrengthen", intent);
			intent = instance.getIntent("UnitStrengthen");
		}
		intent.putObject("BaseUnitData", _AfterData);
		levelUpRotSprite_ = objLevelUp_.transform.FindChild("back2").GetComponent<UI2DSprite>();
		levelUpScaleSprite_ = objLevelUp_.transform.FindChild("back1").GetComponent<UI2DSprite>();
		levelUpRotSprite_.sprite2D = _asset.GetSprite("upb_lankupmin_3");
		levelUpScaleSprite_.sprite2D = _asset.GetSprite("upb_lankupmin_2");
		Sprite sprite = _asset.GetSprite("upb_lankupmin_1");
		// The effect instance lives until TapClose destroys it.
		GameObject original = Singleton<ResourceLoader>.instance.LoadPrefab(CmpUnitStrengthenEffectMain.Prefab);
		GameObject gameObject = UnityEngine.Object.Instantiate(original);
		gameObject.transform.localPosition = new Vector3(20f, 0f, 0f);
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		cmpEffect_ = gameObject.GetComponent<CmpUnitStrengthenEffectMain>();
		cmpEffect_.SetData(sprite);
		exeTable_ = _beforData.GetExpTable();
		after_bar_ = (float)CmpUnitStrengthenExeBaseUnit.GetUnitState(_AfterData.lv_, _AfterData.lvCap_, exeTable_, _AfterData.exp_, (int)barWidrh_)[2];
		int[] unitState = CmpUnitStrengthenExeBaseUnit.GetUnitState(_beforData.lv_, _beforData.lvCap_, exeTable_, _beforData.exp_, (int)barWidrh_);
		level_.text = _beforData.lv_.ToString();
		exp_.text = unitState[0] + "/" + unitState[1] + " exp";
		befor_bar_ = unitState[2];
		bar_.SetDimensions((int)befor_bar_, bar_.height);
		pro_lv_ = _AfterData.lv_ - _beforData.lv_;
		beforData_ = _beforData;
		afterData_ = _AfterData;
		SetResultDataLabel("Level/Befor", _beforData.lv_.ToString());
		SetResultDataLabel("Level/After", _AfterData.lv_.ToString());
		SetResultDataLabel("Level/BeforMax", _beforData.lvCap_.ToString());
		SetResultDataLabel("Level/AfterMax", _AfterData.lvCap_.ToString());
		SetResultDataLabel("HP/Befor", _beforData.hp_.ToString());
		SetResultDataLabel("HP/After", _AfterData.hp_.ToString());
		SetResultDataLabel("Attack/Befor", _beforData.atk_.ToString());
		SetResultDataLabel("Attack/After", _AfterData.atk_.ToString());
		SetResultDataLabel("Defense/Befor", _beforData.def_.ToString());
		SetResultDataLabel("Defense/After", _AfterData.def_.ToString());
		SetResultDataLabel("Magic/Befor", _beforData.int_.ToString());
		SetResultDataLabel("Magic/After", _AfterData.int_.ToString());
		SetResultDataLabel("Avoidance/Befor", _beforData.eva_.ToString());
		SetResultDataLabel("Avoidance/After", _AfterData.eva_.ToString());
		SetResultDataLabel("Hit/Befor", _beforData.hit_.ToString());
		SetResultDataLabel("Hit/After", _AfterData.hit_.ToString());
		objResultData_.transform.FindChild("Unit").GetComponent<UI2DSprite>().sprite2D = _cmpBaseUnit.image_.sprite2D;
		objResultData_.transform.FindChild("Unit/Piece").GetComponent<UI2DSprite>().sprite2D = _cmpBaseUnit.pieceImage_.sprite2D;
		objResultData_.transform.FindChild("Unit/Piece2").GetComponent<UI2DSprite>().sprite2D = _cmpBaseUnit.pieceImage2_.sprite2D;
		UISprite component = windowUISprite_.transform.Find("LevelUp/Base").GetComponent<UISprite>();
		CmpUnitIconEvolution.CreateUnitListIconEvolution(component.gameObject, _AfterData.master_, component.width, component.width / 3, true);
		// Pattern 0 is shown as pattern 1, which gives sprite upb_up1.
		if (_successPat == 0)
		{
			_successPat = 1;
		}
		resutlSprite_.spriteName = "upb_up" + _successPat;
		// Resets every flag and timer so that each opening replays from the start. Duration
		// example: after_bar_ 90 on a 225 bar with 2 levels gained gives (90 + 450) * 0.8 / 225 =
		// 1.92 s.
		openFinishDelegate_ = delegate
		{
			callEndDelegate_ = false;
			pro_text_ = true;
			isSkip_ = false;
			pro_level_ = LEVEL_PRODUCTION.NONE;
			text_actionStartTime_ = 0f;
			level_actionStartTime_ = 0f;
			bar_actionStartTime_ = 0f;
			resutlSprite_.gameObject.SetActive(value: true);
			second_ = (after_bar_ + (float)(pro_lv_ * (int)barWidrh_)) * 0.8f / barWidrh_;
		};
		Open();
	}

	/// <summary>
	/// Snaps to the final state. The effect starts only if the level changed. The pulse starts at
	/// START unless it is already running, in which case it keeps its current phase.
	/// </summary>
	private void Skip()
	{
		TraceLogUtility.Log("Production Skip");
		isSkip_ = true;
		pro_text_ = false;
		if (afterData_.lv_ != beforData_.lv_)
		{
			cmpEffect_.StartEffect();
		}
		resutlSprite_.gameObject.SetActive(value: true);
		resutlSprite_.transform.localScale = new Vector3(1f, 1f, 1f);
		int[] unitState = CmpUnitStrengthenExeBaseUnit.GetUnitState(afterData_.lv_, afterData_.lvCap_, exeTable_, afterData_.exp_, (int)barWidrh_);
		level_.text = afterData_.lv_.ToString();
		exp_.text = unitState[0] + "/" + unitState[1] + " exp";
		bar_.SetDimensions(unitState[2], bar_.height);
		pro_bar_ = false;
		EndProduction();
		if (pro_lv_ > 0)
		{
			pro_level_ = ((pro_level_ == LEVEL_PRODUCTION.NONE) ? LEVEL_PRODUCTION.START : pro_level_);
			levelUpScaleSprite_.gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// Only the open callback resets callEndDelegate_, so any later calls within the same opening
	/// do nothing.
	/// </summary>
	public void EndProduction()
	{
		if (!callEndDelegate_)
		{
			TraceLogUtility.Log("EndDelegate");
			callEndDelegate_ = true;
			if (endProDelegate_ != null)
			{
				endProDelegate_();
			}
		}
	}

	public void SetResultDataLabel(string _path, string _value)
	{
		objResultData_.transform.FindChild(_path).GetComponent<UILabel>().text = _value;
	}

	/// <summary>
	/// SetData must have run first, because this destroys the effect made there. Cost and
	/// MaterialsUnitData in the intent are reset before the window closes.
	/// </summary>
	public void TapClose()
	{
		IntentManager instance = Singleton<IntentManager>.instance;
		IntentManager.Intent intent = instance.getIntent("UnitStrengthen");
		if (intent == null)
		{
			intent = new IntentManager.Intent();
			instance.putIntent("UnitStrengthen", intent);
			intent = instance.getIntent("UnitStrengthen");
		}
		UnityEngine.Object.Destroy(cmpEffect_.gameObject);
		intent.putInt("Cost", 0);
		intent.putObject("MaterialsUnitData", null);
		Close();
	}

	public void SetActiveEffect(bool _active)
	{
		if (cmpEffect_ != null)
		{
			cmpEffect_.gameObject.SetActive(_active);
		}
	}
}
