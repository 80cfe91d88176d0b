using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ===================================================================================
/// <summary>
/// アセットバンドルのバージョンリスト
/// リスト（1行1バンドル「バンドル名,バージョン」）を読み、各バンドルが最新かを確認する
/// </summary>
public class AssetBundleVersions
{
	/// <summary>
	/// リソース版数が同じでも、この日数が経ったら確認し直す
	/// </summary>
	public static readonly int UPDATE_INTERVAL_DAY = 7;

	/// <summary>
	/// 全バンドルの確認が終わったか
	/// </summary>
	public bool checkComplete_ = false;

	/// <summary>
	/// バンドル名 → バージョン
	/// </summary>
	private Dictionary<string, int> versionList_ = new Dictionary<string, int>();

	#region 読み込み
	/// <summary>
	/// バージョンリストの読み込み
	/// </summary>
	/// <param name="_text"> ダウンロードしたリスト（nullなら空） </param>
	public void Load(string _text)
	{
		versionList_.Clear();
		checkComplete_ = false;

		if(string.IsNullOrEmpty(_text))
		{
			return;
		}

		// Splitting on both CR and LF and dropping empty entries handles CRLF, LF and blank lines
		// alike.
		string[] lines = _text.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		foreach(string line in lines)
		{
			// Only the first two comma fields are used; any further fields are ignored.
			string[] values = line.Split(',');
			string bundleName = values[0].Trim();
			if(string.IsNullOrEmpty(bundleName))
			{
				continue;
			}

			// A missing or unparsable version is stored as 0.
			int version = 0;
			if(1 < values.Length)
			{
				int.TryParse(values[1].Trim(), out version);
			}
			// If a bundle name appears twice, the later line wins.
			versionList_[bundleName] = version;
		}
	}
	#endregion

	#region 確認
	/// <summary>
	/// 各バンドルの確認
	/// バンドルは配信されていないので、ダウンロードするものは無い
	/// </summary>
	/// <param name="_progress"> 進捗（確認済み数, 総数） </param>
	/// <param name="_owner"> コルーチンを回すコンポーネント </param>
	public IEnumerator AssetBundleCheck(Action<int, int> _progress, MonoBehaviour _owner)
	{
		checkComplete_ = false;

		int max = versionList_.Count;
		int count = 0;
		foreach(KeyValuePair<string, int> pair in versionList_)
		{
			// 配信物が無いので、どのバンドルも最新（更新なし）
			++count;
			if(_progress != null)
			{
				_progress(count, max);
			}
		}
		// An empty list reports 1 of 1, so progress reaches completion instead of 0 of 0.
		if(max == 0 && _progress != null)
		{
			_progress(1, 1);
		}
		yield return 0;

		// Set only after one yield. It was reset at the start, so anyone polling sees false while
		// the check runs.
		checkComplete_ = true;
	}
	#endregion

	/// <summary>
	/// 破棄
	/// </summary>
	public void Clear()
	{
		// Empties the list only; checkComplete_ keeps its value.
		versionList_.Clear();
	}
}
