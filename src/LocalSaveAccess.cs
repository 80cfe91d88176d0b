/*
 * Reads and writes the local save database, whose one shown table stores a flag per unit image
 * name. GetHuntUnitNewData selects rows by image name. UpdateUnitNewData updates or inserts one
 * row keyed by image_name. DeleteDB removes the file, and DeleteDBTable clears that table through
 * SQLiteManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using tentacle.conversion;
using SaveData;

/// <summary>
/// ローカルセーブ情報アクセサ
/// </summary>
public class LocalSaveAccess {

    // ローカルセーブファイル名
    public static readonly string DB_FILE_NAME = "localsave.db";

    /// <summary>
    /// ローカルセーブ保存時のテーブル名
    /// </summary>
    public static readonly string DB_TABLE_hunt_unit_new = "hunt_unit_new_list";


    /// <summary>
    /// ローカルセーブ保存時のパラメーター
    /// </summary>
    public enum HuntUnitNewParam {
        /// <summary>
        /// Member names double as column names through ToString.
        /// </summary>
        image_name = 0,
        flag = 1,
    }



    //
    //
    // メソッド
    //
    //


    /// <summary>
    /// ローカルセーブ削除
    /// </summary>
    /// <returns></returns>
    public static bool DeleteDB() {
        return SQLiteManager.DeleteDB(DB_FILE_NAME);
    }
    
    /// <summary>
    /// ローカルセーブテーブルだけ削除
    /// </summary>
    /// <returns></returns>
    public static IEnumerator DeleteDBTable() {
        
        // Yields one frame first. The table is touched only when CheckDBFile reports the file, so
        // a missing database is left alone.
        yield return 0;

        if( SQLiteManager.CheckDBFile( DB_FILE_NAME ) ){
            //ローカルセーブテーブル削除
            SQLiteManager.Delete(DB_FILE_NAME, DB_TABLE_hunt_unit_new, null);
            yield return 0;
        }

    }

    /// <summary>
    /// 新規遭遇ユニットリスト読み込み
    /// </summary>
    /// <returns></returns>
    public static List<ContentValues> GetHuntUnitNewData( List<string> _imgNameList )
    {
        List<ContentValues> _valueList = new List<ContentValues>();

        string _where = null;
        // A null or empty list leaves _where null, which selects every row.
        if( _imgNameList != null ) {
            string _joinArgs = string.Empty;

            foreach (string _imgName in _imgNameList) {

                if( !string.IsNullOrEmpty(_joinArgs) ) {
                    _joinArgs += ",";
                }

                // Each name is wrapped in single quotes, with embedded quotes doubled and null
                // treated as empty. For example, [a, b'c] gives image_name in('a','b''c').
                _joinArgs += string.Format("'{0}'", (_imgName ?? string.Empty).Replace("'", "''"));
            }

            if( !string.IsNullOrEmpty(_joinArgs) ) {
                _where = string.Format("{0} in({1})", LocalSaveAccess.HuntUnitNewParam.image_name.ToString(), _joinArgs);
            }
        }

        DataTable _dt = SQLiteManager.Select(DB_FILE_NAME, DB_TABLE_hunt_unit_new, new string[] { "*" }, _where );

        // Rows are read straight from the returned table and wrapped without copying.
        foreach (DataRow _dr in _dt.Rows) {
            ContentValues _value = new ContentValues((Dictionary<string, object>)_dr, false);
            _valueList.Add(_value);
        }

        return _valueList;
    }

    /// <summary>
    /// 新規遭遇ユニット情報の更新を行う
    /// </summary>
    /// <returns></returns>
    public static bool UpdateUnitNewData(string _imgName, int _flag)
    {
        ContentValues _value = new ContentValues();

        string _whereImgName = LocalSaveAccess.HuntUnitNewParam.image_name.ToString();

        _value.Put(_whereImgName, _imgName);
        _value.Put(LocalSaveAccess.HuntUnitNewParam.flag.ToString(), _flag);

        // Insert_forCheck is consulted with image_name as the key. When it returns true, the
        // existing row is updated and Update's result is returned.
        bool _isExist = SQLiteManager.Insert_forCheck(DB_FILE_NAME, DB_TABLE_hunt_unit_new, _value, _whereImgName);
        if( _isExist ) {
            return SQLiteManager.Update(DB_FILE_NAME, DB_TABLE_hunt_unit_new, _value, _whereImgName);
        }

        // Otherwise the row is inserted synchronously through the single-row overload, and true is
        // returned whatever the insert's outcome.
        InsertDB(DB_TABLE_hunt_unit_new, _value, _whereImgName);

        return true;
    }

    /// <summary>
    /// DBにデータを挿入するコルーチン（ArrayList）
    /// </summary>
    /// <param name="_tableName"></param>
    /// <param name="_valueList"></param>
    private static IEnumerator InsertDB( string _tableName, ContentValues[] _valueList, string _uniqueKey = null, System.Action<int> _callback=null)
    {
        // Being an iterator, this runs nothing until it is enumerated, for example by
        // StartCoroutine. It then inserts one row per frame and passes the 0-based index to the
        // callback.
        if( _valueList != null) {
            for (int i = 0; i < _valueList.Length; ++i) {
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
    /// <param name="_valueList"></param>
    private static void InsertDB(string _tableName, ContentValues _value, string _uniqueKey = null)
    {
        SQLiteManager.Insert(DB_FILE_NAME, _tableName, _value, _uniqueKey);
    }
}
