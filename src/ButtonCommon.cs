using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

public enum ButtonSeType
{
    None,
    /// <summary>
    /// NONE is an alias with the same value as None.
    /// </summary>
    NONE = None,
    SELECT, // デフォルトのボタン音　選択音
    TITLE,  // バトルボタン
    CLOSE,  // キャンセル、クローズ、戻る
}
