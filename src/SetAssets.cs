using System;
using UnityEngine;

/// <summary>
/// Serializable so both fields can be set in the Unity Inspector.
/// </summary>
[Serializable]
public class SetAssets
{
	/// <summary>
	/// 画像の設定を行うオブジェクト.
	/// </summary>
	public SpriteRenderer SettingObj;
	
	/// <summary>
	/// 適用する画像名.
	/// </summary>
	public GachaEffectAsset.SpriteName SetSprite;
}
