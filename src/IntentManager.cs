/*
 * Passes parameters between scenes. A caller fills an Intent with typed values and registers it
 * under a string key, and the next scene fetches it with getIntent. Each Intent keeps five
 * separate dictionaries, one per value kind, so a key stored with putInt is invisible to getString
 * or getObject. The manager holds references to Intents, so removing or clearing through it
 * empties the same object any scene still holds.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シーン遷移間のデータ管理クラス
/// </summary>
public class IntentManager : Singleton<IntentManager>
{
    //--------------------------------------------------------//

    #region 各種宣言.

    /// <summary> パラメータ等を受け取るインテント </summary>
    public class Intent
    {
        /// <summary>
        /// Keys are per map: after putInt("a", 1), getString("a") returns the default "" because
        /// the string map has no "a".
        /// </summary>
        private Dictionary<string, int> mInt;
        private Dictionary<string, string> mString;
        private Dictionary<string, float> mFloat;
        private Dictionary<string, bool> mBool;
        private Dictionary<string, object> mObject;

        /// <summary>
        /// ctor
        /// </summary>
        public Intent()
        {
            mInt = new Dictionary<string, int>();
            mString = new Dictionary<string, string>();
            mFloat = new Dictionary<string, float>();
            mBool = new Dictionary<string, bool>();
            mObject = new Dictionary<string, object>();
        }

        //----------//

        /// <summary>
        /// int型のパラメータ保存
        /// </summary>
        /// <param name="_key"></param> キー値.
        /// <param name="_int"></param> 値.
        public void putInt(string _key, int _int)
        {
            // Inserts or overwrites, so a second put with the same key replaces the value. A null
            // key makes Dictionary throw ArgumentNullException from ContainsKey.
            if (mInt != null)
            {
                if (mInt.ContainsKey(_key))
                {
                    mInt[_key] = _int;
                }
                else
                {
                    mInt.Add(_key, _int);
                }
            }
        }

        /// <summary>
        /// string型のパラメータ保存
        /// </summary>
        /// <param name="_key"></param> キー値.
        /// <param name="_string"></param> 値.
        public void putString(string _key, string _string)
        {
            // Follows the same insert-or-overwrite rule. A null string is stored as is, and
            // getString later returns it instead of the default.
            if (mString != null)
            {
                if (mString.ContainsKey(_key))
                {
                    mString[_key] = _string;
                }
                else
                {
                    mString.Add(_key, _string);
                }
            }
        }

        /// <summary>
        /// float型のパラメータ保存
        /// </summary>
        /// <param name="_key"></param> キー値.
        /// <param name="_float"></param> 値.
        public void putFloat(string _key, float _float)
        {
            if (mFloat != null)
            {
                if (mFloat.ContainsKey(_key))
                {
                    mFloat[_key] = _float;
                }
                else
                {
                    mFloat.Add(_key, _float);
                }
            }
        }

        /// <summary>
        /// bool型のパラメータ保存
        /// </summary>
        /// <param name="_key"></param> キー値.
        /// <param name="_bool"></param> 値.
        public void putBool(string _key, bool _bool)
        {
            if (mBool != null)
            {
                if (mBool.ContainsKey(_key))
                {
                    mBool[_key] = _bool;
                }
                else
                {
                    mBool.Add(_key, _bool);
                }
            }
        }

        /// <summary>
        /// Object型のパラメータ保存
        /// </summary>
        /// <param name="_key"></param> キー値.
        /// <param name="_object"></param> 値.
        public void putObject(string _key, object _object)
        {
            if (mObject != null)
            {
                if (mObject.ContainsKey(_key))
                {
                    mObject[_key] = _object;
                }
                else
                {
                    mObject.Add(_key, _object);
                }
            }
        }

        //----------//

        /// <summary>
        /// int型のパラメータ取得
        /// </summary>
        /// <param name="_key"></param> キー値.
        /// <param name="_defaultValue"></param> デフォルト値.
        /// <returns>指定されたint型の値。なければデフォルト値(0)を返す｡</returns>
        public int getInt(string _key, int _defaultValue = 0)
        {
            // A missing key returns the caller's default, so with the default of 0 a stored 0 and
            // an absent key look the same.
            if (mInt != null && mInt.ContainsKey(_key))
            {
                return mInt[_key];
            }

            return _defaultValue;
        }

        /// <summary>
        /// string型のパラメータ取得
        /// </summary>
        /// <param name="_key"></param> キー値.
        /// <param name="_defaultValue"></param> デフォルト値.
        /// <returns>指定されたstring型の値。なければデフォルト値("")を返す｡</returns>
        public string getString(string _key, string _defaultValue = "")
        {
            // The default is the empty string unless the caller passes another.
            if (mString != null && mString.ContainsKey(_key))
            {
                return mString[_key];
            }

            return _defaultValue;
        }

        /// <summary>
        /// float型のパラメータ取得
        /// </summary>
        /// <param name="_key"></param> キー値.
        /// <param name="_defaultValue"></param> デフォルト値.
        /// <returns>指定されたfloat型の値。なければデフォルト値(0)を返す｡</returns>
        public float getFloat(string _key, float _defaultValue = 0)
        {
            if (mFloat != null && mFloat.ContainsKey(_key))
            {
                return mFloat[_key];
            }

            return _defaultValue;
        }

        /// <summary>
        /// bool型のパラメータ取得
        /// </summary>
        /// <param name="_key"></param> キー値.
        /// <param name="_defaultValue"></param> デフォルト値.
        /// <returns>指定されたbool型の値。なければデフォルト値(false)を返す｡</returns>
        public bool getBool(string _key, bool _defaultValue = false)
        {
            if (mBool != null && mBool.ContainsKey(_key))
            {
                return mBool[_key];
            }

            return _defaultValue;
        }

        /// <summary>
        /// Object型のパラメータ取得.
        /// ※ int,float,string,boolは専用メソッドを使用すること
        /// </summary>
        /// <param name="_key"></param> キー値.
        /// <returns>指定されたobject型の値。なければnullを返す｡</returns>
        public object getObject(string _key)
        {
            // Returns null both for a missing key and for a stored null. Value types come back
            // boxed and need a cast.
            if (mObject != null && mObject.ContainsKey(_key))
            {
                return mObject[_key];
            }

            return null;
        }

        /// <summary>
        /// インテントをクリア
        /// </summary>
        public void clear()
        {
            // Empties all five maps but leaves the Intent usable for new puts.
            if (mInt != null)
            {
                mInt.Clear();
            }

            if (mString != null)
            {
                mString.Clear();
            }

            if (mFloat != null)
            {
                mFloat.Clear();
            }

            if (mBool != null)
            {
                mBool.Clear();
            }

            if (mObject != null)
            {
                mObject.Clear();
            }
        }
    }

    /// <summary> インテントを取得するときのキー </summary>
    public static string INTENT_REQUEST_SCENE = "REQUEST_SCENE";
    #endregion
    //--------------------------------------------------------//
    #region メンバ変数.

    /// <summary>
    /// 各シーンが所有しているインテントへの参照を保持しておくディレクトリ
    /// </summary>
    private Dictionary<string, Intent> myDictionary;
    #endregion
    //--------------------------------------------------------//

    /// <summary>
    /// インスタンス生成後の初期化.
    /// </summary>
    protected IntentManager()
    {
        // The map is created once here, so every method can look up keys without creating it
        // first.
        myDictionary = new Dictionary<string, Intent>();
    }

    /// <summary>
    /// ディレクトリに指定されたインテントを参照登録する
    /// </summary>
    /// <param name="_key"></param> キー値.
    /// <param name="_intent">登録するインテントクラス。</param>
    public void putIntent(string _key, Intent _intent)
    {
        // Stores the reference, not a copy, so later puts on the same Intent are visible through
        // getIntent. A second putIntent with the same key replaces the earlier Intent without
        // clearing it.
        if (myDictionary != null)
        {
            if (myDictionary.ContainsKey(_key))
            {
                myDictionary[_key] = _intent;
            }
            else
            {
                myDictionary.Add(_key, _intent);
            }
        }
    }

    /// <summary>
    /// キーに指定されたインテントの参照を持ってくる
    /// </summary>
    /// <param name="_key"></param> キー値.
    /// <returns>指定されたインテントのクラス。なければnull</returns>
    public Intent getIntent(string _key)
    {
        if (myDictionary != null)
        {
            if (myDictionary.ContainsKey(_key))
            {
                Intent intent = myDictionary[_key];

                return intent;
            }
            else
            {
                // An unknown key is logged and yields null, so callers must check the result.
                TraceLogUtility.Log("[IntentManager] getIntent / Not found key = " + _key);
            }
        }

        return null;
    }

    /// <summary>
    /// キーに指定されたインテントを削除
    /// </summary>
    /// <param name="_key">キー値</param>
    public void removeIntent(string _key)
    {
        if (myDictionary != null && myDictionary.ContainsKey(_key))
        {
            // The Intent is cleared before removal, so any scene still holding this reference sees
            // it empty afterwards.
            Intent intent = myDictionary[_key];
            if (intent != null)
            {
                intent.clear();
            }
            myDictionary.Remove(_key);
        }
    }

    /// <summary>
    /// 全てのインテントを削除
    /// </summary>
    public void intentClear()
    {
        if (myDictionary != null)
        {
            // Each Intent is cleared during enumeration, and the map is emptied only after the
            // loop. This keeps the collection unchanged while it is being enumerated.
            foreach (string key in myDictionary.Keys)
            {
                if (key != null)
                {
                    Intent intent = myDictionary[key];
                    if (intent != null)
                    {
                        intent.clear();
                    }
                }
            }

            myDictionary.Clear();
        }
    }
}
