/*
 * Replays one Animator state on demand a set number of times, then hands the owning GameObject to
 * a callback. Awake records the layer-0 state that is current at that moment. Play activates the
 * object, restarts that state from time zero and arms Update. Update counts passes for non-looping
 * and looping states the same way the auto-destroy component does.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CmpAnimatorPlayer : MonoBehaviour
{
    private void Awake()
    {
        this.anim_ = base.gameObject.GetComponent<Animator>();
        // Every replay below targets this hash, not whichever state is current later.
        this.stateNameHash_ = this.anim_.GetCurrentAnimatorStateInfo(0).shortNameHash;
        this.isActive_ = false;
    }

    private void Start()
    {
    }

    public void Play()
    {
        this.loopCount_ = 0;
        base.gameObject.SetActive(true);
        this.anim_.Play(this.stateNameHash_, 0, 0f);
        this.isActive_ = true;
    }

    private void Update()
    {
        if (this.anim_ != null && this.isActive_)
        {
            AnimatorStateInfo currentAnimatorStateInfo = this.anim_.GetCurrentAnimatorStateInfo(0);
            if (this.LOOP_NUM > 0)
            {
                if (!currentAnimatorStateInfo.loop)
                {
                    if (currentAnimatorStateInfo.normalizedTime >= 1f)
                    {
                        this.loopCount_++;
                        if (this.loopCount_ < this.LOOP_NUM)
                        {
                            this.anim_.Play(this.stateNameHash_, 0, 0f);
                        }
                        else
                        {
                            // Disarming here stops further counting until the next Play.
                            this.isActive_ = false;
                            this.End();
                        }
                    }
                }
                else if (currentAnimatorStateInfo.normalizedTime >= (float)this.LOOP_NUM)
                {
                    this.End();
                }
            }
            else if (!currentAnimatorStateInfo.loop && currentAnimatorStateInfo.normalizedTime >= 1f)
            {
                // With LOOP_NUM zero or less, the state is replayed without end and End is never
                // called.
                this.anim_.Play(this.stateNameHash_);
            }
        }
    }

    private void OnDestroy()
    {
        this.delegate_ = null;
    }

    private void End()
    {
        if (this.delegate_ != null)
        {
            this.delegate_(base.gameObject);
        }
    }

    private int loopCount_;

    public int LOOP_NUM = 1;

    public CmpAnimatorPlayer.OnEndAnimatorPlayerDelegate delegate_;

    private Animator anim_;

    private int stateNameHash_;

    private bool isActive_;

    public delegate void OnEndAnimatorPlayerDelegate(GameObject obj);
}
