/*
 * Represents a unit card in the war deck. It shows the unit's face, species icon and
 * colour-attribute image, and it decides whether the unit can be used on a battlefield slot.
 * SetUnitData loads the three sprites and remembers each image's resting position. CheckAndUse, an
 * override from CmpWarDeckObj, accepts or rejects the unit for a field and records which of its
 * colours matched. OnNotHitAnimation shakes all three images around their resting positions, and
 * GetHitColor exposes the matched colour.
 */
using UnityEngine;

public class CmpWarUnit : CmpWarDeckObj
{
    public enum SPRITE
    {
        ATTRIBUTE,
        FACE,
        SPECIES,
    }

    /// <summary>ユニットデータ</summary>
    WarUnitData unitData_;

    /// <summary>ヒットした属性</summary>
    UnitParam.ATTRIBUTE? hitColor_;

    /// <summary>画像データ</summary>
    GameObject attributeObj_ = null;
    /// <summary>
    /// Null when none of the unit's colours matched the field, and also when the field is at great
    /// victory.
    /// </summary>
    GameObject faceObj_ = null;
    GameObject speciesObj_ = null;

    /// <summary>画像の座標</summary>
    Vector3 attributeTempPos_;
    Vector3 faceTempPos_;
    Vector3 speciesTempPos_;
    /// <summary>
    /// Offset that OnNotHitAnimation adds to each image's resting position. It is zero when no
    /// shake is running.
    /// </summary>
    Vector3 animationPos_ = new Vector3(0, 0, 0);


    /// <summary>ユニットの使用可能かチェック</summary>
    override protected bool CheckAndUse(CmpWarBattleFieldAttribute _col)
    {
        /// 属性が一致しているか

        bool useFlag = false;

        CmpWarBattleField component = _col.GetField();
        if (!component)
        {
            return false;
        }

        // Looked up by name on every call. It supplies the fever state, which lets any unit be
        // used.
        CmpWarScene sceneScript = GameObject.Find("SceneScript").GetComponent<CmpWarScene>();

        // A unit fits when its species equals the field's species or when the field is a wildcard.
        // Any other field species leaves useFlag false.
        switch (component.GetSpecies())
        {
            case UnitParam.SPECIES.HUMAN:
                useFlag = (this.unitData_.data_.master_.species_ == UnitParam.SPECIES.HUMAN);
                break;
            case UnitParam.SPECIES.DEMIHUMAN:
                useFlag = (this.unitData_.data_.master_.species_ == UnitParam.SPECIES.DEMIHUMAN);
                break;
            case UnitParam.SPECIES.BEAST:
                useFlag = (this.unitData_.data_.master_.species_ == UnitParam.SPECIES.BEAST);
                break;
            case UnitParam.SPECIES.WILDCARD:
                useFlag = true;
                break;
        }

        if ( useFlag || sceneScript.isFever())
        {
            this.hitColor_ = null;

            // タッチエリアを表示
            _col.HitUnit(this);

            if (this.unitData_.data_.color_ != null)
            {
                // The first of the unit's colours that equals the field attribute wins. A unit
                // with no colour list never gets a hit colour.
                foreach (UnitParam.ATTRIBUTE attribute in this.unitData_.data_.color_)
                {
                    if (component.GetAttribute() == attribute)
                    {
                        this.hitColor_ = attribute;
                        break;
                    }
                }
            }

            if (this.hitColor_ != null)
            {
                Singleton<WarSound>.instance.Play(SoundResource.SE_WAR_TYPE.UNIT);
                // The combo count rises only on a colour match, while the throw count below rises
                // for every accepted unit.
                WarResultAggregate.GetInstance().AddComboCount();
            }
            else
            {
                Singleton<WarSound>.instance.Play(SoundResource.SE_WAR_TYPE.UNIT2);
            }

            WarResultAggregate.GetInstance().AddThrowUnitCount();

            if (sceneScript.isFever())
            {
                component.ShakePlay();
            }

            // 達成王手なら
            if ( component.GetGreateVictory() )
            {
                // Cleared after the sound and the counts, so the combo is still counted but
                // GetHitColor reports no match on a great-victory field.
                this.hitColor_ = null;
            }
            return true;
        }

        return false;
    }

    /// <summary>表示画像を差し替え</summary>
    void SetSprite(SPRITE _spriteId, Sprite _sprite)
    {
        GameObject imageObject = null;

        switch (_spriteId)
        {
            case SPRITE.ATTRIBUTE:
                imageObject = transform.Find("attribute").gameObject;
                // Sorting orders 0, 5 and 6 layer the attribute image under the face, and the face
                // under the species icon.
                imageObject.GetComponent<SpriteRenderer>().sortingOrder = 0;
                Singleton<LayerManager>.instance.ChangeSprite(imageObject, _sprite, RCATEGORY.War);
                attributeObj_ = imageObject;
                // The resting position is saved when the sprite is set, and OnNotHitAnimation
                // offsets from it.
                attributeTempPos_ = CommonUtility.Vector3Copy(imageObject.transform.localPosition);
                break;

            case SPRITE.FACE:
                imageObject = transform.Find("face").gameObject;
                imageObject.GetComponent<SpriteRenderer>().sortingOrder = 5;
                Singleton<LayerManager>.instance.ChangeSprite(imageObject, _sprite, RCATEGORY.War, LayerAnchor.WarUnit);
                faceObj_ = imageObject;
                faceTempPos_ = CommonUtility.Vector3Copy(imageObject.transform.localPosition);
                break;

            case SPRITE.SPECIES:
                imageObject = transform.Find("species").gameObject;
                imageObject.GetComponent<SpriteRenderer>().sortingOrder = 6;
                Singleton<LayerManager>.instance.ChangeSprite(imageObject, _sprite, RCATEGORY.War);
                speciesObj_ = imageObject;
                speciesTempPos_ = CommonUtility.Vector3Copy(imageObject.transform.localPosition);
                break;
        }
    }

    /// <summary>ユニットデータを設定</summary>
    public void SetUnitData(WarUnitData _data, bool _only)
    {
        this.unitData_ = _data;

        string imgName = _data.data_.master_.imgName_;
        SetSprite(SPRITE.FACE, WarResourceLoader.GetInstance().spr_unit_face_[imgName]);

        // 生息地プレファブから種族スプライト抜き出し
        Sprite speciesIcon = null;
        if ( WarResourceLoader.GetInstance().speciesAsset_ != null )
        {
            speciesIcon = WarResourceLoader.GetInstance().speciesAsset_.GetIconSprite(_data.data_);
        }
        // Passed even when the species asset is missing, in which case the icon sprite is null.
        SetSprite(SPRITE.SPECIES, speciesIcon);

        string color = string.Empty;
        if (_data.data_.color_ != null)
        {
            foreach (UnitParam.ATTRIBUTE attribute in _data.data_.color_)
            {
                // Attribute values are appended as digits. For example, attributes with values 1
                // and 3 give "13" and the key "attribute13", and no colours give "attribute0".
                color += (int)attribute;
            }
        }
        if (color.Length == 0)
        {
            color = "0";
        }
        SetSprite(SPRITE.ATTRIBUTE, WarResourceLoader.GetInstance().GetUnitColorSprite("attribute" + color));

        this.SetChangeOnly(_only);
    }

    /// <summary>ユニットデータを取得</summary>
    public WarUnitData GetUnitData()
    {
        return this.unitData_;
    }

    /// <summary>ヒットした属性を取得</summary>
    public UnitParam.ATTRIBUTE? GetHitColor()
    {
        return this.hitColor_;
    }

    override protected bool OnNotHitAnimation()
    {
        bool ret = base.OnNotHitAnimation();
        if (true == ret)
        {
            // While the base reports the shake as active, each call picks a new random offset
            // within ±0.1 on x and y and moves all three images together. Otherwise the images
            // return to their resting positions.
            animationPos_.x = Random.Range(-0.1f, 0.1f);
            animationPos_.y = Random.Range(-0.1f, 0.1f);
        }
        else
        {
            animationPos_.x = 0;
            animationPos_.y = 0;
        }

        if (attributeObj_ != null)
        {
            attributeObj_.transform.localPosition = attributeTempPos_ + animationPos_;
        }
        if (faceObj_ != null)
        {
            faceObj_.transform.localPosition = faceTempPos_ + animationPos_;
        }
        if (speciesObj_ != null)
        {
            speciesObj_.transform.localPosition = speciesTempPos_ + animationPos_;
        }

        return (ret);
    }
}
