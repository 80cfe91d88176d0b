using UnityEngine;
using System.Collections.Generic;
using DataBase;

/// <summary>
/// SQLite格納用ヴァリュー
/// </summary>
public class ContentValues
{
    private Dictionary<string, object> values_;

    /// <summary>
    /// コンストラクター
    /// Dictionary type
    /// </summary>
    /// <param name="_values"></param>
    public ContentValues(Dictionary<string, object> _values, bool isCopy = false)
    {
        // When isCopy is false the caller's dictionary is shared, so Put and Clear change it and
        // outside edits show here. A copy is shallow, and copying a null dictionary throws.
        if (isCopy)
        {
            values_ = new Dictionary<string, object>(_values);
        }
        else
        {
            values_ = _values;
        }
    }

    /// <summary>
    /// コンストラクター
    /// </summary>
    public ContentValues()
    {
        values_ = new Dictionary<string, object>();
    }

    /// <summary>
    /// データベースに保存されているデータのバリュー値
    /// </summary>
    public Dictionary<string, object> Values
    {
        get
        {
            return values_;
        }
    }

    /// <summary>
    /// データベースへ格納する値を登録する
    /// 登録する値は保存形式に変換できない値が入っていてはならない
    /// </summary>
    /// <param name="_value"></param>
    /// <param name="_key"></param>
    public void Put( string _key, object _value)
    {
        // Existing keys are overwritten rather than rejected, so Put never throws on a duplicate
        // key.
        if (values_.ContainsKey( _key ))
        {
            values_[_key] = _value;
        }
        else
        {
            values_.Add(_key, _value);
        }
    }

    /// <summary>
    /// JavaのClear()相当の関数
    /// </summary>
    public void Clear()
    {
        // values_ is null only when the first constructor got null with isCopy false.
        if( values_ != null )
        {
            values_.Clear();
        }
    }
}
