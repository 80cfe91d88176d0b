/// <summary>
/// Holds only the two tab enums; members take values 0, 1, 2 in declared order, so reordering them
/// changes those values.
/// </summary>
public class PresentBoxData
{
    /// <summary>
    /// タブ
    /// </summary>
    public enum SubTab
    {
        /// <summary>
        /// 取得
        /// </summary>
        Get,

        /// <summary>
        /// 食事
        /// </summary>
        Eat,

        /// <summary>
        /// 分解
        /// </summary>
        Disassembly
    }

    /// <summary>
    /// トップ タブ
    /// </summary>
    public enum TopTab
    {
        /// <summary>
        /// 選択タブ 討伐ユニット
        /// </summary>
        HuntingUnit,

        /// <summary>
        /// 選択タブ ユニット
        /// </summary>
        Unit,

        /// <summary>
        /// 選択タブ その他
        /// </summary>
        Other
    }
}
