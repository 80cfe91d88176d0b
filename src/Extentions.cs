// ========================================================
/// <summary>
/// 拡張クラス
/// </summary>
public class Extenstions
{
    /// <summary>
    /// Empty constructor; the class declares no other members.
    /// </summary>
    public Extenstions()
    {

    }
}

// ========================================================
/// <summary>
/// ゲームオブジェクト拡張関数郡
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// Searches self and every descendant Transform in the order GetComponentsInChildren returns
    /// them, and returns the first GameObject whose name matches exactly. Inactive children count
    /// only when includeInactive is true.
    /// </summary>
    public static UnityEngine.GameObject FindDeep(this UnityEngine.GameObject self, string name, bool includeInactive = false)
    {
        var components = self.GetComponentsInChildren<UnityEngine.Transform>(includeInactive);
        foreach (var n in components)
        {
            if (n.name == name)
            {
                return n.gameObject;
            }
        }

        // No match yields null, so callers must check.
        return null;
    }
}

// ========================================================
/// <summary>
/// Component拡張関数郡
/// </summary>
public static class ComponentExtensions
{
    /// <summary>
    /// Runs the same search as the GameObject version, starting from the component's own
    /// GameObject.
    /// </summary>
    public static UnityEngine.GameObject FindDeep(this UnityEngine.Component self, string name, bool includeInactive = false)
    {
        var components = self.GetComponentsInChildren<UnityEngine.Transform>(includeInactive);
        foreach (var n in components)
        {
            if (n.name == name)
            {
                return n.gameObject;
            }
        }
        return null;
    }
}
