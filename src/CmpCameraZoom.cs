/*
 * Zooms an orthographic camera to one of three preset sizes while moving it to a target position.
 * StartZoomAnimation stores the target and type and sets a motion state. DynamicUpdate advances
 * that state; Update runs it each frame and it can also be called directly. Begin records the
 * starting size and position and eases over several calls, while Execution jumps straight to the
 * target. Both pass through End, which calls animationDelegate_ on the following call before
 * returning to None.
 */
using UnityEngine;

public class CmpCameraZoom : MonoBehaviour
{
    public CameraZoomType cameraZoomType_ { get; private set; }

    private void Awake()
    {
        this.camera_ = base.gameObject.GetComponent<Camera>();
        this.cameraZoomMotion_ = CameraZoomMotion.None;
    }

    private void Start()
    {
    }

    private void Update()
    {
        this.DynamicUpdate();
    }

    public void DynamicUpdate()
    {
        // Without a Camera on this object, nothing advances.
        if (!this.camera_)
        {
            return;
        }
        switch (this.cameraZoomMotion_)
        {
        case CameraZoomMotion.None:
            break;
        case CameraZoomMotion.Execution:
            this.beforeCameraSize_ = this.camera_.orthographicSize;
            // A type with no matching branch keeps the previously chosen size.
            if (this.cameraZoomType_ == CameraZoomType.Near)
            {
                this.cameraSize_ = this.cameraNearSize_;
            }
            else if (this.cameraZoomType_ == CameraZoomType.Middle)
            {
                this.cameraSize_ = this.cameraMiddleSize_;
            }
            else if (this.cameraZoomType_ == CameraZoomType.Far)
            {
                this.cameraSize_ = this.cameraFarSize_;
            }
            this.camera_.transform.position = this.zoomPosition_;
            this.camera_.orthographicSize = this.cameraSize_;
            this.cameraZoomMotion_ = CameraZoomMotion.End;
            break;
        case CameraZoomMotion.Begin:
            this.beforeCameraSize_ = this.camera_.orthographicSize;
            if (this.cameraZoomType_ == CameraZoomType.Near)
            {
                this.cameraSize_ = this.cameraNearSize_;
            }
            else if (this.cameraZoomType_ == CameraZoomType.Middle)
            {
                this.cameraSize_ = this.cameraMiddleSize_;
            }
            else if (this.cameraZoomType_ == CameraZoomType.Far)
            {
                this.cameraSize_ = this.cameraFarSize_;
            }
            // The start size and position come from wherever the camera is now, so a zoom
            // restarted midway continues from its current framing.
            this.beforePosition_ = this.camera_.transform.position;
            this.moveRate_ = 0f;
            this.cameraSizeDiff_ = 0f;
            this.counter_ = 0f;
            this.cameraZoomMotion_ = CameraZoomMotion.Animation;
            break;
        case CameraZoomMotion.Animation:
            // counter_ climbs by 90 times animationSpeed_ per second and stops at 90. With speed 2
            // the ease takes half a second; with speed 0 it never finishes.
            this.counter_ += 90f * this.animationSpeed_ * Time.deltaTime;
            if (this.counter_ > 90f)
            {
                this.counter_ = 90f;
            }
            float d = CommonUtility.MySin(CommonUtility.Ragian(this.counter_));
            // Size equals start plus (target minus start) times d. For example, going from 10 to 5
            // with d at 0.5 gives 7.5.
            this.cameraSizeDiff_ = -1f * (this.beforeCameraSize_ - this.cameraSize_) * d;
            if (this.counter_ == 90f)
            {
                // At the cap the difference is set exactly, so the final size equals the preset.
                this.cameraSizeDiff_ = this.cameraSize_ - this.beforeCameraSize_;
                this.cameraZoomMotion_ = CameraZoomMotion.End;
            }
            this.moveRate_ = d;
            Vector3 position = Vector3.Lerp(this.beforePosition_, this.zoomPosition_, this.moveRate_);
            this.camera_.orthographicSize = this.beforeCameraSize_ + this.cameraSizeDiff_;
            this.camera_.transform.position = position;
            break;
        case CameraZoomMotion.End:
            // The delegate fires one DynamicUpdate call after the motion finishes.
            if (this.animationDelegate_ != null)
            {
                this.animationDelegate_(this.cameraZoomType_);
            }
            this.cameraZoomMotion_ = CameraZoomMotion.None;
            break;
        }
    }

    public void StartZoomAnimation(CameraZoomType _type, bool _isAnimation = true)
    {
        if (!this.camera_)
        {
            throw new UnityException("CmpCameraZoom#StartZoomAnimation [Error] Camera Not Found.");
        }
        // Keeps the current x and y, so this overload only changes the size.
        Vector3 pos = this.CreatePos(this.camera_.transform.position.x, this.camera_.transform.position.y);
        this.StartZoomAnimation(_type, pos, _isAnimation);
    }

    public void StartZoomAnimation(CameraZoomType _type, Vector3 _pos, bool _isAnimation = true)
    {
        this.zoomPosition_ = _pos;
        // z always comes from the camera, so movement stays in the x-y plane.
        this.zoomPosition_.z = this.camera_.transform.position.z;
        this.cameraZoomType_ = _type;
        if (_isAnimation)
        {
            this.cameraZoomMotion_ = CameraZoomMotion.Begin;
        }
        else
        {
            this.cameraZoomMotion_ = CameraZoomMotion.Execution;
        }
    }

    public Vector3 CreatePos(float _x, float _y)
    {
        return new Vector3(_x, _y, this.camera_.transform.position.z);
    }

    private Camera camera_;

    public float cameraNearSize_;

    public float cameraMiddleSize_;

    public float cameraFarSize_;

    public float animationSpeed_;

    private CameraZoomMotion cameraZoomMotion_;

    private float cameraSize_;

    private float beforeCameraSize_;

    private float cameraSizeDiff_;

    private float counter_;

    private Vector3 beforePosition_;

    private Vector3 zoomPosition_;

    private float moveRate_;

    public CmpCameraZoom.OnCameraZoomAnimationEnd animationDelegate_;

    public delegate void OnCameraZoomAnimationEnd(CameraZoomType _type);
}
