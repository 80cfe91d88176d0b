/*
 * Plays the particle effect behind a unit evolution. Start runs the Loading coroutine, which
 * fetches a sprite bundle, reads three sprites, assigns the background and light sprites, and
 * builds a pool of 40 EffectItem sprites one per frame before moving state_ from Loading to Idle.
 * AnimationStart resets the pool and enters Anim, where Update periodically fires a ring of items
 * outward and returns finished ones to the pool. AnimationStop drops back to Idle and hides
 * everything. Start, stop and visibility changes take effect one or more frames after the call,
 * through coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpEvolutionEffectMain : MonoBehaviour {

	public static readonly string Prefab = "Prefabs/UnitCustom/EvolutionEffect";
	
	public Material spriteMaterial_;
	public Camera myCamera_;
	public Light myLight_;
	public Transform mainParent_;
	public SpriteRenderer backSpriteRenderer_;
	public SpriteRenderer light1SpriteRenderer_;
	public SpriteRenderer light2SpriteRenderer_;
	
	/// <summary>
	/// Update does work only in Anim. Loading and Idle fall through to default.
	/// </summary>
	private State state_;
	private System.Collections.IEnumerator loadCoroutine_;
	private SpriteAsset asset_;
	private GameObject itemParentObject_;
	/// <summary>
	/// effectItemList_ owns every item, recycleItemList_ holds the free ones, useItemList_ holds
	/// the ones in flight, and tempItemList_ collects the ones that finished this frame.
	/// </summary>
	private List<EffectItem> effectItemList_;
	private List<EffectItem> recycleItemList_;
	private List<EffectItem> useItemList_;
	private List<EffectItem> tempItemList_;
	/// <summary>
	/// Seconds since the last burst. A burst fires once this exceeds 1, and AnimationStart seeds it
	/// with 1 so the first Anim frame fires a burst at once.
	/// </summary>
	private float popRateCounter_;
	
	void OnDestroy()
    {
		// Stops the load before the bundle is closed below.
		if (loadCoroutine_ != null)
		{
			StopCoroutine( loadCoroutine_);
		}
		
		spriteMaterial_ = null;
		myCamera_ = null;
		myLight_ = null;
		mainParent_ = null;
		backSpriteRenderer_ = null;
		light1SpriteRenderer_ = null;
		light2SpriteRenderer_ = null;
		
		if (asset_ != null)
		{
			asset_.CloseBundle();
			asset_ = null;
		}
		
		itemParentObject_ = null;
		
		if( effectItemList_ != null)
		{
			// Each item drops its renderer reference before its slot is nulled. The same items
			// also sit in the other lists, which are emptied below.
			for( int i=0;i<effectItemList_.Count;i++)
			{
				effectItemList_[i].Clear();
				effectItemList_[i] = null;
			}	
			effectItemList_ = null;
		}
		
		if( recycleItemList_ != null)
		{
			recycleItemList_.Clear();
			recycleItemList_ = null;
		}
		
		if( useItemList_ != null)
		{
			useItemList_.Clear();
			useItemList_ = null;
		}
		
		if( tempItemList_ != null)
		{
			tempItemList_.Clear();
			tempItemList_ = null;
		}
		
	}
	
	void Start () 
	{
		// The lists exist before Loading starts, so Update and RestList find them non-null from
		// the first frame.
		effectItemList_ = new List<EffectItem>();
		recycleItemList_ = new List<EffectItem>();
		useItemList_ = new List<EffectItem>();
		tempItemList_ = new List<EffectItem>();
		// RequestSetVisible applies this hide one frame later.
		SetVisible(false);
		
		state_ = State.Loading;
		loadCoroutine_ = Loading();
		StartCoroutine(loadCoroutine_);

	}

	/// <summary>
	/// One pooled sprite. A groupId_ of -1 marks it free and hidden. SetGroupId with any other
	/// value launches it along a direction, and Update advances it until its progress reaches 1,
	/// when it frees itself.
	/// </summary>
	public class EffectItem
	{
		private SpriteRenderer renderer_;
		public int groupId_;
		
		private Vector3 vecter_;
		private float moveCounter_ = 0f;
		private float distance_ = 0f;
        private float maxScale_ = 0f;
		
		public EffectItem( SpriteRenderer _renderer, Sprite _sprite)
		{
			renderer_ = _renderer;
			if (renderer_)
			{
				renderer_.sprite = _sprite;
				renderer_.sortingOrder = 3;
			}
			// New items start free, so they can go straight into the recycle list.
			groupId_ = (int)-1;
		}
		
		/// <summary>
		/// SetGroupId picks one of these eight values at random as the item's base scale.
		/// </summary>
		private static readonly float[] ScaleList = new float[]
		{
			0.9f,
			0.8f,
			0.75f,
			0.58f,
			0.5f,
			0.45f,
			0.3f,
			0.2f,
		};

		public bool IsUse()
		{
			if( groupId_ == -1)
			{
				return false;
			}
			return true;
		}
		
		public void Clear()
		{
			renderer_ = null;
		}

		public void SetGroupId( int _id, Vector3 _vec, float _distance)
		{
			groupId_ = _id;
			vecter_ = _vec;
			distance_ = _distance;
            // The int overload of Random.Range excludes the upper bound, which gives indices 0
            // through 7.
            maxScale_ = ScaleList[ Random.Range( 0, ScaleList.Length)];
            SetScale(maxScale_);
			if( groupId_ == -1){
				SetVisible( false);
			}else{
				SetVisible( true);
			}
			// Resetting the counter makes every launch start from progress 0.
			moveCounter_ = 0;
		}
		
		public void SetVisible( bool _visible)
		{
			if (renderer_)
			{
				renderer_.gameObject.SetActive( _visible);
			}
		}
		
		public void SetAlpha( float _alpha)
		{
			if (renderer_)
			{
				Color color = renderer_.color;
				color.a = _alpha;
				renderer_.color = color;
			}
		}

		public void SetScale(float _scale)
		{
			if (renderer_)
			{
				Vector3 scale = renderer_.transform.localScale;
                scale.x = _scale;
                scale.y = _scale;
                renderer_.transform.localScale = scale;
			}
		}
		
		public void Update()
		{
			if ( groupId_ == -1)
			{
				return;
			}
			// Progress grows by 1.2 per second, divided by distance_. With the caller's 3.5, rate
			// reaches 1 after about 2.92 seconds.
			moveCounter_ += Time.deltaTime * 1.2f;
			float rate = moveCounter_ / distance_;
			if (renderer_)
			{
                float sin = CommonUtility.MyCos(CommonUtility.Ragian(90f * rate));
                Vector3 pos = renderer_.transform.localPosition;
                // The offset is the direction times distance_ times (1 minus the MyCos result).
                // The base scale grows by a quarter of that same factor, so a 0.8 item reaches 1.0
                // when the factor is 1. Position and scale use the unclamped rate.
                pos = vecter_ * ( distance_ * ( 1f - sin));
				renderer_.transform.localPosition = pos;
                SetScale(maxScale_ * (1f + ( 0.25f * (1f - sin))));
			}
			// Only the alpha uses the clamped rate, so its input stops at 180.
			if( 1f < rate)
			{
				rate = 1f;
			}
			float alpha = 180f * rate;
			float cos = CommonUtility.MySin( CommonUtility.Ragian(alpha));
			SetAlpha(cos);
			// Freeing the item here lets the parent's Update see IsUse false and move it back to
			// the recycle list in the same frame.
			if( 1f <= rate)
			{
				groupId_ = -1;
				SetVisible( false);
			}
		}
	}
	
	private enum State
	{
		Loading,
		Idle,
		Anim,
	};

	/// <summary>
	/// Loading assigns index 0 to the background, index 1 to the pooled particles and index 2 to
	/// both light renderers.
	/// </summary>
	private static readonly string[] EvolutionSpriteList = new string[]
	{
		"upb_lankupmax_1",
		"upb_lankupmax_2",
		"upb_lankupmax_3",
	};

	void Update () 
	{
		switch( state_)
		{
		case State.Anim:
			popRateCounter_ += Time.deltaTime;
			if ( 1f < popRateCounter_)
			{
				// The burst size is 8 to 13, because the int Random.Range excludes 14. It is then
				// capped at the free count.
				int popMax = UnityEngine.Random.Range( 8, 14);
				int recycleMax = GetRecycleMax();
				popMax = (recycleMax < popMax) ? recycleMax : popMax;
				// With no free items the counter is not reset, so a burst is retried every frame
				// until an item returns. rate is computed only inside this branch, so popMax is at
				// least 1 and 360/popMax never divides by zero.
				if( 0 < recycleMax)
				{
					popRateCounter_ = 0f;
					float origin = UnityEngine.Random.Range(0f, 45f);
					float rate = ( 360f / popMax);
					for( int i=0;i<popMax;i++)
					{
						float tmp = rate + origin;
						// The inputs to CommonUtility.Ragian are origin plus rate times (i + 2),
						// spaced 360/popMax apart. For popMax 10 and origin 20 they run 92, 128,
						// and so on up to 416.
						float ragian = CommonUtility.Ragian( tmp + (rate * (i + 1)));
						float cosX = CommonUtility.MyCos( ragian);
						float sinX = CommonUtility.MySin( ragian);
					
						EffectItem item = GetRecycleItem();
						if( item != null){
							// Normalizing gives every direction unit length, so distance_ alone
							// sets how far an item travels.
							Vector3 vec = new Vector3( cosX, sinX, 0).normalized;
							item.SetGroupId( 0, vec, 3.5f);
							useItemList_.Add( item);
						}
					}
				}
			}
			// Finished items are moved to the recycle list only after the foreach ends, because
			// removing from useItemList_ while enumerating it would throw.
			if( (useItemList_ != null) && (recycleItemList_ != null) && (tempItemList_ != null) )
			{
				foreach( var it in useItemList_)
				{
					it.Update();
					if( it.IsUse() == false)
					{
						tempItemList_.Add( it);
					}
				}
				
				foreach( var it in tempItemList_)
				{
					recycleItemList_.Add( it);
					useItemList_.Remove( it);
				}
				tempItemList_.Clear();
			}
			
			break;
            
		default:
			break;
		}
	}

	private void RestList(){

		// Returns every owned item to the free list, hidden and with groupId_ -1, and drops any
		// items still in flight. The next launch overwrites the 3.5 distance.
		if( ( useItemList_ != null)&&( recycleItemList_ != null) && ( tempItemList_ != null)){
			
			tempItemList_.Clear();
			useItemList_.Clear();
			recycleItemList_.Clear();
			
			foreach( var it in effectItemList_){
				it.SetGroupId( -1, Vector3.zero, 3.5f);
				recycleItemList_.Add( it);
			}
		}
	}

	/// <summary>
	/// Takes the first free item. On an empty list item stays null and Remove(null) finds nothing,
	/// so the caller gets null.
	/// </summary>
	private EffectItem GetRecycleItem()
	{
		EffectItem item = null;
		if( recycleItemList_ != null)
		{
			if( 0 < recycleItemList_.Count)
			{
				item = recycleItemList_[0];
			}
			recycleItemList_.Remove( item);
		}
		return item;
	}
	
	private int GetRecycleMax(){
		if( recycleItemList_ != null){
			return recycleItemList_.Count;
		}else{
			return 0;
		}
	}
	
	private IEnumerator Loading()
	{
		yield return 0;
		
		const int ItemMax = 40;
		
		asset_ = null;
		// The load reports through a callback. The loop below polls asset_ each frame until the
		// callback sets it, so a load that never calls back leaves state_ at Loading.
		SpriteAsset.Load( SpriteAsset.BUNDLE.unit_upgrade, (_data) => {
			asset_ = _data;
		});
		while( asset_ == null)
		{
			yield return 0;
		}
		
		// Each sprite name maps to a done flag. The async reads set the flag by name, and the loop
		// waits until every flag is true.
		Dictionary<string, bool> readList = new Dictionary<string, bool>();
		for(int i=0;i<EvolutionSpriteList.Length;i++)
		{
			string name = EvolutionSpriteList[ i];
			readList[ name] = false;
			StartCoroutine( asset_.ReadSpriteAsync( name, (_name, _ret) => {
				readList[ _name] = true;
			}));
		}
		bool ret = false;
		while ( ret == false)
		{
			yield return 0;
			ret = true;
			for( int i=0;i<EvolutionSpriteList.Length;i++)
			{
				if( readList[ EvolutionSpriteList[ i]] == false)
				{
					ret = false;
					break;
				}
			}
		}
		
		yield return 0;
		if (backSpriteRenderer_)
		{
			backSpriteRenderer_.sprite = asset_.GetSprite( EvolutionSpriteList[ 0]);
		}
		if (light1SpriteRenderer_)
		{
			light1SpriteRenderer_.sprite = asset_.GetSprite( EvolutionSpriteList[ 2]);
		}
		if (light2SpriteRenderer_)
		{
			light2SpriteRenderer_.sprite = asset_.GetSprite( EvolutionSpriteList[ 2]);
		}
		
		yield return 0;
		Sprite effectSprite = asset_.GetSprite( EvolutionSpriteList[ 1]);
		// The particles live under ItemParent on the Front layer, placed at the origin of
		// mainParent_, so hiding mainParent_ hides them too. mainParent_ must be assigned here.
		itemParentObject_ = new GameObject();
		itemParentObject_.name = "ItemParent";
		itemParentObject_.layer = LayerMask.NameToLayer( "Front");
		itemParentObject_.transform.parent = this.mainParent_.transform;
		itemParentObject_.transform.localPosition = Vector3.zero;
		// Creating one item per frame spreads the 40 GameObject creations over 40 frames.
		for(int i=0;i<ItemMax;i++)
		{
			yield return 0;
			GameObject obj =  new GameObject();
			obj.name = "EffectItem";
			obj.layer = LayerMask.NameToLayer( "Front");
			obj.transform.parent = itemParentObject_.transform;
			obj.transform.localPosition = Vector3.zero;
			SpriteRenderer renderer = obj.AddComponent<SpriteRenderer>();
			renderer.material = spriteMaterial_;
			EffectItem item = new EffectItem( renderer, effectSprite);
			
			effectItemList_.Add( item);
		}
		yield return 0;
		state_ = State.Idle;
	}

	public void AnimationStop()
	{
		StartCoroutine( RequestAnimationStop());
	}
	
	/// <summary>
	/// One frame after AnimationStop, Update stops advancing items. Items in flight stay in
	/// useItemList_ until the next RestList.
	/// </summary>
	private IEnumerator RequestAnimationStop() 
	{
		yield return 0;
		state_ = State.Idle;
		SetVisible( false);
	}
	
	public void AnimationStart()
	{
		StartCoroutine( RequestAnimationStart());
	}

	/// <summary>
	/// Each step runs on its own frame: reset the pool and seed the burst counter, then request the
	/// show, which waits one more frame, then enter Anim.
	/// </summary>
	private IEnumerator RequestAnimationStart()
	{
		yield return 0;
		RestList();
		this.popRateCounter_ = 1f;
		yield return 0;
		SetVisible( true);
		yield return 0;
		state_ = State.Anim;
	}
	
	/// <summary>
	/// Every show or hide is applied one frame later. The camera, light and mainParent_ switch
	/// together, and any that are unassigned are skipped.
	/// </summary>
	public void SetVisible( bool _visible)
	{
		StartCoroutine( RequestSetVisible(_visible));
	}

	private IEnumerator RequestSetVisible( bool _visible)
	{
		yield return 0;
		if( myCamera_ != null){
			myCamera_.gameObject.SetActive( _visible);
		}
		if( myLight_ != null){
			myLight_.gameObject.SetActive( _visible);
		}
		if( mainParent_ != null){
			GameObject obj = mainParent_.gameObject;
			obj.SetActive( _visible);
		}
	}
}
