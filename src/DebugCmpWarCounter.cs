/*
 * Rewrites this object's UILabel every frame with the thrown-unit and combo counts from
 * WarResultAggregate.
 */
using UnityEngine;

public class DebugCmpWarCounter : MonoBehaviour
{
    private void Start()
	{
	}
	
	private void Update()
    {
        GetComponent<UILabel>().text = "throw:" + WarResultAggregate.GetInstance().GetThroUnitCount()
            + "\ncombo:" + WarResultAggregate.GetInstance().GetComboCount();
    }
}
