// Stands in for part of Unity's engine: UnityEngine.Screen (the size of the device screen, a fixed 1280x720 landscape).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}
}
