/*
 * Shows previous, current and next page numbers around a zero-based page index.
 */
using UnityEngine;

public class CmpPresentBoxPageNumber : MonoBehaviour
{
	private int maxPageNumber_ = 99;

	void Start()
	{

	}

	void Update()
	{

	}

	public int maxPageNumber
    {
		set
        {
			maxPageNumber_ = value;
        }
    }

	/// <summary>
	/// The index is made one-based and neighbours are blank at the ends. Example with
	/// maxPageNumber_ 3: index 0 shows "", "1", "2" and index 2 shows "2", "3", "". Unset, the
	/// limit is 99.
	/// </summary>
	public void SetNumber(int _nowPage)
    {
		_nowPage++;
		transform.FindChild("BackPage").GetComponent<UILabel>().text = (_nowPage == 1) ? string.Empty : (_nowPage - 1).ToString();
		transform.FindChild("NowPage").GetComponent<UILabel>().text = _nowPage.ToString();
		transform.FindChild("NextPage").GetComponent<UILabel>().text = (_nowPage == maxPageNumber_)? string.Empty : (_nowPage + 1).ToString();
    }
}
