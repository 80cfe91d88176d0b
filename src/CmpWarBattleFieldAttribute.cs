/*
 * Drives the frame sprite of a battle field, which is a child of a CmpWarBattleField. It enlarges
 * while a unit that is not change-only overlaps it, and HitUnit passes a landed unit to the parent
 * field as an attack. In fever mode Update switches the sprite colour between white and light grey
 * every 120 ms. Fit fixes a scale and blocks hover scaling until it is released.
 */
using UnityEngine;

public class CmpWarBattleFieldAttribute : MonoBehaviour
{
    private Color[] feverColorList_;
    private bool fixed_;
    private CmpWarBattleField parentField_;
    private SpriteRenderer spriteRenderer_;
    private int colorCount_;
    private TimeKeeper timeKeeper_;
    private bool isFever_;

    private void OnDestroy()
    {
        parentField_ = null;
    }

    private void Start()
    {
        feverColorList_ = new Color[] {
					new Color (1.0f, 1.0f, 1.0f, 1.0f),
					new Color (0.8f, 0.8f, 0.8f, 1.0f),
				};

        isFever_ = false;
        timeKeeper_ = new TimeKeeper();
        timeKeeper_.SetTime();

        // The parent field is looked up from the transform parent; GetField repeats the lookup if
        // it is still null, for calls that come before Start.
        parentField_ = transform.parent.GetComponent<CmpWarBattleField>();
        spriteRenderer_ = GetComponent<SpriteRenderer>();
        colorCount_ = 0;
        fixed_ = false;
    }

    private void Update()
    {
        if (
            parentField_ != null &&
            isFever_ &&
            timeKeeper_.CheckPassageMillis(120)
        )
        {
            // Resetting the timer on each switch gives a steady 120 ms rhythm; colorCount_ wraps
            // back to 0 after the last colour.
            timeKeeper_.SetTime();
            spriteRenderer_.color = feverColorList_[colorCount_];
            colorCount_++;
            if (colorCount_ >= feverColorList_.Length)
            {
                colorCount_ = 0;
            }
        }
    }

    /// <summary>
    /// true locks the scale at 1.1 and makes the trigger handlers ignore units; false returns to
    /// normal size and unlocks.
    /// </summary>
    public void Fit(bool on)
    {
        fixed_ = on;
        if (on)
        {
            transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
        }
        else
        {
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }

    public bool IsFixed()
    {
        return fixed_;
    }

    private void OnTriggerEnter2D(Collider2D c)
    {
        if (IsFixed())
        {
            return;
        }
        CmpWarUnit u = c.GetComponent<CmpWarUnit>();
        if (u != null && !u.IsChangeOnly())
        {
            transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);
        }
    }

    private void OnTriggerExit2D(Collider2D c)
    {
        if (IsFixed())
        {
            return;
        }
        CmpWarUnit u = c.GetComponent<CmpWarUnit>();
        if (u != null && !u.IsChangeOnly())
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
    }

    public CmpWarBattleField GetField()
    {
        if (parentField_ == null)
        {
            parentField_ = transform.parent.GetComponent<CmpWarBattleField>();
        }
        return parentField_;
    }

    public void HitUnit(CmpWarUnit _unit)
    {
        // Unlocks first so the frame goes back to size 1 before the attack plays.
        Fit(false);
        GetField().AttackFriend(_unit);
    }

    /// <summary>
    /// Restarts the timer and sets the first colour, so the frame shows white right away whether
    /// fever starts or ends. It relies on Start having created the timer and the colour list.
    /// </summary>
    public void SetFeverMode(bool _isFever)
    {
        isFever_ = _isFever;
        timeKeeper_.SetTime();
        spriteRenderer_.color = feverColorList_[0];
    }
}
