// The player's side of the Unity stand-in (what the Unity player does outside the scripts): scene and prefab tables,
// resource folders, frame running and pacing, build scopes that wire serialized fields, and a view of the live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EnginePlayer
	{
		#region settings
		// builds the named scene inside a build scope; false if it has no entry
		public static Func<string, bool> SceneBuilder;
		// a prefab template for a Resources.Load path, or null
		public static Func<string, GameObject> PrefabTable;
		// the names of the sprites cut out of the sprite sheet at a Resources path (what its import settings hold), or null
		public static Func<string, string[]> SpriteSheets;
		// folders named Resources searched for text/bytes assets
		public static List<string> ResourceFolders = new List<string>();
		// frames paced at 60 a second in real time
		public static bool Paced = true;
		// called for each new component of a scene or prefab before its empty fields are wired: the player fills
		// in what its scene and prefab files would hold for that class
		public static Action<Component> Wiring;
		// serialized fields that scene and prefab files leave empty (None) rather than give a blank object of their own,
		// e.g. a prefab's reference to an object of the scene it is used in: they stay empty when the table sets nothing
		public static Predicate<System.Reflection.FieldInfo> Unwired;
		// Debug.Log lines written to standard output
		public static bool LogToConsole = true;
		#endregion

		#region what the game asked of the outside
		public static readonly List<string> OpenedURLs = new List<string>();
		public static bool QuitRequested;
		#endregion

		#region building
		// objects created and components added inside are awakened when the outermost scope ends,
		// after each empty serialized GameObject/Transform/Component field got a blank child carrying it
		public static IDisposable BuildScope()
		{
			Engine.BeginScope();
			return new Scope();
		}

		sealed class Scope : IDisposable
		{
			bool done_;
			public void Dispose()
			{
				if (done_) return;
				done_ = true;
				Engine.EndScope();
			}
		}

		// a template outside the scene, never awakened; Instantiate clones it and awakens the clone
		public static GameObject MakePrefab(string name, Action<GameObject> build) { return Engine.MakePrefab(name, build); }
		#endregion

		#region running
		public static void Frame() { Engine.Frame(); }
		public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

		// the player's finger for the frames to come: a touch at a screen point in a phase, or none (null)
		public static void Touch(Vector2? screenPosition, TouchPhase phase = TouchPhase.Began)
		{
			Input.touch_ = screenPosition.HasValue ? new Touch { position = screenPosition.Value, phase = phase } : (Touch?)null;
			if (screenPosition.HasValue) Input.lastPosition_ = screenPosition.Value;
		}

		// destroys every object (without callbacks) and clears the engine's static state
		public static void Reset()
		{
			Engine.Reset();
			Resources.Forget();
			PlayerPrefs.Forget();
			OpenedURLs.Clear();
			QuitRequested = false;
			Input.touch_ = null;
			Input.lastPosition_ = Vector2.zero;
		}
		#endregion

		#region looking
		public static string ActiveSceneName { get { return Engine.sceneName_; } }

		public static IEnumerable<GameObject> AllObjects() { return Engine.LiveObjects(); }

		public static string PathOf(GameObject go)
		{
			if (go == null) return "";
			var path = go.name;
			for (var t = go.transform.parent; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
			return path;
		}
		#endregion
	}
}
