using UnityEngine;

public class CmpWindowNpcInfo : MonoBehaviour {


	public UILabel labelBossName_;

	// Use this for initialization
	void Start () {
	
	}

	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetNpcData(TerritoryBaseEnemyData _enemyData)
    {
        // The NPC panel shows only the name. It is used when the territory is a boss.
        labelBossName_.text = _enemyData.name_;
    }
}
