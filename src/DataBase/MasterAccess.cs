/*
 * Names the master SQLite file and its tables, reads and inserts rows through SQLiteManager, and
 * tracks whether a saved database file has changed. Reads return ContentValues wrappers, and
 * CheckMasterParam reshapes them so each row carries exactly the keys of a given enum. Inserts are
 * Unity coroutines: the public entry points start the private ones on a caller-supplied
 * MonoBehaviour and report progress through a callback. Change tracking pairs two methods around
 * the Version record. UpdateVersion stores the file's MD5 and last-write ticks as JSON in the
 * save-data slot db_version. AlterCheck recomputes both values and compares them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using tentacle.conversion;

/// <summary>
/// マスター情報アクセサ
/// </summary>
public class MasterAccess
{
    // マスターデータファイル名
    public static readonly string DB_FILE_NAME = "master.db";

    // マスターテーブル名
    // ハンティングステージパラメータ
    public static readonly string TABLE_NAME_hunt_stage = "hunt_stage_list";
    // ハンティングエリアパラメータ
    public static readonly string TABLE_NAME_hunt_area = "hunt_area_list";
    // ハンティング報酬パラメータ
    public static readonly string TABLE_NAME_hunt_drop = "hunt_drop_list";
    // ユニットパラメータ
    public static readonly string TABLE_NAME_unit = "unit_list";
    // 装備素材パラメータ
    public static readonly string TABLE_NAME_material = "material_list";
    // 装備品パラメータ
    public static readonly string TABLE_NAME_equip = "equip_list";
    // ユニット能力パラメータ情報
    public static readonly string TABLE_NAME_ability = "ability_list";
    // パーティー能力パラメータ情報
    public static readonly string TABLE_NAME_party_ability = "party_ability_list";
    // ユニット能力タイプ情報
    public static readonly string TABLE_NAME_ability_type = "ability_type_list";
    // 武器種情報
    public static readonly string TABLE_NAME_fitment_type = "fitment_type_list";
    // 種属情報
    public static readonly string TABLE_NAME_subspecies_type = "subspecies_type_list";
    // 素材種類情報
    public static readonly string TABLE_NAME_material_type = "material_type_list";
    // 素材リスト情報
    public static readonly string TABLE_NAME_material_power_type = "material_power_type_list";
    // ユニット経験値パラメータ情報
    public static readonly string TABLE_NAME_unit_exp = "unit_exp_list";
    //  ユニット分解パラメータ情報
    public static readonly string TABLE_NAME_unit_dismantle = "unit_dismantle_list";
    // ユニット図鑑パラメータ情報
    public static readonly string TABLE_NAME_unit_library = "unit_library";
    // チャットママスゴイアドバイスパラメータ情報
    public static readonly string TABLE_NAME_chat_message = "chat_message_list";
    // ユニット進化
    public static readonly string TABLE_NAME_unit_evolution = "unit_evolution_list";
    // 施設テーブル名
    public static readonly string TABLE_NAME_facility = "facility_list";
	// 傭兵進化
	public static readonly string TABLE_NAME_mercenary_exp = "mercenary_exp_list";
    // ひとりごとテーブル名
    public static readonly string TABLE_NAME_hunt_scenario_group = "hunt_scenario_group_list";
    // 称号
    public static readonly string TABLE_NAME_war_title = "war_title_list";
    // キャラクター顔画像
    public static readonly string TABLE_NAME_scenario_face = "scenario_face_list";
    //ゲームパラメータ
    public static readonly string TABLE_NAME_game_param = "game_param_list";

    // テーブル名リスト
    public static readonly string[] TABLE_NAME_LIST = new string[]
    {
        TABLE_NAME_hunt_stage,
        TABLE_NAME_hunt_area,
        TABLE_NAME_hunt_drop,
        TABLE_NAME_unit,
        TABLE_NAME_material,
        TABLE_NAME_equip,
        TABLE_NAME_ability,
        TABLE_NAME_party_ability,
        TABLE_NAME_ability_type,
        TABLE_NAME_fitment_type,
        TABLE_NAME_subspecies_type,
        TABLE_NAME_material_type,
        TABLE_NAME_material_power_type,
        TABLE_NAME_unit_exp,
        TABLE_NAME_unit_dismantle,
        TABLE_NAME_unit_library,
        TABLE_NAME_chat_message,
        TABLE_NAME_unit_evolution,
        TABLE_NAME_facility,
        TABLE_NAME_mercenary_exp,
        TABLE_NAME_hunt_scenario_group,
        TABLE_NAME_war_title,
        TABLE_NAME_scenario_face,
        TABLE_NAME_game_param,
    };


    /// <summary>
    /// Exercises Version serialization and the change-tracking pair. It builds two Version records
    /// and logs each one's JSON and the combined dictionary. It then logs AlterCheck on
    /// TestMaster.db before and after UpdateVersion. If that file is absent, UpdateVersion stores
    /// nothing and both checks return New. If the file exists and is not touched in between, the
    /// second check is OK when the stored record reads back as written.
    /// </summary>
    public static void Test() {
        IDictionary<string, object> dic = new Dictionary<string, object>();

        DataBase.Version _dat = new DataBase.Version("test");

        string _dat1 = "1";
        string _dat2 = "2015/10/08";
        string _dat3 = "wewwekjmmfw11103";

        _dat.Set(_dat1, _dat2, _dat3);

        string jj = _dat.Json();

        dic.Add(_dat.Name, _dat.DataList);

        TraceLogUtility.Log("Test:  " + jj);

        // --------
        DataBase.Version _dat_tes2 = new DataBase.Version("test2");

        string _tes2_1 = "1.1";
        string _tes2_2 = "2015/10/06";
        string _tes2_3 = "ee35325sewajo89";

        _dat_tes2.Set(_tes2_1, _tes2_2, _tes2_3);

        string jj2 = _dat_tes2.Json();

        dic.Add(_dat_tes2.Name, _dat_tes2.DataList);

        TraceLogUtility.Log("Test2:  " + jj2);
        // --------
        
        string _json = MiniJSON.Json.Serialize(dic);


        TraceLogUtility.Log("json :  " + _json);
        
        TraceLogUtility.Log(string.Empty + AlterCheck("TestMaster.db"));
        UpdateVersion("TestMaster.db");

        TraceLogUtility.Log(string.Empty + AlterCheck("TestMaster.db"));
    }


    /// <summary>
    /// ヴァージョンを保存しているファイルの更新チェック
    /// </summary>
    /// <param name="_dbName"></param>
    /// <returns></returns>
    public static AlterState AlterCheck( string _dbName ) {

        // One save-data slot holds the record for every _dbName. The name passed in only labels
        // the Version object below; it does not select which record is read.
        string _datL = SaveDataManager.GetInstance().Get(SaveData.SD_STR.db_version, string.Empty);
        

        // A missing stored record counts as New even if the database file is present.
        if( string.IsNullOrEmpty(_datL) ) {
            // ファイルがない
            return AlterState.New;
        }


        JsonData jd = new JsonData();

        // The stored text is the JSON written by UpdateVersion, and Parse copies its ver, date and
        // checksum into _ver.
        jd.Parse(_datL);

		DataBase.Version _ver = new DataBase.Version( _dbName );
		_ver.Parse(jd);

        TraceLogUtility.Log("+++++++++++ " + _ver.Json());


        // The file is looked up under Application.persistentDataPath, the same place UpdateVersion
        // hashes it.
        string _path = System.IO.Path.Combine(Application.persistentDataPath, _dbName);

        if (System.IO.File.Exists(_path))
        {
            // The whole file is read as UTF-8 text and hashed with DataUtility.MD5, exactly as in
            // UpdateVersion, so both sides produce comparable strings.
            System.IO.StreamReader _reader = new System.IO.StreamReader(_path, System.Text.Encoding.UTF8);
            string _data = _reader.ReadToEnd();
            _reader.Close();

            string _md5 = DataUtility.MD5(_data);
            TraceLogUtility.Log("check md5 : " + _md5);


            // The UTC last-write time is compared as its tick count in decimal text. Any rewrite
            // of the file, even with identical bytes, changes this value and turns the result into
            // Alter.
            System.DateTime _dt = System.IO.File.GetLastWriteTimeUtc(_path);
            long _md5date = _dt.Ticks;


            // check
            TraceLogUtility.Log("check CheckSum_ : " + _ver.CheckSum_);


            // Both flags start false, so a checksum or date missing from the stored record fails
            // its comparison.
            bool _f_Chsm = false;
            bool _f_Date = false;

            if( !string.IsNullOrEmpty(_ver.CheckSum_) && _ver.CheckSum_.Equals( _md5 )) {
                _f_Chsm = true;
            }

            if( !string.IsNullOrEmpty(_ver.Date) && _ver.Date.Equals( _md5date.ToString() ) ) {
                _f_Date = true;
            }



            // Only a match on both gives OK. For example, the same checksum with a different tick
            // count falls through to Alter.
            if (_f_Chsm && _f_Date)
            {
                return AlterState.OK;
            }
        }
        else
        {
            // A stored record with no file on disk is also reported as New.
            return AlterState.New;
        }
        
        return AlterState.Alter;
    }

    /// <summary>
    /// Records the file's current state so a later AlterCheck returns OK until the file is
    /// rewritten. Call it after the file has been fully written. When the file does not exist,
    /// nothing is stored and any earlier record is kept. The ver field is always "1".
    /// </summary>
    public static void UpdateVersion( string _dbName ) {
        string _path = System.IO.Path.Combine(Application.persistentDataPath, _dbName);

        if (System.IO.File.Exists(_path)) {
            System.IO.StreamReader _reader = new System.IO.StreamReader(_path, System.Text.Encoding.UTF8);
            string _data = _reader.ReadToEnd();
            _reader.Close();

            string _md5 = DataUtility.MD5(_data);

            System.DateTime _dt = System.IO.File.GetLastWriteTimeUtc(_path);
            long _md5date = _dt.Ticks;

            DataBase.Version _ver = new DataBase.Version( _dbName );
            _ver.Set("1", _md5date.ToString(), _md5);

            string _verS = _ver.Json();

            TraceLogUtility.Log("update md5 : " + _md5);

            SaveDataManager.GetInstance().Set(SaveData.SD_STR.db_version, _verS ); 
        }
    }



    //
    //
    // メソッド
    //
    //



    /// <summary>
    /// マスター削除
    /// </summary>
    /// <returns></returns>
    public static bool DeleteDB()
    {
        // Returns SQLiteManager.DeleteDB's result for master.db. The db_version record is left in
        // place, so once the file is gone AlterCheck reports New.
        return SQLiteManager.DeleteDB(DB_FILE_NAME);
    }

    /// <summary>
    /// マスターパラメータチェック
    /// </summary>
    /// <param name="_valueList"></param>
    public static ContentValues[] CheckMasterParam<T>( ContentValues[] _valueList )
    {
        // The result has one entry per input row, in the same order. _valueList must not be null,
        // since its Length is read first.
        ContentValues[] _retValueList = new ContentValues[ _valueList.Length ];
        int _index = 0;
        foreach( ContentValues _values in _valueList )
        {
            ContentValues _retVal = new ContentValues();
            // T must be an enum type, or Enum.GetValues throws. Each member name becomes a key:
            // present keys keep their value, absent ones are set to null, and keys not in T are
            // dropped. For example, T with members id and name turns the row {id:1, rank:3} into
            // {id:1, name:null}.
            foreach( T _p in System.Enum.GetValues(typeof(T)) )
            {
                string _param = _p.ToString();
                if( _values.Values.ContainsKey( _param ) )
                {
                    _retVal.Put(_param, _values.Values[_param]);
                }
                else
                {
                    _retVal.Put(_param, null);
                }
            }
            _retValueList[ _index ] = _retVal;
            ++_index;
        }

        return _retValueList;
    }

    /// <summary>
    /// テーブルの全データを取得する
    /// </summary>
    /// <param name="_tableName"></param>
    public static List<ContentValues> SelectTableAll(string _tableName)
    {
        // Returns an empty list, never null, when the query yields no table or no rows.
        List<ContentValues> _valueList = new List<ContentValues>();
        DataTable _dt = SQLiteManager.Select(DB_FILE_NAME, _tableName, new string[] { "*" }, null);
        if (_dt != null && 0 < _dt.Rows.Count)
        {
            foreach (DataRow _dr in _dt.Rows)
            {
                // isCopy is false, so the ContentValues keeps the dictionary the row converts to
                // instead of copying it.
                ContentValues _value = new ContentValues((Dictionary<string, object>)_dr, false);
                _valueList.Add(_value);
            }
        }
        return _valueList;
    }

    /// <summary>
    /// 条件に合うテーブルのデータを取得する（条件が空なら全データ）
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_where"></param>
    public static List<ContentValues> SelectTable(string _tableName, string _where = null)
    {
        if (string.IsNullOrEmpty(_where))
        {
            return SelectTableAll(_tableName);
        }

        List<ContentValues> _valueList = new List<ContentValues>();
        // _where is passed to SQLiteManager.Select unchanged, so callers must quote any values
        // themselves, as LocalSaveAccess.GetHuntUnitNewData does.
        DataTable _dt = SQLiteManager.Select(DB_FILE_NAME, _tableName, new string[] { "*" }, _where);
        if (_dt != null && 0 < _dt.Rows.Count)
        {
            foreach (DataRow _dr in _dt.Rows)
            {
                ContentValues _value = new ContentValues((Dictionary<string, object>)_dr, false);
                _valueList.Add(_value);
            }
        }
        return _valueList;
    }

    /// <summary>
    /// マスターログインデータをDBインサート
    /// </summary>
    /// <param name="_valueList"></param>
    /// <param name="_callback"></param>
    public static IEnumerator InsertMasterDB( MonoBehaviour _mono, string _masterParam, ContentValues[] _valueList, string _uniqueKey = null, System.Action<int> _callback = null )
    {
        // Yielding the started coroutine makes the caller wait until every row is inserted, one
        // row per frame. The optional parameters come in the order uniqueKey then callback, the
        // reverse of MultiInsertMasterDB.
        yield return _mono.StartCoroutine(InsertDB(_masterParam, _valueList, _uniqueKey, _callback));
    }




    /// <summary>
    ///  Sql文を少なくするため複数インサートする
    /// </summary>
    /// <param name="_mono"></param>
    /// <param name="_masterParam"></param>
    /// <param name="_list"></param>
    /// <param name="_callback"></param>
    /// <param name="_uniqueKey"></param>
    /// <returns></returns>
    public static IEnumerator MultiInsertMasterDB(MonoBehaviour _mono, string _masterParam, List<List<ContentValues>> _list, System.Action<int> _callback = null, string _uniqueKey = null)
    {
        // Waits one frame before doing anything, even when the list is null.
        yield return 0;

        if (_list == null)
        {
            yield break;
        }

        yield return _mono.StartCoroutine(MultiInsertDB( _masterParam, _list, _callback, _uniqueKey));
    }

    /// <summary>
    /// DBにデータを挿入するコルーチン（ArrayList）
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_list"></param>
    private static IEnumerator MultiInsertDB(string _tableName, List<List<ContentValues>> _list, System.Action<int> _callback = null, string _uniqueKey = null)
    {
        if (_list != null)
        {
            // Each inner list becomes one SQLiteManager.MultiInsert call. The callback receives
            // the 1-based count of batches done, so three batches give 1, 2, 3. All batches run in
            // the same frame, because the single yield comes after the loop.
            for (int i = 0; i < _list.Count; ++i)
            {
                List<ContentValues> _valuesList = _list[i];
                SQLiteManager.MultiInsert(DB_FILE_NAME, _tableName, _valuesList, _uniqueKey);
                if (_callback != null)
                {
                    _callback(i + 1);
                }
            }

            yield return 0;
        }
    }

    /// <summary>
    /// DBにデータを挿入するコルーチン（ArrayList）
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_valueList"></param>
    private static IEnumerator InsertDB( string _tableName, ContentValues[] _valueList, string _uniqueKey = null, System.Action<int> _callback=null)
    {
        if( _valueList != null) {
            // Inserts one row per frame. The callback gets the 0-based index of the row just
            // inserted, before the yield, so three rows give 0, 1, 2 over three frames.
            for (int i = 0; i < _valueList.Length; ++i) {
                // This resolves to the non-iterator overload below, so the insert happens
                // immediately rather than being deferred.
                InsertDB(_tableName, _valueList[i], _uniqueKey);
                if( _callback != null ){
                    _callback( i );
                }
                yield return 0;
            }
        }
    }

    /// <summary>
    /// DBにデータを挿入するコルーチン（IDictionary）
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_value"></param>
    private static void InsertDB(string _tableName, ContentValues _value, string _uniqueKey = null)
    {
        SQLiteManager.Insert(DB_FILE_NAME, _tableName, _value, _uniqueKey);
    }

    /// <summary>
    /// マスター更新状態
    /// </summary>
    public enum AlterState {
        /// <summary>
        /// New means there is no stored record or no file. OK means the stored checksum and tick
        /// count both match the file. Alter means the file exists but at least one of them differs.
        /// </summary>
        New = 0,
        OK = 1,
        Alter = 2,
    }
}

namespace DataBase
{
    /// <summary>
    /// A JsonBase record with three string fields, ver, date and checksum, kept in its data under
    /// the TAG_ keys. Name is held separately and is not part of that data. UpdateVersion fills
    /// date with last-write ticks and checksum with an MD5, and AlterCheck reads them back through
    /// Parse.
    /// </summary>
    public class Version : JsonBase
    {
        private string name_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_name"></param>
        public Version(string _name)
        {
            name_ = _name;
        }

        public static readonly string TAG_VER = "ver";
        public static readonly string TAG_DATE = "date";
        public static readonly string TAG_CHECKSUM = "checksum";

        /// <summary>
        /// 破壊
        /// </summary>
        public void Destroy()
        {
            Clear();

            data_ = null;
        }


        /// <summary>
        /// 名前をかえます
        /// </summary>
        public string Name
        {
            get
            {
                return name_;
            }

            set
            {
                name_ = value;
            }
        }


        public string Ver
        {
            get
            {
                return (string)GetData(TAG_VER);
            }
        }

        public string Date
        {
            get
            {
                return (string)GetData(TAG_DATE);
            }
        }

        public string CheckSum_
        {
            get
            {
                return (string)GetData(TAG_CHECKSUM);
            }
        }


        /// <summary>
        /// データを詰め込みます
        /// </summary>
        /// <param name="_ver"></param>
        /// <param name="_date"></param>
        /// <param name="_checksum"></param>
        public void Set(string _ver, string _date, string _checksum)
        {
            SetData(TAG_VER, _ver);
            SetData(TAG_DATE, _date);
            SetData(TAG_CHECKSUM, _checksum);
        }


        /// <summary>
        /// jsonからデータを詰め込みます
        /// </summary>
        /// <param name="_json"></param>
        public void Parse(JsonData _json)
        {
            // A null JsonData leaves the current values unchanged.
            if( _json == null ) {
                return;
            }

            // Each field is replaced by whatever GetString returns for its key, even when that key
            // is absent from the JSON.
            SetData(TAG_VER, _json.GetString(TAG_VER));
            SetData(TAG_DATE, _json.GetString(TAG_DATE));
            SetData(TAG_CHECKSUM, _json.GetString(TAG_CHECKSUM));
        }

    }
}
