/*
 * Makes a formation slot's unit touchable. Touch events go to the parent delegate, and a tap
 * reaches its OnTouchUp only when neither the down handler nor any drag handler returned true.
 * Release taps go to the scene script found at RootObject/Script.
 */
using System.Collections.Generic;
using UnityEngine;

public class CmpHuntingPartyFormationUnit : CmpHuntingPartyFormationUnitItem
{
    private bool touch_;

    private void Update()
    {
    }

    public void TapUpReleaseButton()
    {
        Transform parent = base.transform.parent;
        int unitNumber = -1;
        // The slot number follows the 13-character "UnitFormation" prefix of the parent's name, so
        // "UnitFormation4" gives 4; a failed parse gives 0.
        int.TryParse(parent.name.Remove(0, 13), out unitNumber);
        GameObject.Find("RootObject/Script").GetComponent<CmpHuntingPartyFormationSceneMain>().TapUpReleaseButton(unitNumber);
    }

    public void TapDownReleaseButton()
    {
        GameObject.Find("RootObject/Script").GetComponent<CmpHuntingPartyFormationSceneMain>().TapDownReleaseButton();
    }

    public override void OnTouchDown(Vector3 _touchPos)
    {
        this.touch_ = true;
        if (this.delegate_.OnTouchDown(base.gameObject, _touchPos))
        {
            this.touch_ = false;
        }
    }

    public override void OnTouchDrag(Vector3 _touchPos)
    {
        if (this.delegate_.OnTouchDrag(base.gameObject, _touchPos))
        {
            this.touch_ = false;
        }
    }

    public override void OnTouchUp(Vector3 _touchPos)
    {
        if (this.touch_)
        {
            this.touch_ = false;
            this.delegate_.OnTouchUp(base.gameObject, _touchPos);
        }
    }
}
