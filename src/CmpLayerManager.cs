using UnityEngine;

/**
 * @class CmpLayerManager
 */
public class CmpLayerManager : MonoBehaviour
{
    /// <summary>
    /// As a public field, this is set per object in the Inspector.
    /// </summary>
    public RCATEGORY category_;
    
	/**
	 * @brief スタート関数
	 */
	void Awake()
	{
		// スプライトレンダラー取得
		SpriteRenderer spr = GetComponent<SpriteRenderer>();

		if(spr != null && spr.sprite != null)
		{

		}
	}
};
/**
 * EOF
 */
