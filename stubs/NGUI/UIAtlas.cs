// Stand-in for part of the NGUI plug-in: UIAtlas, a texture holding named sprites (art is blank: the list
// of sprite names is what the atlas prefab was given).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	/// <summary>The sprites the atlas holds.</summary>
	public List<UISpriteData> spriteList
	{
		get { return mSprites; }
		set { mSprites = value ?? new List<UISpriteData>(); }
	}

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}

	/// <summary>The named sprite, or null when the atlas does not hold it.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		foreach (UISpriteData sd in mSprites)
		{
			if (sd != null && sd.name == name)
			{
				return sd;
			}
		}
		return null;
	}
}
