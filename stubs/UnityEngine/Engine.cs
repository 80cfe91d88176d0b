// Stand-in for the Unity player's inner workings: the object registry, lifecycle calls by reflection,
// the player loop (Start, Update, coroutines, Invoke, LateUpdate, destroys, scene loads), cloning and field wiring.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Engine
	{
		const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int WireDepth = 3;
		const int CloneDepth = 7;
		internal const float FrameTime = 1f / 60f;

		#region state
		internal static readonly List<GameObject> objects_ = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours_ = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines_ = new List<Coroutine>();
		static readonly List<Coroutine> endOfFrame_ = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes_ = new List<InvokeEntry>();
		static readonly List<Object> destroys_ = new List<Object>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods_ = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static int suspend_;        // > 0: new components are not awakened (build scope or cloning)
		internal static int scopeDepth_;     // > 0: inside EnginePlayer.BuildScope
		internal static int prefabBuild_;    // > 0: new objects are prefab templates, not in the scene
		static int cloning_;
		static readonly List<Component> scopeComponents_ = new List<Component>();

		static string pendingScene_;
		static readonly List<SceneLoadOperation> sceneOps_ = new List<SceneLoadOperation>();
		internal static string sceneName_ = "";

		internal static int frame_;
		internal static float time_;
		internal static float unscaledTime_;
		internal static float timeScale_ = 1f;
		internal static readonly Stopwatch clock_ = Stopwatch.StartNew();
		static long nextFrameTicks_;

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public int frame;
		}

		internal sealed class SceneLoadOperation : AsyncOperation
		{
			public string scene;
			public bool additive;
			public int frame;
		}
		#endregion

		#region registry
		internal static void RegisterGameObject(GameObject go)
		{
			go.inScene_ = prefabBuild_ == 0;
			objects_.Add(go);
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.gameObject_ = go;
			go.components_.Add(c);
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			behaviours_.Add(mb);
			if (scopeDepth_ > 0 && cloning_ == 0) scopeComponents_.Add(c);
			if (suspend_ == 0 && go.inScene_ && go.activeInHierarchy) AwakeAndEnable(mb);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (var go in objects_.ToArray())
				if (!go.destroyed_ && go.inScene_) yield return go;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (var go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (var c in go.components_.ToArray())
					if (!c.destroyed_ && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// GameObject.Find: an active object by name, or by path "A/B" ("/A/B": A is a root)
		internal static GameObject Find(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			bool rooted = path[0] == '/';
			var parts = path.Trim('/').Split('/');
			for (int n = 0; n < objects_.Count; n++)
			{
				var go = objects_[n];
				if (go.destroyed_ || !go.inScene_ || go.name_ != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				var t = go.transform_;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.parent_;
					if (t == null || t.gameObject_.name_ != parts[i]) { ok = false; break; }
				}
				if (ok && rooted && t.parent_ != null) ok = false;
				if (ok) return go;
			}
			return null;
		}
		#endregion

		#region lifecycle
		static MethodInfo Magic(Type type, string name)
		{
			Dictionary<string, MethodInfo> known;
			if (!methods_.TryGetValue(type, out known)) methods_[type] = known = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (known.TryGetValue(name, out m)) return m;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethod(name, AllInstance, null, Type.EmptyTypes, null);
				if (m != null) break;
			}
			known[name] = m;
			return m;
		}

		internal static object Call(MonoBehaviour mb, string name)
		{
			var m = Magic(mb.GetType(), name);
			if (m == null) return null;
			return Run(mb, m, null);
		}

		static object Run(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (mb.destroyed_) return;
			if (!mb.awoken_)
			{
				mb.awoken_ = true;
				Call(mb, "Awake");
			}
			if (mb.destroyed_ || mb.gameObject_ == null) return;
			if (mb.enabled_ && !mb.onEnabled_ && mb.gameObject_.activeInHierarchy)
			{
				mb.onEnabled_ = true;
				Call(mb, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnabled_) return;
			mb.onEnabled_ = false;
			Call(mb, "OnDisable");
		}

		static void ActivateTree(GameObject go)
		{
			if (suspend_ > 0 || !go.inScene_) return;
			foreach (var c in go.components_.ToArray())
			{
				if (!go.activeInHierarchy) return;
				var mb = c as MonoBehaviour;
				if (mb != null) AwakeAndEnable(mb);
			}
			foreach (var child in go.transform_.children_.ToArray())
				if (child.gameObject_.activeSelf_ && go.activeInHierarchy) ActivateTree(child.gameObject_);
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (var c in go.components_.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null) continue;
				Disable(mb);
				StopCoroutines(mb, null);
			}
			foreach (var child in go.transform_.children_.ToArray())
				if (child.gameObject_.activeSelf_) DeactivateTree(child.gameObject_);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeSelf_ == value) return;
			bool was = go.activeInHierarchy;
			go.activeSelf_ = value;
			bool now = go.activeInHierarchy;
			if (!was && now) ActivateTree(go);
			else if (was && !now) DeactivateTree(go);
		}

		internal static void HierarchyChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (!was && now) ActivateTree(go);
			else if (was && !now) DeactivateTree(go);
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.enabled_ == value) return;
			b.enabled_ = value;
			var mb = b as MonoBehaviour;
			if (mb == null || mb.gameObject_ == null || suspend_ > 0 || !mb.gameObject_.inScene_ || !mb.gameObject_.activeInHierarchy) return;
			if (value) AwakeAndEnable(mb);
			else Disable(mb);
		}

		// awakens every component of an active scene object that has not been awakened (end of a build scope)
		static void ActivatePending()
		{
			foreach (var mb in behaviours_.ToArray())
			{
				if (mb.destroyed_ || mb.gameObject_ == null || !mb.gameObject_.inScene_ || !mb.gameObject_.activeInHierarchy) continue;
				if (!mb.awoken_ || (mb.enabled_ && !mb.onEnabled_)) AwakeAndEnable(mb);
			}
		}
		#endregion

		#region build scope and serialized-field wiring
		internal static void BeginScope()
		{
			scopeDepth_++;
			suspend_++;
		}

		internal static void EndScope()
		{
			if (scopeDepth_ == 1) WireFrom(0);
			scopeDepth_--;
			suspend_--;
			if (suspend_ == 0) ActivatePending();
		}

		// wires the components added in the scope since index 'from'
		static void WireFrom(int from)
		{
			while (scopeComponents_.Count > from)
			{
				var list = scopeComponents_.GetRange(from, scopeComponents_.Count - from);
				scopeComponents_.RemoveRange(from, list.Count);
				foreach (var c in list)
					if (!c.destroyed_) Wire(c, 0, new List<Type> { c.GetType() });
			}
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
			if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
				foreach (var f in t.GetFields(AllInstance))
					yield return f;
		}

		static bool Wireable(Type t)
		{
			if (t == typeof(GameObject) || t == typeof(Transform)) return true;
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters;
		}

		// gives each empty serialized GameObject/Transform/Component field a blank child object carrying that component
		static void Wire(Component c, int depth, List<Type> chain)
		{
			// Unity never fills an unassigned reference field; there it stays null. This stub
			// instead puts a new child object, named after the field, into each empty one. The
			// child's own fields are wired the same way, down to WireDepth levels. A component
			// type already in the chain is skipped so that no loop forms.
			if (EnginePlayer.Wiring != null) EnginePlayer.Wiring(c);
			foreach (var f in Fields(c.GetType()))
			{
				if (!IsSerialized(f) || !Wireable(f.FieldType)) continue;
				if (EnginePlayer.Unwired != null && EnginePlayer.Unwired(f)) continue;
				var cur = f.GetValue(c) as Object;
				if (!ReferenceEquals(cur, null)) continue;
				if (f.FieldType != typeof(GameObject) && f.FieldType != typeof(Transform) && chain.Contains(f.FieldType)) continue;
				var child = new GameObject(f.Name);
				child.transform_.SetParent(c.gameObject_.transform_, false);
				if (f.FieldType == typeof(GameObject)) { f.SetValue(c, child); continue; }
				if (f.FieldType == typeof(Transform)) { f.SetValue(c, child.transform_); continue; }
				var nc = child.AddComponent(f.FieldType);
				f.SetValue(c, nc);
				scopeComponents_.Remove(nc);
				if (depth + 1 < WireDepth)
				{
					var sub = new List<Type>(chain) { f.FieldType };
					Wire(nc, depth + 1, sub);
				}
			}
		}

		internal static GameObject MakePrefab(string name, Action<GameObject> build)
		{
			// Unity prefabs are assets. Here a prefab is an ordinary GameObject built with
			// inScene_ false, so Find, FindObjects and the frame loop pass over it while
			// Instantiate can still clone it.
			prefabBuild_++;
			BeginScope();
			int from = scopeComponents_.Count;
			GameObject go;
			try
			{
				go = new GameObject(name);
				if (build != null) build(go);
				// wired now, even inside a scene's build scope, so that clones made at once are complete
				WireFrom(from);
			}
			finally
			{
				// the template is complete: what its scope's end awakens (the scene's pending components) is in the scene
				prefabBuild_--;
				EndScope();
			}
			return go;
		}
		#endregion

		#region instantiate
		sealed class RefComparer : IEqualityComparer<object>
		{
			public static readonly RefComparer Instance = new RefComparer();
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		static readonly object Skip = new object();

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.destroyed_)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject;
			if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject_;
			if (srcGo == null) return original.CloneShallow();

			var map = new Dictionary<object, object>(RefComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root;
			suspend_++;
			cloning_++;
			try
			{
				root = CloneTree(srcGo, map, pairs);
				foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
				root.name_ = srcGo.name_ + "(Clone)";
				var rt = root.transform_;
				var st = srcGo.transform_;
				if (position.HasValue)
				{
					rt.position = position.Value;
					rt.rotation = rotation.Value;
				}
				else
				{
					rt.position = st.position;
					rt.rotation = st.rotation;
				}
			}
			finally
			{
				cloning_--;
				suspend_--;
			}
			if (suspend_ == 0 && root.activeInHierarchy) ActivateTree(root);
			if (original is GameObject) return root;
			object clone;
			return map.TryGetValue(original, out clone) ? (Object)clone : root;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name_);
			go.activeSelf_ = src.activeSelf_;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform_] = go.transform_;
			go.transform_.CopyLocal(src.transform_);
			foreach (var c in src.components_.ToArray())
			{
				if (c.destroyed_ || c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.name_ = c.name_;
				var b = c as Behaviour;
				if (b != null) ((Behaviour)nc).enabled_ = b.enabled_;
				Attach(go, nc);
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (var child in src.transform_.children_.ToArray())
			{
				if (child.destroyed_) continue;
				var cc = CloneTree(child.gameObject_, map, pairs);
				cc.transform_.parent_ = go.transform_;
				go.transform_.children_.Add(cc.transform_);
			}
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in Fields(src.GetType()))
			{
				bool lenient = f.DeclaringType.Assembly == typeof(Object).Assembly;
				if (f.IsStatic) continue;
				if (!lenient && !IsSerialized(f)) continue;
				var v = CloneValue(f.GetValue(src), f.FieldType, lenient, map, 0);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		// the value a clone's field gets: references into the cloned hierarchy remapped, arrays and lists copied,
		// [Serializable] classes copied; in game scripts, fields of types Unity does not serialize are left as the clone made them
		static object CloneValue(object v, Type declared, bool lenient, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			var o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (t.IsValueType) return v;
			var d = v as Delegate;
			if (d != null)
			{
				if (!lenient) return Skip;
				return Rebind(d, map);
			}
			if (depth >= CloneDepth) return lenient ? v : Skip;
			var arr = v as Array;
			if (arr != null)
			{
				var et = t.GetElementType();
				if (!lenient && !SerializableType(et)) return Skip;
				if (arr.Rank != 1) return v;
				var na = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					var e = arr.GetValue(i);
					var ne = CloneValue(e, et, lenient, map, depth + 1);
					na.SetValue(ne == Skip ? e : ne, i);
				}
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.GetGenericArguments()[0];
				if (!lenient && !SerializableType(et)) return Skip;
				var src = (IList)v;
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in src)
				{
					var ne = CloneValue(e, et, lenient, map, depth + 1);
					nl.Add(ne == Skip ? e : ne);
				}
				return nl;
			}
			if (SerializableClass(t))
			{
				object n;
				try
				{
					var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					n = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
				}
				catch (Exception)
				{
					return lenient ? v : Skip;
				}
				for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				{
					foreach (var f in bt.GetFields(AllInstance))
					{
						var nv = CloneValue(f.GetValue(v), f.FieldType, true, map, depth + 1);
						if (nv != Skip) f.SetValue(n, nv);
					}
				}
				return n;
			}
			return lenient ? v : Skip;
		}

		static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			return SerializableClass(t);
		}

		// a [Serializable] class of the game or a stand-in (not the framework's own collections)
		static bool SerializableClass(Type t)
		{
			if (!t.IsClass || t.IsAbstract || !t.IsDefined(typeof(SerializableAttribute), false)) return false;
			var ns = t.Namespace ?? "";
			return ns != "System" && !ns.StartsWith("System.") && !ns.StartsWith("Microsoft.");
		}

		static object Rebind(Delegate d, Dictionary<object, object> map)
		{
			var list = d.GetInvocationList();
			Delegate result = null;
			foreach (var one in list)
			{
				var part = one;
				object m;
				if (one.Target != null && map.TryGetValue(one.Target, out m))
				{
					try { part = Delegate.CreateDelegate(one.GetType(), m, one.Method); }
					catch (Exception) { part = one; }
				}
				result = Delegate.Combine(result, part);
			}
			return result;
		}
		#endregion

		#region destroy
		internal static void Destroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed_) return;
			foreach (var p in destroys_) if (ReferenceEquals(p, obj)) return;
			destroys_.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed_) return;
			var go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) DeactivateTree(go);
				DestroyTree(go);
				var p = go.transform_.parent_;
				if (p != null) p.children_.Remove(go.transform_);
				go.transform_.parent_ = null;
				return;
			}
			var c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				DestroyComponent(c);
				if (c.gameObject_ != null) c.gameObject_.components_.Remove(c);
				return;
			}
			obj.destroyed_ = true;
		}

		static void DestroyComponent(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				Disable(mb);
				if (mb.awoken_ && !mb.destroyed_) Call(mb, "OnDestroy");
				StopCoroutines(mb, null);
				CancelInvoke(mb);
			}
			c.destroyed_ = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.components_.ToArray())
				if (!c.destroyed_ && !(c is Transform)) DestroyComponent(c);
			foreach (var child in go.transform_.children_.ToArray())
				if (!child.gameObject_.destroyed_) DestroyTree(child.gameObject_);
			go.transform_.destroyed_ = true;
			go.destroyed_ = true;
		}

		static void RunDestroys()
		{
			// OnDestroy may destroy more
			for (int guard = 0; guard < 100 && destroys_.Count > 0; guard++)
			{
				var due = destroys_.ToArray();
				destroys_.Clear();
				foreach (var o in due) DestroyNow(o);
			}
			Sweep();
		}

		static void Sweep()
		{
			objects_.RemoveAll(g => g.destroyed_);
			behaviours_.RemoveAll(b => b.destroyed_);
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject_;
			if (go != null) go.dontDestroy_ = true;
		}
		#endregion

		#region coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner.destroyed_ || owner.gameObject_ == null || !owner.gameObject_.inScene_ || !owner.gameObject_.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner_ = owner, routine_ = routine };
			coroutines_.Add(co);
			Step(co);
			return co;
		}

		static Coroutine StartNested(Coroutine parent, IEnumerator routine)
		{
			var co = new Coroutine { owner_ = parent.owner_, routine_ = routine, parent_ = parent };
			coroutines_.Add(co);
			Step(co);
			return co;
		}

		// runs the coroutine to its next yield and records what it waits for
		static void Step(Coroutine co)
		{
			if (co.done_) return;
			co.lastStepFrame_ = frame_;
			bool more;
			try
			{
				more = co.routine_.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (co.done_) return;
			if (!more)
			{
				Finish(co);
				return;
			}
			object y = co.routine_.Current;
			co.waitFrame_ = frame_;
			var ws = y as WaitForSeconds;
			if (ws != null) co.waitUntil_ = time_ + ws.seconds_;
			var nested = y as IEnumerator;
			if (nested != null) y = StartNested(co, nested);
			co.wait_ = y;
			if (y is WaitForEndOfFrame) endOfFrame_.Add(co);
		}

		static void Finish(Coroutine co)
		{
			co.done_ = true;
			coroutines_.Remove(co);
			foreach (var w in coroutines_.ToArray())
			{
				if (w.done_ || !ReferenceEquals(w.wait_, co) || w.lastStepFrame_ == frame_) continue;
				if (w.owner_.destroyed_) continue;
				Step(w);
			}
		}

		static bool Ready(Coroutine co)
		{
			var y = co.wait_;
			if (y == null) return frame_ > co.waitFrame_;
			if (y is WaitForSeconds) return frame_ > co.waitFrame_ && time_ >= co.waitUntil_;
			if (y is WaitForEndOfFrame) return false;
			var c = y as Coroutine;
			if (c != null) return c.done_ && frame_ > co.lastStepFrame_;
			var cy = y as CustomYieldInstruction;
			if (cy != null) return frame_ > co.waitFrame_ && !cy.keepWaiting;
			var ao = y as AsyncOperation;
			if (ao != null) return frame_ > co.waitFrame_ && ao.isDone;
			// Any yield not matched above, WaitForFixedUpdate included, resumes on the next frame
			// here. Unity resumes WaitForFixedUpdate after its next physics step instead.
			return frame_ > co.waitFrame_;
		}

		static void RunCoroutines()
		{
			foreach (var co in coroutines_.ToArray())
			{
				if (co.done_) continue;
				if (co.owner_.destroyed_) { co.done_ = true; continue; }
				if (Ready(co)) Step(co);
			}
			coroutines_.RemoveAll(c => c.done_);
		}

		static void RunEndOfFrame()
		{
			// once a frame: a coroutine that waits for the end of frame again resumes at the next one
			var list = endOfFrame_.ToArray();
			endOfFrame_.Clear();
			foreach (var co in list)
				if (!co.done_ && !co.owner_.destroyed_ && co.wait_ is WaitForEndOfFrame) Step(co);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (var co in coroutines_.ToArray())
			{
				if (!ReferenceEquals(co.owner_, owner) || co.done_) continue;
				if (which != null && !which(co)) continue;
				Stop(co);
			}
		}

		static void Stop(Coroutine co)
		{
			co.done_ = true;
			coroutines_.Remove(co);
			// a nested enumerator belongs to the coroutine that yielded it
			var child = co.wait_ as Coroutine;
			if (child != null && child.parent_ == co) Stop(child);
		}
		#endregion

		#region invoke
		internal static MethodInfo FindMethod(Type type, string name, object arg)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				MethodInfo one = null;
				foreach (var m in t.GetMethods(AllInstance))
				{
					if (m.Name != name) continue;
					var ps = m.GetParameters();
					if (ps.Length == 0 && arg == null) return m;
					if (ps.Length == 1 && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg))) one = one ?? m;
				}
				if (one != null) return one;
			}
			return null;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			invokes_.Add(new InvokeEntry { owner = owner, method = method, due = time_ + Math.Max(0f, delay), frame = frame_ });
		}

		static void CancelInvoke(MonoBehaviour owner)
		{
			invokes_.RemoveAll(e => e.owner == owner);
		}

		static void RunInvokes()
		{
			foreach (var e in invokes_.ToArray())
			{
				if (!invokes_.Contains(e)) continue;
				if (e.owner.destroyed_) { invokes_.Remove(e); continue; }
				if (e.due > time_ || e.frame == frame_) continue;
				invokes_.Remove(e);
				var m = FindMethod(e.owner.GetType(), e.method, null);
				if (m == null || m.GetParameters().Length != 0)
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					continue;
				}
				Run(e.owner, m, null);
			}
		}
		#endregion

		#region messages
		internal static bool Send(GameObject go, string method, object value)
		{
			bool any = false;
			if (!go.activeInHierarchy) return false;
			foreach (var c in go.components_.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed_) continue;
				var m = FindMethod(mb.GetType(), method, value);
				if (m == null) continue;
				any = true;
				var ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1)
				{
					var pt = ps[0].ParameterType;
					args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
				}
				Run(mb, m, args);
			}
			return any;
		}
		#endregion

		#region scenes
		internal static void RequestScene(string name)
		{
			pendingScene_ = name;
		}

		internal static AsyncOperation RequestSceneAsync(string name, bool additive)
		{
			var op = new SceneLoadOperation { scene = name, additive = additive, frame = frame_ };
			sceneOps_.Add(op);
			return op;
		}

		static void RunSceneOps()
		{
			if (sceneOps_.Count == 0) return;
			var op = sceneOps_[0];
			if (op.frame == frame_) return;
			op.progress_ = 0.9f;
			if (!op.allowSceneActivation) return;
			sceneOps_.RemoveAt(0);
			LoadScene(op.scene, op.additive);
			op.progress_ = 1f;
			op.isDone_ = true;
		}

		internal static void LoadScene(string name, bool additive)
		{
			if (!additive)
			{
				foreach (var go in objects_.ToArray())
				{
					if (go.destroyed_ || !go.inScene_ || go.transform_.parent_ != null) continue;
					if (go.dontDestroy_) continue;
					var keep = KeptChildren(go);
					foreach (var k in keep) k.transform_.SetParent(null, true);
					DestroyNow(go);
				}
				destroys_.RemoveAll(p => p.destroyed_);
				Sweep();
				sceneName_ = name;
			}
			bool ok = false;
			BeginScope();
			try
			{
				// A scene here is whatever EnginePlayer.SceneBuilder creates for the name, rather
				// than one loaded from the build settings. It is built inside a scope, so Awake
				// and OnEnable run only once the whole scene exists and its fields are wired. No
				// builder, or a false return, gives the build-settings error below.
				ok = EnginePlayer.SceneBuilder != null && EnginePlayer.SceneBuilder(name);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				EndScope();
			}
			if (!ok)
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
		}

		static List<GameObject> KeptChildren(GameObject root)
		{
			var l = new List<GameObject>();
			var stack = new Stack<Transform>(root.transform_.children_);
			while (stack.Count > 0)
			{
				var t = stack.Pop();
				if (t.gameObject_.dontDestroy_) { l.Add(t.gameObject_); continue; }
				foreach (var c in t.children_) stack.Push(c);
			}
			return l;
		}
		#endregion

		#region frame
		/// <summary>
		/// The frame calls Start, Update and LateUpdate by name but has no FixedUpdate call, which
		/// Unity makes on its fixed time step before Update.
		/// </summary>
		internal static void Frame()
		{
			try
			{
				foreach (var mb in behaviours_.ToArray())
				{
					if (mb.started_ || !Live(mb)) continue;
					mb.started_ = true;
					var r = Call(mb, "Start") as IEnumerator;
					if (r != null && Live(mb)) StartCoroutine(mb, r);
				}
				Triggers2D.Step();
				foreach (var mb in behaviours_.ToArray())
					if (mb.started_ && Live(mb)) Call(mb, "Update");
				RunCoroutines();
				RunInvokes();
				foreach (var mb in behaviours_.ToArray())
					if (mb.started_ && Live(mb)) Call(mb, "LateUpdate");
				RunEndOfFrame();
				RunDestroys();
				RunSceneOps();
				if (pendingScene_ != null)
				{
					var s = pendingScene_;
					pendingScene_ = null;
					LoadScene(s, false);
				}
			}
			finally
			{
				frame_++;
				// Game time moves by a fixed 1/60 second, times timeScale_, each frame, whatever
				// real time the frame took. In Unity the step follows the measured frame time.
				// Here 60 frames at scale 1 make exactly one second of game time.
				time_ += FrameTime * timeScale_;
				unscaledTime_ += FrameTime;
			}
			Pace();
		}

		static bool Live(MonoBehaviour mb)
		{
			return !mb.destroyed_ && mb.enabled_ && mb.awoken_ && mb.gameObject_ != null && mb.gameObject_.inScene_ && mb.gameObject_.activeInHierarchy;
		}

		static void Pace()
		{
			WaitForRequests();
			long frameTicks = (long)(Stopwatch.Frequency * (double)FrameTime);
			long now = clock_.ElapsedTicks;
			if (!EnginePlayer.Paced)
			{
				// unpaced frames still take a millisecond, so that the game's time-outs (counted in frames)
				// leave a server thread on this machine the time to answer
				System.Threading.Thread.Sleep(1);
				nextFrameTicks_ = now;
				return;
			}
			if (nextFrameTicks_ == 0 || now - nextFrameTicks_ > frameTicks * 10) nextFrameTicks_ = now;
			nextFrameTicks_ += frameTicks;
			long wait = nextFrameTicks_ - clock_.ElapsedTicks;
			if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromTicks(wait * TimeSpan.TicksPerSecond / Stopwatch.Frequency));
		}

		#region requests in flight
		// The game's HTTP requests (HttpWebRequest's and WWW's, both through HttpClient) counted by the runtime's
		// HttpClient events: a frame ends only when none is in flight (for at most RequestWaitMs), as a device's frame
		// outlasts the answer of a server on its own machine; so the game's time-outs, counted in game time, and a
		// test's frame counts mean the same on a slow machine as on a fast one.
		const int RequestWaitMs = 20000;
		static int requestsInFlight_;
		static readonly RequestWatch requestWatch_ = new RequestWatch();    // listens from the engine's start

		sealed class RequestWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
		{
			public RequestWatch() { DiagnosticListener.AllListeners.Subscribe(this); }

			public void OnNext(DiagnosticListener _listener)
			{
				if (_listener.Name == "HttpHandlerDiagnosticListener") _listener.Subscribe(this);
			}

			public void OnNext(KeyValuePair<string, object> _event)
			{
				if (_event.Key == "System.Net.Http.HttpRequestOut.Start") System.Threading.Interlocked.Increment(ref requestsInFlight_);
				else if (_event.Key == "System.Net.Http.HttpRequestOut.Stop") System.Threading.Interlocked.Decrement(ref requestsInFlight_);
			}

			public void OnCompleted() { }
			public void OnError(Exception _error) { }
		}

		/// <summary>
		/// Unity's player loop does not wait on web requests. Here a frame ends only when the
		/// in-flight count drops to zero or RequestWaitMs (20 s) has passed.
		/// </summary>
		static void WaitForRequests()
		{
			long until = clock_.ElapsedMilliseconds + RequestWaitMs;
			while (System.Threading.Volatile.Read(ref requestsInFlight_) > 0 && clock_.ElapsedMilliseconds < until)
				System.Threading.Thread.Sleep(1);
		}
		#endregion

		internal static void Reset()
		{
			// prefab templates (not in the scene) are kept: the player's prefab table may hold them
			foreach (var go in objects_)
			{
				if (!go.inScene_) continue;
				go.destroyed_ = true;
				foreach (var c in go.components_) c.destroyed_ = true;
			}
			objects_.RemoveAll(g => g.destroyed_);
			behaviours_.RemoveAll(b => b.destroyed_);
			coroutines_.Clear();
			endOfFrame_.Clear();
			invokes_.Clear();
			destroys_.Clear();
			scopeComponents_.Clear();
			sceneOps_.Clear();
			Triggers2D.Reset();
			pendingScene_ = null;
			sceneName_ = "";
			suspend_ = scopeDepth_ = prefabBuild_ = cloning_ = 0;
			frame_ = 0;
			time_ = unscaledTime_ = 0f;
			timeScale_ = 1f;
			nextFrameTicks_ = 0;
			clock_.Restart();
		}
		#endregion
	}
}
