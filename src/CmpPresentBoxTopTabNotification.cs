/*
 * Shows a count badge on a present-box tab: the label holds the number, and the sprite is sized to
 * fit the text or hidden when the count is zero.
 */
using UnityEngine;

public class CmpPresentBoxTopTabNotification : MonoBehaviour {
    //通知マーク
    public UILabel label_value;
    public UISprite sprite_tab_;

    void Start() { }
    void Update() { }

    /// <summary>
    /// タブの表示内容を更新します
    /// </summary>
    public void SetData(int _num) {
        label_value.text = (_num == 0) ? string.Empty : _num.ToString();
        Vector2 vec = CmpAdventureMainWindowText.GetTextSize(label_value.text, label_value.fontSize, null);

        //０であれば表示しないようにする
        if (_num == 0) {
            sprite_tab_.SetDimensions(0, 0);
            sprite_tab_.enabled = false;
        } else {
            if (!sprite_tab_.enabled) {
                sprite_tab_.enabled = true;
            }
            // The width is the text width plus 40 and the height is 40; for example, text 12 wide
            // gives 52 by 40.
            sprite_tab_.SetDimensions((int)vec.x + 40, 40);
        }
    }
}
