/*
 * Spins its object around local z at rotateSpeed_ full turns per second: Left gives an increasing
 * angle and Right a decreasing one.
 */
using UnityEngine;

/// <summary>
/// 状態異常表示実態クラス(回転系)
/// </summary>
public class CmpBreakUpRotate : MonoBehaviour
{
    public enum Direction
    {
        Left = 0,
        Right,   
    }

    public Direction direction_;
    public float rotateSpeed_;

    private Vector3 rotateVec_;

    private float rotateValue_;
    private float vec_;


    void OnDestroy()
    {
    }

    void Awake()
    {
        rotateVec_ = new Vector3(0, 0, 0);
    }

    void Start()
    {
        Initialize();
    }

    void Initialize()
    {
        rotateValue_ = 0;
        // This sign multiplies the per-frame angle step in Update.
        vec_ = direction_ == Direction.Left ? 1 : -1;
    }

    void Update()
    {
    
        rotateValue_ += 360 * rotateSpeed_ * Time.deltaTime * vec_;
        // The modulo keeps the stored angle within ±360 so the float does not grow without bound.
        rotateValue_ = rotateValue_ % 360;
        rotateVec_.z = rotateValue_;

        transform.localRotation = Quaternion.Euler(rotateVec_.x, rotateVec_.y, rotateVec_.z);
    }
}
