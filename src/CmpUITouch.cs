using UnityEngine;

public class CmpUITouch : MonoBehaviour
{
    public delegate void OnUITouch(CmpUITouch _myTouch, bool _isDown);

    public OnUITouch uiTouchDelegate_;

    /// <summary>
    /// 破棄時処理
    /// </summary>
    void OnDestroy()
    {
        uiTouchDelegate_ = null;
    }

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    /// <summary>
    /// NGUI sends OnPress with true on press and false on release, and both are forwarded.
    /// </summary>
    void OnPress(bool _isDown)
    {
        if(uiTouchDelegate_ != null)
        {
            uiTouchDelegate_(this, _isDown);
        }
    }
}
