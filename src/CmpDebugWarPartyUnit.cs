using UnityEngine;

/// <summary>
/// デバッグ:パーティユニットコンポーネント.
/// </summary>
public class CmpDebugWarPartyUnit : MonoBehaviour
{
	/// <summary>
	/// ユニットID.
	/// </summary>
	public int id_;

	/// <summary>
	/// 個数.
	/// </summary>
	public int count_;

	void Start()
	{
	}
	
	void Update()
	{
	}

	/// <summary>
	/// ユニットの設定.
	/// </summary>
	/// <param name="_data">ユニットデータ.</param>
	public void SetUnitData(MasterUnitData _data, int _count)
	{
		// The id and count are kept in fields as well as in the labels, so callers read the values
		// from the fields. The "name" and "num" children must exist.
		id_ = _data.id_;
		gameObject.transform.FindChild("name").GetComponent<UILabel>().text = _data.name_;

		count_ = _count;
		gameObject.transform.FindChild("num").GetComponent<UILabel>().text = "" + count_;
	}

	/// <summary>
	/// アップボタンをタップした
	/// </summary>
	public void OnTapBtnUp()
	{
		count_++;
		gameObject.transform.FindChild("num").GetComponent<UILabel>().text = "" + count_;
	}

	/// <summary>
	/// ダウンボタンをタップした.
	/// </summary>
	public void OnTapBtnDown()
	{
		// Down stops at 0. Up has no upper limit.
		if(count_ > 0){
			count_--;
			gameObject.transform.FindChild("num").GetComponent<UILabel>().text = "" + count_;
		}
	}
}
