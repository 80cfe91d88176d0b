/*
 * Turns master-data JSON rows into in-memory status and action records. TitleStatusData reads a
 * title's stat values, seven attribute resistances and nine bad-status resistances, then copies
 * the title's name and description from the title master. MasterUnitActionData reads one row of
 * the party ability table and resolves its add-on effect from the AddEffectData master. LoadFriend
 * builds every row into a static dictionary keyed by id on first call and returns that same
 * instance afterwards, while ReLoadFriend empties and rebuilds it.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// パラメータ４軸とか各部位の抵抗値とかの、ステータス関連はじまり
/// </summary>
public class TitleStatusData
{
    /// <summary>
    /// Used as the lookup key into the title master when the constructor fills name_ and desc_.
    /// </summary>
    public int id_;
    /// <summary>
    /// Filled from the columns "attdef1" through "attdef7", each index converted to its key by
    /// IntToAttribute; for example i = 3 reads "attdef3".
    /// </summary>
    public Dictionary<UnitParam.ATTRIBUTE, int> attribute_def_;
    /// <summary>
    /// Filled from the columns "baddef1" through "baddef9", each index converted by
    /// AddEffectData.IntToType.
    /// </summary>
    public Dictionary<AddEffectData.TYPE, int> badStatus_def_;

    public int hp_;
    public int atk_;
    public int def_;
    public int int_;  //int重複回避
    public int eva_;
    public int hit_;
    public int criticalRate_;

    public string name_;
    public string desc_;
    
    public TitleStatusData(JsonData _json)
    {
        // With a null _json every field keeps its default, so both dictionaries stay null; Clear
        // allows for this.
        if (_json != null)
        {
            id_ = _json.GetInt("id");
            attribute_def_ = new Dictionary<UnitParam.ATTRIBUTE, int>();
            for (int i = 1; i <= 7; i++)
            {
                attribute_def_[MasterUnitData.IntToAttribute(i)] = _json.GetInt("attdef" + i);
            }
            badStatus_def_ = new Dictionary<AddEffectData.TYPE, int>();
            for (int i = 1; i <= 9; i++)
            {
                badStatus_def_[AddEffectData.IntToType(i)] = _json.GetInt("baddef" + i);
            }
            hp_ = _json.GetInt("hp");
            atk_ = _json.GetInt("attack");
            def_ = _json.GetInt("defense");
            int_ = _json.GetInt("intelligence");
            eva_ = _json.GetInt("evasion");
            hit_ = _json.GetInt("hitrate");
            criticalRate_ = _json.GetInt("critical_rate");
            // name_ and desc_ stay null when the title master is missing or has no entry for this
            // id.
            var data_def = MasterTitleData.Load();
            if (data_def != null && data_def.ContainsKey(id_))
            {
                name_ = data_def[id_].name_;
                desc_ = data_def[id_].desc_;
            }
        }
    }

    /// <summary>
    /// Empties both resistance dictionaries but leaves the numeric stats, id_, name_ and desc_
    /// unchanged.
    /// </summary>
    public void Clear()
    {
        if (attribute_def_ != null)
        {
            attribute_def_.Clear();
        }
        if (badStatus_def_ != null)
        {
            badStatus_def_.Clear();
        }
    }
}

/// <summary>
/// マスターデータ
/// </summary>
public class MasterUnitActionData
{
    /// <summary>
    /// Shared cache for LoadFriend; null means not loaded yet.
    /// </summary>
    static private Dictionary<int, MasterUnitActionData> master_friend_;
    public MasterUnitActionData() { }

    public enum MasterParam:int
    {
        id = 0,
        type = 1,
        name = 2,
        description = 3,

        magic = 4,
        rifle_range = 5,
        attack_range = 6,
        attribute = 7,

        power = 8,
        power2 = 9,
        effect_img = 10,
        effect_se = 11,
    }
    /// <summary>
    /// _friend selects which rifle-range property is filled, and the other keeps its enum default.
    /// </summary>
    public MasterUnitActionData(JsonData _json,bool _friend,bool _flag=false)
    {
        id_ = _json.GetInt("id");
        name_ = _json.GetString("name");
        description_ = _json.GetString("description");
        type_ = MasterPartyAbilityData.IntToType(_json.GetInt("type"));
        effect_img_ = _json.GetString("effect_img");
        effect_se_ = _json.GetString("effect_se");
        range_ = MasterPartyAbilityData.IntToRange(_json.GetInt("range"));
        if (_friend)
        {
            rifle_range_ = MasterPartyAbilityData.IntToRifleRange(_json.GetInt("rifle_range"));
        }
        else
        {
            rifle_range_enemy_ = MasterPartyAbilityData.IntToRifleRangeEnemy(_json.GetInt("rifle_range"));
        }
        attribute_ = MasterUnitData.IntToAttribute(_json.GetInt("attribute"));
        if (!_flag)
        {
            // The column holds a whole-number percentage, so a stored 150 becomes 1.5f.
            power_ = (float)(_json.GetInt("power") * 0.01f);
            power2_ = (float)(_json.GetInt("power2") * 0.01f);
        }
        else
        {
            power_ = (float)(_json.GetInt("power") * 0.01f);
            power2_ = (float)(_json.GetInt("power2") * 0.01f);
        }
        // Any nonzero value counts as magic.
        magic_ = (_json.GetInt("magic") == 0 ? false : true);

        // addEffectId_ stays 0 when the row has no "add_effect" key, and addEffect_ stays null
        // when the key is absent or the id is not in the effect master.
        var masterAddEffect = AddEffectData.Load(false);
        if (_json.IsKey("add_effect"))
        {
            addEffectId_ = _json.GetInt("add_effect");
            if (masterAddEffect.ContainsKey(addEffectId_))
            {
                addEffect_ = masterAddEffect[addEffectId_];
            }
        }
    }

    /// <summary>
    /// The first call reads the whole party ability table and builds each row with _friend true.
    /// Rows that share an id overwrite one another, so the last one wins. Later calls return the
    /// cached dictionary without querying the table again.
    /// </summary>
    public static Dictionary<int, MasterUnitActionData> LoadFriend()
    {
        //静的変数に値が入っている場合はそのまま返す
        if (master_friend_ == null)
        {
            master_friend_ = new Dictionary<int, MasterUnitActionData>();

            List<ContentValues> records = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_party_ability);
            JsonData[] data_starter_list = new JsonData[records.Count];
            if (data_starter_list != null)
            {
                for (int i = 0; i < records.Count; i++)
                {
                    data_starter_list[i] = new JsonData(records[i].Values);
                }
                for (int i = 0; i < data_starter_list.Length; i++)
                {
                    MasterUnitActionData cell = new MasterUnitActionData(data_starter_list[i], true, false);
                    master_friend_[cell.id_] = cell;
                }
            }
        }
        return master_friend_;
    }

    /// <summary>
    /// The old dictionary is cleared before the new one is built, so any caller still holding the
    /// previous reference sees it empty.
    /// </summary>
    public static Dictionary<int, MasterUnitActionData> ReLoadFriend()
    {
        if (master_friend_ != null) master_friend_.Clear();
        master_friend_ = null;
        return LoadFriend();
    }

    //----------- getter/setter -----------
    //DBから取得した値
    public int id_
    {
        get;
        set;
    }
    public string name_
    {
        get;
        set;
    }
    public string description_
    {
        get;
        set;
    }
    public AbilityParam.ABILITY_TYPE type_
    {
        get;
        set;
    }
    public string effect_img_
    {
        get;
        set;
    }
    public string effect_se_
    {
        get;
        set;
    }
    public AbilityParam.ABILITY_RANGE range_
    {
        get;
        set;
    }
    public AbilityParam.ABILITY_RIFLE_RANGE rifle_range_
    {
        get;
        set;
    }
    public AbilityParam.ABILITY_RIFLE_RANGE_ENEMY rifle_range_enemy_
    {
        get;
        set;
    }
    public UnitParam.ATTRIBUTE attribute_
    {
        get;
        set;
    }
    public float power_
    {
        get;
        set;
    }
    public float power2_
    {
        get;
        set;
    }
    public bool magic_
    {
        get;
        set;
    }
    //固有の追加効果
    public int addEffectId_
    {
        get;
        set;
    }
    public AddEffectData[] addEffect_
    {
        get;
        set;
    }
}
