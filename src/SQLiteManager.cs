/*
 * Wraps SimpleSQLite databases behind static helpers that build SQL text by string formatting and
 * run it on one cached connection per database name. Each operation calls LoadDB, which goes
 * through the lazily created singleton's dictionary, so repeated calls reuse the same
 * SqliteDatabase for a name. The insert, update, delete and select helpers turn ContentValues
 * pairs or value lists into column and value text, quoting strings and doubling any embedded
 * quotes. UpdateCheck compares the write time of the bundled file in StreamingAssets with a tick
 * count kept in save data. When the bundled file is newer, it deletes the copy under
 * persistentDataPath, and DeleteDB then clears every cached connection.
 */
using System.IO;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using SimpleSQLite;


/// <summary>
/// SQLiteManager(SQLite使用クラス)
/// </summary>
public class SQLiteManager
{
    //******************************************
    // SQLiteManagerインスタンス関連
    //******************************************
    private static SQLiteManager instance_;
    /// <summary>
    /// Cache from database name to SqliteDatabase. GetDB fills it one entry at a time, and Clear
    /// empties it all at once.
    /// </summary>
    public Dictionary<string, SqliteDatabase> dbDic_;

    /// <summary>
    /// Only reachable through Instance, so every static helper shares this one dictionary.
    /// </summary>
    private SQLiteManager()
    {
        dbDic_ = new Dictionary<string, SqliteDatabase>();
    }

    /// <summary>
    /// インスタンスを取得
    /// </summary>
    public static SQLiteManager Instance
    {
        get
        {
            // Created on first access and then kept in the static field for the rest of the
            // process.
            if (instance_ != null)
            {
                return instance_;
            }

            instance_ = new SQLiteManager();

            return instance_;
        }
    }

    //******************************************
    // SQLite定数関連
    //******************************************

    //テーブル存在クエリ
    private static readonly string TableCheckFormat = "select name from {0} where type='table' and name='{1}'";

    //INSERT文(カラム指定なしパターン)
    private static readonly string InsertFormat1 = "insert into {0} values({1})";

    //INSERT文(カラム指定ありパターン)
    private static readonly string InsertFormat2 = "insert into {0}({1}) values({2})";

    //SELECT文(条件なしパターン)
    private static readonly string SelectFormat1 = "select {0} from {1}";

    //SELECT文(条件ありパターン)
    private static readonly string SelectFormat2 = "select {0} from {1} where {2}";

    //UPDATE文(条件ありパターン)
    private static readonly string UpdateFormat1 = "update {0} set {1} where {2}";

    //DELETE文(条件なしパターン)
    private static readonly string DeleteFormat1 = "delete from {0}";

    //DELETE文(条件ありパターン)
    private static readonly string DeleteFormat2 = "delete from {0} where {1}";

    //文字列(シングルクォート付き)フォーマット
    private static readonly string TextFormat = "'{0}'";

    //更新カラム設定文
    private static readonly string SetFormat = "{0} = {1}";

    //更新カラム設定文(文字列挿入)
    private static readonly string SetTextFormat = "{0} = '{1}'";

    //SQL結合言語
    private static readonly string ConnectTag = ", ";

    /// <summary>
    /// SQLite(DLCでるデータ)のアップデートを確認する
    /// </summary>
    public static bool UpdateCheck(string _dbName)
    {
        // Returns true only in two cases: the stamp was recorded for the first time, or a newer
        // bundled file caused the cached copy to be deleted. Every other path returns false.
        string destinationPath = string.Empty;

        // The stamp is the bundled file's last write time in UTC, stored as a tick count string.
        // An empty value means it has never been recorded.
        string db_last_update = SaveDataManager.GetInstance().Get(SaveData.SD_STR.test_db_last_update, string.Empty);
        if (string.IsNullOrEmpty(db_last_update))
        {
            //初回起動

            destinationPath = Path.Combine(Application.streamingAssetsPath, _dbName);

            //DBファイルが存在すれば日付をローカルに保存
            if (File.Exists(destinationPath))
            {
                // On first run nothing is deleted. The current write time is simply recorded and
                // true is returned.
                System.DateTime dtime = File.GetLastWriteTimeUtc(destinationPath);
                long ticksTime = dtime.Ticks;

                db_last_update = ticksTime.ToString();

                SaveDataManager.GetInstance().Set(SaveData.SD_STR.test_db_last_update, db_last_update);

                return true;
            }

            return false;
        }
        else
        {
            destinationPath = Path.Combine(Application.streamingAssetsPath, _dbName);

            // Rebuilds the saved instant from its ticks. CompareTo compares tick counts, so a file
            // written at 200 ticks against a stamp of 100 gives a positive result and triggers
            // replacement.
            System.DateTime dt = new System.DateTime(long.Parse(db_last_update));

            //DBファイルが存在すれば日付をチェックして、DBを入れ替える
            if (File.Exists(destinationPath))
            {
                System.DateTime ndt = File.GetLastWriteTimeUtc(destinationPath);
                if (0 < ndt.CompareTo(dt))
                {
                    // This deletes the copy under persistentDataPath, not the bundled file. If no
                    // copy exists or the delete fails, the stamp stays unchanged and the method
                    // ends with false, so the same comparison repeats on the next call.
                    bool isDel = DeleteDB(_dbName);
                    TraceLogUtility.Log("DB Update : " + isDel);
                    if (isDel)
                    {
                        long ticksTime = ndt.Ticks;
                        db_last_update = ticksTime.ToString();
                        // アップデートしたらローカルの更新日を更新する
                        SaveDataManager.GetInstance().Set(SaveData.SD_STR.test_db_last_update, db_last_update);
                        return true;
                    }
                }
                else
                {
                    TraceLogUtility.Log("DB No Update");
                }
            }
            else
            {
                // Without a bundled file there is nothing to compare, so the saved stamp is left
                // as it is.
                return false;
            }

            return false;
        }

    }

    //******************************************
    // SQlite(DataBase)ラッパー関数
    // ※基本操作を行えるようにしています
    //******************************************
    /// <summary>
    /// DBファイルを削除
    /// </summary>
    public static bool DeleteDB(string _dbName)
    {
        // Closes the cached connection for this name before touching the file. CloseDB creates and
        // caches an instance first if none exists yet.
        CloseDB(_dbName);
        // Only the writable copy under persistentDataPath is removed. The StreamingAssets file is
        // not touched.
        string dbPath = Path.Combine(Application.persistentDataPath, _dbName);
        bool isSuccess = false;
        if (File.Exists(dbPath))
        {
            try
            {
                File.Delete(dbPath);
                isSuccess = true;
            }
            catch (IOException e)
            {
                isSuccess = false;
                TraceLogUtility.Log("[SQL] IOException " + e.Message);
            }
            // Runs whether or not the delete succeeded. It drops every cached connection, not only
            // this database's, so the next LoadDB for any name builds a new instance.
            Clear();
        }
        else
        {
        }
        // False when the file was absent or when File.Delete threw an IOException.
        return isSuccess;
    }

    /// <summary>
    /// DBファイルの存在チェック
    /// </summary>
    public static bool CheckDBFile(string _dbName)
    {
        // Checks the same persistentDataPath location that DeleteDB removes from.
        string dbPath = Path.Combine(Application.persistentDataPath, _dbName);
        bool returnValue = false;
        if (System.IO.File.Exists(dbPath))
        {
            returnValue = true;
        }
        return returnValue;
    }


    /// <summary>
    /// DB読込
    /// </summary>
    public static SqliteDatabase LoadDB(string _name)
    {
        // Returns the cached instance for the name, creating and registering one on first use.
        SqliteDatabase db = Instance.GetDB(_name);
        return db;
    }

    /// <summary>
    /// DBの登録をクリアする
    /// </summary>
    public static void Clear()
    {
        // Reading Instance creates the singleton if needed, so this works even before any database
        // was loaded.
        if (Instance != null)
        {
            if (Instance.dbDic_ != null)
            {
                Instance.dbDic_.Clear();
            }
        }
    }

    /// <summary>
    /// DBを閉じます
    /// </summary>
    public static void CloseDB(string _name)
    {
        // Goes through LoadDB, so closing a name that was never loaded first creates and caches an
        // instance. The closed instance stays in the dictionary afterwards.
        SqliteDatabase db = LoadDB(_name);
        if (db != null)
        {
            db.Close();
        }
    }

    /// <summary>
    /// DBを取得する
    /// </summary>
    public SqliteDatabase GetDB(string _name)
    {
        if (dbDic_ != null)
        {
            if (dbDic_.ContainsKey(_name))
            {
                return dbDic_[_name];
            }
            else
            {
                // The name goes straight to the SqliteDatabase constructor, and the exact same
                // string is the cache key, so callers must spell it identically to reuse the
                // entry.
                SqliteDatabase db = new SqliteDatabase(_name);
                dbDic_.Add(_name, db);
                return db;
            }
        }
        return null;
    }

    /// <summary>
    /// 指定テーブルが存在するかチェック
    /// </summary>
    public static bool TableCheck(string _dbName, string _tableName)
    {
        // Looks the name up in sqlite_master, with single quotes in the table name doubled. Any
        // returned row means the table exists.
        string query = string.Format(TableCheckFormat, "sqlite_master", EscapeText(_tableName));
        SqliteDatabase db = LoadDB(_dbName);

        try
        {
            DataTable result = db.ExecuteQuery(query);
            if (result != null)
            {
                if (0 < result.Rows.Count)
                {
                    return true;
                }
            }
        }
        catch (SqliteException e)
        {
            // On a query error the connection is closed and the method reports false, the same
            // result as a missing table.
            TraceLogUtility.WarningLog("[TableCheck Error] " + e.Message);
            db.Close();
        }
        return false;
    }

    /// <summary>
    /// 複数データをインサート
    /// </summary>
    public static void MultiInsert(string _dbName, string _tableName, List<ContentValues> _valuesList, string _uniqueKey = null)
    {
        // Builds a single statement for all rows. For example, rows {id:1, name:"a"} and {id:2,
        // name:"b"} give: insert into T select 1 as id, "a" as name union all select 2, "b".
        if (_valuesList == null || _valuesList.Count == 0)
        {
            return;
        }

        //INSERT文
        //INSERT INTO テーブル名(カラム,カラム)  SELECT カラム値1 as カラム,カラム値2 as カラム
        //UNION ALL SELECT カラム値3 as カラム,カラム値4 as カラム

        string query = "insert into " + _tableName + " select";

        int i = 0;
        // The first row supplies the column aliases. If it is null nothing is inserted, whereas a
        // later null row is just skipped.
        ContentValues _values = _valuesList[i];
        if (_values == null)
        {
            return;
        }

        //一つ目のデータ
        string cols = string.Empty;
        bool isBegin = true;
        foreach (KeyValuePair<string, object> pair in _values.Values)
        {
            string col = pair.Key;
            object value = pair.Value;

            if (!isBegin)
            {
                cols += ",";
            }
            // A null in a column whose name contains the unique key text becomes SQL null. Any
            // other null becomes an empty string.
            if (value == null && !string.IsNullOrEmpty(_uniqueKey) && col.Contains(_uniqueKey))
            {
                cols += " null as " + col;
            }
            else if (value == null)
            {
                cols += " \"\" as " + col;
            }
            //今のところIntしか無いが一応
            else if (value is string)
            {
                // Strings are wrapped in double quotes, with embedded double quotes doubled by
                // EscapeDoubleQuoted.
                cols += " \"" + EscapeDoubleQuoted(value) + "\" as " + col;
            }
            else
            {
                // Other values are written unquoted, using their ToString text.
                cols += " " + value + " as " + col;
            }

            isBegin = false;
        }

        query += cols;

        i++;

        //二つ目以降
        for (int j = i; j < _valuesList.Count; j++)
        {
            // Later rows add values only, matched to the first row's columns by position. Each row
            // must therefore list the same columns in the same order.
            _values = _valuesList[j];
            if (_values == null)
            {
                continue;
            }

            cols = string.Empty;
            bool isUnion = true;
            foreach (KeyValuePair<string, object> pair in _values.Values)
            {
                // The first value of each row opens a new union all select branch.
                if (isUnion)
                {
                    cols += " union all select ";
                }
                else
                {
                    cols += ",";

                }

                object value = pair.Value;
                if (value == null && !string.IsNullOrEmpty(_uniqueKey) && pair.Key.Contains(_uniqueKey))
                {
                    cols += "null";
                }
                else if (value == null)
                {
                    cols += "\"\"";
                }
                else if (value is string)
                {
                    cols += "\"" + EscapeDoubleQuoted(value) + "\"";
                }
                else
                {
                    cols += value;
                }
                isUnion = false;
            }
            query += cols;
        }
        SqliteDatabase db = LoadDB(_dbName);
        // Runs through Insert(SqliteDatabase, string), which does not catch SqliteException.
        Insert(db, query);
    }


    /// <summary>
    /// indexカラム指定でinsert
    /// </summary>
    public static void Insert(string _dbName, string _tableName, ContentValues _values, string _uniqueKey = null)
    {
        // Empty input is ignored. When a unique key is given and a row with that key value already
        // exists, nothing is inserted.
        if (_values == null || _values.Values.Count == 0)
        {
            return;
        }

        if (Insert_forCheck(_dbName, _tableName, _values, _uniqueKey))
        {
            return;
        }

        SqliteDatabase db = LoadDB(_dbName);
        string cols = string.Empty;
        string values = string.Empty;
        // For example, {id:3, name:"O'K"} yields cols "id, name" and values "3, 'O''K'", giving
        // insert into T(id, name) values(3, 'O''K').
        SetColumnAndValue(_values, ref cols, ref values);

        string query = string.Format(InsertFormat2, _tableName, cols, values);
        Insert(db, query);
    }

    /// <summary>
    /// 指定カラムの全データ挿入
    /// </summary>
    public static void Insert(string _dbName, string _tableName, List<object> _values)
    {
        if (_values == null || _values.Count == 0)
        {
            return;
        }
        SqliteDatabase db = LoadDB(_dbName);

        string values = string.Empty;
        // Values go in by position with no column list, so the list must match the table's columns
        // in both count and order.
        SetConnectValue(_values, ref values);

        string query = string.Format(InsertFormat1, _tableName, values);
        Insert(db, query);
    }

    /// <summary>
    /// 重複チェックしながらダブりの無いデータをinsert
    /// </summary>
    public static bool Insert_forCheck(string _dbName, string _tableName, ContentValues _values, string _uniqueKey)
    {
        // Returns true only when the key is given, is found among the values, and already exists
        // in the table. Every other case returns false, which lets the insert go ahead.
        if (_values == null || _values.Values.Count == 0)
        {
            return false;
        }
        if (_uniqueKey == null)
        {
            return false;
        }
        string maxId = null;
        object maxIdValue = null;

        foreach (KeyValuePair<string, object> pair in _values.Values)
        {
            // Takes the first pair whose key equals the unique key exactly, unlike the substring
            // test in MultiInsert.
            if (pair.Key.Equals(_uniqueKey))
            {
                maxId = _uniqueKey;
                maxIdValue = pair.Value;
                break;
            }
        }
        // Produces, for example, id = 5 for a number or name = 'O''K' for a string. This becomes
        // the where clause of a select on the key column.
        string where = string.Format(SetFormat, maxId, maxIdValue);
        if (maxIdValue is string)
        {
            where = string.Format(SetTextFormat, maxId, EscapeText(maxIdValue));
        }
        // Select returns null on an SQL error, and that is treated here as no duplicate.
        DataTable table = Select(_dbName, _tableName, new string[] { _uniqueKey }, where);
        if (table != null)
        {
            if (0 < table.Rows.Count)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// insert
    /// </summary>
    public static void Insert(SqliteDatabase _db, string _query)
    {
        // SqliteException is not caught here, so it propagates to the caller.
        _db.ExecuteNonQuery(_query);
    }

    /// <summary>
    /// Update(カラム指定可能)
    /// </summary>
    public static bool Update(string _dbName, string _tableName, ContentValues _values, string _where)
    {
        if (_values == null || _values.Values.Count == 0)
        {
            return false;
        }
        var db = LoadDB(_dbName);

        string sets = string.Empty;
        // The _where text is inserted verbatim, so the caller must quote and escape its own
        // values. For example, {hp:10, name:"a"} with id = 1 gives update T set hp = 10, name =
        // 'a' where id = 1.
        SetValue(_values, ref sets);

        string query = string.Format(UpdateFormat1, _tableName, sets, _where);
        return Update(db, query);
    }

    /// <summary>
    /// 更新
    /// </summary>
    public static bool Update(SqliteDatabase _db, string _query)
    {
        // True when the statement ran. On SqliteException the message is logged, the connection is
        // closed and false is returned.
        try
        {
            _db.ExecuteNonQuery(_query);
            return true;
        }
        catch (SqliteException e)
        {
            TraceLogUtility.WarningLog(e.Message);
            _db.Close();
            return false;
        }
    }

    /// <summary>
    /// 削除(指定カラム削除)
    /// </summary>
    public static void Delete(string _dbName, string _tableName, string _where = null)
    {
        // A missing table makes this a silent no-op rather than an SQL error.
        if (!TableCheck(_dbName, _tableName))
        {
            return;
        }
        var db = LoadDB(_dbName);

        string query = string.Empty;
        // A null condition deletes every row of the table.
        if (_where != null)
        {
            query = string.Format(DeleteFormat2, _tableName, _where);
        }
        else
        {
            query = string.Format(DeleteFormat1, _tableName);
        }

        Delete(db, query);
    }

    /// <summary>
    /// 削除(クエリ指定)
    /// </summary>
    public static void Delete(SqliteDatabase _db, string _query)
    {
        try
        {
            // Errors are logged and the connection is closed, but the caller gets no sign of
            // failure.
            _db.ExecuteNonQuery(_query);
        }
        catch (SqliteException e)
        {
            TraceLogUtility.WarningLog("[SQLite#Delete] " + e.Message);
            _db.Close();
        }
    }

    /// <summary>
    /// シンプル検索
    /// </summary>
    public static DataTable Select(string _dbName, string _tableName, string[] _column, string _where = null)
    {
        var db = LoadDB(_dbName);
        // select
        string valueStr = string.Empty;
        // Columns are joined with ", ", so {"id","name"} becomes select id, name from T. The
        // _where text is used verbatim.
        SetColumn(_column, ref valueStr);

        string query = string.Empty;
        if (_where != null)
        {
            query = string.Format(SelectFormat2, valueStr, _tableName, _where);
        }
        else
        {
            query = string.Format(SelectFormat1, valueStr, _tableName);
        }
        return Select(db, query);
    }

    /// <summary>
    /// 検索
    /// </summary>
    public static DataTable Select(SqliteDatabase _db, string _query)
    {
        // Stays null when the query throws SqliteException, in which case the connection is closed
        // before returning.
        DataTable result = null;
        try
        {
            result = _db.ExecuteQuery(_query);
        }
        catch (SqliteException e)
        {
            _db.Close();
            TraceLogUtility.WarningLog("[SQLite#Select] " + e.Message);
        }
        return result;
    }

    /// <summary>
    /// カラム名、Insert文を取得する
    /// </summary>
    private static void SetColumnAndValue(ContentValues _contentValues, ref string _column, ref string _value)
    {
        // Enumerates the pairs once so column names and values stay in the same order. Strings are
        // single-quoted and escaped, and null non-string values become null.
        int i = 0;
        foreach (KeyValuePair<string, object> pair in _contentValues.Values)
        {
            if (0 < i)
            {
                _column += ConnectTag;
                _value += ConnectTag;
            }
            _column += pair.Key;
            if (pair.Value is string)
            {
                _value += string.Format(TextFormat, EscapeText(pair.Value));
            }
            else
            {
                _value += pair.Value != null ? pair.Value : "null";
            }
            i++;
        }
    }

    /// <summary>
    /// カラム名のSQL文を取得
    /// </summary>
    private static void SetColumn(string[] _column, ref string _selection)
    {
        // Appends to whatever _selection already holds. An empty array leaves it unchanged.
        for (int i = 0; i < _column.Length; i++)
        {
            if (0 < i)
            {
                _selection += ConnectTag;
            }
            _selection += _column[i];
        }
    }

    /// <summary>
    /// Insert文を取得する
    /// </summary>
    private static void SetConnectValue(List<object> _connectValues, ref string _str)
    {
        for (int i = 0; i < _connectValues.Count; i++)
        {
            if (0 < i)
            {
                _str += ConnectTag;
            }
            // Strings become quoted literals with single quotes doubled. Other values are written
            // through ToString.
            if (_connectValues[i] is string)
            {
                _str += string.Format(TextFormat, EscapeText(_connectValues[i]));
            }
            else
            {
                _str += _connectValues[i];
            }
        }
    }

    /// <summary>
    /// Update文を取得する
    /// </summary>
    private static void SetValue(ContentValues _contentValues, ref string _set)
    {
        var i = 0;
        foreach (KeyValuePair<string, object> pair in _contentValues.Values)
        {
            if (0 < i)
            {
                _set += ConnectTag;
            }
            string value = string.Empty;
            // 数字文字判別
            if (pair.Value is string)
            {
                value += string.Format(TextFormat, EscapeText(pair.Value));
            }
            else
            {
                value += pair.Value;
            }
            // Each pair becomes "key = value", joined with ", ", with strings single-quoted and
            // escaped by EscapeText.
            _set += string.Format(SetFormat, pair.Key, value);

            i++;
        }
    }

    /// <summary>
    /// シングルクォート囲み用に文字列をエスケープする
    /// </summary>
    private static string EscapeText(object _value)
    {
        if (_value == null)
        {
            return string.Empty;
        }
        // Doubles each single quote so the text can sit inside '...'; for example, O'K becomes
        // O''K. A null input gives an empty string.
        return _value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// ダブルクォート囲み用に文字列をエスケープする
    /// </summary>
    private static string EscapeDoubleQuoted(object _value)
    {
        if (_value == null)
        {
            return string.Empty;
        }
        // Same as EscapeText but for double quotes; for example, say "hi" becomes say ""hi"".
        return _value.ToString().Replace("\"", "\"\"");
    }
}
