/*
 * Turns a release on a fitment entry into a selection. Only releases that did not end a drag are
 * acted on, and the item is passed to the fitment scene component on the same object.
 */
using UnityEngine;

public class CmpAbilityLearningFitmentTap :CmpFitmentDelegate
{
    public override void OnTouchDown(GameObject _obj, Vector3 _worldPos)
    {
    }

    public override void OnTouchDrag(GameObject _obj, Vector3 _worldPos)
    {
    }

    public override void OnTouchUp(GameObject _obj, Vector3 _worldPos, bool _over)
    {
        if (!_over)
        {
            CmpAbilityLearningFitmentItem item = _obj.GetComponent<CmpAbilityLearningFitmentItem>();
            // The scene component must sit on this same GameObject, because it is looked up with
            // GetComponent.
            GetComponent<CmpAbilityLearningFitmentSceneMain>().SetSelectFitment(item);
        }
    }
}
