// Stands in for part of Unity's engine: the UnityEngine.Assertions namespace, which the game imports.
// No assertion of it is called.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
