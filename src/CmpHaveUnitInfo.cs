/*
 * Refreshes two labels every frame with the owned unit count and the user's unit limit, and blanks
 * a label if reading its value throws.
 */
using UnityEngine;
using API;

public class CmpHaveUnitInfo : MonoBehaviour
{
	public UILabel labelCurrentValue_;
	public UILabel labelMaxValue_;

	// Use this for initialization
	void Awake()
	{

	}
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (labelCurrentValue_ != null && labelMaxValue_ != null) {
			try {
				// One is subtracted and the result is floored at 0, so a stored count of 1 or 0
				// shows "0".
				int HaveNum = Singleton<Connector>.instance.haveUnitNum_-1;
				if( HaveNum <= 0 ) HaveNum = 0;
				labelCurrentValue_.text = "" + HaveNum;
				
			} catch {
				labelCurrentValue_.text = "";
			}
			try {
				labelMaxValue_.text = "" + Singleton<UserDataManager>.instance.MaxUnit;
			} catch {
				labelMaxValue_.text = "";
			}
		}
	}

	void OnDestroy()
	{
		labelCurrentValue_ = null;
		labelMaxValue_ = null;
	}
}
