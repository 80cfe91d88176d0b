/*
 * Drives a background sprite that, while active, pulses its colour between full white and a 40%
 * grey on a 3-second cycle. Play switches the pulse on and starts from the dark colour. Stop,
 * which Start also calls, switches it off and restores white. Update runs BlinkAction only while
 * isActive_ is set, and SetSpriteBackGround swaps the sprite without touching the pulse state.
 */
using UnityEngine;

public class CmpWarBackGround : MonoBehaviour
{
    public SpriteRenderer spriteRendererBackGround_;

    private bool isActive_ = false;
    /// <summary>
    /// Seconds into the current blink cycle. Play resets it, and BlinkAction wraps it to 0 once a
    /// full cycle has passed.
    /// </summary>
    private float timeCounter_ = 0.0f;
    private readonly Color DARK_COLOR = new Color(0.4f, 0.4f, 0.4f, 1.0f);
    private readonly Color BRIGHT_COLOR = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private readonly float BLINK_TIME_SECOND = 3.0f;
    
    private void Start()
    {
        Stop();
    }

    private void Update()
    {
        if (!isActive_)
        {
            return;
        }
        BlinkAction();
    }

    public void Play()
    {
        isActive_ = true;

        if (spriteRendererBackGround_ != null)
        {
            spriteRendererBackGround_.color = DARK_COLOR;
        }

        timeCounter_ = 0.0f;
    }

    public void Stop()
    {
        isActive_ = false;

        if (spriteRendererBackGround_ != null)
        {
            spriteRendererBackGround_.color = BRIGHT_COLOR;
        }
        
    }

    private void BlinkAction()
    {
        timeCounter_ += Time.deltaTime;
        float halfTime = BLINK_TIME_SECOND / 2.0f;
        bool isHalfPayed = (timeCounter_ > halfTime); // 半分再生が終わったか
        // Rate restarts from 0 at the half point. At 2.25 s it is (2.25 - 1.5) / 1.5 = 0.5 and the
        // colour lerps from grey back toward white, giving a 0.7 grey.
        float rate = (isHalfPayed ? (timeCounter_ - halfTime) : timeCounter_) / halfTime; // 0.0f ~ 1.0f

        Color earlyHalfColor = (isHalfPayed ? DARK_COLOR : BRIGHT_COLOR);
        Color latelyHalfColor = (isHalfPayed ? BRIGHT_COLOR : DARK_COLOR);

        Color blinkColor = new Color(Mathf.Lerp(earlyHalfColor.r, latelyHalfColor.r, rate),
                                        Mathf.Lerp(earlyHalfColor.g, latelyHalfColor.g, rate),
                                        Mathf.Lerp(earlyHalfColor.b, latelyHalfColor.b, rate),
                                        Mathf.Lerp(earlyHalfColor.a, latelyHalfColor.a, rate));

        spriteRendererBackGround_.color = blinkColor;

        if (timeCounter_ >= BLINK_TIME_SECOND)
        {
            timeCounter_ = 0;
        }

        return;

    }

    public void SetSpriteBackGround(Sprite _sprite)
    {
        if (spriteRendererBackGround_ != null)
        {
            spriteRendererBackGround_.sprite = _sprite;
        }  
    }
}
