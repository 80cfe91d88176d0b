// Stand-in for the Unity player's scene files: for each scene name the code loads, the objects that
// its code looks up (found by name, array lengths, which component a base-typed field holds) and its
// main component. Everything else a scene file would wire comes from the engine's serialized-field rule.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static readonly Dictionary<string, Action> scenes_ = Registered<Action>("Scenes");
		static readonly List<Action<Component>> parts_ = Registered<Action<Component>>("Parts").Values.ToList();
		static readonly HashSet<string> empty_ = Empty();

		/// <summary>
		/// Each area's file adds its scenes in a static method named Scenes… taking this table
		/// (and what its scene files hold for its classes in a method named Parts…).
		/// </summary>
		static Dictionary<string, T> Registered<T>(string _prefix)
		{
			Dictionary<string, T> table = new Dictionary<string, T>();
			foreach (MethodInfo method in typeof(SceneTable).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
			{
				if (method.Name.StartsWith(_prefix) && method.GetParameters().Length == 1 && method.GetParameters()[0].ParameterType == typeof(Dictionary<string, T>))
				{
					method.Invoke(null, new object[] { table });
				}
				else if (_prefix == "Parts" && method.Name.StartsWith(_prefix) && method.Name != "Parts" && method.GetParameters().Length == 1 && method.GetParameters()[0].ParameterType == typeof(Component))
				{
					table[method.Name] = (T)(object)Delegate.CreateDelegate(typeof(Action<Component>), method);
				}
			}
			return table;
		}

		/// <summary>
		/// "Class.field" names of the serialized fields that scene and prefab files leave empty; each area's file adds its own
		/// in a static method named Empty… taking this set.
		/// </summary>
		static HashSet<string> Empty()
		{
			HashSet<string> fields = new HashSet<string>();
			foreach (MethodInfo method in typeof(SceneTable).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
			{
				if (method.Name.StartsWith("Empty") && method.GetParameters().Length == 1 && method.GetParameters()[0].ParameterType == typeof(HashSet<string>))
				{
					method.Invoke(null, new object[] { fields });
				}
			}
			return fields;
		}

		/// <summary>
		/// A field the files leave empty: one the table names, or one holding a scene's controller (CmpBaseScene), which a
		/// prefab cannot reference and a scene file points at the scene's own.
		/// </summary>
		public static bool LeftEmpty(FieldInfo _field)
		{
			return typeof(CmpBaseScene).IsAssignableFrom(_field.FieldType) || empty_.Contains(_field.DeclaringType.Name + "." + _field.Name);
		}

		static void ScenesStart(Dictionary<string, Action> _scenes)
		{
			_scenes["BootScene"] = BootScene;
			// the title's start button, shown once everything has loaded
			_scenes["TitleScene"] = () => Scene<CmpTitleScene>("TitleScene", title => Button(title.buttonObj_ = Child<UIButton>(title.gameObject, "buttonObj_").gameObject, title, "OnTapButtonHome"));
		}

		/// <summary>The scene names the table can build.</summary>
		public static IEnumerable<string> Names { get { return scenes_.Keys; } }

		/// <summary>Builds the named scene; says so and returns false where the table has none.</summary>
		public static bool Build(string _name)
		{
			Action build;
			if (!scenes_.TryGetValue(_name, out build))
			{
				Console.WriteLine("[player] scene " + _name + " was asked for: it is not built yet");
				return false;
			}
			using (EnginePlayer.BuildScope())
			{
				build();
			}
			return true;
		}

		#region helpers

		/// <summary>The NGUI root every scene has ("UI Root", found by name by CmpBaseScene).</summary>
		public static GameObject UiRoot()
		{
			GameObject root = new GameObject("UI Root");
			root.AddComponent<UIPanel>();
			return root;
		}

		/// <summary>A scene made of its UI Root and its main component, on an object named after the scene under the root.</summary>
		public static T Scene<T>(string _name, Action<T> _setup = null) where T : Component
		{
			GameObject root = UiRoot();
			GameObject main = new GameObject(_name);
			main.transform.SetParent(root.transform, false);
			T cmp = main.AddComponent<T>();
			if (_setup != null)
			{
				_setup(cmp);
			}
			return cmp;
		}

		/// <summary>A child object with a component.</summary>
		public static T Child<T>(GameObject _parent, string _name) where T : Component
		{
			GameObject obj = new GameObject(_name);
			obj.transform.SetParent(_parent.transform, false);
			return obj.AddComponent<T>();
		}

		/// <summary>
		/// What the scene and prefab files hold for a class, beyond blank objects: called for each new component
		/// before its empty fields are wired.
		/// </summary>
		public static void Parts(Component _cmp)
		{
			foreach (Action<Component> parts in parts_)
			{
				parts(_cmp);
			}
		}

		/// <summary>The game's items that take NGUI's touches themselves (their OnPress or OnClick), not through a button.</summary>
		static readonly Type[] touched_ =
		{
			typeof(CmpSelectMaterialItem), typeof(CmpSelectSellEquipItem), typeof(CmpEvolutionUnitCard), typeof(CmpAreaDropItem),
			typeof(CmpDropItem), typeof(CmpUITouch), typeof(CmpWindowSkipFilter), typeof(CmpAdventureSkipButton),
		};

		static void PartsCollider(Component _cmp)
		{
			// a widget that takes clicks carries its collider in the files (the game may take it away)
			bool clicked = _cmp is UIButton || _cmp is UIEventTrigger || _cmp is UIToggle || touched_.Contains(_cmp.GetType());
			if (clicked && _cmp.GetComponent<Collider>() == null && _cmp.GetComponent<Collider2D>() == null)
			{
				_cmp.gameObject.AddComponent<BoxCollider>();
			}
		}

		static void PartsWindow(Component _cmp)
		{
			// every window's frame sprite carries the tween that opens and closes it
			CmpUIWindow window = _cmp as CmpUIWindow;
			if (window != null && window.windowUISprite_ == null)
			{
				window.windowUISprite_ = Child<UISprite>(window.gameObject, "Window");
				GameObject frame = window.windowUISprite_.gameObject;
				TweenScale tween = frame.AddComponent<TweenScale>();
				tween.duration = 0.2f;
				frame.AddComponent<CmpUITweenControl>().uiTweener_ = tween;
				Child<UILabel>(Child<UISprite>(frame, "HeaderBg").gameObject, "HeaderTitle");
			}
		}

		#endregion

		#region scenes

		/// <summary>
		/// BootScene: the splash logos, each a sprite with a caption, faded in and out in turn, and the Google
		/// Analytics manager that stays for the whole run.
		/// </summary>
		static void BootScene()
		{
			new GameObject("GoogleAnalyticsManager").AddComponent<GoogleAnalyticsManager>();
			Scene<CmpBootScene>("BootScene", boot =>
			{
				string[] logos = { "CompanyLogo", "GameLogo" };
				boot.screenItem_ = new GameObject[logos.Length];
				for (int i = 0; i < logos.Length; i++)
				{
					GameObject item = new GameObject(logos[i]);
					item.transform.SetParent(boot.transform, false);
					Child<UI2DSprite>(item, "Sprite");
					Child<UILabel>(item, "Label");
					boot.screenItem_[i] = item;
				}
			});
		}

		#endregion
	}
}
