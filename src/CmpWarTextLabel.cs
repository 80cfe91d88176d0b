/*
 * Animates a text panel open and shut by scaling it one axis at a time. Open shrinks the panel to
 * 0.05 on both axes and shows the child "text" label. Update then widens it to full width before
 * growing its height, and settles in WAIT. Close starts from full size, hides and empties the
 * label, shrinks the height first and then the width, and finally deactivates the object.
 */
using UnityEngine;

public class CmpWarTextLabel : MonoBehaviour
{
    enum STATE
    {
        OPEN,
        WAIT,
        CLOSE,
    }

    const float SCALE_MIN = 0.05f;
    const float SCALE_MAX = 1.0f;

    /// <summary>
    /// Defaults to OPEN, the first enum value, so Update runs the opening branch until Open or
    /// Close sets the state.
    /// </summary>
    STATE state_;

    /// <summary>初期化</summary>
    private void Start()
    {
    }

    private void Update()
    {
        Vector2 vScale = transform.localScale;

        switch (state_)
        {
            case STATE.OPEN:
                {
                    if (vScale.x < SCALE_MAX)
                    {
                        // Both axes change at 10 units per second, so going from 0.05 to 1 takes
                        // about 0.095 s per axis.
                        vScale.x += Time.deltaTime * 10.0f;
                        if (vScale.x > SCALE_MAX)
                        {
                            vScale.x = SCALE_MAX;
                        }
                    }
                    else if (vScale.y < SCALE_MAX)
                    {
                        vScale.y += Time.deltaTime * 10.0f;
                        if (vScale.y > SCALE_MAX)
                        {
                            vScale.y = SCALE_MAX;
                            state_ = STATE.WAIT;
                        }
                    }
                    transform.localScale = vScale;
                }
                break;

            case STATE.CLOSE:
                {
                    if (vScale.y > SCALE_MIN)
                    {
                        vScale.y -= Time.deltaTime * 10.0f;
                        if (vScale.y < SCALE_MIN)
                        {
                            vScale.y = SCALE_MIN;
                        }
                    }
                    else if (vScale.x > SCALE_MIN)
                    {
                        vScale.x -= Time.deltaTime * 10.0f;
                        if (vScale.x < SCALE_MIN)
                        {
                            vScale.x = SCALE_MIN;
                            state_ = STATE.WAIT;
                            // The object deactivates itself once fully shrunk, which also stops
                            // Update until Open reactivates it.
                            gameObject.SetActive(false);
                        }
                    }
                    transform.localScale = vScale;
                }
                break;
        }
    }

    /// <summary>オープン</summary>
    public void Open(string _text)
    {
        state_ = STATE.OPEN;
        gameObject.SetActive(true);
        transform.localScale = new Vector2(SCALE_MIN, SCALE_MIN);
        // Expects a child named "text" that carries a UILabel.
        Transform label = transform.Find("text");
        label.gameObject.SetActive(true);
        label.GetComponent<UILabel>().text = _text;
    }

    /// <summary>クローズ</summary>
    public void Close()
    {
        state_ = STATE.CLOSE;
        gameObject.SetActive(true);
        transform.localScale = new Vector2(1.0f, 1.0f);
        Transform label = transform.Find("text");
        label.gameObject.SetActive(false);
        label.GetComponent<UILabel>().text = string.Empty;
    }
}
