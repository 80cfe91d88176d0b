/// <summary>
/// リソース分類 (system/resources の res_type)
/// </summary>
public enum ITEM_RESOURCES
{
	/// <summary>
	/// Starts at 1, so default(ITEM_RESOURCES), which is 0, names no member.
	/// </summary>
	Normal = 1,		///< アセットバンドル一覧
}
