/*
 * Shows tutorial guides over the hunting scene. Initialize must run first: it fetches
 * UserDataManager, hooks the info window's close callback, and shows or hides the whole object by
 * whether a tutorial is active. ShowMoveManual picks one of two move guides by tutorial step, the
 * SetAbility methods place ability guides at given world positions and raise the isManual flags,
 * and DismisMoveManual hides all four guides. Closing the info window moves it off view and calls
 * windowCloseDelegate_.
 */
using UnityEngine;

public class CmpHuntingTutorialUI : MonoBehaviour
{
    public delegate void OnWindowClose();

    public GameObject move1ManualObject_;
    public GameObject move2ManualObject_;
    public CmpTutorialInfoWindow infoWindow_;

	public GameObject ability1ManualObject_;
	public GameObject ability2ManualObject_;
	public GameObject targetUnitArea_;
	public GameObject targetAbilityArea_;
	public UI2DSprite abilityDragArrow_;
	public Transform abilityMoveFrom_;
	public Transform abilityMoveTo_;

    private UserDataManager userData_ = null;

    public bool isAdventure_ = false;
    /// <summary>
    /// Set by SetAbility1ManualPos/SetAbility2ManualPos even when the guide object is missing, and
    /// cleared only by Initialize.
    /// </summary>
    public bool isManual1_ = false;
    public bool isManual2_ = false;

    public OnWindowClose windowCloseDelegate_;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void OnDestroy()
    {
        move1ManualObject_ = null;
        move2ManualObject_ = null;
        infoWindow_ = null;
        userData_ = null;
        windowCloseDelegate_ = null;
		ability1ManualObject_ = null;
		ability2ManualObject_ = null;
		abilityDragArrow_ = null;
		abilityMoveFrom_ = null;
		abilityMoveTo_ = null;
    }

    public void Initialize()
    {
        // ShowMoveManual reads userData_ without a null check, so it needs Initialize to have run.
        userData_ = Singleton<UserDataManager>.instance;

        if (infoWindow_)
        {
            infoWindow_.closeFinishDelegate_ = (OnInfoWindowClose);
        }

        isAdventure_ = false;
        isManual1_ = false;
        isManual2_ = false;

        if (userData_.IsTutorial())
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }


    public void ShowMoveManual()
    {
        if (userData_.IsTutorial())
        {
            // The State_3 test is checked first, so when both comparisons hold only the first move
            // guide is shown.
            if (userData_.CompareTutorial(TutorialState.State_3, 1))
            {
                if (move1ManualObject_ != null)
                {
                    move1ManualObject_.SetActive(true);
                }
            }
            else if (userData_.CompareTutorial(TutorialState.State_4, 3))
            {
                if (move2ManualObject_ != null)
                {
                    move2ManualObject_.SetActive(true);
                }
            }
        }
    }

    public void DismisMoveManual()
    {
        if (move1ManualObject_ != null)
        {
            move1ManualObject_.SetActive(false);
        }
        if (move2ManualObject_ != null)
        {
            move2ManualObject_.SetActive(false);
        }
		if (ability1ManualObject_ != null)
		{
			ability1ManualObject_.SetActive(false);
		}
		if (ability2ManualObject_ != null)
		{
			ability2ManualObject_.SetActive(false);
		}
    }

    public bool ShowInfoWindow()
    {
        bool b = false;

        if (infoWindow_ != null)
        {
            b = infoWindow_.ShowWindow();
            if (b)
            {
                // The window is hidden by moving it off view rather than deactivating it, so a
                // successful show puts it back at the local origin.
                infoWindow_.transform.localPosition = Vector3.zero;
            }
        }

        return b;
    }

	public void SetAbility1ManualPos(Vector3 _unitPos, Vector3 _abilityPos){

		if (ability1ManualObject_ != null){
			ability1ManualObject_.SetActive(true);
			
			// Zeroing z keeps both guides on the UI plane whatever depth the world positions
			// carry.
			_unitPos.z = 0;
			_abilityPos.z = 0;

			if (targetUnitArea_){
				targetUnitArea_.transform.position = _unitPos;
				Vector3 vv = targetUnitArea_.transform.localPosition;
				// The unit highlight is placed in world space, then raised 40 local units.
				vv.y += 40.0f;
				targetUnitArea_.transform.localPosition = vv;
			}
			if (targetAbilityArea_){
				targetAbilityArea_.transform.position = _abilityPos;
				TraceLogUtility.Log("//////////////////////////// " + _abilityPos);
			}

			Vector3 p = _abilityPos;
			abilityDragArrow_.transform.position = p;
			
			Vector3 localPos = abilityDragArrow_.transform.localPosition;
			// The arrow starts 80 local units left of the ability position and aims at a point 100
			// units right of the unit highlight.
			localPos.x -= 80;
			abilityDragArrow_.transform.localPosition = localPos;

			Vector3 unitNearPos = targetUnitArea_.transform.localPosition;
			unitNearPos.x += 100.0f;
			float d = CommonUtility.GetDistance(localPos, unitNearPos);
			// The arrow's width is the distance truncated to whole units: with localPos (0,0) and
			// unitNearPos (300,400), d is 500 and the width is 500.
			abilityDragArrow_.width = (int)d;

			float angle = CommonUtility.GetAngle(unitNearPos, localPos);
			abilityDragArrow_.transform.localRotation = CommonUtility.TransfromRotation(0, 0, 90.0f - angle);

			Vector3 _moveTo = abilityMoveFrom_.localPosition;
			// The move end point is the start shifted left by the same distance, so its path
			// length matches the arrow's length.
			_moveTo.x -= d;
			abilityMoveTo_.transform.localPosition = _moveTo;
			
			TraceLogUtility.Log("localPos=" + localPos + ", unitNearPos=" + unitNearPos);
			TraceLogUtility.Log("distance="+ d +", angle=" + angle);
		}
		// Raised even if the guide object is null.
		isManual1_ = true;
	}
	public void SetAbility2ManualPos(Vector3 _abilityPos)
	{
		if (ability2ManualObject_ != null) {
			ability2ManualObject_.SetActive(true);
			
			_abilityPos.z = 0;
            ability2ManualObject_.transform.position = _abilityPos;
		}
		isManual2_ = true;
	}
	
	

    public void OnInfoWindowClose()
    {
        if (infoWindow_ != null)
        {
            // Moving to y = -1000 hides the window without deactivating it, so ShowInfoWindow can
            // bring it back to the origin.
            infoWindow_.transform.localPosition = new Vector3(0.0f, -1000.0f, 0.0f);
        }

        if (windowCloseDelegate_ != null)
        {
            windowCloseDelegate_();
        }
    }
}
