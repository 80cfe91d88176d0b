/*
 * Registers each formation unit with the touch manager at Start, finds the delegate among its
 * parents, and unregisters on destroy.
 */
using UnityEngine;

public abstract class CmpHuntingPartyFormationUnitItem : CmpTouchManager.CmpTarget
{
    protected CmpHuntingPartyFormationUnitDelegate delegate_;

    private void Start()
    {
        CmpTouchManager.Attach(this);
        this.delegate_ = base.GetComponentInParent<CmpHuntingPartyFormationUnitDelegate>();
    }

    public void OnDestroy()
    {
        CmpTouchManager.Detach(this);
    }
}
