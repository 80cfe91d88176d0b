/*
 * Holds per-unit log data and the dismantle and evolution master tables. UnitLog and ClassLog read
 * counters straight from JSON. DismantleData and EvolutionData each cache a whole master table in
 * a static dictionary that Load fills on first use and returns unchanged afterwards, and that
 * ReLoad empties and rebuilds. Both tables store their lists as flat strings, with entries
 * separated by ':' and fields by ','. ConvertString and ConditionConvertString write that format
 * from JSON arrays, while ConvertJson, ConditionConvertList and the Condition string constructor
 * parse it back into objects.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnitParam
{


    /// <summary>
    /// ユニットのログ
    /// </summary>
    public class UnitLog
    {
        public int count_hunting_; // 討伐数
        /// <summary>
        /// Always created, even when the JSON is null. Keys come from the JSON object's property
        /// names through int.Parse, so a non-numeric key throws FormatException.
        /// </summary>
        public Dictionary<int, int> count_power_;  // 素材ごとのパワー
        public UnitLog(JsonData _json)
        {
            count_power_ = new Dictionary<int, int>();
            if (_json != null)
            {

                count_hunting_ = _json.GetInt("count_hunting");
                if (_json.IsKey("material_power_map"))
                {
                    var data = _json.GetJson("material_power_map");
                    var ids = data.GetJsonKeys();
                    foreach (var id in ids)
                    {
                        int power = data.GetInt(id);
                        count_power_[int.Parse(id)] = power;
                    }
                }
            }
        }
    }

    public class ClassLog
    {
        public int unitId_;
        public int exp_;

        /// <summary>
        /// Both fields stay 0 when _json is null.
        /// </summary>
        public ClassLog(JsonData _json)
        {
            if (_json != null)
            {
                unitId_ = _json.GetInt("id");
                exp_ = _json.GetInt("exp");
            }
        }
    }


    public class DismantleData
    {
        public enum MasterParam : int
        {
            id = 0,
            data = 1,
        }

        /// <summary>
        /// Keyed by the record's id column. An entry can hold null when the record's data string is
        /// empty or missing.
        /// </summary>
        private static Dictionary<int, DismantleData[]> masterList_ = null;

        public int rate_;     // 解体素材を入手する確率
        public int id_;             // マスターデータに対応するID
        public int minVolume_;    // 入手する素材の最小数
        public int maxVolume_;    // 入手する素材の最大数

        // Materialマスターから得られるデータ
        public MasterMaterialData material_;

        /// <summary>
        /// material_ stays null when the material master has no entry for this id.
        /// </summary>
        public DismantleData(JsonData _json)
        {
            if (_json != null)
            {
                rate_ = _json.GetInt("rate");
                id_ = _json.GetInt("id");
                minVolume_ = _json.GetInt("minVolume");
                maxVolume_ = _json.GetInt("maxVolume");
                var material_master = MasterMaterialData.Load();
                if (material_master.ContainsKey(id_))
                {
                    material_ = material_master[id_];
                }
            }
        }

        //----------------------- マスターデータテーブル -----------------------

        // ロード
        public static Dictionary<int, DismantleData[]> Load()
        {
            if (masterList_ != null)
            {
                return masterList_;
            }

            masterList_ = new Dictionary<int, DismantleData[]>();

            // Measures the table query and the parsing loop separately and logs each duration in
            // seconds to five decimals.
            float time = Time.realtimeSinceStartup;

            List<ContentValues> records = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_unit_dismantle);

            time = Time.realtimeSinceStartup - time;
            TraceLogUtility.Log("/////////////////////// : " + time.ToString("0.00000"));

            time = Time.realtimeSinceStartup;
            foreach (var record in records)
            {
                if (record == null) continue;

                // A record without an id column is stored under key 0, so several such records
                // overwrite one another.
                int id = 0;
                // The enum member names are used as the column names, here "id" and later "data".
                string key = MasterParam.id.ToString();
                if (record.Values.ContainsKey(key))
                {
                    id = (int)record.Values[key];
                }

                string data_str = string.Empty;
                key = MasterParam.data.ToString();
                if (record.Values.ContainsKey(key))
                {
                    data_str = (string)record.Values[key];
                }
                JsonData[] data_list = ConvertJson(data_str);

                // An empty data string is still registered, so ContainsKey(id) returns true while
                // the value is null.
                if (data_list == null)
                {
                    masterList_[id] = null;
                    continue;
                }
                DismantleData[] datas = new DismantleData[data_list.Length];
                for (int i = 0; i < data_list.Length; i++)
                {
                    datas[i] = new DismantleData(data_list[i]);
                }
                masterList_[id] = datas;
            }
            time = Time.realtimeSinceStartup - time;
            TraceLogUtility.Log("/////////////////////// : " + time.ToString("0.00000"));
            return masterList_;
        }

        /// <summary>
        /// Clears the old dictionary first, so references to it that were handed out earlier become
        /// empty, then reloads from the table.
        /// </summary>
        public static Dictionary<int, DismantleData[]> ReLoad()
        {
            if (masterList_ != null) masterList_.Clear();
            masterList_ = null;
            return Load();
        }

        //----------------------- ユーティリティ -----------------------

        // JsonからDismantleの配列を取得
        public static DismantleData[] Read(JsonData _json, int _unitId)
        {
            // Returns null when _json is null, when there is no array under the unit id's string,
            // or when that array is empty, so callers never get an empty array.
            if (_json != null)
            {
                JsonData[] dismantleJsonList = _json.GetJsonArray(_unitId.ToString());
                if (dismantleJsonList != null && dismantleJsonList.Length > 0)
                {
                    DismantleData[] dismantleDataList = new DismantleData[dismantleJsonList.Length];
                    for (int i = 0; i < dismantleDataList.Length; i++)
                    {
                        dismantleDataList[i] = new DismantleData(dismantleJsonList[i]);
                    }
                    return dismantleDataList;
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// Writes the "rate,id,minVolume,maxVolume" format that the data column holds. For example,
        /// entries (50,3,1,2) and (10,4,1,1) give "50,3,1,2:10,4,1,1", and a null or empty list
        /// gives an empty string.
        /// </summary>
        public static string ConvertString(JsonData[] _jsonList)
        {
            string returnStr = string.Empty;
            if (_jsonList != null)
            {
                foreach (JsonData d in _jsonList)
                {
                    int rate = d.GetInt("rate");
                    int id = d.GetInt("id");
                    int minVolume = d.GetInt("minVolume");
                    int maxVolume = d.GetInt("maxVolume");
                    string dataStr = string.Format("{0},{1},{2},{3}", rate, id, minVolume, maxVolume);
                    if (!string.IsNullOrEmpty(returnStr))
                    {
                        returnStr += ":";
                    }
                    returnStr += dataStr;
                }
            }
            return returnStr;
        }

        /// <summary>
        /// The inverse of ConvertString: "50,3,1,2" becomes a JsonData with rate 50, id 3,
        /// minVolume 1 and maxVolume 2, read back under the same keys the constructor uses. An
        /// entry with fewer than four fields throws IndexOutOfRangeException, and a non-integer
        /// field throws FormatException.
        /// </summary>
        public static JsonData[] ConvertJson(string _strData)
        {
            if (string.IsNullOrEmpty(_strData))
            {
                return null;
            }
            string[] dataStrList = _strData.Split(':');
            JsonData[] jsonList = new JsonData[dataStrList.Length];
            for (int i = 0; i < dataStrList.Length; ++i)
            {
                string[] dataStr = dataStrList[i].Split(',');
                Dictionary<string, System.Object> dic = new Dictionary<string, object>();
                dic.Add("rate", int.Parse(dataStr[0]));
                dic.Add("id", int.Parse(dataStr[1]));
                dic.Add("minVolume", int.Parse(dataStr[2]));
                dic.Add("maxVolume", int.Parse(dataStr[3]));
                jsonList[i] = new JsonData(dic);
            }

            return jsonList;
        }
    }

    /// <summary>進化情報</summary>
    public class EvolutionData
    {
        public enum MasterParam : int
        {
            id = 0,
            cost_gold = 1,
            cost_food = 2,
            next = 3,
            condition = 4,
            group_id = 5,
        }

        /// <summary>
        /// Keyed by group_id rather than by record id. Each list keeps the order in which the table
        /// returned its rows.
        /// </summary>
        private static Dictionary<int, List<EvolutionData>> masterList_;
        /// <summary>データID</summary>
        public int id_;
        /// <summary>進化先ID</summary>
        public int[] nextId_;
        /// <summary>クレステ</summary>
        public int costGold_;
        /// <summary>クレハ</summary>
        public int costFood_;
        /// <summary>進化の条件</summary>
        public List<Condition> conditionList_;
        /// <summary>進化グループID</summary>
        public int groupId_;

        /// <summary>
        /// 条件タイプ
        /// </summary>
        public enum Type
        { 
            /// <summary>
            /// These values match the first field of each stored condition string.
            /// </summary>
            Hunt = 1,  //狩猟
            Power = 2, //食材
        }

        /// <summary>
        /// 進化条件
        /// </summary>
        public class Condition
        {
            /// <summary>条件タイプ</summary>
            public Type type_;
            /// <summary>条件のデータID</summary>
            public int id_;
            /// <summary>必要数</summary>
            public int volume_;

            public Condition(JsonData _json)
            {
                // The integer is cast directly, so values outside the enum are kept as they are,
                // without an error.
                type_ = (Type)_json.GetInt("type");
                id_ = _json.GetInt("id");
                volume_ = _json.GetInt("volume");
            }
            /// <summary>
            /// "2,15,30" gives type Power, id 15 and volume 30. Fields after the third are ignored,
            /// and fewer than three throws.
            /// </summary>
            public Condition(string _conditionStr)
            {
                string[] data = _conditionStr.Split(',');
                type_ = (Type)int.Parse(data[0]);
                id_ = int.Parse(data[1]);
                volume_ = int.Parse(data[2]);
            }
        }

        /// <summary>
        /// nextId_ stays null and groupId_ stays 0, with only an empty condition list.
        /// </summary>
        public EvolutionData()
        {
            conditionList_ = new List<Condition>();
        }

        /// <summary>
        /// This constructor does not read group_id, so groupId_ stays 0. A missing "condition"
        /// array leaves the list empty.
        /// </summary>
        public EvolutionData(JsonData _json)
        {
            id_ = _json.GetInt("id");
            if (_json.IsKey("next"))
            {
                var array = _json.GetIntArray("next");
                nextId_ = array;
            }
            else
            {
                nextId_ = null;
            }
            costGold_ = _json.GetInt("cost_gold");
            costFood_ = _json.GetInt("cost_food");
            conditionList_ = new List<Condition>();

            var dataList = _json.GetJsonArray("condition");
            if (dataList != null)
            {
                for (int i = 0; i < dataList.Length; i++)
                {
                    JsonData json = dataList[i];
                    Condition condition = new Condition(json);
                    conditionList_.Add(condition);
                }
            }
        }

        /// <summary>
        /// The id, cost_gold, cost_food, condition and group_id columns are read without checks, so
        /// a missing one throws KeyNotFoundException. Only "next" is optional.
        /// </summary>
        public EvolutionData(ContentValues _values)
        {
            id_ = (int)_values.Values["id"];
            if (_values.Values.ContainsKey("next"))
            {
                string nextIdStr = (string)_values.Values["next"];
                if (!string.IsNullOrEmpty(nextIdStr))
                {
                    // A comma list of target ids, so "101,102" gives {101, 102}. A missing or
                    // empty value leaves nextId_ null rather than an empty array.
                    string[] nexts = nextIdStr.Split(',');
                    nextId_ = new int[nexts.Length];
                    for (int i = 0; i < nexts.Length; i++)
                    {
                        nextId_[i] = int.Parse(nexts[i]);
                    }
                }
                else
                {
                    nextId_ = null;
                }
            }
            else
            {
                nextId_ = null;
            }
            costGold_ = (int)_values.Values["cost_gold"];
            costFood_ = (int)_values.Values["cost_food"];
            conditionList_ = new List<Condition>();
            // 進化条件をリストに詰めなおす
            string cond = (string)_values.Values["condition"];
            // Empty segments are skipped, so an empty string or a trailing ':' adds no conditions.
            // "1,5,3:2,8,10" gives a Hunt condition and a Power condition.
            string[] condIdList = cond.Split(':');
            foreach (string condId in condIdList)
            {
                if (string.IsNullOrEmpty(condId))
                {
                    continue;
                }
                Condition newCond = new Condition(condId);
                conditionList_.Add(newCond);
            }

            groupId_ = (int)_values.Values["group_id"];

        }

        /// <summary>
        /// Drops the cache so that the next Load queries the table again. Unlike ReLoad, the
        /// per-group lists themselves are left intact.
        /// </summary>
        public static void Clear()
        {
            if (masterList_ != null)
            {
                masterList_.Clear();
            }
            masterList_ = null;
        }

        /// <summary>すべての進化情報のロード</summary>
        public static Dictionary<int, List<EvolutionData>> Load()
        {
            if (masterList_ != null)
            {
                return masterList_;
            }
            masterList_ = new Dictionary<int, List<EvolutionData>>();

            List<ContentValues> recordList =
                MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_unit_evolution);

            // Rows with the same group_id are added to one shared list in table order.
            foreach (ContentValues record in recordList)
            {
                EvolutionData ed = new EvolutionData(record);
                int groupId = ed.groupId_;
                List<EvolutionData> edList = null;
                if (!masterList_.ContainsKey(groupId))
                {
                    edList = new List<EvolutionData>();
                    masterList_.Add(groupId, edList);
                }else{
                    edList = masterList_[groupId];
                }
                edList.Add(ed);
            }
            return masterList_;
        }

        /// <summary>
        /// Also clears every group list, so lists that Load handed out earlier become empty.
        /// </summary>
        public static Dictionary<int, List<EvolutionData>> ReLoad()
        {
            if (masterList_ != null)
            {
                foreach (var list in masterList_)
                {
                    if (list.Value == null) continue;
                    list.Value.Clear();
                }
                masterList_.Clear();
            }
            masterList_ = null;
            return Load();
        }

        /// <summary>進化条件リストの作成（進化条件の文字列から）</summary>
        public static List<Condition> ConditionConvertList(string _conditionStr)
        {
            // Uses the same parsing as the ContentValues constructor, skipping empty segments and
            // throwing on malformed entries. A null _conditionStr throws.
            List<Condition> condList = new List<Condition>();
            string[] condStrList = _conditionStr.Split(':');
            foreach (string condStr in condStrList)
            {
                if (string.IsNullOrEmpty(condStr))
                {
                    continue;
                }
                Condition cond = new Condition(condStr);
                condList.Add(cond);
            }
            return condList;
        }


        /// <summary>
        /// 条件リストから、遷移先テーブル用の文字列を作成
        /// </summary>
        public static string ConditionConvertString(JsonData[] _jsonList)
        {
            // A condition with type 1, id 5 and volume 3 becomes "1,5,3", and entries are joined
            // with ':' in the format that ConditionConvertList reads back.
            string returnStr = string.Empty;
            if (_jsonList != null)
            {
                foreach (JsonData d in _jsonList)
                {
                    int type = d.GetInt("type");
                    int id = d.GetInt("id");
                    int volume = d.GetInt("volume");
                    string dataStr = string.Format("{0},{1},{2}", type, id, volume);
                    if (!string.IsNullOrEmpty(returnStr))
                    {
                        returnStr += ":";
                    }
                    returnStr += dataStr;
                }
            }
            return returnStr;
        }
    }
}
