// Stands in for part of Unity's engine: UnityEngine.SystemInfo (what the device is), answered from the machine that runs the player.
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + System.Environment.MachineName; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}
}
