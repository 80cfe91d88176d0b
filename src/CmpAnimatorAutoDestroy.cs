/*
 * Watches the layer-0 state of this object's Animator and ends once that state has played LOOP_NUM
 * times. Ending destroys the object when isAuto is true, then runs the delegate's Call. A
 * non-looping state is restarted from time zero after each pass and counted, while a looping state
 * is judged by its normalized time alone. With LOOP_NUM zero or less, End is never reached.
 */
using System;
using UnityEngine;

public class CmpAnimatorAutoDestroy : MonoBehaviour
{
    public bool isAuto
    {
        get
        {
            return this.isAutoDestroy_;
        }
        set
        {
            this.isAutoDestroy_ = value;
        }
    }

    private void OnDestroy()
    {
        this.delegate_ = null;
    }

    private void Start()
    {
        this.anim_ = base.gameObject.GetComponent<Animator>();
    }

    private void Update()
    {
        // If Start found no Animator, Update does nothing.
        if (this.anim_ != null)
        {
            AnimatorStateInfo currentAnimatorStateInfo = this.anim_.GetCurrentAnimatorStateInfo(0);
            if (this.LOOP_NUM > 0)
            {
                if (!currentAnimatorStateInfo.loop)
                {
                    // Example with LOOP_NUM 2: the first finish makes loopCount_ 1 and replays
                    // from 0. The second finish makes it 2 and calls End.
                    if (currentAnimatorStateInfo.normalizedTime >= 1f)
                    {
                        this.loopCount_++;
                        if (this.loopCount_ < this.LOOP_NUM)
                        {
                            this.anim_.Play(currentAnimatorStateInfo.shortNameHash, 0, 0f);
                        }
                        else
                        {
                            this.End();
                        }
                    }
                }
                else if (currentAnimatorStateInfo.normalizedTime >= (float)this.LOOP_NUM)
                {
                    // A looping state's normalized time keeps rising by 1 per cycle, so LOOP_NUM 3
                    // ends at 3.0.
                    this.End();
                }
            }
            else if (!currentAnimatorStateInfo.loop && currentAnimatorStateInfo.normalizedTime >= 1f)
            {
                this.anim_.Play(0);
            }
        }
    }

    private void End()
    {
        if (this.isAutoDestroy_)
        {
            // Destroy takes effect at the end of the frame, so the delegate below still runs.
            UnityEngine.Object.Destroy(base.gameObject);
        }
        if (this.delegate_ != null)
        {
            this.delegate_.Call();
        }
    }

    private int loopCount_;

    public int LOOP_NUM = 1;

    private bool isAutoDestroy_ = true;

    public CmpAADDelegate delegate_;

    private Animator anim_;
}
