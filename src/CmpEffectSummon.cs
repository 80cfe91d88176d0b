/*
 * Plays the summon effect over a battle unit and fades the unit's own sprite in as the effect
 * animation advances. The static Load preloads the holder prefab and registers the effect prefab.
 * CreateEffect instantiates the holder under the unit, and Initialize builds the effect child,
 * leaving it stopped at zero alpha. StartAnimation begins playback. Update then ties the unit's
 * alpha to the clip's progress until it completes, calls finishDelegate_ and destroys the holder.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpEffectSummon : MonoBehaviour
{
	public GameObject effectObject_;
	public Animator animator_;
	private SpriteRenderer spriteRendere_;

	public bool isAnim_ { get; private set; }

	private int stateNameHash_;

	public delegate void OnEffectSummonFinish();
	public OnEffectSummonFinish finishDelegate_;

	public static readonly string PrefabPath = "Prefabs/Hunting/EffectSummon";
	public static readonly string EffectName = "efid_001";

	public static System.Collections.IEnumerator Load()
	{
		yield return 0;
		Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Hunting, PrefabPath);

		yield return 0;

		bool res = false;
		EffectAsset asset = null;
		EffectAsset.Load(EffectName, delegate(EffectAsset _data) {
			asset = _data;
			res = true;
		});
		while(!res) { yield return 0; }
		if(asset != null)
		{
			Singleton<ResourceLoader>.instance.AddPrefab(RCATEGORY.Hunting, EffectName, asset.GetEffect());
		}

	}

	void OnDestroy()
	{
		this.effectObject_ = null;
		this.animator_ = null;
		this.spriteRendere_ = null;
		this.finishDelegate_ = null;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	float normalize;
	void Update () {
		if(!this.isAnim_)
			return;

		// Alpha follows layer 0's normalizedTime, so halfway through the clip the unit's sprite
		// sits at alpha 0.5.
		AnimatorStateInfo info = this.animator_.GetCurrentAnimatorStateInfo(0);

		this.normalize = info.normalizedTime;
		if (this.normalize >= 1.0f) {
			normalize = 1.0f;
			StopAnimation();

			if(this.finishDelegate_ != null)
				this.finishDelegate_();

			// Destroy takes effect at the end of the frame. The SetAlpha below therefore still
			// runs with the clamped 1.0, leaving the unit fully opaque. The effect child is
			// destroyed along with this object.
			Destroy(this.gameObject);
		}

		this.SetAlpha(normalize);
	}

	public static CmpEffectSummon CreateEffect(Battle.CmpBattleUnitBase _unit)
	{
		GameObject prefab = Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Hunting, PrefabPath);
		return CreateEffect(prefab, _unit);
	}

	public static CmpEffectSummon CreateEffect(GameObject _prefab , Battle.CmpBattleUnitBase _unit)
	{
		GameObject obj = GameObject.Instantiate(_prefab) as GameObject;
		// The prefab must carry a CmpEffectSummon component, because Initialize is called on it.
		CmpEffectSummon cmp = obj.GetComponent<CmpEffectSummon>();

		obj.transform.parent = _unit.transform;
		cmp.Initialize(_unit);

		return cmp;
	}

	public void Initialize(Battle.CmpBattleUnitBase _unit)
	{
		this.transform.localPosition = new Vector3(0f, 0.66f, 0f);

		GameObject prefab = Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.Hunting, EffectName);
		this.effectObject_ = GameObject.Instantiate(prefab) as GameObject;
		this.effectObject_.transform.parent = this.transform;
		this.effectObject_.transform.localScale = Vector3.one;
		this.effectObject_.transform.localPosition = Vector3.zero;

		this.animator_ = this.effectObject_.GetComponent<Animator>();
		// The faded renderer belongs to the unit, not to the effect, so the unit starts out
		// invisible.
		this.spriteRendere_ = _unit.unitSpriteRendere_;
		// Records the state current right after instantiation so AnimationPlay can restart that
		// same state.
		this.stateNameHash_ = this.animator_.GetCurrentAnimatorStateInfo(0).shortNameHash;

		SetAlpha(0f);

		StopAnimation();
	}

	public void SetAlpha(float _alpha)
	{
		if(this.spriteRendere_)
		{
			Color color = this.spriteRendere_.color;
			color.a = _alpha;
			this.spriteRendere_.color = color;
		}
	}

	public void AnimationPlay()
	{
		if(this.animator_)
		{
			this.animator_.Play(this.stateNameHash_);
		}
	}

	public void StopAnimation()
	{
		this.isAnim_ = false;
		this.animator_.enabled = false;
	}

	public void StartAnimation()
	{
		this.isAnim_ = true;
		this.animator_.enabled = true;

		AnimationPlay();
	}

}
