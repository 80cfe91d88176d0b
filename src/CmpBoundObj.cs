/*
 * Drops the object from fallHeight_ above its start position and bounces it on that height.
 */
using UnityEngine;

public class CmpBoundObj : MonoBehaviour
{
    private void Start()
    {
        this.defaultPos_ = base.transform.localPosition;
        Vector3 vector = this.defaultPos_;
        vector.y += this.fallHeight_;
        base.transform.localPosition = vector;
    }

    private void Update()
    {
        // The per-frame step grows by fallGravity_ per second. On reaching the rest height it
        // flips to half size, e.g. 8 becomes -4.
        this.movey_ += this.fallGravity_ * Time.deltaTime;
        Vector3 localPosition = base.transform.localPosition;
        localPosition.y -= this.movey_;
        if (localPosition.y < this.defaultPos_.y)
        {
            localPosition.y = this.defaultPos_.y;
            this.movey_ *= -0.5f;
        }
        base.transform.localPosition = localPosition;
    }

    public float fallHeight_ = 550f;

    public float fallGravity_ = 1f;

    private Vector3 defaultPos_;

    private float movey_;
}
