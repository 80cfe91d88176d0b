// Stand-in for UnityEngine.Application: scene loading (through EnginePlayer.SceneBuilder), paths, platform, OpenURL and Quit (recorded).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string persistentDataPath_ = Path.Combine(Path.GetTempPath(), "unity-player", "persistent");
		static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

		#region scenes
		// the scene loads at the end of the current frame
		public static void LoadLevel(string name) { Engine.RequestScene(name); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.RequestSceneAsync(levelName, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Engine.RequestSceneAsync(levelName, true); }
		public static string loadedLevelName { get { return Engine.sceneName_; } }
		#endregion

		#region platform and paths
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; }
		public static bool isShowingSplashScreen { get { return false; } }
		// the player sets these folders (default: folders under the temp folder)
		public static string persistentDataPath
		{
			get { return Folder(persistentDataPath_); }
			set { persistentDataPath_ = value; PlayerPrefs.Forget(); }
		}
		public static string streamingAssetsPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-player", "StreamingAssets");

		static string Folder(string path)
		{
			Directory.CreateDirectory(path);
			return path;
		}
		#endregion

		#region outside the game
		public static void OpenURL(string url) { EnginePlayer.OpenedURLs.Add(url); }
		public static void Quit() { EnginePlayer.QuitRequested = true; }

		// writes a blank picture (no rendering here) where Unity would save the screenshot
		public static void CaptureScreenshot(string filename)
		{
			var path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			File.WriteAllBytes(path, BlankPng);
		}
		#endregion
	}
}
