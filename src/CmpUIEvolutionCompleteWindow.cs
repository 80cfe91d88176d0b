/*
 * Shows the result window after a unit evolves or changes class. SetData stores the before and
 * after units and two sprites, then starts ReadAndOpen. That coroutine fills the title, the icon,
 * the name and level, the stat rows, the frame and the unit image, one step per frame. It then
 * plays a sound, opens the window and resets its position. OnDestroy clears every stored
 * reference.
 */
using UnityEngine;
using System.Collections;

public class CmpUIEvolutionCompleteWindow : CmpUIWindow
{
	public UILabel titleLabel_;
	public UILabel unitNameLabel_;
	public UI2DSprite koma1Sprite_;
	public UI2DSprite koma2Sprite_;
	public UI2DSprite unitSprite_;
	public UISprite areaSprite_;
	public CmpEvolutionCompleteParam[] paramList_;

	public static readonly string NAME_FORMAT = "{0}　Lv{1}";
	public static readonly string TITLE_FORMAT = "{0}しました";
	public static readonly string EV_TYPE_NAME1 = "位階上昇";
	public static readonly string EV_TYPE_NAME2 = "存在進化";
	public static readonly string EV_TYPE_NAME3 = "クラスチェンジ";

	CmpUnitIconEvolution cmpIconEvolution_;

	AllInOneUnitData fromUnit_;
	AllInOneUnitData toUnit_;
	Sprite komaImgSprite_;
	Sprite unitImgSprite_;

	bool isEvolution_ = false;

	protected override void OnDestroy()
	{
		base.OnDestroy();

		titleLabel_ = null;
		unitNameLabel_ = null;
		koma1Sprite_ = null;
		koma2Sprite_ = null;
		unitSprite_ = null;
		if (paramList_ != null)
		{
			for (var i = 0; i < paramList_.Length; i++) paramList_[i] = null;
			paramList_ = null;
		}

		fromUnit_ = null;
		toUnit_ = null;
		komaImgSprite_ = null;
		unitImgSprite_ = null;
		areaSprite_ = null;
		cmpIconEvolution_ = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	public override void OnAnimationFinish(CmpUITweenControl _uiControl)
	{
		base.OnAnimationFinish(_uiControl);
	}

	/// <summary>
	/// Every call starts a new ReadAndOpen, which reads toUnit_ without a null check, so _toUnit
	/// must not be null.
	/// </summary>
	public void SetData(AllInOneUnitData _fromUnit, AllInOneUnitData _toUnit, Sprite _komaImgSprite, Sprite _toUnitImgSprite,bool _isEvolution)
	{
		isEvolution_ = _isEvolution;
		fromUnit_ = _fromUnit;
		toUnit_ = _toUnit;
		komaImgSprite_ = _komaImgSprite;
		unitImgSprite_ = _toUnitImgSprite;
		StartCoroutine(ReadAndOpen());
	}

	IEnumerator ReadAndOpen()
	{
		// Each yield of 0 waits one frame, so the setup is spread over several frames.
		yield return 0;

		if (titleLabel_)
		{
			// Evolution uses the first phrase for HUMAN sub-species and the second for any other;
			// a non-evolution (class change) uses the third.
			if(isEvolution_)
			{
				if (toUnit_.master_.subSpecies_.type_ == UnitParam.SPECIES.HUMAN)
				{
					titleLabel_.text = string.Format(TITLE_FORMAT, EV_TYPE_NAME1);
				}
				else
				{
					titleLabel_.text = string.Format(TITLE_FORMAT, EV_TYPE_NAME2);
				}
			}
			else
			{
				titleLabel_.text = string.Format(TITLE_FORMAT, EV_TYPE_NAME3);
			}
		}

		yield return 0;

		// Only non-player units get an icon. The first pass builds it under areaSprite_ at the
		// area width and a third of it (300 gives 100); later passes reuse and update the same
		// icon.
		if ( ! toUnit_.IsPlayer())
		{
			if (cmpIconEvolution_ == null)
			{
				cmpIconEvolution_ = CmpUnitIconEvolution.CreateUnitListIconEvolution(
					areaSprite_.gameObject, toUnit_.master_, areaSprite_.width, areaSprite_.width / 3, true, false);
			}
			else
			{
				cmpIconEvolution_.SetEvolution(toUnit_.master_, false);
			}
		}

		yield return 0;

		if (unitNameLabel_)
		{
			string name = toUnit_.master_.name_;
			string lv = toUnit_.lv_.ToString();

			// Player units show their sub-species name in place of the master name.
			if (toUnit_.IsPlayer()) name = toUnit_.master_.subSpecies_.name_;

			unitNameLabel_.text = string.Format(NAME_FORMAT, name, lv);
		}

		if (paramList_ != null)
		{
			foreach (var cmpParam in paramList_)
			{
				// Null slots in the inspector array are skipped.
				if (cmpParam == null) continue;
				cmpParam.SetData(fromUnit_, toUnit_);
			}
		}

		yield return 0;

		SetKoma(toUnit_.master_.rarity_, komaImgSprite_);

		if (unitSprite_) unitSprite_.sprite2D = unitImgSprite_;

		yield return 0;

		var SEPlayer = Singleton<SoundManager>.instance;
		SEPlayer.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.LV_UP1), 1.0f);

		// The window opens only after all content is filled and the sound is started.
		Open();

		yield return 0;

		transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// SR, SSR and LE images go to koma2Sprite_ and every other rarity to koma1Sprite_, so only one
	/// of the two frames is set.
	/// </summary>
	void SetKoma(UnitParam.UNIT_RARITY _rarity, Sprite _imgSprite)
	{
		switch (_rarity)
		{
			case UnitParam.UNIT_RARITY.SR:
			case UnitParam.UNIT_RARITY.SSR:
			case UnitParam.UNIT_RARITY.LE:
				if (koma2Sprite_) koma2Sprite_.sprite2D = _imgSprite;
				break;
			default:
				if (koma1Sprite_) koma1Sprite_.sprite2D = _imgSprite;
				break;
		}
	}

	public void OnClickClose()
	{
		Close();
	}
}
