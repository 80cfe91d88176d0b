/*
 * Sets the opponent icon and shows either the boss name panel or the rival player panel, hiding
 * the other.
 */
using UnityEngine;

// ユーザー名表示を切り替え
public class CmpWindowOpponentInfo : MonoBehaviour {

	public CmpWindowPlayerInfo cmpWindowPlayerInfo_;
	public CmpWindowNpcInfo cmpWindowNpcInfo_;

    public UI2DSprite enemyIcon_;

	// Use this for initialization
	void Start () {
	
	}


	// Update is called once per frame
	void Update () {
	
	}


	public void SetOpponentData(TerritoryData _territoyData)
	{

        // The icon comes from WarData by the enemy's image name for both kinds of opponent.
        enemyIcon_.sprite2D = WarData.GetInstance().GetIconSprite(_territoyData.enemyData_.imageName_);

		if (_territoyData.isBoss_)
		{
			cmpWindowNpcInfo_.gameObject.SetActive(true);
			cmpWindowPlayerInfo_.gameObject.SetActive(false);
			cmpWindowNpcInfo_.SetNpcData(_territoyData.enemyData_);
		}
		else
		{
			cmpWindowNpcInfo_.gameObject.SetActive(false);
			cmpWindowPlayerInfo_.gameObject.SetActive(true);
            // Non-boss enemy data must be a TerritoryRivalEnemyData; otherwise this cast throws
            // InvalidCastException.
            cmpWindowPlayerInfo_.SetPlayerData((TerritoryRivalEnemyData)_territoyData.enemyData_);
		}
	}

}
