/*
 * Supplies species icons, named by species and attribute, for two uses. For War, the bundle is the
 * war_species sprite bundle: ReadAll copies the whole multiple-sprite sheet "species" into
 * spriteList_, calls back and closes the bundle. For UnitInfo, the bundle is war_species2 and
 * ReadAll only calls back, leaving the bundle open so ReadIconAsync can fetch single icons on
 * demand and cache them. GetIconSprite builds the same icon name and returns the cached sprite or
 * null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarSpeciesAsset
{
	public enum UseType
	{
		War,
		UnitInfo,
	}

	public delegate void Callback( WarSpeciesAsset _data );
	
	public static readonly string SpeciesImageNameWar = "species";
	public static readonly string SpeciesImageNameInfo = "war_species2";

	private static string GetBundleName(UseType _useType, string _imageName)
	{
		if(_useType == UseType.War)
		{
			return SpriteAsset.BUNDLE.war_species.ToString();
		}
		
		// For UnitInfo, the bundle has the same name as the image, war_species2.
		return SpeciesImageNameInfo;
	}

	public static void Load( UseType _useType, Callback _callback )
	{
		string imgName = SpeciesImageNameWar;
		if(_useType == UseType.UnitInfo)
		{
			imgName = SpeciesImageNameInfo;
		}

		Load(_useType, imgName, _callback);
	}

	private static void Load( UseType _useType, string _imgName, Callback _callback )
	{
		Singleton< AssetManager >.instance.StartCoroutine( _Load(_useType, _imgName, _callback) );
	}
	
	private static IEnumerator _Load( UseType _useType, string _imgName, Callback _callback )
	{
		string bundleName = GetBundleName(_useType, _imgName);
		
		yield return Singleton< AssetManager >.instance.StartCoroutine( Singleton< AssetManager >.instance.LoadCoroutine( bundleName, null ) );
		
		_callback( new WarSpeciesAsset( _useType, _imgName ) );
	}

	public UseType Type
	{
		get
		{
			return type_;
		}
	}
	
	public string BundleName
	{
		get
		{
			return bundleName_;
		}
	}
	
	public string ImgName
	{
		get
		{
			return imgName_;
		}
	}

	public WarSpeciesAsset( UseType _useType, string _imgName )
	{
		type_ = _useType;
		imgName_ = _imgName;
		bundleName_ = GetBundleName(_useType, _imgName);

		spriteList_ = new Dictionary<string, Sprite>();
	}

	public void CloseBundle()
	{
		Singleton< AssetManager >.instance.UnloadAssetBundle(bundleName_);
	}

	public void ReadAll(Action<WarSpeciesAsset> _callback = null)
	{
		if(type_ == UseType.UnitInfo)
		{
			if(_callback != null){
				_callback(this);
			}
			return;
		}

		// If nothing comes back, the empty dictionary made in the constructor is kept.
		Dictionary<string, Sprite> res = Singleton< AssetManager >.instance.GetMultipleSpriteFromBundle( bundleName_, imgName_ );

		if(res != null)
		{
			spriteList_ = res;
		}

		if(_callback != null){
			_callback(this);
		}

		// Closed after the callback; sprites already copied stay in spriteList_.
		CloseBundle();
	}

	/// <summary>
	/// Waits a frame, then loads one icon asynchronously and stores it under its name even when the
	/// result is null. It leaves the bundle open, so the caller has to close it.
	/// </summary>
	public IEnumerator ReadIconAsync(AllInOneUnitData _unitData, Action<Sprite> _action = null)
	{
		yield return null;

		if(_unitData == null){
			if(_action != null){
				_action(null);
			}
			yield break;
		}

		// Concatenates the integer value of each attribute in order: values 1 and 3 give "13", and
		// an empty or null list gives "0". For a HUMAN unit that makes "species1_13".
		string attribute = string.Empty;

		if(_unitData.color_ != null)
		{
			foreach(UnitParam.ATTRIBUTE att in _unitData.color_){
				attribute += (int)att;
			}
		}
			
		if(attribute.Length == 0){
			attribute = "0";
		}

		// Species other than the three listed keep species1.
		string species = "species1";
		switch(_unitData.master_.subSpecies_.type_)
		{
		case UnitParam.SPECIES.HUMAN:		{ species = "species1"; } break;
		case UnitParam.SPECIES.DEMIHUMAN:	{ species = "species2"; } break;
		case UnitParam.SPECIES.BEAST:		{ species = "species3"; } break;
		}

		string imgName = string.Format("{0}_{1}", species, attribute);

		Sprite iconSprite = null;
		AssetBundleRequest request = Singleton< AssetManager >.instance.GetAssetFromBundleAsync< Sprite >( bundleName_, imgName );
		if(request != null){
			while(!request.isDone){
				yield return null;
			}
			iconSprite = request.asset as Sprite;
		}

		if(spriteList_ == null){
			spriteList_ = new Dictionary<string, Sprite>();
		}
		spriteList_[imgName] = iconSprite;

		if( spriteList_[imgName] == null )
		{
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + imgName );
		}

		if(_action != null){
			_action(spriteList_[imgName]);
		}
	}


	/// <summary>
	/// Builds the same name as ReadIconAsync but only looks it up in spriteList_. It returns null
	/// when any link from the unit data to its subspecies is null, or when that icon was never
	/// read.
	/// </summary>
	public Sprite GetIconSprite(AllInOneUnitData _unitData)
	{
		Sprite res = null;

		if(_unitData != null)
		{
			if(_unitData.master_ != null)
			{
				if(_unitData.color_ != null)
				{
					if(_unitData.master_.subSpecies_ != null)
					{
						string attribute = string.Empty;

						if(_unitData.color_ != null)
						{
							foreach(UnitParam.ATTRIBUTE att in _unitData.color_){
								attribute += (int)att;
							}
						}

						if(attribute.Length == 0){
							attribute = "0";
						}

						string species = "species1";
						switch(_unitData.master_.subSpecies_.type_)
						{
						case UnitParam.SPECIES.HUMAN:		{ species = "species1"; } break;
						case UnitParam.SPECIES.DEMIHUMAN:	{ species = "species2"; } break;
						case UnitParam.SPECIES.BEAST:		{ species = "species3"; } break;
						}

						string imgName = string.Format("{0}_{1}", species, attribute);
						res = GetIcon(imgName);
					}
				}
			}
		}

		return res;
	}

	private Sprite GetIcon(string _iconName)
	{
		Sprite res = null;

		if(spriteList_ != null)
		{
			if(spriteList_.ContainsKey(_iconName))
			{
				res = spriteList_[_iconName];
			}
		}
		
		return res;
	}

	private UseType type_;
	private string bundleName_;
	private string imgName_;

	private Dictionary< string, Sprite > spriteList_;
}
