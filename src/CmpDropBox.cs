/*
 * Plays a treasure-box drop. Setting picks a box sprite by rank and starts the sequence, Update
 * steps through Get, Fade, Effect and Finish, and finishDelegate_ then receives the rank before
 * the box returns to Idle. The static Load coroutine must run first so the box sprites and the
 * effect prefab are registered in ResourceLoader. Start builds the hidden effect child once.
 * Because Start also resets state_ and movePos_, Setting has to come after Start has run. IsUse is
 * true only while Idle, that is, while the box is free to be set up again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpDropBox : MonoBehaviour
{
	public SpriteRenderer iconRenderer_;

	private int rankType_;

	private GameObject effectObject_;
	private SpriteRenderer effectRenderer_;

	private enum State
	{
		Idle = 0,
		Get,	// 獲得中.
		Fade,	// フェードアウト中.
		Effect,	// エフェクト再生中.
		Finish,
	}
	private State state_;

	private enum EffectState
	{
		Idle = 0,
		FadeIn,
		FadeOut,
	}

	private EffectState effectState_;

	private float fadeCounter_;
	/// <summary>
	/// Runs from 0 up to 90 and back to 0 to drive the effect's alpha.
	/// </summary>
	private float effectFadeCountr_;
	/// <summary>
	/// Used twice: in Get it is the 0 to 90 counter for the drop curve, and in the effect's
	/// fade-out it is a plain y offset.
	/// </summary>
	private float moveCounter_;

	private Vector3 movePos_;

	public delegate void OnDropBoxFinish(CmpDropBox _dropBox, int _type);
	public OnDropBoxFinish finishDelegate_;

	public static readonly string Path = "Image/Sprite/BattleParts/UI/";
	public static readonly string[] BoxList = {
		"box3",
		"box2",
		"box1",
	};

	public static readonly string EffectName = "efid_028";

	public static System.Collections.IEnumerator Load()
	{
		yield return 0;

		Sprite box1 = Resources.Load<Sprite>(Path + BoxList[0]);
		Singleton<ResourceLoader>.instance.AddSprite(RCATEGORY.Hunting, BoxList[0], box1);
		yield return 0;

		Sprite box2 = Resources.Load<Sprite>(Path + BoxList[1]);
		Singleton<ResourceLoader>.instance.AddSprite(RCATEGORY.Hunting, BoxList[1], box2);
		yield return 0;

		Sprite box3 = Resources.Load<Sprite>(Path + BoxList[2]);
		Singleton<ResourceLoader>.instance.AddSprite(RCATEGORY.Hunting, BoxList[2], box3);
		yield return 0;

		// 06.28 宝箱.
		GameObject effectPrefab = Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.Hunting, EffectName);
		// The effect is loaded only when no prefab is registered yet. Whatever results is then
		// registered, including null if the callback gave no asset.
		if(effectPrefab == null)
		{
			EffectAsset asset = null;
			bool res = false;
			EffectAsset.Load(EffectName, delegate(EffectAsset _data) {
				asset = _data;
				res = true;
			});
			while(!res) { yield return 0; }
			if(asset != null)
			{
				effectPrefab = asset.GetEffect();
			}
			Singleton<ResourceLoader>.instance.AddPrefab(RCATEGORY.Hunting, EffectName, effectPrefab);
		}

	}

	public bool IsUse
	{
		get { return this.state_ == State.Idle; }
	}



	void OnDestroy()
	{
		this.iconRenderer_ = null;
		this.effectObject_ = null;
		this.effectRenderer_ = null;
		this.finishDelegate_ = null;
	}

	// Use this for initialization
	void Start () {
		// エフェクトを生成しとく.
		GameObject prefab = Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.Hunting, EffectName);
		// One effect instance per box, created here and reused on every Setting. It stays inactive
		// until the Effect state shows it.
		this.effectObject_ = CreateEffect(prefab);
		if(this.effectObject_ != null)
		{
			this.effectRenderer_ = this.effectObject_.GetComponent<SpriteRenderer>();
		}
		this.effectObject_.SetActive(false);

		this.state_ = State.Idle;

		this.movePos_ = new Vector3(0,0,0);
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch(this.state_)
		{
		case State.Idle:
			{

			} break;
		case State.Get:
			{
				// At 440 per second the counter reaches 90 in about 0.2 s. Meanwhile y follows
				// MyCos of it, scaled by 1.0.
				this.moveCounter_ += Time.deltaTime * 440;
				if(90 < this.moveCounter_)
				{
					this.moveCounter_ = 90;

					this.state_ = State.Fade;
				}
				float y = 1.0f * CommonUtility.MyCos(CommonUtility.Ragian(this.moveCounter_));
				this.movePos_.y = y;
				this.transform.localPosition = this.movePos_;

				SetBoxAlpha(1.0f);

			} break;
		case State.Fade:
			{
				// Setting starts fadeCounter_ at 90, so at 200 per second the box fades out in
				// about 0.45 s.
				this.fadeCounter_ -= Time.deltaTime * 200;
				if(this.fadeCounter_ < 0)
				{
					this.fadeCounter_ = 0;
					this.state_ = State.Effect;
					this.effectState_ = EffectState.Idle;
				}
				float alpha = CommonUtility.MySin(CommonUtility.Ragian(this.fadeCounter_));
				SetBoxAlpha(alpha);

			} break;
		case State.Effect:
			{
				switch(this.effectState_)
				{
				// A one-frame setup that shows the effect at zero alpha before fading it in.
				case EffectState.Idle:
					{
						if(this.effectObject_ != null)
						{
							this.effectObject_.SetActive(true);
						}
						SetEffectAlpha(0f);
						this.effectFadeCountr_ = 0;
						this.effectState_ = EffectState.FadeIn;
					} break;
				case EffectState.FadeIn:
					{
						// At 600 per second this reaches 90 in about 0.15 s. moveCounter_ is
						// zeroed there so the rise in FadeOut starts from y 0.
						this.effectFadeCountr_ += Time.deltaTime * 600;
						if(90 < this.effectFadeCountr_)
						{
							this.effectFadeCountr_ = 90;
							this.moveCounter_ = 0;
							this.effectState_ = EffectState.FadeOut;
						}
						float alpha = CommonUtility.MySin(CommonUtility.Ragian(this.effectFadeCountr_));
						SetEffectAlpha(alpha);
					} break;
				case EffectState.FadeOut:
					{
						// At 220 per second the fade-out takes about 0.41 s. Rising 1.8 units per
						// second, the box climbs about 0.74 units in that time.
						this.effectFadeCountr_ -= Time.deltaTime * 220;
						if(this.effectFadeCountr_ < 0)
						{
							this.effectFadeCountr_ = 0;
							this.state_ = State.Finish;
						}
						float alpha = CommonUtility.MySin(CommonUtility.Ragian(this.effectFadeCountr_));
						SetEffectAlpha(alpha);

						// 上に移動.
						this.moveCounter_ += Time.deltaTime * 1.8f;
						this.movePos_.y = this.moveCounter_;
						this.transform.localPosition = this.movePos_;

					} break;
				}
			} break;
		// Finish runs for one frame: it hides the box and effect, reports the rank, and goes Idle.
		case State.Finish:
			{
				TraceLogUtility.Log("CmpDropItem FInish: " + this.gameObject.GetInstanceID());
				SetBoxAlpha(0f);
				if(this.effectObject_ != null)
				{
					this.effectObject_.SetActive(false);
				}

				if(this.finishDelegate_ != null)
				{
					this.finishDelegate_(this, this.rankType_);
				}

				state_ = State.Idle;
			} break;
		}
	}

	/// <summary>
	/// Ranks count from 1: rank 1 takes BoxList[0] ("box3") and rank 3 takes BoxList[2] ("box1"). A
	/// rank outside 1 to 3 leaves the icon with no sprite. The rank is also written into the icon's
	/// z position.
	/// </summary>
	public void Setting(int _type)
	{
		this.rankType_ = _type;
		Sprite sprite = null;

		int index = rankType_ - 1;
		if(0 <= index && index < BoxList.Length)
		{
			sprite = Singleton<ResourceLoader>.instance.GetSprite
				(RCATEGORY.Hunting, BoxList[index]);
		}
		if(this.iconRenderer_) 
		{
			this.iconRenderer_.sprite = sprite;
			this.iconRenderer_.sortingLayerName = "Default";
			this.iconRenderer_.sortingOrder = 1;
			Vector3 pos = this.iconRenderer_.transform.localPosition;
			pos.z = _type;
			this.iconRenderer_.transform.localPosition = pos;
		}

		// フェードインスタート.
		this.fadeCounter_ = 90;
		this.moveCounter_ = 0;
		this.movePos_.y = 0;
		SetBoxAlpha(0f);

		if(this.effectObject_ != null)
		{
			this.effectObject_.SetActive(false);
		}

		// 10.22 宝箱出現で音を鳴らす
		Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.HuntSE(SoundResource.SE_HUNT_TYPE.DROP_BOX), 1f);

		this.state_ = State.Get;
	}

	private GameObject CreateEffect(GameObject _prefab)
	{
		// プレハブからインスタンスを生成
		GameObject obj = GameObject.Instantiate(_prefab) as GameObject;

		// isAuto is switched off on the attached CmpAnimatorAutoDestroy. The instance is then
		// placed at this box's origin.
		CmpAnimatorAutoDestroy cmpAnim = obj.AddComponent<CmpAnimatorAutoDestroy>();
		cmpAnim.isAuto = false;

		obj.transform.parent = this.transform;
		obj.transform.localPosition = Vector3.zero;

		return obj;
	}

	private void SetBoxAlpha(float _alpha)
	{
		if(this.iconRenderer_ != null)
		{
			Color color = this.iconRenderer_.color;
			color.a = _alpha;
			this.iconRenderer_.color = color;
		}
	}

	private void SetEffectAlpha(float _alpha)
	{
		if(this.effectRenderer_ != null)
		{
			Color color = this.effectRenderer_.color;
			color.a = _alpha;
			this.effectRenderer_.color = color;
		}
	}
}
