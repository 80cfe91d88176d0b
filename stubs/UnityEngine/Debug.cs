// Stand-in for UnityEngine.Debug: log lines to standard output (EnginePlayer.LogToConsole may silence them).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Levels differ here only by a text prefix, unlike Unity's typed log entries.
		/// </summary>
		static void Write(string level, object message)
		{
			if (!EnginePlayer.LogToConsole) return;
			Console.Out.WriteLine(level + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
	}
}
