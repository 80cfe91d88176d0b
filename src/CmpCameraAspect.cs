/*
 * Once, fits the camera viewport to the displayWidth_ by displayHeight_ ratio with centred bars,
 * then removes itself.
 */
using System;
using UnityEngine;

public class CmpCameraAspect : MonoBehaviour
{
    private void Awake()
    {
        if (!this.isActive_)
        {
            return;
        }
        Camera component = base.gameObject.GetComponent<Camera>();
        float num = this.displayHeight_ / this.displayWidth_;
        float num2 = (float)Screen.height / (float)Screen.width;
        // Example: a 640 by 960 design gives 1.5, and a 1080 by 1920 screen about 1.78. The else
        // branch then uses height 0.84 starting at y 0.08.
        if (num > num2)
        {
            float num3 = num2 / num;
            component.rect = new Rect((1f - num3) * 0.5f, 0f, num3, 1f);
        }
        else
        {
            float num4 = num / num2;
            component.rect = new Rect(0f, (1f - num4) * 0.5f, 1f, num4);
        }
        UnityEngine.Object.Destroy(this);
    }

    public bool isActive_;

    public float displayWidth_;

    public float displayHeight_;
}
