/*
 * Tracks two kinds of tutorial progress in one serializable object. Linear progress is a
 * TutorialState plus a step number. ChangeTutorialState raises the step until the state's limit in
 * StateMaxNumberTable and then moves to the next enum value, while GetTutorialScenario maps each
 * state and step to a scenario ID. Six in-game tutorials are kept both as separate booleans and as
 * bits of inGameFlag_: SetInGameTutorial unpacks a stored bit field into the booleans, and
 * SetInGameStatus changes one boolean and its bit together.
 */
using System.Collections.Generic;


/// <summary>
/// チュートリアルマネージャー
/// チュートリアルの状態を管理できるようになる
/// </summary>
[System.Serializable]
public class TutorialManager
{
    //********************************************
    // フィールド
    //********************************************
    //チュートリアルの状態
    private TutorialState state_;

    //状態内の進行番号
    private int stateNumber_;

    //ゲーム内で完了したチュートリアルのフラグ(ビット演算で操作)
    private int inGameFlag_;

    //いくさ
    private bool war_;

    //建設所
    private bool facility_;

    //ドロップ一覧
    private bool itembox_;

    //進化
    private bool evolution_;

    //装備
    private bool equipment_;

    //鍛冶
    private bool smithy_;

    //********************************************
    // 定数
    //********************************************
    //リカバリーで復帰したときに送るステータスのテーブル
    private static readonly Dictionary<TutorialState, int> RecoveryStatusTable = new Dictionary<TutorialState, int>()
    {
        /// チュートリアル1
        { TutorialState.State_1, 0 },
        /// チュートリアル2
        { TutorialState.State_2, 0 },
        /// チュートリアル3
        { TutorialState.State_3, 0 },
        /// チュートリアル4
        { TutorialState.State_4, 2 },
        /// チュートリアル5
        { TutorialState.State_5, 2 },        
        /// チュートリアル6
        { TutorialState.State_6, 2 },
        /// チュートリアル7
        { TutorialState.State_7, 0 },
        /// チュートリアル8
        { TutorialState.State_8, 0 },
        /// チュートリアル9
        { TutorialState.State_9, 0 },
        /// チュートリアル10
        { TutorialState.State_10, 0 },
        /// チュートリアル11
        { TutorialState.State_11, 2 },
        /// チュートリアル12
        { TutorialState.State_12, 2 },
        /// チュートリアル13
        { TutorialState.State_13, 0 },
        /// チュートリアル14
        { TutorialState.State_14, 0 },
        /// チュートリアル15
        { TutorialState.State_15, 2 },
        /// チュートリアル16
        { TutorialState.State_16, 2 },
        /// チュートリアル17
        { TutorialState.State_17, 2 },
        /// チュートリアル18
        { TutorialState.State_18, 0 },
        /// チュートリアル19
        { TutorialState.State_19, 0 },
        /// チュートリアル20
        { TutorialState.State_20, 0 },
    };

    // 状態とシナリオのテーブル
    public static readonly List<TutorialScenarioData> TutorialScenarioTable = new List<TutorialScenarioData>()
    {
        new TutorialScenarioData(TutorialState.State_1, 0, "9001"),
        new TutorialScenarioData(TutorialState.State_1, 2, "9002"),
        new TutorialScenarioData(TutorialState.State_2, 0, "9003"),        
        new TutorialScenarioData(TutorialState.State_3, 0, "9004"),
        new TutorialScenarioData(TutorialState.State_3, 2, "9005"),
        new TutorialScenarioData(TutorialState.State_4, 0, "9006"),
        new TutorialScenarioData(TutorialState.State_4, 2, "9007"),
        new TutorialScenarioData(TutorialState.State_4, 4, "9008"),
        new TutorialScenarioData(TutorialState.State_5, 0, "9009"),
        new TutorialScenarioData(TutorialState.State_5, 2, "9010"),
        new TutorialScenarioData(TutorialState.State_6, 0, "9011"),
        new TutorialScenarioData(TutorialState.State_7, 0, "9012"),
        new TutorialScenarioData(TutorialState.State_9, 0, "9018"),
        new TutorialScenarioData(TutorialState.State_10, 0, "9019"),
        new TutorialScenarioData(TutorialState.State_10, 2, "9020"),
        new TutorialScenarioData(TutorialState.State_11, 0, "9021"),
        new TutorialScenarioData(TutorialState.State_11, 2, "9022"),
        new TutorialScenarioData(TutorialState.State_11, 5, "9023"),
        new TutorialScenarioData(TutorialState.State_12, 0, "9024"),
        new TutorialScenarioData(TutorialState.State_12, 2, "9025"),
        new TutorialScenarioData(TutorialState.State_13, 0, "9026"),
        new TutorialScenarioData(TutorialState.State_14, 0, "9027"),
        new TutorialScenarioData(TutorialState.State_15, 0, "9028"),
        new TutorialScenarioData(TutorialState.State_15, 2, "9029"),
        new TutorialScenarioData(TutorialState.State_16, 0, "9030"),
        new TutorialScenarioData(TutorialState.State_16, 2, "9031"),
        new TutorialScenarioData(TutorialState.State_17, 0, "9032"),
        new TutorialScenarioData(TutorialState.State_18, 0, "9033")
    };

    //状態ごとの最大値テーブル
    private static readonly Dictionary<TutorialState, int> StateMaxNumberTable = new Dictionary<TutorialState, int>()
    {
        /// チュートリアル1
        { TutorialState.State_1, 3 },
        /// チュートリアル2
        { TutorialState.State_2, 0 },
        /// チュートリアル3
        { TutorialState.State_3, 3 },
        /// チュートリアル4
        { TutorialState.State_4, 5 },
        /// チュートリアル5
        { TutorialState.State_5, 3 },
        /// チュートリアル6
        { TutorialState.State_6, 2 },
        /// チュートリアル7
        { TutorialState.State_7, 1 },
        /// チュートリアル10
        { TutorialState.State_10, 3 },
        /// チュートリアル11
        { TutorialState.State_11, 6 },
        /// チュートリアル12
        { TutorialState.State_12, 3 },
        /// チュートリアル14
        { TutorialState.State_14, 1 },
        /// チュートリアル15
        { TutorialState.State_15, 3 },
        /// チュートリアル16
        { TutorialState.State_16, 3 },
        /// チュートリアル17
        { TutorialState.State_17, 2 },
        /// チュートリアル18
        { TutorialState.State_18, 1 },
    };

    //********************************************
    // コンストラクタ
    //********************************************
    public TutorialManager()
    {
        //初期値
        state_ = TutorialState.End;

        // stateNumber_ and inGameFlag_ keep their default 0, so the booleans and the bit field
        // start out in agreement.
        war_ = false;
        facility_ = false;
        itembox_ = false;
        evolution_ = false;
        equipment_ = false;
        smithy_ = false;
    }

    //********************************************
    // プロパティ
    //********************************************
    /// <summary>
    /// 状態
    /// </summary>
    public TutorialState State
    {
        get
        {
            return state_;
        }
        set
        {
            // Setting State leaves StateNumber as it is.
            state_ = value;
        }
    }

    /// <summary>
    /// 状態ナンバー
    /// </summary>
    public int StateNumber
    {
        get
        {
            return stateNumber_;
        }
        set
        {
            stateNumber_ = value;
        }
    }

    /// <summary>
    /// 次のチュートリアルの状態に進める
    /// </summary>
    public TutorialState NextTutorialState()
    {
        TutorialState preTutorialState = state_;
        // stateNumber_ is passed by reference, so ChangeTutorialState updates the step in place,
        // and the returned integer becomes the new state. For example, State_4 at step 2 becomes
        // State_4 step 3, while at step 5 it becomes the next state at step 0.
        int Num = ChangeTutorialState(preTutorialState, ref stateNumber_);

        // From End, ChangeTutorialState returns 21 with step 0, and that value is cast back to the
        // enum like any other.
        if(Num <= 21)	//TutorialStateの最大数換算
        {
            state_ = (TutorialState)Num;
        }
        else
        {
            state_ = (TutorialState)Num;
        }

        TraceLogUtility.Log("[Tutorial]------->> " + state_ + ":" + stateNumber_);

        return state_;
    }

    #region ゲーム内チュートリアル

    /// <summary>
    /// ゲーム内のチュートリアルのフラグ
    /// </summary>
    public int InGameFlag
    {
        get
        {
            // Changed only by SetInGameTutorial and SetInGameStatus. The individual boolean
            // setters below do not touch it.
            return inGameFlag_;
        }
    }

    /// <summary>
    /// ゲーム内で完了したかどうか_いくさ
    /// </summary>
    public bool War
    {
        get
        {
            return war_;
        }
        // Writes only the boolean. SetInGameStatus keeps InGameFlag in step as well; the same
        // holds for the five setters below.
        set
        {
            war_ = value;
        }
    }

    /// <summary>
    /// ゲーム内で完了したかどうか_建設所
    /// </summary>
    public bool Facility
    {
        get
        {
            return facility_;
        }
        set
        {
            facility_ = value;
        }
    }

    /// <summary>
    /// ゲーム内で完了したかどうか_ドロップ一覧
    /// </summary>
    public bool Itembox
    {
        get
        {
            return itembox_;
        }
        set
        {
            itembox_ = value;
        }
    }

    /// <summary>
    /// ゲーム内で完了したかどうか_進化
    /// </summary>
    public bool Evolution
    {
        get
        {
            return evolution_;
        }
        set
        {
            evolution_ = value;
        }
    }

    /// <summary>
    /// ゲーム内で完了したかどうか_装備
    /// </summary>
    public bool Equipment
    {
        get
        {
            return equipment_;
        }
        set
        {
            equipment_ = value;
        }
    }

    /// <summary>
    /// ゲーム内で完了したかどうか_鍛冶
    /// </summary>
    public bool Smithy
    {
        get
        {
            return smithy_;
        }
        set
        {
            smithy_ = value;
        }
    }
    #endregion

    //********************************************
    // 静的メソッド
    //********************************************
    /// <summary>
    /// フラグをビットに格納
    /// </summary>
    public static int BitFlag(int _currentFlag, InGameType _type, bool _flag)
    {
        int shiftValue = 0;
        // Bit positions run from War at 0 to Smithy at 5. An unlisted value keeps shift 0 and so
        // acts on the War bit.
        switch (_type)
        {
            case InGameType.War:
                shiftValue = 0;
                break;
            case InGameType.Facility:
                shiftValue = 1;
                break;
            case InGameType.ItemBox:
                shiftValue = 2;
                break;
            case InGameType.Evolution:
                shiftValue = 3;
                break;
            case InGameType.Equipment:
                shiftValue = 4;
                break;
            case InGameType.Smithy:
                shiftValue = 5;
                break;
        }

        // Clears the type's bit, then sets it from _flag. For example, with current 45 (binary
        // 101101) and Facility true, 45 & ~2 stays 45 and then | 2 gives 47; with Evolution false,
        // 45 & ~8 gives 37.
        int bitValue = 1 << shiftValue;
        int xorValue = ~bitValue;
        int removedValue = _currentFlag & xorValue;

        int setValue = removedValue | ((_flag ? 1 : 0) << shiftValue);

        return setValue;
    }

    /// <summary>
    /// ビットを取得
    /// </summary>
    public static int GetBitFlag(int _currentFlag, InGameType _type)
    {
        int shiftValue = 0;
        switch (_type)
        {
            case InGameType.War:
                shiftValue = 0;
                break;
            case InGameType.Facility:
                shiftValue = 1;
                break;
            case InGameType.ItemBox:
                shiftValue = 2;
                break;
            case InGameType.Evolution:
                shiftValue = 3;
                break;
            case InGameType.Equipment:
                shiftValue = 4;
                break;
            case InGameType.Smithy:
                shiftValue = 5;
                break;
        }
        // Always yields 0 or 1. For example, 45 with ItemBox gives 45 & 4 = 4, which shifted right
        // by 2 is 1.
        int bitValue = 1 << shiftValue;
        int extractValue = _currentFlag & bitValue;
        int resultValue = extractValue >> shiftValue;
        return resultValue;
    }

    //******************************************
    // ゲーム内チュートリアルフラグ
    //******************************************
    /// <summary>
    /// ゲーム内のチュートリアルの状態を設定
    /// </summary>
    public void SetInGameTutorial(int _flag)
    {
        // Replaces the whole bit field, then rebuilds every boolean from it. Any bits above Smithy
        // stay in InGameFlag but have no boolean.
        inGameFlag_ = _flag;

        //各内部変数にフラグをセットしていく

        //いくさ
        war_ = GetBitFlag(inGameFlag_, InGameType.War) == 1;

        //建設所
        facility_ = GetBitFlag(inGameFlag_, InGameType.Facility) == 1;

        //ドロップ一覧
        itembox_ = GetBitFlag(inGameFlag_, InGameType.ItemBox) == 1;

        //進化
        evolution_ = GetBitFlag(inGameFlag_, InGameType.Evolution) == 1;

        //装備
        equipment_ = GetBitFlag(inGameFlag_, InGameType.Equipment) == 1;

        //鍛冶
        smithy_ = GetBitFlag(inGameFlag_, InGameType.Smithy) == 1;
    }

    /// <summary>
    /// ゲーム内のチュートリアルの状態を設定
    /// </summary>
    public void SetInGameStatus(InGameType _type, bool _flag)
    {
        // Updates the matching boolean, then the same bit in inGameFlag_ through BitFlag, so both
        // views agree. An unlisted type changes no boolean but still writes bit 0.
        switch (_type)
        {
            case InGameType.War:
                //いくさ
                war_ = _flag;
                break;
            case InGameType.Facility:
                //建設所
                facility_ = _flag;
                break;
            case InGameType.ItemBox:
                //ドロップ一覧
                itembox_ = _flag;
                break;
            case InGameType.Evolution:
                //進化
                evolution_ = _flag;
                break;
            case InGameType.Equipment:
                //装備
                equipment_ = _flag;
                break;
            case InGameType.Smithy:
                //鍛冶
                smithy_ = _flag;
                break;
        }

        inGameFlag_ = BitFlag(inGameFlag_, _type, _flag);
    }

    /// <summary>
    /// 中断から再開したときに、送るべきステータス番号を取得
    /// </summary>
    public static int GetRecoveryNumber(TutorialState _state)
    {
        // States missing from RecoveryStatusTable resume at step 0. For example, State_4 resumes
        // at 2 and State_7 at 0.
        if (RecoveryStatusTable.ContainsKey(_state))
        {
            return RecoveryStatusTable[_state];
        }
        return 0;
    }

    /// <summary>
    /// シナリオIDを取得
    /// </summary>
    public static string GetTutorialScenario(TutorialState _state, int _number)
    {
        // This ID is returned when no entry matches the given state and step.
        string scenarioID = "9013";
        if (TutorialScenarioTable != null)
        {
            // Scans the list in order and takes the first entry with the same state and step. For
            // example, State_4 step 2 gives 9007, while State_8 step 0 and State_1 step 1 have no
            // entry and fall back.
            foreach (TutorialScenarioData data in TutorialScenarioTable)
            {
                if (data.state_ == _state
                    && data.number_ == _number)
                {
                    scenarioID = data.scenarioId_;
                    break;
                }
            }
        }
        return scenarioID;
    }

    /// <summary>
    /// 次のチュートリアルの状態に移ります
    /// </summary>
    public static int ChangeTutorialState(TutorialState _state, ref int _number)
    {
        //チュートリアル終了状態
        if (_state == TutorialState.End)
        {
            // End is terminal: the step resets to 0 and 21 is returned, which NextTutorialState
            // casts back to TutorialState.
            _number = 0;
            return 21;
        }

        //状態を変換
        int intState = (int)_state;

        //状態ごとの最大値に達していれば次の状態に移る
        if (StateMaxNumberTable.ContainsKey(_state))
        {
            // Steps run from 0 up to the limit inclusive. State_1 (limit 3) goes 0, 1, 2, 3 and
            // moves on at 3, and State_2 (limit 0) moves on immediately.
            if (StateMaxNumberTable[_state] <= _number)
            {
                _NextState(ref intState, ref _number);
            }
            else
            {
                _number = _number + 1;
            }
        }
        else
        {
            // States without a limit, such as State_8, last a single step and move straight on.
            _NextState(ref intState, ref _number);
        }
        return intState;
    }

    /// <summary>
    /// 次の状態に移る
    /// </summary>
    private static void _NextState(ref int _intState, ref int _number)
    {
        // Advances by adding 1 to the integer value, so the order of states follows
        // TutorialState's numeric values.
        _intState = _intState + 1;
        _number = 0;
    }

    /// <summary>
    /// ゲーム内チュートリアル
    /// </summary>
    public enum InGameType
    {
        /// <summary>
        /// The order here does not set bit positions; BitFlag and GetBitFlag assign them explicitly
        /// in their switches.
        /// </summary>
        War,
        Facility,
        ItemBox,
        Evolution,
        Equipment,
        Smithy
    }
}
