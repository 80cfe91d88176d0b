/*
 * An empty scene component with no startup or per-frame behaviour.
 */
using UnityEngine;

public class CmpTestScene : MonoBehaviour
{
    #region 関数
    void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}
    #endregion 関数
}
