/*
 * Handles releases on material entries. If a material power info window is open under the UI root,
 * tapping an entry with a positive volume plays the close sound and closes that window. With no
 * window open, in the material learning scene the tap plays the select sound and selects the
 * material. In the fitment scene, taps only close an open window. Releases that ended a drag are
 * ignored.
 */
using UnityEngine;

public class CmpAbilityLearningMaterialTap : MonoBehaviour,CmpMaterialDelegate
{
    public void OnTouchDown(GameObject _obj, Vector3 _worldPos)
    {
    }

    public void OnTouchDrag(GameObject _obj, Vector3 _worldPos)
    {
    }

    public void OnTouchUp(GameObject _obj, Vector3 _worldPos, bool _over)
    {
        if (!_over)
        {
            TraceLogUtility.Log("materialTap");
            // Searches the whole UI root for an open info window; null means none is showing.
            CmpMaterialPowerInfoWindow window = GameObject.Find("UI Root").GetComponentInChildren<CmpMaterialPowerInfoWindow>();
            CmpMaterialItem item = _obj.GetComponent<CmpMaterialItem>();
            CmpAbilityLearningFitmentSceneMain cmpFitment = GetComponent<CmpAbilityLearningFitmentSceneMain>();
            // Which scene component sits on this object decides the branch below; the material
            // scene is checked first.
            CmpAbilityLearningSceneMain cmpMaterial = GetComponent<CmpAbilityLearningSceneMain>();

            if (cmpMaterial != null)
            {
                if (window != null)
                {
                    if (item.materialData != null && item.materialData.volume_ > 0)
                    {
                        WindowClose(window);
                    }
                    if (item.fitmentData != null && item.fitmentData.volume_ > 0)
                    {
                        WindowClose(window);
                    }
                }
                else
                {
                    // Selecting is only possible when no info window is open.
                    Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1.0f);
                    cmpMaterial.SetSelectMaterial(item);
                }
            }
            else if (cmpFitment != null && window != null)
            {
                if (item.materialData != null && item.materialData.volume_ > 0)
                {
                    WindowClose(window);
                }
                if (item.fitmentData != null && item.fitmentData.volume_ > 0)
                {
                    WindowClose(window);
                }
            }
        }
    }

    private void WindowClose(CmpMaterialPowerInfoWindow window)
    {
        // Plays the close sound before calling the window's own close handler.
        Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.CLOSE), 1.0f);
        window.TapClose();
    }
}
