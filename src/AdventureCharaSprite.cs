using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アドベンチャーのキャラクター画像 (立ち絵と表情)
/// </summary>
public class AdventureCharaSprite
{
	/// <summary>
	/// 立ち絵.
	/// </summary>
	public Sprite caraSprite_;

	/// <summary>
	/// 表情 (番号ごと).
	/// </summary>
	public Dictionary<int, Sprite> faceSprite_ = new Dictionary<int, Sprite>();

	/// <summary>
	/// 表情の取得 (なければnull).
	/// </summary>
	/// <param name="_index">表情の番号</param>
	public Sprite GetFace(int _index)
	{
		Sprite face = null;
		// faceSprite_ is public and may be set to null; a missing index also yields null.
		if (faceSprite_ != null) {
			faceSprite_.TryGetValue(_index, out face);
		}
		return face;
	}
}
