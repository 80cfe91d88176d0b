/*
 * Keeps one shared battle session: a lazily created instance whose time scale, pause, menu and
 * touch flags and endless-dungeon values last until Destroy drops it. SetTimeScale, StartPause and
 * FinishPause keep currentTimeScale_ matched to Time.timeScale and hold the running value in
 * actualTimeScale_ during a pause. Endless-dungeon values arrive from a HuntingNeedData, flag bits
 * are toggled per EndlessCheatType, and the deck flag's low five bits are read as per-deck
 * markers.
 */
using UnityEngine;

public class HuntingGameManager
{
    /// <summary>
    /// Each value is a bit position in endlessDungeonParam5_ for SetEndlessDungeonCheatValue, from
    /// bit 0 for the first to bit 4 for the last.
    /// </summary>
    public enum EndlessCheatType
    {
        ParameterStrangeness,//能力値の異常
        HitpointStrangeness,//HPの異常
        AbilityStrangeness,//能力の異常
        UnitActionStrangeness,//ユニットの行動順の異常
        ParameterStrangenessEnemy,//能力値の異常(敵ユニット)
    }
    public enum ResultType { EndlessDefeat = 2, EndlessRefuse = 4 }//エンドレス終了種別(CmpHuntingScene.EndlessDungeonEndType の全滅・エラー終了と同じ値)

	static HuntingGameManager instance_;
	
	/// <summary>
	/// Creates the instance on first access under _lock; after Destroy, the next access builds a
	/// new one with Initialize's defaults.
	/// </summary>
	public static HuntingGameManager instance {
        get
        {
            lock (_lock)
            {
                if (instance_ == null)
                {
                    instance_ = new HuntingGameManager();
                }
                return instance_;
            }
        }
    }
	
	public static void Destroy()
	{
		instance_ = null;
	}
	
	/// <summary>
	/// The scale last written to Time.timeScale; 0 while paused.
	/// </summary>
	public float currentTimeScale_{ get; private set; }
	/// <summary>
	/// The scale to restore after a pause; it equals currentTimeScale_ except while paused.
	/// </summary>
	public float actualTimeScale_{ get; private set; }
	public Battle.GameSpeedState gameSpeedState_{ get; set; }
	public bool isMenu_{ get; set; }
	public bool isTouchDisable_{ get; set; }
	bool isPause_ = false;
    string endlessDungeonCode_ = string.Empty;//エンドレスダンジョンコード（ダンジョンによって違う）
    string endlessDungeonParam1_ = string.Empty;//エンドレスダンジョン検索条件(現在は企画ID)
    string endlessDungeonParam2_ = string.Empty;//エンドレスダンジョン浮上先(ダンジョンによって違う)
    string endlessDungeonParam3_ = string.Empty;//魔天折鶴、妨害依頼を「Lost＝徽章なし」で起動した時の場所または歩数を送る(場所、歩数があるときのみ使用する変数)
    string endlessDungeonParam4_ = string.Empty;//妨害依頼：使用目標値、試練：使用妨害
    int endlessDungeonParam5_ = 0;//エンドレスチート(MSBでダンジョン毎にチートフラグを指定->MSBに決定が成された時にビットを立ててチートの対象とする)
    int endlessDungeonEnemyScore_ = 0;//体験版とのスコア比較で使用
    int endlessDungeonDeckFlag_ = 0;//デッキの使用状況

	public HuntingGameManager()
	{
		Initialize();
	}

    void Update()
    {

    }
	
	/// <summary>
	/// Returns unscaled frame time while Time.timeScale is 0, as during StartPause, so timing that
	/// uses it keeps advancing while paused.
	/// </summary>
	public static float nsDeltaTime
	{
		get{
			if( Time.timeScale == 0.0f ){
				return Time.unscaledDeltaTime;
			}else{
				return Time.deltaTime;
			}
		}
	}

	public void SetTimeScale (float _timeScale)
	{
		currentTimeScale_ = _timeScale;
		actualTimeScale_ = currentTimeScale_;
		
		Time.timeScale = currentTimeScale_;
	}
	
	public void StartPause( )
	{
		// Saves the running scale for FinishPause. Calling StartPause twice saves 0, and
		// FinishPause then restores 0.
		actualTimeScale_ = currentTimeScale_;
		currentTimeScale_ = 0.0f;
		
		Time.timeScale = currentTimeScale_;
		isPause_ = true;
	}
	
	public void FinishPause( )
	{
		currentTimeScale_ = actualTimeScale_;
		
		Time.timeScale = currentTimeScale_;
		isPause_ = false;
	}
	
	public bool isPause{
		get{
			return isPause_;
		}
	}
	
	private static object _lock = new object();
	
	public void Initialize ()
	{
		SetTimeScale( 1.0f );
		isPause_ = false;
		gameSpeedState_ = Battle.GameSpeedState.Normal;
		isMenu_ = false;
        endlessDungeonCode_ = string.Empty;
        endlessDungeonParam1_ = string.Empty;
        endlessDungeonParam2_ = string.Empty;
        endlessDungeonParam3_ = string.Empty;
        endlessDungeonParam4_ = string.Empty;
        endlessDungeonParam5_ = 0;
        endlessDungeonEnemyScore_ = 0;
        endlessDungeonDeckFlag_ = 0;
    }

    public string EndlessDungeonCode
    {
        get { return endlessDungeonCode_; }
    }

    public string EndlessDungeonParam1
    {
        set { endlessDungeonParam1_ = value; }
        get { return endlessDungeonParam1_; }
    }

    public string EndlessDungeonParam2
    {
        get { return endlessDungeonParam2_; }
    }

    public string EndlessDungeonParam3
    {
        get { return endlessDungeonParam3_; }
    }

    public string EndlessDungeonParam4
    {
        get { return endlessDungeonParam4_; }
    }

    /// <summary>
    /// Shifts the flags left four bits and ORs in a fresh random value kept to bits 0-3 and 12-15,
    /// so each read differs. Flags 0b00101 become 0x50, and a random 0x1003 gives 0x1053.
    /// </summary>
    public int EndlessDungeonParam5
    {
        get {
            int value = endlessDungeonParam5_ << 4;
            return value | InitEndlessDungeonParam5();
        }
    }

    public int EndlessDungeonEnemyScore
    {
        set { endlessDungeonEnemyScore_ = value; }
        get { return endlessDungeonEnemyScore_; }
    }

    public int EndlessDungeonDeckFlag
    {
        set { endlessDungeonDeckFlag_ = value; }
        get { return endlessDungeonDeckFlag_; }
    }

    public static int InitEndlessDungeonParam5()
    {
        // With int arguments the upper bound is excluded, giving 1 to 99999. The mask can zero the
        // value (16 & 0xF00F = 0), in which case 1 is used instead.
        int result = UnityEngine.Random.Range(1, 100000);
        int mask = 0xF00F;
        result = result & mask;

        if (0 >= result)
        {
            result = 1;
        }

        return result;
    }

    public void SetEndlessDungeonParam5(EndlessCheatType _type, bool _flag) 
    {        
        SetEndlessDungeonCheatValue(ref endlessDungeonParam5_, _type, _flag);
    }

    /// <summary>
    /// Clears bit (int)_type and then sets it from _flag: for type 2, a param of 0b011 becomes
    /// 0b111 with true and stays 0b011 with false.
    /// </summary>
    public static void SetEndlessDungeonCheatValue(ref int _param, EndlessCheatType _type, bool _flag)
    {
        int value = _flag ? 1 : 0;
        value = value << (int)_type;
        int result = _param;
        result &= ~(1 << (int)_type);
        _param = result | value;
    }

    /// <summary>
    /// The code is kept when the incoming one is empty, and params 2 to 5 are always overwritten;
    /// Param1 is set only through its property.
    /// </summary>
    public void SetEndlessDungeonParam(HuntingNeedData _needData)
    {
        if (null != _needData)
        {
            if (!string.IsNullOrEmpty(_needData.endlessDungeonCode_))
            {
                endlessDungeonCode_ = _needData.endlessDungeonCode_;
            }
            endlessDungeonParam2_ = _needData.endlessDungeonParam2_;
            endlessDungeonParam3_ = _needData.endlessDungeonParam3_;
            endlessDungeonParam4_ = _needData.endlessDungeonParam4_;
            endlessDungeonParam5_ = _needData.endlessDungeonParam5_;
        }
    }

    /// <summary>
    /// Refreshes only param 2, keeping the code and the other params from the last
    /// SetEndlessDungeonParam.
    /// </summary>
    public void SetEndlessDungeonParam_FextFloor(HuntingNeedData _needData)
    {
        if (null != _needData)
        {
            endlessDungeonParam2_ = _needData.endlessDungeonParam2_;
        }
    }

    /// <summary>
    /// Returns the lowest of bits 0-4 that is clear in the deck flag, or -1 when all five are set:
    /// flag 0b01011 gives 2.
    /// </summary>
    public int NextEndlessDungeonDeckIndex()
    {
        int result = -1;
        int[] flagIndexList = new int[5];
        int flagCheck = EndlessDungeonDeckFlag;
        //ビットが立ってるか調べる
        for (int i = 0; i < flagIndexList.Length; i++ )
        {
            int check = flagCheck >> i;
            flagIndexList[i] = check & 0x0001;
        }
        //ビットが立ってなかったらリストのi番目にビットが立ってないという意味になるのでそのビットを使えるようにする
        for (int i = 0; i < flagIndexList.Length; i++)
        {
            if (0 == flagIndexList[i])
            {
                result = i;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the set positions among bits 0-4 in ascending order, with the array sized by a first
    /// counting pass: flag 0b10110 gives {1, 2, 4}. Higher bits are ignored.
    /// </summary>
    public int[] UseEndlessDungeonDeckIndexList()
    {
        int[] flagIndexList = new int[5];
        int flagCheck = EndlessDungeonDeckFlag;
        int count = 0;
        //ビットが立ってるか調べる
        for (int i = 0; i < flagIndexList.Length; i++)
        {
            int check = flagCheck >> i;
            flagIndexList[i] = check & 0x0001;
            if (1 == flagIndexList[i])
            {
                count++;
            }
        }
        //ビットが立ってるかチェックしたリストを見ていいて立ってたらリストを埋めていく
        int[] flagDeckIndexList = new int[count];
        count = 0;
        for (int i = 0; i < flagIndexList.Length; i++)
        {
            if (1 == flagIndexList[i])
            {
                flagDeckIndexList[count] = i;
                count++;
            }
        }
        return flagDeckIndexList;
    }
}
