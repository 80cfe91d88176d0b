/*
 * Touch target that registers with CmpTouchManager on Start and detaches on destroy. Releasing a
 * touch on it asks the scene to skip the wave, while press and drag do nothing.
 */
using UnityEngine;

public class CmpWarSkipBtn : CmpTouchManager.CmpTarget {

    public CmpWarScene scene_;
    private void Start()
    {
        CmpTouchManager.Attach(this);
    }

    // Update is called once per frame
    private void Update()
    {

    }

    private void OnDestroy()
    {
        CmpTouchManager.Detach(this);
    }

    public override void OnTouchDown(Vector3 _touchPos)
    {

    }
    public override void OnTouchDrag(Vector3 _touchPos)
    {

    }
    public override void OnTouchUp(Vector3 _touchPos)
    {
        scene_.SkipWave();
    }
}
