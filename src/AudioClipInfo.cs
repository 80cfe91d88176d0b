using UnityEngine;

/// <summary>
/// 読み込んだサウンドの情報
/// </summary>
public class AudioClipInfo
{
	/// <summary>
	/// リソースのパス
	/// </summary>
	public string resourceName;

	/// <summary>
	/// ラベル (再生時に指定する名前)
	/// </summary>
	public string name;

	/// <summary>
	/// サウンドデータ
	/// </summary>
	public AudioClip clip;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="_resourceName">リソースのパス</param>
	/// <param name="_name">ラベル</param>
	public AudioClipInfo(string _resourceName, string _name)
	{
		this.resourceName = _resourceName;
		this.name = _name;
		// The constructor does not load resourceName; clip stays null until assigned.
		this.clip = null;
	}
}
