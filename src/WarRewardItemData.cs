/*
 * Builds a reward's display name and icon part name from a JSON entry. The constructor reads the
 * type, id and volume, then LoadReword fills name_ and imageName_. Those come from the matching
 * master table, keyed by id, or from fixed values for the currency-like types.
 */
using UnityEngine;

public class WarRewardItemData
{
	public RewardData.TYPE type_;
	public int id_;
    public string name_;
    public int value_;
    public string imageName_;
    public bool isLoadSprite_;

    /// <summary>
    /// Reads the keys type, id and volume, and volume becomes value_.
    /// </summary>
    public WarRewardItemData(JsonData _data)
    {
        type_ = (RewardData.TYPE)_data.GetInt("type");
        id_ = _data.GetInt("id");
        value_ = _data.GetInt("volume");
        isLoadSprite_ = false;

        LoadReword();
    }

    private void LoadReword()
    {
        // Types with no case here, None included, leave name_ and imageName_ null.
        switch (type_)
        {
            case RewardData.TYPE.None:
                {

                }
                break;
            // Only unit rewards set isLoadSprite_, and an id missing from any master table leaves
            // the name and image null.
            case RewardData.TYPE.Unit:
                {
                    isLoadSprite_ = true;
                    var masterList = MasterUnitData.Load();
                    if (masterList.ContainsKey(id_)) {
                        name_ = masterList[id_].name_;
                        imageName_ = masterList[id_].imgName_;
                    }
                }
                break;
            case RewardData.TYPE.Material:
                {
                    var masterList = MasterMaterialData.Load();
                    if (masterList.ContainsKey(id_))
                    {
                        name_ = masterList[id_].name_;
                        imageName_ = masterList[id_].iconPartsName_;
                    }
                }
                break;
            case RewardData.TYPE.Fitment:
                {
                    var masterList = MasterFitmentData.Load();
                    if (masterList.ContainsKey(id_))
                    {
                        name_ = masterList[id_].name_;
                        imageName_ = MasterFitmentData.GetFitmentIconParts(masterList[id_]);
                    }
                }
                break;
            // Gold, Food, Stone, FriendPoint and ConstructionMaterial ignore the id and use fixed
            // names and icon parts.
            case RewardData.TYPE.Gold:
                {
                    //Goldは特例なので先取りつくっとこ。
                    name_ = "ゴルド";
                    imageName_ = "icon_parts3";
                }
                break;
            case RewardData.TYPE.Food:
                {
                    //Foodは特例なので先取りつくっとこ。
                    name_ = "食糧";
                    imageName_ = "icon_parts2";
                }
                break;
            case RewardData.TYPE.Stone:
                {
                    name_ = "精霊石";
                    imageName_ = "icon_parts4";
                }
                break;
            case RewardData.TYPE.FriendPoint:
                {
                    name_ = "友軍ポイント";
                    imageName_ = "icon_parts5";
                }
                break;
            case RewardData.TYPE.ConstructionMaterial:
                {
                    name_ = "建設資材";
                    imageName_ = "icon_parts7";
                }
                break;
        }
    }
}
