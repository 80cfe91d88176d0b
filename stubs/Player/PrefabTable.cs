// Stand-in for the Unity project's prefab files: for each "Prefabs/…" path the code loads, the
// component its root carries (and what its code looks up in it). A window class that names its own
// prefab path in a static field (PrefabPath, …) gets that prefab with itself on the root; the entries
// below cover the paths whose root component is not the class naming it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static partial class PrefabTable
	{
		static readonly Dictionary<string, Action<GameObject>> entries_ = Registered();

		/// <summary>Each area's file adds its prefabs in a static method named Prefabs… taking this table.</summary>
		static Dictionary<string, Action<GameObject>> Registered()
		{
			Dictionary<string, Action<GameObject>> table = new Dictionary<string, Action<GameObject>>();
			foreach (MethodInfo method in typeof(PrefabTable).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
			{
				if (method.Name.StartsWith("Prefabs") && method.GetParameters().Length == 1 && method.GetParameters()[0].ParameterType == typeof(Dictionary<string, Action<GameObject>>))
				{
					method.Invoke(null, new object[] { table });
				}
			}
			return table;
		}

		static void PrefabsCommon(Dictionary<string, Action<GameObject>> _prefabs)
		{
			_prefabs["Prefabs/FadeManager"] = go => go.AddComponent<CmpFadeManager>();
			_prefabs["Prefabs/CommonUI/LoadingDialog"] = go => go.AddComponent<CmpUIDialog>();
			_prefabs["Image/Atlas/UI_1_Atlas"] = go => go.AddComponent<UIAtlas>();
		}

		static Dictionary<string, Type> declared_;
		static readonly Dictionary<string, GameObject> made_ = new Dictionary<string, GameObject>();

		/// <summary>The prefab template for a Resources path, or null where the project has none.</summary>
		public static GameObject Get(string _path)
		{
			GameObject prefab;
			if (made_.TryGetValue(_path, out prefab) && prefab != null)
			{
				return prefab;
			}
			Action<GameObject> build;
			if (!entries_.TryGetValue(_path, out build))
			{
				Type type;
				if (!Declared().TryGetValue(_path, out type))
				{
					return null;
				}
				build = go => go.AddComponent(type);
			}
			prefab = EnginePlayer.MakePrefab(_path.Substring(_path.LastIndexOf('/') + 1), build);
			made_[_path] = prefab;
			return prefab;
		}

		/// <summary>Prefab paths that a component class names in its own static string fields.</summary>
		static Dictionary<string, Type> Declared()
		{
			if (declared_ != null)
			{
				return declared_;
			}
			declared_ = new Dictionary<string, Type>();
			foreach (Type type in typeof(CmpBaseScene).Assembly.GetTypes())
			{
				if (type.IsAbstract || type.IsGenericTypeDefinition || !typeof(MonoBehaviour).IsAssignableFrom(type))
				{
					continue;
				}
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.FieldType != typeof(string) || field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0)
					{
						continue;
					}
					string path = (field.IsLiteral ? field.GetRawConstantValue() : field.GetValue(null)) as string;
					if (path != null && path.StartsWith("Prefabs/") && !path.EndsWith("/") && !declared_.ContainsKey(path))
					{
						declared_[path] = type;
					}
				}
			}
			return declared_;
		}

		public static void Clear()
		{
			made_.Clear();
		}
	}
}
