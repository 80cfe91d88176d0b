/*
 * Shows the food, gold and material rewards of an enemy in three panels.
 */
using UnityEngine;

public class CmpWindowAwardInfo : MonoBehaviour {

	public UIGrid uiGrid_;

	public CmpWindowAwardPanel[] cmpWindowAwardPanelList = new CmpWindowAwardPanel[3];

	// Use this for initialization
	void Awake ()
	{
		// The indexes match the TYPE values FOOD 0, GOLD 1 and MATERIAL 2, which SetAwardValue
		// relies on when it casts the type to pick a panel; all three array slots must be
		// assigned.
		cmpWindowAwardPanelList[0].SetType(CmpWindowAwardPanel.TYPE.FOOD );
		cmpWindowAwardPanelList[1].SetType(CmpWindowAwardPanel.TYPE.GOLD );
		cmpWindowAwardPanelList[2].SetType(CmpWindowAwardPanel.TYPE.MATERIAL );
	
	}
	
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}


    public void SetAward( TerritoryBaseEnemyData _enemyData )
    {
        SetAwardValue(CmpWindowAwardPanel.TYPE.FOOD, _enemyData.rewordFood_);
        SetAwardValue(CmpWindowAwardPanel.TYPE.GOLD, _enemyData.rewordGold_);
        SetAwardValue(CmpWindowAwardPanel.TYPE.MATERIAL, _enemyData.rewordMaterial_);
    }


    private void SetAwardValue( CmpWindowAwardPanel.TYPE _type, int _value )
    {
        cmpWindowAwardPanelList[(int)_type].SetValue(_value);
    }
}
