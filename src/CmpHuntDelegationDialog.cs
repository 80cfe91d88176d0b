using UnityEngine;

/// <summary>
/// Empty component with no state and no event handling.
/// </summary>
public class CmpHuntDelegationDialog : MonoBehaviour
{

	public CmpHuntDelegationDialog()
	{
	}

	// Use this for initialization
	void Start()
	{

	} // Start()


	// Update is called once per frame
	void Update()
	{

	} //Update()

}
