// Stands in for part of Unity's engine: UnityEngine.RuntimePlatform (the platforms the game tests for).
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11,
	}
}
