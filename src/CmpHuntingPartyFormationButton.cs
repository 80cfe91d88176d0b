/*
 * Abstract base whose subclasses handle formation-button taps for a party index.
 */
using UnityEngine;

public abstract class CmpHuntingPartyFormationButton : MonoBehaviour
{
    public abstract void TapFomationButton( int _nowParty );

}
