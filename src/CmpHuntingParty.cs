/*
 * Builds the six small unit status panels under objRight_ and passes the same party to the
 * CmpHuntingPartyUnitFormationAll component on objLeft_. CreateParty must run first, because it
 * stores the main component, units and friend index that every rebuild reads. SetFriendData and
 * the change_ flag both rebuild by destroying the current panels and instantiating new ones.
 * Update consumes the flag and switches between the summary and detailed prefab variants. The
 * player takes panel 0 when present, the friend's entry goes to the last panel, and panels left
 * unfilled become empty placeholders.
 */
using UnityEngine;

public class CmpHuntingParty : MonoBehaviour
{
    public GameObject objRight_; // 右側のオブジェクト.
    public GameObject objLeft_; // 左側のオブジェクト.
    public UIGrid uiGrid_; // グリッド.

    private CmpHuntingPartySceneMain cmpMain_; // メインコンポーネント.

    /// <summary>
    /// Panels in display order; index 5, the last, is kept for the friend and the lower indices
    /// hold the player and other units.
    /// </summary>
    private GameObject[] unitState_ = new GameObject[6]; // ユニットの詳細.

    private AllInOneUnitData[] units_;

    /// <summary>
    /// Index in units_ of the friend; -1 or below means no friend, and the last panel then becomes
    /// an empty placeholder.
    /// </summary>
    private int friendIndex_;

    private bool detail_;
    /// <summary>
    /// Rebuild request set by HuntingDrawChange or the change property and cleared by Update, so
    /// several requests within one frame cause a single toggle.
    /// </summary>
    private bool change_;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

        if( change_ )
        {
            detail_ = detail_ ? false : true;

            for( int i = 0; i < 6; ++i )
            {
                Destroy( unitState_[i] );
            }

            CreateUnitSmallState( detail_ );

            change_ = false;
        }

    }

    #region public

    /// <summary>
    /// フレンドデータをセットする
    /// </summary>
    public void SetFriendData( AllInOneUnitData _friendData )
    {
        // Stored on the left formation first, because CreateUnitSmallState reads it back from
        // there through setFriendDataFlag and friendData.
        objLeft_.GetComponent<CmpHuntingPartyUnitFormationAll>().SetFriendData( _friendData );

        for( int i = 0; i < 6; ++i )
        {
            if( unitState_[i] != null )
            {
                Destroy( unitState_[i] );
            }
        }

        // Rebuilds in the summary layout whatever detail_ currently is.
        CreateUnitSmallState( false );

        objLeft_.GetComponent<CmpHuntingPartyUnitFormationAll>().SetUnit( units_, friendIndex_ );
    }

    /// <summary>
    /// フレンディはindex最後
    /// </summary>
    /// <param name="_units"></param>
    /// <param name="_cmpMain"></param>
    public void CreateParty( AllInOneUnitData[] _units, CmpHuntingPartySceneMain _cmpMain, int _friendIndex )
    {
        // All three fields must be assigned before CreateUnitSmallState, which reads cmpMain_,
        // units_ and friendIndex_.
        cmpMain_ = _cmpMain;

        units_ = _units;

        friendIndex_ = _friendIndex;

        CreateUnitSmallState( false );

        CmpHuntingPartyUnitFormationAll unitFormationAll = objLeft_.GetComponent<CmpHuntingPartyUnitFormationAll>();

        unitFormationAll.startX_ = -390f;
        unitFormationAll.startY_ = 165f;

        unitFormationAll.CreateUnit( units_, friendIndex_, cmpMain_.unitAssetList, cmpMain_.unitOptionAsset );

    }

    /// <summary>
    /// ユニットスモールステート作成.
    /// </summary>
    /// <param name="_detail">Detail flag.</param>
    private void CreateUnitSmallState( bool _detail )
    {
        // ツール作成.
        for( int i = 0; i < 6; ++i )
        {
            // ユニットの詳細.
            GameObject detail = (GameObject)Instantiate( Singleton<ResourceLoader>.instance.LoadPrefab( RCATEGORY.Adventure, "Prefabs/UnitCustom/UnitSmallState" + ( _detail ? "Change" : string.Empty ) ), objRight_.transform.localPosition, Quaternion.identity );
            detail.transform.parent = objRight_.transform;
            detail.transform.localScale = new Vector3( 1f, 1f, 1f );
            detail.transform.name = "UnitSmallState" + i.ToString();
            // 位置の変更.
            Vector3 pos = Vector3.zero;
            // Two columns and three rows: x is 100 or 330, and y is 190, 70 or -50. For example, i
            // = 3 gives y = 190 - 1 * 120 = 70 and x = 100 + 1 * 230 = 330. For i < 2, both x
            // branches give the same value.
            pos.y = 190f - ( i / 2 ) * 120f;
            pos.x = ( i < 2 ) ? 100f + i * 230f : 100f + ( i % 2 ) * 230f;
            detail.transform.localPosition = pos;

            unitState_[i] = detail;
        }

        bool playerFlag = false;

        bool friendNull = false;

        for( int i = 0; i < units_.Length; ++i )
        {

            if( units_[i] == null )
            {
                continue;
            }

            if( units_[i].IsPlayer() )
            {
                playerFlag = true;
                break;
            }
        }


        // With a player present, panel 0 is kept for it and other units start at panel 1.
        int count = ( playerFlag ) ? 1 : 0;


        var iconFilePath = "Image/Sprite/Unit/Icon/";

        for( int i = 0; i < units_.Length; ++i )
        {
            // フレンド.
            if( i == friendIndex_ )
            {
                // If friend data was set but is null, no panel is filled and friendNull lets the
                // placeholder pass replace the last panel. If no friend data was set, a generic
                // friend icon with null unit data is shown.
                if( objLeft_.GetComponent<CmpHuntingPartyUnitFormationAll>().setFriendDataFlag )
                {
                    AllInOneUnitData frienData = objLeft_.GetComponent<CmpHuntingPartyUnitFormationAll>().friendData;

                    if( frienData != null )
                    {
                        if( !_detail )
                            unitState_[unitState_.Length - 1].GetComponent<CmpHuntingPartyUnitSmallData>().SetData( frienData, true, cmpMain_.unitAssetList[frienData.master_.imgName_].GetIconSprite(), cmpMain_.unitOptionAsset.GetIconFriend(), cmpMain_.unitOptionAsset.GetIcon( frienData.master_.unitType_ ) );
                        else
                        {
                            unitState_[unitState_.Length - 1].GetComponent<CmpHuntingPartyUnitSmallDataChange>().SetData( frienData, true, cmpMain_.unitOptionAsset.GetIconFriend(), cmpMain_.unitOptionAsset.GetIcon( frienData.master_.unitType_ ) );
                        }
                    }
                    else
                    {
                        friendNull = true;
                    }
                }
                else
                {
                    if( !_detail )
                        unitState_[unitState_.Length - 1].GetComponent<CmpHuntingPartyUnitSmallData>().SetData( null, true, Singleton<ResourceLoader>.instance.LoadSprite( iconFilePath + "friend" ), cmpMain_.unitOptionAsset.GetIconFriend(), null );
                    else
                    {
                        unitState_[unitState_.Length - 1].GetComponent<CmpHuntingPartyUnitSmallDataChange>().SetData( null, true, cmpMain_.unitOptionAsset.GetIconFriend(), null );
                    }
                }

                continue;
            }

            // ユニットがいるかどうか.
            if( units_[i] != null )
            {
                // プレイヤー.
                if( !_detail )
                {
                    if( units_[i].IsPlayer() )
                    {
                        unitState_[0].GetComponent<CmpHuntingPartyUnitSmallData>().SetData( units_[i], false, cmpMain_.unitAssetList[units_[i].master_.imgName_].GetIconSprite(), cmpMain_.unitOptionAsset.GetIconPlayer(), null );
                    }
                    else
                    {
                        // Non-player units fill panels in array order from count; with a player,
                        // the first other unit lands in panel 1.
                        unitState_[count].GetComponent<CmpHuntingPartyUnitSmallData>().SetData( units_[i], false, cmpMain_.unitAssetList[units_[i].master_.imgName_].GetIconSprite(), cmpMain_.unitOptionAsset.GetIcon( units_[i].master_.unitType_ ), null );
                        count += 1;
                    }
                }
                else
                {

                    if( units_[i].IsPlayer() )
                    {
                        unitState_[0].GetComponent<CmpHuntingPartyUnitSmallDataChange>().SetData( units_[i], false, cmpMain_.unitOptionAsset.GetIconPlayer(), null );
                    }
                    else
                    {
                        unitState_[count].GetComponent<CmpHuntingPartyUnitSmallDataChange>().SetData( units_[i], false, cmpMain_.unitOptionAsset.GetIcon( units_[i].master_.unitType_ ), null );
                        count += 1;
                    }
                }

            }
        }

        if( friendIndex_ <= -1 )
        {
            friendNull = true;
        }

        // Panels from count up to the last one are swapped for the empty prefab at the same
        // position, and the last panel is included when friendNull is set. Example: player plus
        // two units gives count = 3, so panels 3 and 4 are replaced, and panel 5 as well when
        // there is no friend.
        for( int i = count; i < unitState_.Length - ( friendNull ? 0 : 1 ); ++i )
        {
            Destroy( unitState_[i] );

            GameObject detail = (GameObject)Instantiate( Singleton<ResourceLoader>.instance.LoadPrefab( RCATEGORY.Adventure, "Prefabs/UnitCustom/UnitSmallStateNull" ), objRight_.transform.localPosition, Quaternion.identity );
            detail.transform.parent = objRight_.transform;
            detail.transform.localScale = new Vector3( 1f, 1f, 1f );
            detail.transform.name = "UnitSmallState" + i.ToString();

            Vector3 pos = Vector3.zero;
            pos.y = 190f - ( i / 2 ) * 120f;
            pos.x = ( i < 2 ) ? 100f + i * 230f : 100f + ( i % 2 ) * 230f;
            detail.transform.localPosition = pos;

            unitState_[i] = detail;
        }
    }

    /// <summary>
    /// Only requests the rebuild; the toggle happens in the next Update.
    /// </summary>
    public void HuntingDrawChange()
    {
        change_ = true;
    }

    #endregion

    public bool change
    {
        get
        {
            return change_;
        }
        set
        {
            change_ = value;
        }
    }
}
