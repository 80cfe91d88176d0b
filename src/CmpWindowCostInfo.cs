using UnityEngine;

public class CmpWindowCostInfo : MonoBehaviour {

	public UILabel labelFoodValue_;

	public UILabel labelGoldValue_;

	// Use this for initialization
	void Start () {
	
	}

	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetFoodValue(int _value)
    {
        // Prepending an empty string turns the int into plain text, e.g. 120 shows "120".
        labelFoodValue_.text = string.Empty + _value;
    }

    public void SetGoldValue(int _value)
    {
        labelGoldValue_.text = string.Empty + _value;
    }



}
