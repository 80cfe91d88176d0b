/*
 * Builds a recommended party automatically. It fetches the player's units from the server, fills
 * nine formation slots by unit type and stats, then sends the result as the currently drawn party.
 * Filling walks State in declaration order, and each state tries to place one or two units.
 * SearchTypeList narrows candidates by type, SearchTagList drops units already placed and picks
 * the best by one stat, and SetFormation writes only into empty slots. units_, unitList_ and
 * friendIndex_ are shared by every step and reset on each tap.
 */
using UnityEngine;
using System.Collections;
using Dialog;

public class CmpHuntingPartyRecommendedFormation : MonoBehaviour
{

    /// <summary>
    /// ExeRecommendedFormation advances with ++state_, so declaration order is fill order, and End
    /// must stay last for the loop to stop.
    /// </summary>
    private enum State
    {
        Front,

        Middle,

        Back,

        NoneFront,

        NoneMiddle,

        NoneBack,

        NoneBack2,

        End,
    }


    private enum ThreeType
    {
        Front, Middle, Back,
    }

    private enum SortTag
    {
        Lv,

        Price,

        Hp,

        Int,

        Attack,

        Eva,
    }

    /// <summary>
    /// Nine formation slots, indices 0 to 8; null means empty.
    /// </summary>
    private AllInOneUnitData[] units_;

    /// <summary>
    /// Sent with the party. StartRecommendedFormation sets it to 7, a slot that no placement step
    /// in this class ever fills.
    /// </summary>
    private int friendIndex_;

    /// <summary>
    /// Every unit the server returned; the candidate pool for all searches.
    /// </summary>
    private AllInOneUnitData[] unitList_;

    private CmpBaseScene cmpBase_;

    private State state_;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void TapRecommendedFormation()
    {
        // Looked up by path on each tap; it shows and later dismisses the loading dialog.
        GameObject obj = GameObject.Find( "RootObject/Script" );
        cmpBase_ = obj.GetComponent<CmpBaseScene>();
        cmpBase_.ShowLoadingDialog();

        // ユニットリストを取得.
        Singleton<API.Connector>.instance.GetUnitList_server( (API.Response _res) =>
        {
            if( _res.isSuccess() )
            {
                unitList_ = AllInOneUnitData.Parse( _res.ReadUnits( true ) );

                // The slot array is reused across taps and cleared so an earlier recommendation
                // does not carry over.
                if( units_ == null )
                {
                    units_ = new AllInOneUnitData[9];
                }
                else
                {
                    for( int i = 0; i < units_.Length; ++i )
                    {
                        units_[i] = null;
                    }
                }

                // Reset here, then set to 7 by StartRecommendedFormation before the party is sent.
                friendIndex_ = 0;

                StartRecommendedFormation();

                // The party is sent only when a CmpHuntingPartySceneMain is found among the
                // parents; its nowDrawParty is passed as the party number.
                CmpHuntingPartySceneMain cmpMain = GetComponentInParent<CmpHuntingPartySceneMain>();

                int numParty = 0;

                if( cmpMain != null )
                {
                    numParty = cmpMain.nowDrawParty;

                    // パーティー情報を送信.
                    Singleton<API.Connector>.instance.SetHuntingParty_server( ( API.Response _res2 ) =>
                    {
                        cmpBase_.DismissLoadingDialgog( null );

                        if( _res2.isSuccess() )
                        {
                            // 編成データを更新する.
                            cmpMain.SetUnitPartyNumber();

                            // After a successful save, the main component refreshes its formation
                            // data and then DeleteItem runs as a coroutine on this object.
                            StartCoroutine( cmpMain.DeleteItem() );
                        }
                        else
                        {
                            // アラート
                            Singleton<API.Connector>.instance.LaunchError( _res2, GameObject.Find( "UI Root" ), ( DialogButtonType _type ) =>
                            {
                                if( _type == DialogButtonType.Positive )
                                {
                                    // The positive button restarts from the unit list request, not
                                    // only the save.
                                    TapRecommendedFormation();
                                }
                            },
                             false
                            );

                        }
                    }, numParty, units_, friendIndex_ );

                }
            }
            else
            {
                cmpBase_.DismissLoadingDialgog(null);

                // アラート
                Singleton<API.Connector>.instance.LaunchError( _res, GameObject.Find( "UI Root" ), ( DialogButtonType _type ) =>
                {
                    if( _type == DialogButtonType.Positive )
                    {
                        TapRecommendedFormation();
                    }
                }, false
                );
            }
        } );

    }

    /// <summary>
    /// おすすめ編成.
    /// </summary>
    private void StartRecommendedFormation()
    {
        // プレイヤーを配置する.
        for( int i = 0; i < unitList_.Length; ++i )
        {
            // Only the first player unit is placed, in slot 4, before any search runs, so no later
            // step can take that slot.
            if( unitList_[i].IsPlayer() )
            {
                SetFormation( 4, unitList_[i] );
                break;
            }
        }

        // フレンド用空
        friendIndex_ = 7;

        // 前衛ステートから.
        state_ = State.Front;

        ExeRecommendedFormation();
    }

    /// <summary>
    /// おすすめ編成の実行.
    /// </summary>
    private void ExeRecommendedFormation()
    {
        bool exeEnd = false;

        do
        {
            // データ.
            AllInOneUnitData selectUnit = null;

            // カウント.
            int count = 0;

            switch( state_ )
            {
                // 前衛 .
                case State.Front:
                    // Two front picks: the highest-HP HEAVY or LIGHT unit goes to slot 1, then the
                    // highest-attack remaining one to slot 0. count advances only on success, so a
                    // failed first pick repeats the HP search.
                    for( int i = 0; i < 2; ++i )
                    {
                        if( count == 0 )
                        {
                            selectUnit = SearchTagList( SearchTypeList( GetUnitType( ThreeType.Front ) ), SortTag.Hp );
                        }
                        else
                        {
                            selectUnit = SearchTagList( SearchTypeList( GetUnitType( ThreeType.Front ) ), SortTag.Attack );
                        }

                        if( selectUnit != null )
                        {
                            SetFormation( ( count == 0 ) ? 1 : 0, selectUnit );

							++count;
                        }
                    }

                    break;

                // 中衛.
                case State.Middle:

                    // Best middle unit by attack and best by intelligence. When both exist, the
                    // first one's raw atk_ is compared with the second one's raw int_, without
                    // fitment bonuses, and a tie goes to the intelligence pick: atk_ 80 against
                    // int_ 80 keeps the second unit.
                    selectUnit = SearchTagList( SearchTypeList( GetUnitType( ThreeType.Middle ) ), SortTag.Attack );
                    AllInOneUnitData selectUnit2 = SearchTagList( SearchTypeList( GetUnitType( ThreeType.Middle ) ), SortTag.Int );

                    if( selectUnit != null || selectUnit2 != null )
                    {
                        if( selectUnit != null && selectUnit2 != null )
                        {
                            selectUnit = ( selectUnit.atk_ > selectUnit2.int_ ) ? selectUnit : selectUnit2;
                        }
                        else
                        {
                            selectUnit = ( selectUnit == null ) ? selectUnit2 : selectUnit;
                        }

                        SetFormation( 3, selectUnit );
                        TraceLogUtility.Log( state_ + string.Empty );
                    }
                    break;

                case State.Back:

                    // The SUPPORT or MEDICAL unit with the highest intelligence goes to slot 6.
                    selectUnit = SearchTagList( SearchTypeList( GetUnitType( ThreeType.Back ) ), SortTag.Int );

                    if( selectUnit != null )
                    {
                        SetFormation( 6, selectUnit );
                    }

                    break;

                // Type is ignored here: the strongest remaining unit by attack, of any type, goes
                // to slot 5.
                case State.NoneFront:

                    // 追加部隊.
                    selectUnit = SearchTagList( unitList_, SortTag.Attack );

                    if( selectUnit != null )
                    {
                        SetFormation( 5, selectUnit );
                    }

                    break;

                case State.NoneMiddle:
                    if( selectUnit != null )
                    {
                        SetFormation( 2, selectUnit );
                    }

                    count = 0;

                    // The best MAGIC unit by intelligence is offered slot 5 only and is not placed
                    // if that slot is taken. The best remaining LONGRANGE unit by attack then
                    // takes the first free slot among 3, 5, 6 and 8.
                    for( int i = 0; i < 2; ++i )
                    {

                        if( i == 0 )
                        {
                            selectUnit = SearchTagList( SearchTypeList( new UnitParam.UNIT_TYPE[] { UnitParam.UNIT_TYPE.MAGIC } ), SortTag.Int );
                        }
                        else
                        {
                            selectUnit = SearchTagList( SearchTypeList( new UnitParam.UNIT_TYPE[] { UnitParam.UNIT_TYPE.LONGRANGE } ), SortTag.Attack );
                        }

                        if( selectUnit != null )
                        {
                            if( i == 0 )
                            {
                                SetFormation( 5, selectUnit );
                            }
                            else
                            {
                                int[] position = { 3, 5, 6, 8 };

                                for( int j = 0; j < position.Length; ++j )
                                {
                                    if( SetFormation( position[j], selectUnit ) )
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    break;

                // The best remaining SUPPORT or MEDICAL unit by intelligence goes to slot 8; a
                // unit already in slot 6 is excluded by SearchTagList.
                case State.NoneBack:

                    selectUnit = SearchTagList( SearchTypeList( GetUnitType( ThreeType.Back ) ), SortTag.Int );

                    if( selectUnit != null )
                    {
                        SetFormation( 8, selectUnit );
                        break;
                    }

                    break;

                case State.NoneBack2:

                    // 損な置き方.
                    selectUnit = SearchTagList( unitList_, SortTag.Attack );



                    if( selectUnit != null )
                    {
                        // The strongest remaining unit by attack takes the first free slot in this
                        // order; slots 4 and 7 are not in the list.
                        int[] position = new int[7] { 0, 1, 2, 3, 5, 6, 8 };

                        for( int i = 0; i < position.Length; ++i )
                        {
                            if( SetFormation( position[i], selectUnit ) )
                            {
                                break;
                            }
                        }
                    }

                    break;

                default:
                    break;
            }

            // State advances after every step, even one that placed nothing, so the loop ends
            // after NoneBack2 at the latest.
            if( state_ != State.End )
            {
                ++state_;
            }

            int unitCount = 0;

            for( int i = 0; i < units_.Length; ++i )
            {
                if( units_[i] != null )
                {
                    ++unitCount;
                }
            }

            // Stops once exactly five slots are filled. For example, the player, two front units,
            // one middle and one back after the Back step end the loop before NoneFront.
            if( unitCount == 5 || state_ == State.End )
            {
                exeEnd = true;
            }

        }
        while( !exeEnd );
    }

    /// <summary>
    /// ユニットのセットアップ.
    /// </summary>
    /// <param name="_position">Position.</param>
    private bool SetFormation( int _position, AllInOneUnitData _unit )
    {
        // ポジションが空いていればセットする.
        if( _position >= 0 && _position < 9 )
        {
            // An occupied slot is never overwritten. Callers use the false result to try their
            // next position, and out-of-range positions also return false.
            if( units_[_position] != null )
            {
                return false;
            }
            else
            {
                units_[_position] = _unit;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// タイプからリストを検索.
    /// </summary>
    /// <param name="_type">Type.</param>
    private AllInOneUnitData[] SearchTypeList( UnitParam.UNIT_TYPE[] _type )
    {
        ArrayList newList = new ArrayList();

        for( int i = 0; i < unitList_.Length; ++i )
        {
            for( int j = 0; j < _type.Length; ++j )
            {
                // Keeps unitList_ order and adds a unit once per matching type entry.
                if( _type[j] == unitList_[i].master_.unitType_ )
                {
                    newList.Add( unitList_[i] );
                }
            }
        }

        return CommonUtility.ListToArray<AllInOneUnitData>( newList );
    }

    /// <summary>
    /// 除外リスト.
    /// </summary>
    /// <returns>The list.</returns>
    /// <param name="_unitList">Unit list.</param>
    private AllInOneUnitData[] ExclusionList( AllInOneUnitData[] _unitList )
    {
        ArrayList newList = new ArrayList();

        for( int i = 0; i < _unitList.Length; ++i )
        {
            bool checkFlag = false;

            for( int j = 0; j < units_.Length; ++j )
            {
                // Matching by partyId_ drops any unit already in a slot, so no unit is placed
                // twice.
                if( units_[j] != null && _unitList[i].partyId_ == units_[j].partyId_ )
                {
                    checkFlag = true;
                }
            }

            if( !checkFlag )
            {
                newList.Add( _unitList[i] );
            }

        }

        return CommonUtility.ListToArray<AllInOneUnitData>( newList );
    }

    /// <summary>
    /// TAG毎にリストを検索.
    /// </summary>
    /// <param name="_tag">Tag.</param>
    /// <param name="_searchList">Search list.</param>
    private AllInOneUnitData SearchTagList( AllInOneUnitData[] _searchList, SortTag _tag )
    {
        AllInOneUnitData[] searchList = ExclusionList( _searchList );

        AllInOneUnitData returnUnit = null;

        // No candidates gives null, which every placement step checks before calling SetFormation.
        if( searchList.Length != 0 )
        {
            // Linear scan for the maximum; the comparison is strict, so on a tie the earliest unit
            // in list order wins. Except for Lv, fitmentData_ adds its own value of the same stat
            // when present: atk_ 50 plus fitment 10 (60) beats atk_ 55 with none.
            returnUnit = searchList[0];

            for( int i = 0; i < searchList.Length; ++i )
            {

                switch( _tag )
                {
                    case SortTag.Lv:
                        // Level alone, with no fitment bonus.
                        returnUnit = ( searchList[i].lv_ > returnUnit.lv_ ) ? searchList[i] : returnUnit;
                        break;

                    case SortTag.Price:

                        int sp = searchList[i].master_.price_;
                        int rp = returnUnit.master_.price_;

                        if( searchList[i].fitmentData_ != null )
                        {
                            sp += searchList[i].fitmentData_.price_;
                        }

                        if( returnUnit.fitmentData_ != null )
                        {
                            rp += returnUnit.fitmentData_.price_;
                        }

                        returnUnit = ( sp > rp ) ? searchList[i] : returnUnit;

                        break;

                    case SortTag.Hp:

                        int sh = searchList[i].hp_;
                        int rh = returnUnit.hp_;

                        if( searchList[i].fitmentData_ != null )
                        {
                            sh += searchList[i].fitmentData_.hp_;
                        }

                        if( returnUnit.fitmentData_ != null )
                        {
                            rh += returnUnit.fitmentData_.hp_;
                        }

                        returnUnit = ( sh > rh ) ? searchList[i] : returnUnit;

                        break;

                    case SortTag.Int:

                        int si = searchList[i].int_;
                        int ri = returnUnit.int_;

                        if( searchList[i].fitmentData_ != null )
                        {
                            si += searchList[i].fitmentData_.int_;
                        }

                        if( returnUnit.fitmentData_ != null )
                        {
                            ri += returnUnit.fitmentData_.int_;
                        }

                        returnUnit = ( si > ri ) ? searchList[i] : returnUnit;

                        break;

                    case SortTag.Attack:

                        int sa = searchList[i].atk_;
                        int ra = returnUnit.atk_;

                        if( searchList[i].fitmentData_ != null )
                        {
                            sa += searchList[i].fitmentData_.atk_;
                        }

                        if( returnUnit.fitmentData_ != null )
                        {
                            ra += returnUnit.fitmentData_.atk_;
                        }

                        returnUnit = ( sa > ra ) ? searchList[i] : returnUnit;

                        break;

                    case SortTag.Eva:

                        int se = searchList[i].eva_;
                        int re = returnUnit.eva_;

                        if( searchList[i].fitmentData_ != null )
                        {
                            se += searchList[i].fitmentData_.eva_;
                        }

                        if( returnUnit.fitmentData_ != null )
                        {
                            re += returnUnit.fitmentData_.eva_;
                        }

                        returnUnit = ( se > re ) ? searchList[i] : returnUnit;

                        break;
                }
            }
        }

        return returnUnit;
    }

    /// <summary>
    /// Maps each position group to its two unit types; SearchTypeList accepts a unit of either
    /// type.
    /// </summary>
    private UnitParam.UNIT_TYPE[] GetUnitType( ThreeType _type )
    {
        UnitParam.UNIT_TYPE[] unitType = null;

        switch( _type )
        {

            case ThreeType.Front:
                unitType = new UnitParam.UNIT_TYPE[2]{
					UnitParam.UNIT_TYPE.HEAVY,
                    UnitParam.UNIT_TYPE.LIGHT
				};
                break;

            case ThreeType.Middle:
                unitType = new UnitParam.UNIT_TYPE[2]{
                    UnitParam.UNIT_TYPE.LONGRANGE,
                    UnitParam.UNIT_TYPE.MAGIC
                };
                break;

            case ThreeType.Back:
                unitType = new UnitParam.UNIT_TYPE[2]{
                    UnitParam.UNIT_TYPE.SUPPORT,
                    UnitParam.UNIT_TYPE.MEDICAL
                };
                break;
        }


        return unitType;
    }

}
