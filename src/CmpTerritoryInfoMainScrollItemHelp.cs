using UnityEngine;

//	領地戦TOPのヘルプのスクロールビューの項目コンポーネント
public class CmpTerritoryInfoMainScrollItemHelp : MonoBehaviour
{
	#region 変数
	public UILabel	helpLabel_				= null;	// 説明ラベル
	#endregion

	// Use this for initialization
	void Awake()
	{
	}
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	void OnDestroy()
	{
	}

	#region Setter and Getter
	/// <summary>
	/// 説明文をセットする
	/// </summary>
	/// <param name="text">説明文</param>
	public void	SetHelpLabel_(string text)
	{
		// The label is optional; when no label is assigned, the text is dropped without error.
		if (helpLabel_ != null) {
			helpLabel_.text = text;
		}
	}
	#endregion
}
