/*
 * Loads the unit library master table into a cached dictionary keyed by id, and finds entries from
 * a unit's collection id. Load builds the cache once from MasterAccess.SelectTableAll, converting
 * each row to JsonData and then to an instance. ReLoad drops the cache so the next build reads the
 * table again.
 */
using System.Collections.Generic;
using System.Text;
using System.Data;

using tentacle.conversion;

/// <summary>
/// ユニット図鑑情報
/// </summary>
public class MasterUnitLibrary {

    /// <summary>
    /// ユニット図鑑テーブルパラメータ
    /// </summary>
    public enum MasterParam
    {
        /// <summary>
        /// Member names are the column keys the constructor reads.
        /// </summary>
        id = 0,
        name,
        kana,
        description,
        speech,
        gender,
        rank,
        imageId,
    }

    public int id_;
    public string name_;
    public string kana_;
    public string description_;
    public string speech_;
    public UnitParam.GENDER gender_;
    public UnitParam.UNIT_RARITY rarity_;
    public string imageId_;

    /// <summary>
    /// シリアライズされたjsonをパースして対応する変数に当てていく
    /// </summary>
    /// <param name="_json"></param>
    public MasterUnitLibrary(JsonData _json)
    {
        id_         = _json.GetInt(MasterParam.id.ToString());
        name_       = _json.GetString(MasterParam.name.ToString());
        kana_       = _json.GetString(MasterParam.kana.ToString());
        description_= _json.GetString(MasterParam.description.ToString());
        speech_     = _json.GetString(MasterParam.speech.ToString());
        gender_     = (UnitParam.GENDER)_json.GetInt(MasterParam.gender.ToString());
        // The rank column fills rarity_.
        rarity_     = (UnitParam.UNIT_RARITY)_json.GetInt(MasterParam.rank.ToString());
        imageId_    = _json.GetString(MasterParam.imageId.ToString());
    }

    //---------------------------------------------

    /// <summary>
    /// ユニット図鑑マスター全データ
    /// </summary>
    private static Dictionary<int, MasterUnitLibrary> master_;

    /// <summary>
    /// ユニット図鑑マスター読み込み
    /// </summary>
    /// <returns></returns>
    public static Dictionary<int, MasterUnitLibrary> Load()
    {
        // The cache is built only on the first call; later calls return the same dictionary until
        // ReLoad.
        if (master_ == null) {
            master_ = new Dictionary<int, MasterUnitLibrary>();

            List<ContentValues> _valueList = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_unit_library);
            JsonData[] _jsonlList = new JsonData[_valueList.Count];
            for (int i = 0; i < _valueList.Count; i++)
            {
                _jsonlList[i] = new JsonData(_valueList[i].Values);
            }

            for (int i = 0; i < _jsonlList.Length; ++i)
            {
                MasterUnitLibrary _data = new MasterUnitLibrary(_jsonlList[i]);
                // Indexer assignment means a repeated id keeps the last row read instead of
                // throwing.
                master_[_data.id_] = _data;
            }
        }

        return master_;
    }

    /// <summary>
    /// ユニット図鑑マスター情報再読み込み（DBのデータ入れ替えた時に使用）
    /// </summary>
    public static Dictionary<int, MasterUnitLibrary> ReLoad()
    {
        if (master_ != null)
        {
            master_.Clear();
        }
        master_ = null;

        return Load();
    }

    /// <summary>
    /// 遭遇したユニット情報からユニット図鑑情報を検索し合致したユニット図鑑データを返す
    /// </summary>
    public static MasterUnitLibrary GetTargetLibrary(MasterUnitData _unitData)
    {
        Dictionary<int, MasterUnitLibrary> _unitLibraryList = Load();

        MasterUnitLibrary _unitLibraryData = null;
        if (_unitData != null)
        {
            // Scans for a key equal to collectionId_. Returns null when _unitData is null or no
            // entry matches.
            foreach (KeyValuePair<int, MasterUnitLibrary> _kvp in _unitLibraryList)
            {
                if (_unitData.collectionId_ == _kvp.Key)
                {
                    _unitLibraryData = _kvp.Value;
                    break;
                }
            }
        }
        
        return _unitLibraryData;
    }
}
