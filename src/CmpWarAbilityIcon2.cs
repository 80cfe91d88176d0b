/*
 * A deck object for a guest skill. When it is dropped on a battlefield tile, it applies the
 * skill's effect to that field. During fever the drop is accepted without any effect. It returns
 * false when there is no field or the skill type is not handled.
 */
using UnityEngine;

/// <summary>
/// ゲストスキルのアイコンオブジェクトクラス
/// </summary>
public class CmpWarAbilityIcon2 : CmpWarDeckObj
{
    WarAbilityData data_;

    /// <summary>
    /// 使用するゲストスキルをセットする
    /// </summary>
    public void SetData(WarAbilityData _data)
    {
        Singleton<LayerManager>.instance.ChangeSprite(gameObject, WarResourceLoader.GetInstance().GetAbilitySprite(_data.sprite_), RCATEGORY.War);

        data_ = _data;
    }

    protected override bool CheckAndUse(CmpWarBattleFieldAttribute _col)
    {
        CmpWarScene scene = GameObject.Find("SceneScript").GetComponent<CmpWarScene>();
        if (scene.isFever())
        {
            return true;
        }

        CmpWarBattleField field = _col.GetField();

        if( !field ) return false;

        switch (data_.type_)
        {
            case WarAbility.TYPE.CHANGE_COLOR:
                // target_ is read as an int and cast to the attribute or species enum, depending
                // on the skill type.
                UnitParam.ATTRIBUTE tgt = (UnitParam.ATTRIBUTE)(System.Int32)data_.target_;
                field.SetField(tgt);
                field.RunAbility(data_.type_);
                break;

            case WarAbility.TYPE.CHANGE_SPECIES:
                UnitParam.SPECIES species = (UnitParam.SPECIES)(System.Int32)data_.target_;
                field.SetField(species);
                field.RunAbility(data_.type_);
                break;

            case WarAbility.TYPE.WILD_CORD:
                UnitParam.SPECIES sp = (UnitParam.SPECIES)(System.Int32)data_.target_;
                // For this type the ability runs before the species is set, which is the reverse
                // of the other types.
                field.RunAbility(data_.type_);
                field.SetField(sp);
                break;

            default:
                return false;
        }
        
        return true;
    }

}
