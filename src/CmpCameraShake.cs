/*
 * Shakes the object by placing it at a random point within a square around a saved position every
 * frame for a set time, then puts it back. SettingShake arms the shake and Update plays it out.
 * Nothing moves while Time.timeScale is 0.
 */
using System;
using UnityEngine;

public class CmpCameraShake : MonoBehaviour
{
    private void Start()
    {
        this.lowRange_ = default(Vector2);
        this.maxRange_ = default(Vector2);
        if (this.setShakeTime_ <= 0f)
        {
            // A non-positive time from the inspector falls back to 0.7 seconds.
            this.setShakeTime_ = 0.7f;
        }
        this.lifeTime_ = 0f;
    }

    private void Update()
    {
        // The restore happens on the frame after the countdown drops below zero.
        if (this.lifeTime_ < 0f)
        {
            base.transform.position = this.savePosition_;
            this.lifeTime_ = 0f;
        }
        if (0f < this.lifeTime_ && Time.timeScale != 0f)
        {
            this.lifeTime_ -= Time.deltaTime;
            float x = UnityEngine.Random.Range(this.lowRange_.x, this.maxRange_.x);
            float y = UnityEngine.Random.Range(this.lowRange_.y, this.maxRange_.y);
            base.transform.position = new Vector3(x, y, base.transform.position.z);
        }
    }

    public void SettingShake(float _rangeMagnif = 1f)
    {
        this.SettingShake(_rangeMagnif, this.setShakeTime_, this.setShakeRange_);
    }

    public void SettingShake(float _rangeMagnif, float _time, float _range)
    {
        // The position is saved only when no shake is running, so a shake started mid-shake
        // centres on the original spot rather than a jittered one.
        if (this.lifeTime_ <= 0f)
        {
            this.savePosition_ = base.transform.position;
        }
        // Example: range 10 with magnifier 2 allows up to 20 units either way on x and y; z is
        // left unchanged.
        float num = _range * _rangeMagnif;
        this.lowRange_.y = this.savePosition_.y - num;
        this.maxRange_.y = this.savePosition_.y + num;
        this.lowRange_.x = this.savePosition_.x - num;
        this.maxRange_.x = this.savePosition_.x + num;
        this.lifeTime_ = _time;
    }

    public float setShakeTime_;

    public float setShakeRange_;

    private float lifeTime_;

    private Vector3 savePosition_;

    private Vector2 lowRange_;

    private Vector2 maxRange_;
}
