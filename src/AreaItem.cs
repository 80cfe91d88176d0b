/*
 * Declares callbacks for clicks on a sub hunt area item's delegation and its information.
 */
using UnityEngine;
using UnityEngine.UI;
using UnitParam;

public interface AreaItemInterface
{
    void OnClickAreaItemDelegation(HuntingStage.SubHuntArea _areaData);
    void OnClickAreaItemInformation(HuntingStage.SubHuntArea _areaData);
}
