/*
 * A gauge ball that first drifts in a random direction with a speed that fades each frame. It then
 * homes in on the object named "ball_target" with a speed that grows each frame. On arrival it
 * destroys itself, spawns the gauge effect where it was, plays a sound and calls
 * arrivalBallTargetDelegate_.
 */
using UnityEngine;

/// <summary>
/// ゲージ版ガチャを回すガチャのボール
/// </summary>
public class CmpWarBall : MonoBehaviour
{
    public delegate void OnArrivalBallTarget();
    public OnArrivalBallTarget arrivalBallTargetDelegate_;

    private static readonly float MAX_SPEED = 10.0f;

    float speed_ = 0.01f;
    float firstMove_ = 6.0f;
    float firstDeg_;
    Vector3 roll_ = new Vector3(0.0f, 0.0f, 10.0f);
    Transform ballTarget_; // ボールの最終到着地点

    void Start ()
    {
        firstDeg_ = Random.Range(0, 360);
        ballTarget_ = GameObject.Find("ball_target").transform;
	}

    void Update()
    {
        // 最初の移動
        if (firstMove_ > 0.0f)
        {
            var pos = transform.position;
            pos.x -= Mathf.Cos(Mathf.Deg2Rad * firstDeg_) * firstMove_ * Time.deltaTime;
            pos.y += Mathf.Sin(Mathf.Deg2Rad * firstDeg_) * firstMove_ * Time.deltaTime;
            transform.position = pos;

            // The drift speed shrinks by 20% every frame, so it fades within a few frames but
            // never reaches exactly zero.
            firstMove_ *= 0.8f;
        }

        Vector3 target = ballTarget_.position;
        Vector3 pos2 = transform.position;
        float xx = target.x - pos2.x;
        float yy = target.y - pos2.y;
        // With θ from Atan2(dx, dy) and 90° added, -cos gives dx/r and sin gives dy/r. The move
        // below is therefore straight toward the target.
        float a1 = Mathf.Atan2(xx, yy);
        float deg = Mathf.Rad2Deg * a1 + 90;

        float len = speed_ * Time.deltaTime;
        // Starting at 0.01 and growing by ×1.2 per frame, the speed goes past 10 after about 38
        // frames and then stops growing, so it can end up a little above MAX_SPEED.
        if (speed_ < MAX_SPEED)
            speed_ *= 1.2f;

        // It counts as arrived when the target is closer than this frame's step. This avoids
        // overshooting and then swinging back.
        if (Mathf.Sqrt(xx * xx + yy * yy) < len)
        {
            Destroy(gameObject);

            // エフェクトの出現
            GameObject obj = (WarResourceLoader.GetInstance()).obj_gageEffect_;
            GameObject effect = (GameObject)Instantiate(obj, Vector3.zero, Quaternion.identity);
            effect.transform.position = pos2;

            Singleton<WarSound>.instance.Play(SoundResource.SE_WAR_TYPE.HP_DAMAGE);

            // 到着したことをデリゲートで通知する
			if (arrivalBallTargetDelegate_ != null) {
				arrivalBallTargetDelegate_ ();
			}
        }
        else
        {
            pos2.x -= Mathf.Cos(Mathf.Deg2Rad * deg) * len;
            pos2.y += Mathf.Sin(Mathf.Deg2Rad * deg) * len;
            transform.position = pos2;
            transform.Rotate(roll_);
        }
    }
}
