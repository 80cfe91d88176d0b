/*
 * Caches Unity assets loaded through Resources, grouped into categories keyed by RCATEGORY, so
 * each path is loaded once per category and reused on later calls. Every overload without a
 * category forwards to CommonCategory, and every method resolves its category through GetCategory,
 * which remembers the last category used and creates one on first request. The synchronous Load
 * methods fill the per-type dictionaries of ResourceCategory. The callback variants load
 * asynchronously in a coroutine and store the result through the Add methods, while the Get
 * methods only read the cache. ResourceDestroy drops one category, and OnDestroy releases all of
 * them and asks Unity to unload unused assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>シーン毎の管理用リスト</summary>
public class ResourceLoader : Singleton<ResourceLoader>
{
	/// <summary>
	/// Maps each category name to its cache; OnDestroy sets it to null.
	/// </summary>
	private Dictionary<RCATEGORY,ResourceCategory> resourceList_;
	/// <summary>
	/// One-entry shortcut for GetCategory. It must be cleared whenever its category leaves
	/// resourceList_, as ResourceDestroy and OnDestroy do, or a removed category would keep being
	/// returned.
	/// </summary>
	private ResourceCategory lastUseCategory_;
	public ResourceLoader()
	{
		this.resourceList_ 	= new Dictionary<RCATEGORY, ResourceCategory>();
		this.lastUseCategory_ = null;
	}

	//-----------------------------------------
	/// <summary>全シーン共通カテゴリ</summary>
	public static readonly RCATEGORY CommonCategory = (RCATEGORY)0;

	//-----------------------------------------
	void Start(){}

	void Update(){}

	/**
	 * Category検索用
	 */
	public ResourceCategory GetCategory( RCATEGORY _categoryName )
	{
		// Fast path: repeated calls with the same category skip the dictionary lookup.
		if( lastUseCategory_ != null && _categoryName.Equals(this.lastUseCategory_.name_) )
		{
			return this.lastUseCategory_;
		}

		if( this.resourceList_.ContainsKey(_categoryName) )
		{
			this.lastUseCategory_ = this.resourceList_[_categoryName];
		}
		else
		{
			// An unknown name creates and registers an empty category, so GetCategory never
			// returns null and later lookups by that name find the same object.
			this.lastUseCategory_ = new ResourceCategory();
			this.lastUseCategory_.name_ = _categoryName;
			this.resourceList_.Add( _categoryName, lastUseCategory_ );
		}

		return this.lastUseCategory_;
	}

	#region 直接ロード
	//PrefabのPath取得
	public GameObject LoadPrefab( string _path )
	{
		// Forwards to the common category, the one these overloads share.
		return this.LoadPrefab( ResourceLoader.CommonCategory, _path );
	}
	//PrefabのPath取得 + Category指定
	public GameObject LoadPrefab( RCATEGORY _categoryName, string _path )
	{
		// The same path under two categories gives two separate cache entries, and each is freed
		// with its own category.
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		GameObject 	prefab = null;

		if( tmpResourceCategory != null )
		{
			// A path already in this category's cache is returned without touching Resources, even
			// if the cached value is null.
			if( tmpResourceCategory.prefab_.ContainsKey(_path) == true )
			{
				prefab = tmpResourceCategory.prefab_[_path];
			}
			else
			{
				// Resources.Load returns null when nothing of the type is found at the path. That
				// null is still stored, so later calls for the same path get null from the cache
				// without loading again.
				prefab = Resources.Load( _path, typeof( GameObject ) ) as GameObject;
				tmpResourceCategory.prefab_.Add( _path, prefab );
			}
		}

		return prefab;
	}

	//spriteのPath取得
	public Sprite LoadSprite( string _path )
	{
		return this.LoadSprite( ResourceLoader.CommonCategory, _path );
	}
	//spriteのPath取得 + Category指定
	public Sprite LoadSprite( RCATEGORY _categoryName, string _path )
	{
		// Same cache-then-load pattern as LoadPrefab, keyed by path in sprite_. sprite_ is
		// separate from spriteArray_, so a path loaded both as one sprite and as an array is
		// stored twice.
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		Sprite 	sprite = null;

		if( tmpResourceCategory != null )
		{
			if( tmpResourceCategory.sprite_.ContainsKey(_path) == true )
			{
				sprite = tmpResourceCategory.sprite_[_path];
			}
			else
			{
				sprite = Resources.Load( _path, typeof( Sprite ) ) as Sprite;
				tmpResourceCategory.sprite_.Add( _path, sprite );
			}
		}

		return sprite;
	}
	public Sprite[] LoadSpriteAll( string _path )
	{
		return this.LoadSpriteAll( ResourceLoader.CommonCategory, _path );
	}
	//テクスチャのPath取得 + Category指定
	public Sprite[] LoadSpriteAll( RCATEGORY _categoryName, string _path )
	{
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		Sprite[] 	spriteArray = null;

		if( tmpResourceCategory != null )
		{
			if( tmpResourceCategory.spriteArray_.ContainsKey(_path) == true )
			{
				spriteArray = tmpResourceCategory.spriteArray_[_path];
			}
			else
			{
				// LoadAll returns every Sprite at the path, for example all slices of one sliced
				// texture, or an empty array when none exist. The array object itself is what gets
				// cached and returned.
				spriteArray = Resources.LoadAll<Sprite>( _path);
				tmpResourceCategory.spriteArray_.Add( _path, spriteArray );
			}
		}
		
		return spriteArray;
	}


	//マテリアルのPath取得
	public Material LoadMaterial( string _path )
	{
		return this.LoadMaterial( ResourceLoader.CommonCategory, _path );
	}
	//マテリアルのPath取得 + Category指定
	public Material LoadMaterial( RCATEGORY _categoryName, string _path )
	{
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		Material 	material = null;
		
		if( tmpResourceCategory != null )
		{
			if( tmpResourceCategory.material_.ContainsKey(_path) == true )
			{
				material = tmpResourceCategory.material_[_path];
			}
			else
			{
				material = (Material)Resources.Load( _path, typeof(Material) ) as Material;
				tmpResourceCategory.material_.Add( _path, material );
			}
		}
		
		return material;
	}


	public AudioClip LoadAudioClip( string _path )
	{
		return this.LoadAudioClip( ResourceLoader.CommonCategory, _path );
	}
	public AudioClip LoadAudioClip( RCATEGORY _categoryName, string _path )
	{
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		AudioClip 	audiClip = null;
		
		if( tmpResourceCategory != null )
		{
			if( tmpResourceCategory.audioClip_.ContainsKey(_path) == true )
			{
				audiClip = tmpResourceCategory.audioClip_[_path];
			}
			else
			{
				audiClip = Resources.Load( _path, typeof( AudioClip ) ) as AudioClip;
				tmpResourceCategory.audioClip_.Add( _path, audiClip );
			}
		}
		
		return audiClip;
	}

	/**
	 * その他のオブジェクトのロード
	 */
	public Object LoadOther( string _path )
	{
		return LoadOther( ResourceLoader.CommonCategory, _path );
	}
	public Object LoadOther( RCATEGORY _categoryName, string _path )
	{
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		Object 	obj = null;
		
		if( tmpResourceCategory != null )
		{
			if( tmpResourceCategory.otherObject_.ContainsKey(_path) == true )
			{
				obj = tmpResourceCategory.otherObject_[_path];
			}
			else
			{
				// Untyped load. Entries cached here are the only ones AllDestroy passes to
				// Resources.UnloadAsset.
				obj = Resources.Load( _path );
				tmpResourceCategory.otherObject_.Add( _path, obj );
			}
		}
		
		return obj;
	}

	#endregion

	#region ロード後にCallback
	//Prefabのロード＆登録
	public void LoadPrefab( string _path, System.Action<GameObject> _callback)
	{
		this.LoadPrefab( ResourceLoader.CommonCategory, _path, _callback );
	}
	public void LoadPrefab( RCATEGORY _categoryName, string _path, System.Action<GameObject> _callback )
	{
		// StartCoroutine runs on this component, so it must be active, and the callback arrives on
		// a later frame.
		StartCoroutine(_LoadPrefab( _categoryName, _path, _callback ));
	}

	IEnumerator _LoadPrefab( RCATEGORY _categoryName, string _path, System.Action<GameObject> _callback )
	{
		// A cache hit skips loading. A miss, or a path cached as null, starts an asynchronous
		// load.
		GameObject prefabObj = GetPrefab ( _categoryName, _path);
		
		if( prefabObj == null )
		{
			ResourceRequest resReq = Resources.LoadAsync<GameObject>( _path );
			
			// Polls once per frame until the request finishes.
			while( resReq.isDone == false )
			{
				yield return 0;
			}
			yield return 0;
			prefabObj = resReq.asset as GameObject;

			// AddPrefab overwrites any entry for the path, so a cached null is replaced by the new
			// result, which may itself be null.
			this.AddPrefab( _categoryName, _path, prefabObj );
		}
		
		// Even on a cache hit the callback waits one frame, so callers always receive it
		// asynchronously.
		yield return 0;
		
		// With a null callback the asset is still loaded and cached.
		if(_callback != null)
		{
			_callback( prefabObj );
		}
		
		yield break;
	}
	//画像のロード＆登録
	public void LoadSprite( string _path, System.Action<Sprite> _callback)
	{
		this.LoadSprite( ResourceLoader.CommonCategory, _path, _callback );
	}
	public void LoadSprite( RCATEGORY _categoryName, string _path, System.Action<Sprite> _callback )
	{
		StartCoroutine(_LoadSprite( _categoryName, _path, _callback ));
	}
	
	IEnumerator _LoadSprite( RCATEGORY _categoryName, string _path, System.Action<Sprite> _callback )
	{
		// Mirrors _LoadPrefab for Sprite: cache lookup, asynchronous load on a miss, store through
		// AddSprite, then the callback a frame later.
		Sprite sprite = GetSprite ( _categoryName, _path);
		
		if( sprite == null )
		{
			ResourceRequest resReq = Resources.LoadAsync<Sprite>( _path );
			
			while( resReq.isDone == false )
			{
				yield return 0;
			}
			yield return 0;
			sprite = resReq.asset as Sprite;
			
			//ここで登録(シーンが終わったら必要ないかもしれない)
			this.AddSprite( _categoryName, _path, sprite );
		}
		
		yield return 0;
		
		if(_callback != null)
		{
			_callback( sprite );
		}
		
		yield break;
	}




	#endregion

	#region Add系
	/*
	 * Resource登録用
	 */
	public void AddPrefab( string _path, GameObject _prefab )
	{
		this.AddPrefab( ResourceLoader.CommonCategory, _path, _prefab );
	}
	public void AddPrefab( RCATEGORY _categoryName, string _path, GameObject _prefab )
	{
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		
		if( tmpResourceCategory != null )
		{
			// Insert or replace: an existing path has its value overwritten instead of throwing,
			// as Dictionary.Add would on a duplicate key.
			if( tmpResourceCategory.prefab_.ContainsKey(_path) == true )
			{
				tmpResourceCategory.prefab_[_path] = _prefab;
			}
			else
			{
				tmpResourceCategory.prefab_.Add( _path, _prefab );
			}
		}
	}
	
	public void AddSprite( string _path, Sprite _sprite )
	{
		this.AddSprite ( ResourceLoader.CommonCategory, _path, _sprite );
	}
	public void AddSprite( RCATEGORY _categoryName, string _path, Sprite _sprite)
	{
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		
		if( tmpResourceCategory != null )
		{
			if( tmpResourceCategory.sprite_.ContainsKey(_path) == true )
			{
				tmpResourceCategory.sprite_[_path] = _sprite;
			}
			else
			{
				tmpResourceCategory.sprite_.Add( _path, _sprite );
			}
		}
	}

	public void AddSpriteArray( string _path, Sprite[] _spriteArray )
	{
		this.AddSpriteArray ( ResourceLoader.CommonCategory, _path, _spriteArray );
	}
	public void AddSpriteArray( RCATEGORY _categoryName, string _path, Sprite[] _spriteArray )
	{
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		
		if( tmpResourceCategory != null )
		{
			if( tmpResourceCategory.spriteArray_.ContainsKey(_path) == true )
			{
				tmpResourceCategory.spriteArray_[_path] = _spriteArray;
			}
			else
			{
				tmpResourceCategory.spriteArray_.Add( _path, _spriteArray );
			}
		}
	}

	public void AddAudioClip( string _path, AudioClip _audioClip )
	{
		this.AddAudioClip( ResourceLoader.CommonCategory, _path, _audioClip );
	}

	public void AddAudioClip( RCATEGORY _categoryName, string _path, AudioClip _audioClip )
	{
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		
		if( tmpResourceCategory != null )
		{
			if( tmpResourceCategory.audioClip_.ContainsKey(_path) == true )
			{
				tmpResourceCategory.audioClip_[_path] = _audioClip;
			}
			else
			{
				tmpResourceCategory.audioClip_.Add( _path, _audioClip );
			}
		}
	}
	#endregion

	#region その場から一時的に持ってくる
	public GameObject GetPrefab( string _path )
	{
		return this.GetPrefab( ResourceLoader.CommonCategory, _path );
	}
	/// <summary>
	/// Reads only the cache and never loads. It returns null both for an absent path and for a path
	/// cached as null. An unknown category is still created by GetCategory.
	/// </summary>
	public GameObject GetPrefab( RCATEGORY _categoryName, string _path )
	{
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		
		if( tmpResourceCategory != null )
		{
			if( tmpResourceCategory.prefab_.ContainsKey(_path) == true )
			{
				return tmpResourceCategory.prefab_[_path];
			}
		}
		
		return null;
	}

	public Sprite GetSprite( string _path )
	{
		return this.GetSprite( ResourceLoader.CommonCategory, _path );
	}
	public Sprite GetSprite( RCATEGORY _categoryName, string _path )
	{
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		
		if( tmpResourceCategory != null )
		{
			if( tmpResourceCategory.sprite_.ContainsKey(_path) == true )
			{
				return tmpResourceCategory.sprite_[_path];
			}
		}
		
		return null;
	}

	public Sprite[] GetSpriteArray( string _path )
	{
		return this.GetSpriteArray( ResourceLoader.CommonCategory, _path );
	}
	public Sprite[] GetSpriteArray( RCATEGORY _categoryName, string _path )
	{
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		
		if( tmpResourceCategory != null )
		{
			if( tmpResourceCategory.spriteArray_.ContainsKey(_path) == true )
			{
				return tmpResourceCategory.spriteArray_[_path];
			}
		}
		
		return null;
	}

	public AudioClip GetAudioClip( string _path )
	{
		return this.GetAudioClip( ResourceLoader.CommonCategory, _path );
	}
	public AudioClip GetAudioClip( RCATEGORY _categoryName, string _path )
	{
		ResourceCategory tmpResourceCategory = GetCategory (_categoryName);
		
		if( tmpResourceCategory != null )
		{
			if( tmpResourceCategory.audioClip_.ContainsKey(_path) == true )
			{
				return tmpResourceCategory.audioClip_[_path];
			}
		}
		
		return null;
	}
	#endregion
	
	/**
	 * Category単位で開放する
	 */
	public void ResourceDestroy( RCATEGORY _categoryName )
	{
		// GetCategory creates a missing category first, so destroying a name never used adds and
		// then removes an empty category.
		ResourceCategory tmpResourceCategory 	= this.GetCategory(_categoryName);

		if( tmpResourceCategory != null )
		{
			// After AllDestroy the category's dictionaries are null, so it has to leave both
			// resourceList_ and the lastUseCategory_ shortcut, as the next lines do.
			tmpResourceCategory.AllDestroy();

			//Dictionaryから削除
			if( this.resourceList_ != null )
			{
				this.resourceList_.Remove(_categoryName);
			}
			this.lastUseCategory_	= null;
		}
	}

	//-----------------------------------------
	public override void OnDestroy()
	{

		// The base call marks the singleton as quitting, so instance returns null from here on.
		base.OnDestroy();

		if( this.resourceList_ != null )
		{
			foreach( KeyValuePair<RCATEGORY, ResourceCategory> tmpResourceCategory in this.resourceList_ )
			{
				ResourceCategory categoryList = tmpResourceCategory.Value;

				if( categoryList == null ) continue;

				categoryList.AllDestroy();
			}

			this.resourceList_.Clear();
			this.resourceList_ = null;

		}
		this.lastUseCategory_	= null;

		// Lets Unity free assets that are no longer referenced, now that the caches have dropped
		// their references.
		Resources.UnloadUnusedAssets();
	}
}

//Sceneなどでカテゴライズするリスト
public class ResourceCategory
{
	//カテゴリ名称
	public RCATEGORY name_;
	
	//リソースリスト
	public Dictionary<string, GameObject> prefab_;
	public Dictionary<string, Sprite> sprite_;
	public Dictionary<string, Sprite[]> spriteArray_;
	public Dictionary<string, Texture2D > texture2d_;
	public Dictionary<string, Material > material_;
	public Dictionary<string, AudioClip> audioClip_;
	public Dictionary<string, Object> otherObject_;

	/// <summary>
	/// Every dictionary starts empty and stays non-null until AllDestroy.
	/// </summary>
	public ResourceCategory()
	{
		this.prefab_		= new Dictionary<string, GameObject >();
		this.sprite_		= new Dictionary<string, Sprite >();
		this.spriteArray_	= new Dictionary<string, Sprite[] >();
		this.texture2d_		= new Dictionary<string, Texture2D >();
		this.material_		= new Dictionary<string, Material >();
		this.audioClip_		= new Dictionary<string, AudioClip>();
		this.otherObject_	= new Dictionary<string, Object>();
	}

	//登録解除
	public void AllDestroy ()
	{
		//Prefab
		if( this.prefab_ != null )
		{
			foreach( KeyValuePair<string, GameObject > _pair in this.prefab_ )
			{
				GameObject tmpObj = _pair.Value;
				if( tmpObj == null ) continue;
			}
			this.prefab_.Clear();
			// Each dictionary is cleared and then set to null, so a destroyed category cannot be
			// filled again; ResourceLoader discards it right afterwards.
			this.prefab_ = null;
		}

		//Sprite
		if( this.sprite_ != null )
		{
			foreach( KeyValuePair<string, Sprite > _pair in this.sprite_ )
			{
				Sprite tmpSprite = _pair.Value;
				if( tmpSprite == null ) continue;
			}
			this.sprite_.Clear();
			this.sprite_ = null;
		}
		
		//SpriteArray
		if( this.spriteArray_ != null )
		{
			foreach( KeyValuePair<string, Sprite[]> _pair in this.spriteArray_ )
			{
				Sprite[] spriteArray = _pair.Value;
				if( spriteArray == null ) continue;

				for(int i = 0; i < spriteArray.Length; i++)
				{
					// Nulls every element in place. Any caller still holding this array from
					// LoadSpriteAll or GetSpriteArray sees it emptied, because it is the same
					// array object.
					spriteArray[i] = null;
				}
			}
			this.spriteArray_.Clear();
			this.spriteArray_ = null;
		}

		//Texture2d
		if( this.texture2d_ != null )
		{
			foreach( KeyValuePair<string, Texture2D > _pair in this.texture2d_ )
			{
				Texture2D tmpTexture = _pair.Value;
				if( tmpTexture == null ) continue;
			}
			this.texture2d_.Clear();
			this.texture2d_ = null;
		}


		//material
		if( this.material_ != null )
		{
			foreach( KeyValuePair<string, Material > _pair in this.material_ )
			{
				Material tmpMaterial = _pair.Value;
				if( tmpMaterial == null ) continue;
			}
			this.material_.Clear();
			this.material_ = null;
		}

		//audioClip
		if( this.audioClip_ != null )
		{
			foreach( KeyValuePair<string, AudioClip> _pair in this.audioClip_ )
			{
				AudioClip ac = _pair.Value;
				if( ac == null )continue;
			}
			this.audioClip_.Clear();
			this.audioClip_ = null;
		}
	
		if( this.otherObject_ != null )
		{
			foreach( KeyValuePair<string, Object> _pair in this.otherObject_ )
			{
				Object o = _pair.Value;
				if( o == null )continue;
				
				// Only entries of otherObject_ are explicitly unloaded here.
				Resources.UnloadAsset( o );
			}
			this.otherObject_.Clear();
			this.otherObject_ = null;
		}

	}
}
