/*
 * Touch handlers that a formation unit's parent supplies; returning true from down or drag stops
 * that touch's OnTouchUp from being forwarded.
 */
using UnityEngine;

public abstract class CmpHuntingPartyFormationUnitDelegate : MonoBehaviour
{
    public abstract bool OnTouchDown(GameObject _obj, Vector3 _worldPos);

    public abstract bool OnTouchDrag(GameObject _obj, Vector3 _worldPos);

    public abstract bool OnTouchUp(GameObject _obj, Vector3 _worldPos);

    public abstract void OnTouchCancel(GameObject _obj);

    private void Start()
    {
    }

    private void Update()
    {
    }
}
