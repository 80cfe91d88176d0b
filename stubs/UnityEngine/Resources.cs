// Stand-in for UnityEngine.Resources: text/bytes assets read from files under EnginePlayer.ResourceFolders,
// prefabs from EnginePlayer.PrefabTable, art and sound as blank placeholders named after their path (a sprite sheet's
// sprites named by EnginePlayer.SpriteSheets).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] Extensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".tsv", "" };
		static readonly Dictionary<string, Object> loaded_ = new Dictionary<string, Object>();

		#region load
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			var type = systemTypeInstance ?? typeof(Object);
			string key = type.FullName + ":" + path;
			Object o;
			if (loaded_.TryGetValue(key, out o) && o != null) return o;
			o = Find(path, type);
			if (o != null) loaded_[key] = o;
			return o;
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		static ResourceRequest LoadAsync(string path, Type type)
		{
			// The asset is loaded at once, so the request is already done when it is returned; in
			// Unity, the load runs in the background and finishes on a later frame.
			return new ResourceRequest { asset_ = Load(path, type), progress_ = 1f, isDone_ = true };
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var l = new List<T>();
			if (typeof(T) == typeof(TextAsset))
			{
				foreach (var dir in Folders(path))
					foreach (var f in Directory.GetFiles(dir))
						l.Add((T)(Object)new TextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f)));
				return l.ToArray();
			}
			if (typeof(T) == typeof(Sprite))
			{
				// a sprite sheet: the sprites cut out of it, blank, under the names the player's sprite-sheet table
				// gives them, else named as Unity slices a sheet ("<sheet>_<n>")
				var sheet = EnginePlayer.SpriteSheets != null ? EnginePlayer.SpriteSheets(path) : null;
				if (sheet != null)
					foreach (var n in sheet) l.Add((T)(Object)new Sprite { name = n });
				else
					for (int i = 0; i < SpriteSheetLength; i++) l.Add((T)(Object)new Sprite { name = LastPart(path) + "_" + i });
				return l.ToArray();
			}
			var one = Load<T>(path);
			if (one != null) l.Add(one);
			return l.ToArray();
		}

		/// <summary>The sub-sprites a sheet yields (the code indexes sheets up to add_effect_icon's 56th).</summary>
		public const int SpriteSheetLength = 64;

		static Object Find(string path, Type type)
		{
			if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
			{
				var prefab = EnginePlayer.PrefabTable != null ? EnginePlayer.PrefabTable(path) : null;
				if (prefab != null)
				{
					if (type == typeof(GameObject) || type == typeof(Object)) return prefab;
					return prefab.GetComponent(type);
				}
				if (type != typeof(Object)) return null;
			}
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				var file = FindFile(path);
				if (file == null) return null;
				return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			}
			// art, sound and other assets: a blank placeholder
			if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
			var asset = (Object)Activator.CreateInstance(type);
			asset.name = LastPart(path);
			return asset;
		}
		#endregion

		#region files
		static string LastPart(string path)
		{
			int i = path.LastIndexOf('/');
			return i < 0 ? path : path.Substring(i + 1);
		}

		static string FindFile(string path)
		{
			foreach (var folder in EnginePlayer.ResourceFolders)
			{
				foreach (var ext in Extensions)
				{
					var f = Path.Combine(folder, path + ext);
					if (File.Exists(f)) return f;
				}
				// Unity's resource paths ignore case
				var dir = Resolve(folder, Path.GetDirectoryName(path.Replace('\\', '/')));
				if (dir == null || !Directory.Exists(dir)) continue;
				var name = Path.GetFileName(path);
				foreach (var f in Directory.GetFiles(dir))
				{
					var fn = Path.GetFileName(f);
					foreach (var ext in Extensions)
						if (string.Equals(fn, name + ext, StringComparison.OrdinalIgnoreCase)) return f;
				}
			}
			return null;
		}

		static IEnumerable<string> Folders(string path)
		{
			foreach (var folder in EnginePlayer.ResourceFolders)
			{
				var dir = Resolve(folder, path);
				if (dir != null && Directory.Exists(dir)) yield return dir;
			}
		}

		static string Resolve(string folder, string relative)
		{
			var cur = folder;
			if (!Directory.Exists(cur)) return null;
			if (string.IsNullOrEmpty(relative)) return cur;
			foreach (var part in relative.Split('/', '\\'))
			{
				if (part.Length == 0) continue;
				string next = null;
				foreach (var d in Directory.GetDirectories(cur))
					if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) { next = d; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}
		#endregion

		#region unload
		public static AsyncOperation UnloadUnusedAssets()
		{
			// This stub unloads nothing and returns an operation that is already done; Unity frees
			// the assets that nothing references.
			return new AsyncOperation { progress_ = 1f, isDone_ = true };
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			var keys = new List<string>();
			// This only drops the asset from the cache so a later Load makes a new one, whereas
			// Unity frees the asset's memory.
			foreach (var kv in loaded_) if (ReferenceEquals(kv.Value, assetToUnload)) keys.Add(kv.Key);
			foreach (var k in keys) loaded_.Remove(k);
		}

		internal static void Forget() { loaded_.Clear(); }
		#endregion
	}
}
