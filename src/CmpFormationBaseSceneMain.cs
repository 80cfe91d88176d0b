/*
 * Turns on the hunting party and ability formation scene components at start, each only when its
 * reference is set, and drops both references on destroy.
 */
using UnityEngine;

public class CmpFormationBaseSceneMain : CmpBaseScene
{
    public CmpHuntingPartySceneMain cmpHuntingPartySceneMain_;
    public CmpAbilityFormationSceneMain cmpAbilityFormationSceneMain_;

    public override void _Start()
    {
        if (this.cmpHuntingPartySceneMain_ != null)
        {
            this.cmpHuntingPartySceneMain_.enabled = true;
        }
        if (this.cmpAbilityFormationSceneMain_ != null)
        {
            this.cmpAbilityFormationSceneMain_.enabled = true;
        }
    }

    public override void _Update()
    {
    }

    /// <summary>
    /// Only the references are cleared; the referenced components are not disabled here.
    /// </summary>
    public override void _OnDestroy()
    {
        this.cmpHuntingPartySceneMain_ = null;
        this.cmpAbilityFormationSceneMain_ = null;
    }

    public override void _Awake()
    {
    }
}
