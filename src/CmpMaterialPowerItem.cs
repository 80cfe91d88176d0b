/*
 * Draws one material-power bar with two layers: blue for the player's current power and red for
 * the power after a pending gain, and animates blue up to red. SetData sets the base values,
 * Renewal moves the red bar and the labels to the current power plus a gain, and StartProduction
 * starts the Update-driven growth, which plays a sound while running and calls
 * productionEndDelegate_ when it ends. TapInfoButton opens the info window for this power.
 */
using System;
using UnityEngine;

public class CmpMaterialPowerItem : MonoBehaviour
{
	public delegate void ProductionEnd();

	public CmpMaterialPowerItem.ProductionEnd productionEndDelegate_;

	public UISprite sp_barRed_;

	public UISprite sp_barBlue_;

	public UILabel label_numMaterial_;

	public UILabel label_numMax_;

	public BoxCollider collider_infoButton_;

	/// <summary>
	/// Power after the last Renewal; it is set only there.
	/// </summary>
	private int totalPower_;

	private int myPower_;

	private int numMax_;

	private int powerId_;

	private bool productionFlag_;

	private float actionStartTime_;

	private float second_;

	private bool smallSize_;

	private float barWidth_ = 420f;

	public int powerId
	{
		get
		{
			return this.powerId_;
		}
	}

	public int totalPower
	{
		get
		{
			return this.totalPower_;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (this.productionFlag_)
		{
			// Blue width is interpolated from its starting width to the red width by elapsed time
			// over second_; e.g. power 30, width 420 and max 60 give a start of 210 px.
			int num = (int)Mathf.Lerp((float)((int)((float)this.myPower_ * this.barWidth_) / this.numMax_), (float)this.sp_barRed_.width, this.actionStartTime_ / this.second_);
			this.sp_barBlue_.SetDimensions(num, 50);
			// The sound restarts each frame it is not already playing, so it loops for the whole
			// animation.
			if (!Singleton<SoundManager>.instance.isPlaying(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.EXP_UP)))
			{
				Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.EXP_UP), 1f);
			}
			this.actionStartTime_ += Time.deltaTime;
			// At the end, blue snaps to exactly the red width so rounding in the interpolation
			// leaves no gap.
			if (this.actionStartTime_ >= this.second_)
			{
				this.sp_barBlue_.SetDimensions(this.sp_barRed_.width, 50);
				this.productionFlag_ = false;
				if (this.productionEndDelegate_ != null)
				{
					this.productionEndDelegate_();
				}
			}
		}
	}

	public void SetData(int _powerId, int _myPower)
	{
		this.SetData(_powerId, _myPower, false);
	}

	public void SetData(int _powerId, int _myPower, bool _small)
	{
		int maxMaterialPower = CmpMaterialPowerInfoWindow.GetMaxMaterialPower(_powerId);
		if (_small)
		{
			// The smaller width stays set even if a later call passes false.
			this.barWidth_ = 340f;
		}
		this.productionFlag_ = false;
		base.transform.FindChild("Name").GetComponent<UILabel>().text = MasterMaterialData.TABLE_POWER[_powerId];
		this.label_numMax_.text = ((_myPower < maxMaterialPower) ? (string.Empty + maxMaterialPower) : "-");
		this.powerId_ = _powerId;
		this.numMax_ = maxMaterialPower;
		this.myPower_ = _myPower;
		this.label_numMaterial_.text = _myPower.ToString();
		// The red bar starts at 1 px, so it shows only after Renewal widens it.
		this.sp_barRed_.SetDimensions(1, 50);
		// e.g. power 30 at width 420 with max 60 gives 12600 / 60 = 210 px; anything over the
		// maximum is clamped to the full width.
		int num = (int)((float)_myPower * this.barWidth_) / maxMaterialPower;
		if ((float)num >= this.barWidth_)
		{
			num = (int)this.barWidth_;
		}
		this.sp_barBlue_.SetDimensions(num, 50);
	}

	public void Renewal(int _plusPower)
	{
		int num = this.myPower_ + _plusPower;
		// Once the new total reaches the maximum, the width is set to the full bar no matter what
		// this division gives.
		int num2 = (int)((float)num * this.barWidth_) / this.numMax_;
		if (num >= this.numMax_)
		{
			num2 = (int)this.barWidth_;
		}
		this.label_numMax_.text = ((num < this.numMax_) ? (string.Empty + this.numMax_) : "-");
		this.label_numMaterial_.text = num.ToString();
		this.sp_barRed_.SetDimensions(num2, 50);
		this.totalPower_ = num;
	}

	public float StartProduction()
	{
		this.actionStartTime_ = 0f;
		// Duration is 3 seconds per full bar width of growth; e.g. red 420, blue 210 and width 420
		// give 1.5 s, and equal widths give 0.
		this.second_ = (float)(this.sp_barRed_.width - this.sp_barBlue_.width) * 3f / this.barWidth_;
		this.productionFlag_ = true;
		return this.second_;
	}

	public void TapInfoButton()
	{
		// The window removes itself on close and turns touch back on after opening, but only in
		// the fitment learning scene.
		GameObject gameObject = Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/AbilityCustom/MaterialPowerInfoWindow");
		GameObject window = NGUITools.AddChild(GameObject.Find("UI Root").gameObject, gameObject);
		CmpMaterialPowerInfoWindow component = window.GetComponent<CmpMaterialPowerInfoWindow>();
		component.openFinishDelegate_ = delegate
		{
			if (Application.loadedLevelName == "AbilityLearningFitmentScene")
			{
				CmpTouchManager.SetTouchable(true);
			}
		};
		component.closeFinishDelegate_ = delegate
		{
			if (Application.loadedLevelName == "AbilityLearningFitmentScene")
			{
				UnityEngine.Object.Destroy(window.gameObject);
			}
		};
		component.SetData(this.powerId_);
	}

	public void SetButtonCollider(bool _enabled)
	{
		// The collider is destroyed rather than disabled, so a later call with true cannot restore
		// it.
		if (!_enabled && this.collider_infoButton_ != null)
		{
			CommonExtensions.Destroy(this.collider_infoButton_);
		}
	}

	public void SetButtonActive(bool _active)
	{
		this.collider_infoButton_.gameObject.SetActive(_active);
	}
}
