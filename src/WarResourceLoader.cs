/*
 * Caches war-scene prefabs and sprites in one shared instance that is created eagerly. The
 * constructor runs Init, which loads prefabs from Resources and prepares empty dictionaries.
 * Callers then run InitLoadSprite for each sprite type and pass the asset to read from, and the
 * coroutine overload fills the species asset. Most sprite loaders skip the work once their
 * dictionary is filled, so repeated calls reuse the cache. The getters read these dictionaries, so
 * the matching load must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class WarResourceLoader
{
    //数字のスプライト。
    public Dictionary<string, Dictionary<string, Sprite>> spr_damage_number_;

    //属性枠。
    public Dictionary<UnitParam.SPECIES, Sprite> spr_group_enemy_;
    /// <summary>
    /// Friend frames are keyed by attribute and enemy frames by species, and SPR_PUTI fills both
    /// from the war_puti sheet.
    /// </summary>
    public Dictionary<UnitParam.ATTRIBUTE, Sprite> spr_group_friend_;

    // 属性・種族枠の画像(19[色]*10[種類]=190種類分!?)だがResourcesフォルダに置き直さないと読込はできない。
    public Dictionary<UnitParam.SPECIES, Dictionary<UnitParam.ATTRIBUTE, Sprite>> spr_waku_;

    //種族
    public WarSpeciesAsset speciesAsset_ = null;

    //属性
    public Dictionary<string, Sprite> spr_unit_color_;

    //アビリティアイコン
    public Dictionary<WarAbility.Image, Sprite> spr_ability_icon_;

    //ID
    public enum LOAD_SPRITE_TYPE
    {
        SPR_DAMAGE_NUMBER = 0,
        SPR_WAKU,
        SPR_PUTI,
        SPR_UNIT_SPECIES,
        SPR_WAR_BALL,
        SPR_UNIT_COLOR,
        SPR_ABILITY_ICON,
        SPR_FEVER_UI,
    };

    //プレファブ
    public enum LOAD_EFFECT_TYPE
    {
        EFF_ABILITY_CHANGE = 0,
    };

    //球体。
    public Dictionary<CmpWarDamage.TYPE, Sprite> spr_war_ball_;

    /// <summary>
    /// Holds the combo, change and wildcard text sprites, which are filled only together with the
    /// damage numbers.
    /// </summary>
    public Dictionary<string, Sprite> spr_string_List_;

    /// <summary>
    /// Init replaces this with a fresh dictionary on every call and Clear empties it, and nothing
    /// here adds to it.
    /// </summary>
    public Dictionary<string, Sprite> spr_unit_face_;
    /// <summary>
    /// Rebuilt with a single fever_mode_view entry on each SPR_FEVER_UI load.
    /// </summary>
    public Dictionary<string, Sprite> spr_fever_ui_;

    // 文字スプライトのファイル名。
    public static readonly string WARMOJI_COMBO = "war_moji2_combo";
    public static readonly string WARMOJI_CHANGE = "war_moji2_change";
    public static readonly string WARMOJI_WILDCORD = "war_moji2_wildcard";
    public static readonly string EffectAbilityChnage = "efid_029";

    //外部から書き換えできないようにしただけですね。今後使う場合あるかもしれないのでシングルトンのままで行きましょう。
    private static WarResourceLoader instance_ = new WarResourceLoader();

    //プレファブ
    public Dictionary<string, GameObject> obj_damage_effect_;
    /// <summary>
    /// Init loads each of these except obj_ability_effect_change_, and a null left when
    /// Resources.Load finds nothing is retried on the next Init.
    /// </summary>
    public GameObject obj_flying_goblin_;
    public GameObject obj_damage_numbers_;
    public GameObject obj_damage_number_;
    public GameObject obj_ability_effect_up_;
    public GameObject obj_ability_effect_change_;
    public GameObject obj_numText_;
    public GameObject obj_ball_;
    public GameObject obj_gageEffect_;

    public static bool isAssetLoad_ = false;

    /// <summary>
    /// The constructor is private, so the static field holds the only instance, and that instance
    /// starts with Init already run.
    /// </summary>
    private WarResourceLoader()
    {
        Init();
    }

    public static WarResourceLoader GetInstance()
    {
        return instance_;
    }

    /// <summary>
    /// Only the face cache is emptied, and the prefabs and all other sprite caches stay loaded.
    /// </summary>
    public void Clear()
    {
        if (spr_unit_face_ != null)
            spr_unit_face_.Clear();
    } 

    /// <summary>
    /// Each load is null-guarded, so a repeat call keeps what is already loaded and only retries
    /// missing entries. The face dictionary is the exception and is always replaced.
    /// </summary>
    public void Init()
    {
        if(obj_damage_effect_ == null)
        {
            obj_damage_effect_ = new Dictionary<string, GameObject>();
            obj_damage_effect_["S"] = (GameObject)Resources.Load("Prefabs/War/WarEffectAttackS");
            obj_damage_effect_["M"] = (GameObject)Resources.Load("Prefabs/War/WarEffectAttackM");
        }
        if (obj_flying_goblin_ == null)
        {
            obj_flying_goblin_ = (GameObject)Resources.Load("Prefabs/War/WarFlyingGoblin");
        }
        if (obj_damage_numbers_ == null)
        {
            obj_damage_numbers_ = (GameObject)Resources.Load("Prefabs/War/WarDamage");
        }
        if (obj_damage_number_ == null)
        {
            obj_damage_number_ = (GameObject)Resources.Load("Prefabs/War/WarDamageNum");
        }
        
        if (obj_ability_effect_up_ == null)
        {
            obj_ability_effect_up_ = (GameObject)Resources.Load("Prefabs/War/WarEffectAbilityUp");
        }
        
        if (obj_numText_ == null)
        {
            obj_numText_ = (GameObject)Resources.Load("Prefabs/NumText");
        }
        if (obj_ball_ == null)
        {
            obj_ball_ = (GameObject)Resources.Load("Prefabs/War/WarBall");
        }
        if (obj_gageEffect_ == null)
        {
            obj_gageEffect_ = (GameObject)Resources.Load("Prefabs/War/WarGageEffect");
        }
        // These two start empty rather than null because SPR_UNIT_COLOR and SPR_ABILITY_ICON add
        // into them and use Count == 0 to decide whether to fill them.
        if (spr_unit_color_ == null)
        {
            spr_unit_color_ = new Dictionary<string, Sprite>();
        }
        if (spr_ability_icon_ == null)
        {
            spr_ability_icon_ = new Dictionary<WarAbility.Image, Sprite>();
        }

        spr_unit_face_ = new Dictionary<string, Sprite>();
    }

    /// <summary>
    /// Loads one sprite group from _spriteAsset into its cache, and each case except SPR_FEVER_UI
    /// does nothing when its cache is already built. A type with no case does nothing. Where the
    /// asset's multiple-sprite list is indexed directly, a missing sprite name throws
    /// KeyNotFoundException.
    /// </summary>
    public void InitLoadSprite(LOAD_SPRITE_TYPE _spriteType, SpriteAsset _spriteAsset)
    {
        switch (_spriteType)
        {
            //数字。
            case LOAD_SPRITE_TYPE.SPR_DAMAGE_NUMBER:
                {
                    if (spr_damage_number_ == null)
                    {
                        // Four single-file number sheets are keyed by color, and each digit is
                        // found by name, so red digit 3 finds number_bold_red_3. Array.Find stores
                        // null when no sprite has that name.
                        string[] colorNameList = { "red", "blue", "gray", "yellow", };

                        //スプライトを読み込む。単体ファイル の
                        spr_damage_number_ = new Dictionary<string, Dictionary<string, Sprite>>();
                        foreach (string color in colorNameList)
                        {
                            spr_damage_number_[color] = new Dictionary<string, Sprite>();
                            Sprite[] sprList = Resources.LoadAll<Sprite>(
                                string.Format("Image/Sprite/UI/number_bold_" + color));
                            for (int i = 0; i < (10); i++)
                            {
                                spr_damage_number_[color]["" + i] = Array.Find<Sprite>(
                                    sprList,
                                    delegate (Sprite sprite) {
                                        return sprite.name.Equals("number_bold_" + color + "_" + i);
                                    });
                            }
                        }

                        // Blue digits come from names with no separator, such as war_moji2_blue7,
                        // while the extra glyphs use an underscore, such as war_moji2_blue_dot.
                        // Red gets digits only.
                        _spriteAsset.ReadMultipleSprite("war_moji2");
                        Dictionary<string, Sprite> list = _spriteAsset.GetMultipleSprite("war_moji2");
                    
                        string color2 = "moji2_blue";
                        spr_damage_number_[color2] = new Dictionary<string, Sprite>();
                        for (int i = 0; i < (10); i++)
                        {
                            spr_damage_number_[color2]["" + i] = list["war_moji2_blue" + i];
                        }
                        string[] nameList = { "dot", "plus", "second" };
                        foreach (string name in nameList)
                        {
                            spr_damage_number_[color2][name] = list["war_moji2_blue_" + name];
                        }

                        string color3 = "moji2_red";
                        spr_damage_number_[color3] = new Dictionary<string, Sprite>();
                        for (int i = 0; i < (10); i++)
                        {
                            spr_damage_number_[color3]["" + i] = list["war_moji2_red" + i];
                        }

                        spr_string_List_ = new Dictionary<string, Sprite>();
                        spr_string_List_[WARMOJI_COMBO] = list[WARMOJI_COMBO];
                        spr_string_List_[WARMOJI_CHANGE] = list[WARMOJI_CHANGE];
                        spr_string_List_[WARMOJI_WILDCORD] = list[WARMOJI_WILDCORD];
                    }
                    break;
                }
            //枠。
            case LOAD_SPRITE_TYPE.SPR_WAKU:
                {
                    // Builds a species-by-attribute grid whose sprite names join both enum
                    // numbers, so species 2 with attribute 13 reads species213.
                    if (spr_waku_ == null)
                    {
                        //AllLoadはAssetBundleの場合あり。
                        _spriteAsset.ReadAllSprite();

                        spr_waku_ = new Dictionary<UnitParam.SPECIES, Dictionary<UnitParam.ATTRIBUTE, Sprite>>();
                        foreach (UnitParam.SPECIES i in Enum.GetValues(typeof(UnitParam.SPECIES)))
                        {
                            Dictionary<UnitParam.ATTRIBUTE, Sprite> spr_list = new Dictionary<UnitParam.ATTRIBUTE, Sprite>();
                            foreach (UnitParam.ATTRIBUTE c in Enum.GetValues(typeof(UnitParam.ATTRIBUTE)))
                            {
                                spr_list.Add(c, _spriteAsset.GetSprite("species" + (int)i + (int)c));
                            }
                            spr_waku_.Add(i, spr_list);
                        }
                    }
                }
                break;

            //人物との属性アイコン。
            case LOAD_SPRITE_TYPE.SPR_PUTI:
                {
                    // count is shared by both loops, so when both caches are built in one call the
                    // enemy species take the war_puti_ indices after the last friend attribute.
                    // For example, with three attributes besides NONE and ALL, friends get
                    // war_puti_0 to war_puti_2 and the first non-WILDCARD species gets war_puti_3.
                    // Because magicnum is 1, the index equals count.
                    string sprName = "war_puti_";
                    int magicnum = 1; //魔法の数字？
                    int count = 0;

                    if (spr_group_friend_ == null)
                    {
                        spr_group_friend_ = new Dictionary<UnitParam.ATTRIBUTE, Sprite>();

                        _spriteAsset.ReadMultipleSprite("war_puti");
                        Dictionary<string, Sprite> list = _spriteAsset.GetMultipleSprite("war_puti");

                        foreach (UnitParam.ATTRIBUTE c in Enum.GetValues(typeof(UnitParam.ATTRIBUTE)))
                        {
                            if (c != UnitParam.ATTRIBUTE.NONE && c != UnitParam.ATTRIBUTE.ALL)
                            {
                                spr_group_friend_[c] = list[sprName + (count * magicnum)];
                                count++;
                            }
                        }
                    }
                    if (spr_group_enemy_ == null)
                    {
                        spr_group_enemy_ = new Dictionary<UnitParam.SPECIES, Sprite>();

                        _spriteAsset.ReadMultipleSprite("war_puti");
                        Dictionary<string, Sprite> list = _spriteAsset.GetMultipleSprite("war_puti");

                        foreach (UnitParam.SPECIES i in Enum.GetValues(typeof(UnitParam.SPECIES)))
                        {
                            if (i != UnitParam.SPECIES.WILDCARD)
                            {
                                spr_group_enemy_[i] = list[sprName + (count * magicnum)];
                                count++;
                            }
                        }
                    }
                }
                break;
            //球体
            case LOAD_SPRITE_TYPE.SPR_WAR_BALL:
                {
                    // Only the blue damage type gets a ball sprite.
                    if (spr_war_ball_ == null)
                    {
                        _spriteAsset.ReadSprite("ball_blue");
                        spr_war_ball_ = new Dictionary<CmpWarDamage.TYPE, Sprite>();
                        spr_war_ball_[CmpWarDamage.TYPE.blue] = _spriteAsset.GetSprite("ball_blue");
                    }
                }
                break;
            case LOAD_SPRITE_TYPE.SPR_UNIT_COLOR:
                {
                    // Adds into the dictionary that Init created, and the Count check keeps a
                    // second fill from throwing on duplicate keys.
                    if (spr_unit_color_ == null || spr_unit_color_.Count == 0)
                    {
                        _spriteAsset.ReadAllSprite();

                        String[] unit_color_buffer = GetUnitColorFileName();
                        foreach (String i in unit_color_buffer)
                        {
                            spr_unit_color_.Add(i, _spriteAsset.GetSprite(i.ToString()));
                        }
                    }
                }
                break;
            case LOAD_SPRITE_TYPE.SPR_ABILITY_ICON:
                {
                    if (spr_ability_icon_ == null || spr_ability_icon_.Count == 0)
                    {
                        _spriteAsset.ReadAllSprite();

                        // Enum names double as sprite names. When the asset lacks one, the file
                        // under Image/Sprite/WarParts is tried, and the result is stored even if
                        // it is null.
                        WarAbility.Image[] ability_icon_buffer = GetAbilityFileName();
                        foreach (WarAbility.Image i in ability_icon_buffer)
                        {
                            TraceLogUtility.Log(i.ToString());
                            Sprite sprAsset = _spriteAsset.GetSprite(i.ToString());
                            if(sprAsset == null)
                            {
                                //ファイル名から直接取得
                                sprAsset = Resources.Load<Sprite>("Image/Sprite/WarParts/" + i.ToString());
                            }
                            spr_ability_icon_.Add(i, sprAsset);
                        }
                    }
                }
                break;

            //ボーナスターンUI
            case LOAD_SPRITE_TYPE.SPR_FEVER_UI:
                //既読ならそのまま使う。
                Sprite[] _sprList = Singleton<ResourceLoader>.instance.GetSpriteArray(RCATEGORY.War, CmpNoticeEffectBase.WarTextSpriteName);
                if (_sprList == null)
                {
                    _spriteAsset.ReadMultipleSprite(CmpNoticeEffectBase.WarTextSpriteName);
                    Dictionary<string, Sprite> list = _spriteAsset.GetMultipleSprite(CmpNoticeEffectBase.WarTextSpriteName);
                    _sprList = new Sprite[CmpNoticeEffectBase.WarTextTable.Length];
                    for(int cj = 0; cj<CmpNoticeEffectBase.WarTextTable.Length; cj++)
                    {
                        if(list.ContainsKey(CmpNoticeEffectBase.WarTextTable[cj]))
                            _sprList[cj] = list[CmpNoticeEffectBase.WarTextTable[cj]];
                    }
                    Singleton<ResourceLoader>.instance.AddSpriteArray(RCATEGORY.War, CmpNoticeEffectBase.WarTextSpriteName, _sprList);
                }
                // Unlike the other cases, this dictionary is recreated on every call, and its
                // entry takes fixed slot 6 of the table-ordered array.
                spr_fever_ui_ = new Dictionary<string, Sprite>();
                spr_fever_ui_.Add("fever_mode_view", _sprList[6]);
                break;
        }
    }

    /// <summary>
    /// Coroutine for the species asset that waits one frame first. Then, if an asset is given and
    /// none is cached, it starts ReadAll and yields each frame until the callback stores the
    /// result. Other types, a null asset or an already cached one end after that first frame. If
    /// the callback never runs, the coroutine never finishes.
    /// </summary>
    public IEnumerator  InitLoadSprite(LOAD_SPRITE_TYPE _spriteType, WarSpeciesAsset _warSpeciesAsset)
    {
        yield return 0;

        switch (_spriteType)
        {
         case LOAD_SPRITE_TYPE.SPR_UNIT_SPECIES:
                {
                    if (_warSpeciesAsset != null && speciesAsset_ == null)
                    {
                        bool res = false;
                        _warSpeciesAsset.ReadAll((WarSpeciesAsset _data) => {
                            speciesAsset_ = _data;
                            res = true;
                        });
                        while (!res)
                        {
                            yield return 0;
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Logs and returns null for an unknown name instead of throwing.
    /// </summary>
    public Sprite GetUnitColorSprite(String _sprName)
    {
        if (!spr_unit_color_.ContainsKey(_sprName))
        {
            TraceLogUtility.Log("GetUnitColorSprite : not sprite name = " + _sprName);
            return null;
        }
        return spr_unit_color_[_sprName];
    }

    /// <summary>
    /// Lists attribute sprite names in Enum.GetValues order and skips the last value. Each value is
    /// listed alone and, unless it is NONE, also paired with each later value. If the values were 0
    /// (NONE), 1, 2 and 3, the result would be attribute0, attribute1, attribute12 and attribute2.
    /// </summary>
    public static String[] GetUnitColorFileName()
    {
        String[] _ret = null;
        String fileName = "attribute";
        ArrayList list = new ArrayList();
        Array colors = Enum.GetValues(typeof(UnitParam.ATTRIBUTE));

        for (int i = 0; i < colors.Length - 1; i++)
        {
            UnitParam.ATTRIBUTE mainColor = (UnitParam.ATTRIBUTE)colors.GetValue(i);
            list.Add(fileName + (int)mainColor);

            if (mainColor == UnitParam.ATTRIBUTE.NONE)
                continue;

            for (int cnt = i + 1; cnt < colors.Length - 1; cnt++)
            {
                UnitParam.ATTRIBUTE subColor = (UnitParam.ATTRIBUTE)colors.GetValue(cnt);
                list.Add(fileName + (int)mainColor + (int)subColor);
            }
        }

        _ret = CommonUtility.ListToArray<String>(list);

        return _ret;
    }

    /// <summary>
    /// Copies every Image value into a typed array, and SPR_ABILITY_ICON uses each one as a key
    /// and, through ToString, as a sprite name.
    /// </summary>
    public static WarAbility.Image[] GetAbilityFileName()
    {
        Array kind = Enum.GetValues(typeof(WarAbility.Image));
        WarAbility.Image[] list = new WarAbility.Image[kind.Length];

        for (int i = 0; i < kind.Length; ++i)
        {
            WarAbility.Image kindName = (WarAbility.Image)kind.GetValue(i);
            list[i] = kindName;
        }

        return list;
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException when the icons were not loaded or the key is absent.
    /// </summary>
    public Sprite GetAbilitySprite(WarAbility.Image _spr)
    {
        return spr_ability_icon_[_spr];
    }
}
