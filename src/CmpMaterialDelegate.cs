/*
 * Callbacks that receive the touched object and its world position on touch down, on drag and on
 * release.
 */
using UnityEngine;

public interface CmpMaterialDelegate
{
    void OnTouchDown(GameObject _obj, Vector3 _worldPos);
    void OnTouchDrag(GameObject _obj, Vector3 _worldPos);
    void OnTouchUp(GameObject _obj, Vector3 _worldPos, bool _over);
}
