/*
 * Shows one pooled hit-result marker on a target: a fading sprite for Miss, Cretical, Weak and
 * Resist, or an animated effect prefab for EffectDamage and EffectCretical. The static Load
 * coroutine must finish first, because it registers the prefabs and sprites that SettingEffect
 * later fetches by key from ResourceLoader. SettingEffect prepares the instance, and Play attaches
 * it to a target and sets the Change state. Update then runs the sequence until Fin returns the
 * object to its base parent as Idle, which is when IsUse turns false and the instance can be
 * reused.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpDamageEffect : MonoBehaviour
{
	public enum Type
	{
		Miss = 0,
		Cretical,
		Weak,
		Resist,
		EffectDamage,
		EffectCretical,
	}

	public enum State
	{
		Idle = 0,
		Change,
		Play,
		Fin,
	}
	public enum PlayState
	{
		Visible = 0,
		View,
		Invisible,
	}

	private GameObject baseParent_;
	private CmpHuntingAnim cmpAnim_;
	private SpriteRenderer renderer_;
	private State state_;
	private PlayState playState_;


	/// <summary>
	/// counter_ rises to 90, holds, then falls back to 0, and goes through Ragian and MySin to give
	/// the sprite's alpha.
	/// </summary>
	private float counter_;
	private float transCounter_;

	/// <summary>
	/// posY_ keeps the anchor's y from Play, so the drift is added to it rather than piling up on
	/// the current position.
	/// </summary>
	private float posY_;

	public Type type_ { get; private set; }
	public bool IsUse { get { return state_ != State.Idle; } }

	private static readonly string EffectDamageName = "efid_031";
	private static readonly string EffectCreticalName = "efid_032";

	private static readonly string DamageNoticePath = "Image/Sprite/BattleParts/UI/font_matome";
	private static readonly string SpriteMiss = "sprite_miss";
	private static readonly string SpriteCretical = "sprite_cretical";
	private static readonly string SpriteWeak = "sprite_weak";
	private static readonly string SpriteResist = "sprite_resist";

	/// <summary>
	/// Each EffectAsset.Load answers through a callback, so the flag it sets is polled once per
	/// frame. A null asset leaves that key unregistered, and CreateEffect would then get no prefab
	/// for it.
	/// </summary>
	public static System.Collections.IEnumerator Load()
	{
		yield return 0;

		// 10.15 ダメージ.
		bool eRes = false;
		EffectAsset eAsset = null;
		EffectAsset.Load(EffectDamageName, delegate (EffectAsset _data) {
			eAsset = _data;
			eRes = true;
		});
		while (!eRes) { yield return 0; }
		if(eAsset != null)
		{
			Singleton<ResourceLoader>.instance.AddPrefab(RCATEGORY.Hunting, EffectDamageName, eAsset.GetEffect());
		}

		yield return 0;

		// 10.32 クリティカル.
		bool eRes2 = false;
		EffectAsset eAsset2 = null;
		EffectAsset.Load(EffectCreticalName, delegate (EffectAsset _data) {
			eAsset2 = _data;
			eRes2 = true;
		});
		while (!eRes2) { yield return 0; }
		if(eAsset2 != null)
		{
			Singleton<ResourceLoader>.instance.AddPrefab(RCATEGORY.Hunting, EffectCreticalName, eAsset2.GetEffect());
		}

		yield return 0;

		// The sheet must hold at least 54 sprites, because the four notice keys are filled from
		// fixed indices 50 to 53 of it.
		Sprite[] sprites = Singleton<ResourceLoader>.instance.LoadSpriteAll(RCATEGORY.Hunting, DamageNoticePath);

		// 10.50 アートボード.
		Singleton<ResourceLoader>.instance.AddSprite(RCATEGORY.Hunting, SpriteMiss, sprites[50]);
		Singleton<ResourceLoader>.instance.AddSprite(RCATEGORY.Hunting, SpriteCretical, sprites[51]);
		Singleton<ResourceLoader>.instance.AddSprite(RCATEGORY.Hunting, SpriteWeak, sprites[53]);
		Singleton<ResourceLoader>.instance.AddSprite(RCATEGORY.Hunting, SpriteResist, sprites[52]);


		yield return 0;
	}

	void OnDestroy()
	{
		this.baseParent_ = null;
		this.cmpAnim_ = null;

		this.renderer_ = null;
	}

	// Use this for initialization
	void Awake () {
		this.renderer_ = this.gameObject.AddComponent<SpriteRenderer>();
	}
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch(this.state_)
		{
		case State.Idle:
			{

			} break;
		// Change is a one-frame setup. It resets both counters, shows the renderer at zero alpha,
		// asks the effect animation to start on its next Update, and enters Play at the fade-in
		// phase.
		case State.Change:
			{
				this.counter_ = 0;
				this.transCounter_ = 0;
				if(this.renderer_)
				{
					this.renderer_.enabled = true;
					this.SetSpriteColor(0f);
				}
				if(this.cmpAnim_)
				{
					this.cmpAnim_.RequestPlay();
				}
				this.state_ = State.Play;
				this.playState_ = PlayState.Visible;

			} break;
		case State.Play:
			{
				// Only the sprite notices animate here. For the two effect types Play does
				// nothing, and the sequence ends when CmpHuntingAnim calls OnAnimFinishDelegate.
				if(this.type_ == Type.Miss
				|| this.type_ == Type.Cretical
				|| this.type_ == Type.Weak
				|| this.type_ == Type.Resist)
				{
					switch(this.playState_)
					{
					case PlayState.Visible:
						{
							// At 400 per second the counter reaches the 90 clamp in about 0.225 s.
							this.counter_ += Time.deltaTime * 400;
							if(90 < this.counter_)
							{
								this.counter_ = 90;
								this.playState_ = PlayState.View;
							}
							float alpha = CommonUtility.MySin(CommonUtility.Ragian(this.counter_));
							this.SetSpriteColor(alpha);

						} break;
					case PlayState.View:
						{
							// Plain deltaTime from 90 to just past 90.5 holds the sprite for about
							// 0.5 s before the counter goes back to 90.
							this.counter_ += Time.deltaTime;
							if(90.5f < this.counter_)
							{
								this.counter_ = 90;
								this.playState_ = PlayState.Invisible;
							}
						} break;
					case PlayState.Invisible:
						{
							// At 600 per second the counter falls from 90 below 0 in about 0.15 s,
							// which ends the sequence.
							this.counter_ -= Time.deltaTime * 600;
							if(this.counter_ < 0)
							{
								this.counter_ = 0;
								this.state_ = State.Fin;	
							}
							float alpha = CommonUtility.MySin(CommonUtility.Ragian(this.counter_));
							this.SetSpriteColor(alpha);

						} break;
					}

					// The drift runs through all three phases at 0.5 units per second, so the
					// whole sequence of about 0.875 s lifts the sprite about 0.44 units.
					this.transCounter_ += Time.deltaTime * 0.5f;
					Vector3 pos = this.transform.localPosition;
					pos.y = this.posY_ + this.transCounter_;
					this.transform.localPosition = pos;
				}
				else
				{

				}

			} break;
		// The sprite path reaches Fin through its fade-out and the effect path through the
		// callback. Re-parenting to the base parent detaches the pooled object from the target it
		// joined in Play.
		case State.Fin:
			{
				if(this.renderer_)
				{
					this.renderer_.enabled = false;
				}

				// 親元へ帰還.
				if(this.baseParent_ != null)
				{
					this.transform.parent = this.baseParent_.transform;
				}

				this.state_ = State.Idle;
			} break;
		}
	}

	private void SetSpriteColor(float _alpha)
	{
		if(this.renderer_)
		{
			Color color = this.renderer_.color;
			color.a = _alpha;
			this.renderer_.color = color;
		}
	}

	public void OnAnimFinishDelegate()
	{
		// エフェクト終了、リセット.
		this.state_ = State.Fin;
	}

	/// <summary>
	/// Run this as a coroutine to completion before Play, since the sprite or effect child is only
	/// assigned after its yields. Notices end hidden at zero alpha on the SpriteUI layer, with
	/// Cretical at order 13, above the others at 12.
	/// </summary>
	public System.Collections.IEnumerator SettingEffect(GameObject _parent, Type _type)
	{
		yield return 0;

		this.baseParent_ = _parent;
		this.type_ = _type;

		this.name = "EffectDamage_" + _type;

		if(this.type_ == Type.Miss
		|| this.type_ == Type.Cretical
		|| this.type_ == Type.Weak
		|| this.type_ == Type.Resist)
		{
			yield return StartCoroutine(CreateNotice(this.type_));

			SetSpriteColor(0);
			if(this.renderer_)
			{
				this.renderer_.sortingLayerName = "SpriteUI";
				this.renderer_.sortingOrder = (this.type_ == Type.Cretical) ? 13 : 12;
				this.renderer_.enabled = false;
			}
		}
		else
		{
			yield return StartCoroutine(CreateEffect(this.type_));
		}

		yield break;
	}

	private System.Collections.IEnumerator CreateNotice(Type _type)
	{
		yield return 0;

		// Miss is the starting value, and any type other than Miss, Weak and Resist falls through
		// to the Cretical sprite.
		string path = SpriteMiss;
		if(_type == Type.Miss)
		{
			path = SpriteMiss;
		}
		else if(_type == Type.Weak)
		{
			path = SpriteWeak;
		}
		else if(_type == Type.Resist)
		{
			path = SpriteResist;
		}
		else
		{
			path = SpriteCretical;
		}

		Sprite sprite_ = Singleton<ResourceLoader>.instance.GetSprite(RCATEGORY.Hunting, path);
		if(this.renderer_ != null)
		{
			this.renderer_.sprite = sprite_;
		}
	}

	private System.Collections.IEnumerator CreateEffect(Type _type)
	{
		yield return 0;

		// Only EffectDamage takes EffectDamageName; every other type takes EffectCreticalName.
		string path = EffectDamageName;
		if(_type == Type.EffectDamage)
		{
			path = EffectDamageName;
		}
		else
		{
			path = EffectCreticalName;
		}

		// プレハブからインスタンスを生成
		GameObject prefab = Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.Hunting, path);
		GameObject obj = GameObject.Instantiate(prefab) as GameObject;
		obj.transform.parent = this.transform;
		obj.transform.localPosition = Vector3.zero;

		// The added CmpHuntingAnim keeps the child hidden with its animator off until RequestPlay.
		// It reports the clip's end through OnAnimFinishDelegate.
		this.cmpAnim_ = this.gameObject.AddComponent<CmpHuntingAnim>();
		Animator anim = obj.GetComponent<Animator>();
		this.cmpAnim_.Setting(anim, obj.transform);
		this.cmpAnim_.finishDelegate_ = OnAnimFinishDelegate;
	}

	/// <summary>
	/// Only the two state fields are reset; renderer, parent and position stay as they are.
	/// </summary>
	public void Cleanup()
	{
		this.state_ = State.Idle;
		this.playState_ = PlayState.Invisible;
	}

	/// <summary>
	/// The anchor is in the target's local space. The sequence starts on the next Update through
	/// Change.
	/// </summary>
	public void Play(GameObject _target, Vector3 _anchor)
	{
		this.transform.parent = _target.transform;
		this.transform.localPosition = _anchor;
		this.posY_ = _anchor.y;

		this.state_ = State.Change;
	}
}
