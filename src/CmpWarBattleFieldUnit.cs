/*
 * Animates one unit sprite in a field group as a state machine. WAIT1 and WAIT2 bob it forward and
 * back over a random range. ActionAttack starts a lunge: ATTACK1 moves forward, ATTACK2 rises,
 * ATTACK3 falls, and both of the last two drift back until the unit reaches home. VECTOR_ATTACK is
 * the facing: 1 moves toward +x and -1 toward -x.
 */
using UnityEngine;

public class CmpWarBattleFieldUnit : MonoBehaviour
{
    public int VECTOR_ATTACK = 1;
    private enum STATE
    {
        WAIT1,
        WAIT2,
        ATTACK1,
        ATTACK2,
        ATTACK3
    }
    private float move_x_;
    private Vector3 defaultPos_;
    private float moveRange_;
    private STATE state_;

    private void Start()
    {
        defaultPos_ = transform.localPosition;

        ToWait();
    }

    private void Update()
    {
        var pos = transform.localPosition;

        if (IsWait())
        {
            // 待機動作
            if (state_ == STATE.WAIT1)
            {
                // Speed is proportional to the range, so each half of a bob takes about 1/3 s
                // whatever range was rolled.
                move_x_ += Time.deltaTime * moveRange_ * 3.0f;

                if (move_x_ >= moveRange_)
                {
                    state_ = STATE.WAIT2;
                }
            }
            else
            {
                move_x_ -= Time.deltaTime * moveRange_ * 3.0f;

                if (move_x_ <= 0)
                {
                    move_x_ = 0;
                    ToWait();
                }
            }

            pos.x = defaultPos_.x + move_x_ * VECTOR_ATTACK;
            // The height dips 1/15 below rest at both ends of the bob and reaches rest at the
            // midpoint. For range 0.1, move_x 0.05 gives a dip of 0, and 0 or 0.1 gives about
            // 0.067.
            pos.y = defaultPos_.y - (Mathf.Abs((move_x_ / (moveRange_ / 2)) - 1) / 15f);
        }
        else if (state_ == STATE.ATTACK1)
        {
            // Rushes 0.4 forward at 3 units per second, then switches to the jump.
            float attackX = defaultPos_.x + 0.4f * VECTOR_ATTACK;
            pos.x += Time.deltaTime * 3.0f * VECTOR_ATTACK;
            if (
                ((VECTOR_ATTACK > 0) && pos.x > attackX) ||
                ((VECTOR_ATTACK < 0) && pos.x < attackX)
            )
            {
                state_ = STATE.ATTACK2;
            }
        }
        else
        {
            // ATTACK2 rises 0.4 at 3 per second, and ATTACK3 then falls at 1.5 per second.
            if (state_ == STATE.ATTACK2)
            {
                float attackY = defaultPos_.y + 0.4f;
                pos.y += Time.deltaTime * 3.0f;

                if (pos.y > attackY)
                {
                    state_ = STATE.ATTACK3;
                }
            }
            else
            {
                pos.y -= Time.deltaTime * 1.5f;
            }

            {
                float defaultX = defaultPos_.x;
                // Both ATTACK2 and ATTACK3 drift back at 1 unit per second. Reaching home x ends
                // the attack whatever the height, and the position snaps to defaultPos_.
                pos.x -= Time.deltaTime * 1.0f * VECTOR_ATTACK;

                if (
                    ((VECTOR_ATTACK > 0) && pos.x <= defaultX) ||
                    ((VECTOR_ATTACK < 0) && pos.x >= defaultX)
                )
                {
                    ToWait();

                    pos = defaultPos_;
                }
            }
        }

        transform.localPosition = pos;
    }

    public void ActionAttack()
    {
        // A repeated attack restarts from home. From a wait state, the lunge starts at the current
        // bob offset instead.
        if (!IsWait())
        {
            transform.localPosition = defaultPos_;
        }
        state_ = STATE.ATTACK1;
    }

    private void ToWait()
    {
        state_ = STATE.WAIT1;
        // Each wait cycle rolls a new range between 0.05 and 0.2, so units in a group bob out of
        // step.
        moveRange_ = Random.Range(0.05f, 0.2f);
        move_x_ = 0;
    }

    private bool IsWait()
    {
        return state_ == STATE.WAIT1 || state_ == STATE.WAIT2;
    }
}
