/*
 * Builds five party columns under the scroll view's "Grid" child. Each column is a
 * CmpAbilityFormationData filled from the deck entry whose deckId_ equals the column index. The
 * columns are kept in cmpAbilityFormation_ so they can be found by name. objGrid_ is assigned only
 * in Start, so items are parented under the grid only once Start has run.
 */
using UnityEngine;

public class CmpAbilityFormationScrollView : MonoBehaviour {

	public GameObject abilityFormation_prefab;
	private GameObject objGrid_;
	public CmpAbilityFormationData[] cmpAbilityFormation_ { get; private set; }
	
	public readonly string PARTY_OBJECT_NAME = "AbilityFormation";
	
	// Use this for initialization
	void Start () {
        // If there is no child named "Grid", reading .gameObject throws NullReferenceException.
        objGrid_ = this.transform.FindChild("Grid").gameObject;
        var uiScrollview = this.GetComponent<UIScrollView>();
        if (uiScrollview != null)
        {
            // Plays the swipe sound effect each time a drag starts.
            uiScrollview.onDragStarted = onDragStarted;
        }
    }

    void OnDestroy()
    {
        if (cmpAbilityFormation_ != null)
        {
            for (int i = 0; i < cmpAbilityFormation_.Length; ++i)
            {
                cmpAbilityFormation_[i] = null;
            }
            cmpAbilityFormation_ = null;
        }
    }

    // Update is called once per frame
    void Update () {

	}


    void onDragStarted()
    {
        SoundManager SM = Singleton<SoundManager>.instance;
        SM.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.SWIP), 1.0f );
    }

    /// <summary>
    /// アビリティの生成
    /// </summary>
    public void SetAbilityFormationData(API.DeckData[] _deck, SpriteAsset _abilityIconAssets){

		// The array is created once and reused, so later calls overwrite slots 0 to 4.
		if( cmpAbilityFormation_ == null ){
			cmpAbilityFormation_ = new CmpAbilityFormationData[ 5 ];
		}

		// The cell width is used as the column spacing. With a width of 800, column 3 sits at x =
		// 2400.
		float blockSizeX = this.transform.FindChild("Grid").GetComponent<UIGrid>().cellWidth;

		//ハンティングパーティの生成
		for(int i = 0; i < 5; i++){

			//初期化
			GameObject item = NGUITools.AddChild( objGrid_, abilityFormation_prefab );
			item.name = this.PARTY_OBJECT_NAME + i.ToString();

			//アビリティデータの検索
			API.DeckData abilityData = null;
			// _deck must not be null. The first non-null entry whose deckId_ matches wins, and any
			// later duplicates are ignored. With no match, the column gets ten "---" cells.
			for(int n = 0 ; n < _deck.Length; n++){
				if( _deck[n] != null ){
					if(_deck[n].deckId_ == i ){
						abilityData = _deck[ n ];
						break;
					}
				}
			}

			//ボックスの右端に配置
			item.transform.localPosition = new Vector3( (i * blockSizeX), ( 0 ) , 0.0f );
			
			var cmpAbility = item.GetComponent<CmpAbilityFormationData>();
			if( abilityData != null ){
				AllInOnePartyAbilityData[] data = AllInOnePartyAbilityData.Parse( abilityData.abilities_ );
				cmpAbility.SetAbilityFormationData(data, _abilityIconAssets);
			}else{
				cmpAbility.SetAbilityFormationData(null, _abilityIconAssets);
			}
			// The slot index equals the party number, which is what GetHuntingPartyItem's name
			// match relies on.
			this.cmpAbilityFormation_[ i ] = cmpAbility;
		}
	}

	//指定したパーティ番号を検索し、コンポーネント取得
	public CmpAbilityFormationData GetHuntingPartyItem(int _partyIndex){

		if( this.cmpAbilityFormation_ != null ){
			foreach(var item in this.cmpAbilityFormation_){
				if(item == null){
					continue;
				}
				
				// Matches on the GameObject name set at creation, for example "AbilityFormation3".
				// An index outside 0 to 4, or a call before SetAbilityFormationData, returns null.
				if( item.name == (this.PARTY_OBJECT_NAME + _partyIndex.ToString()) ){
					return item;
				}
			}
		}
		return null;
	}
}
