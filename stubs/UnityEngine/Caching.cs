// Stands in for part of Unity's engine: UnityEngine.Caching (the cache of downloaded asset bundles).
// The player downloads no asset bundles, so the cache is always ready and empty.
namespace UnityEngine
{
	public static class Caching
	{
		public static bool ready { get { return true; } }

		/// <summary>Empties the cache (there is nothing in it): true when done.</summary>
		public static bool CleanCache() { return true; }
	}
}
