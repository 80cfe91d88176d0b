/*
 * Holds the Animator on this object, swaps in a unit's hunting animator controller on request, and
 * passes the unit's facing to it as an integer parameter.
 */
using UnityEngine;

public class CmpUnitAnimation :MonoBehaviour
{
    Animator animatior_ = null;

	 void	OnDestroy()
	{   animatior_  = null; }

	// Use this for initialization
	void    Awake ()
	{
        animatior_  = this.GetComponent<Animator>();
        if ( animatior_ == null )
        { TraceLogUtility.ErrorLog("CmpUnitAnimation#Awake Not Attach Animator."); }
    }

	void    Start ()
	{	}
	
	// Update is called once per frame
	void    Update ()
	{	}

    // !かくつなぎ用、敵の抽選画面用.
    public void LoadAnimation(UnitAsset _asset)
    {
        if (_asset != null)
        {
            // When the asset has no hunting animation, the current controller is kept and only an
            // error is logged.
            if (_asset.GetHuntingAnimation() != null)
            {
                animatior_.runtimeAnimatorController = _asset.GetHuntingAnimation();
            }
            else
            {
                TraceLogUtility.ErrorLog("CmpHuntAnimation#LoadAniamtion Error! Not Found Animator.");
            }
        }
        else
        {
            TraceLogUtility.ErrorLog("CmpHuntAnimation#LoadAniamtion Error! UnitAsset is Null.");
        }
    }
    //! 向きを設定する.
    public void SetDirection(Battle.UnitDirection _direction)
    {
        // The enum's numeric value is written to the "direction" integer parameter.
        animatior_.SetInteger("direction", (int)_direction);
    }
}
