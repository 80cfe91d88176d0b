/*
 * Shows the remaining time as the horizontal scale of a child named timebar, which Start looks up.
 */
using UnityEngine;

public class CmpWarTimeGauge : MonoBehaviour
{
    /// <summary>ゲージ</summary>
    GameObject bar_;

    private void Start ()
    {
        bar_ = gameObject.transform.Find("timebar").gameObject;
    }

    private void Update ()
    {
    }

    /// <summary>残り時間をゲージで表現</summary>
    public void SetTimeLeft(float _timeLeft, float _timelimit)
    {
        if (_timeLeft <= 0)
        {
            Vector3 sz = new Vector3(0.0f, 1.0f, 1.0f);
            bar_.transform.localScale = sz;
        }
        else
        {
            // The scale is proportional to the time left and reaches 95 with a full clock. For
            // example, 30 of 60 seconds gives 47.5, and zero or negative time gives 0.
            float scale = _timeLeft * 95.0f / _timelimit;
            Vector3 sz = new Vector3(scale, 1.0f, 1.0f);
            bar_.transform.localScale = sz;
        }
    }
}
