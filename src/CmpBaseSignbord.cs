/*
 * Base for signboard components: sets a label's colour from a packed RGB integer and toggles the
 * object.
 */
using UnityEngine;

public abstract class CmpBaseSignbord : MonoBehaviour
{
    public static readonly string TEXT_NON_PARAM = "---";

    protected void SetUiLabelColor(UILabel _label, uint _color = 0u)
    {
        // Scales each 8-bit channel by 1/255. For example, 0xFF8000 gives r 1, g about 0.5 and b
        // 0. The top byte is ignored and alpha is forced to 1.
        float num = 0.003921569f;
        Color color = Color.black;
        color.r = num * (float)(_color >> 16 & 255u);
        color.g = num * (float)(_color >> 8 & 255u);
        color.b = num * (float)(_color & 255u);
        color.a = 1f;
        _label.color = color;
    }

    public void SetActive(bool _isActive)
    {
        base.gameObject.SetActive(_isActive);
    }
}
