// Stand-in for part of the NGUI plug-in: EventDelegate, the serializable callback (target + method name,
// or a plain delegate) that NGUI's buttons, toggles, bars, inputs and tweens keep in lists and execute.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	/// <summary>An argument for a method called through a target + method name.</summary>
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		public Type expectedType = typeof(void);

		[NonSerialized] object mValue;

		public Parameter() { }

		/// <summary>The argument: a value set directly, else the named field/property of obj, else obj itself.</summary>
		public object value
		{
			get
			{
				if (mValue != null)
				{
					return mValue;
				}
				if (obj != null && !string.IsNullOrEmpty(field))
				{
					Type t = obj.GetType();
					const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
					PropertyInfo prop = t.GetProperty(field, flags);
					if (prop != null)
					{
						return prop.GetValue(obj, null);
					}
					FieldInfo fi = t.GetField(field, flags);
					if (fi != null)
					{
						return fi.GetValue(obj);
					}
				}
				return obj;
			}
			set
			{
				mValue = value;
			}
		}
	}

	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[SerializeField] Parameter[] mParameters;

	public bool oneShot = false;

	[NonSerialized] Callback mCachedCallback;

	public EventDelegate() { }

	public EventDelegate(Callback call)
	{
		Set(call);
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		Set(target, methodName);
	}

	/// <summary>The object whose method is called.</summary>
	public MonoBehaviour target
	{
		get { return mTarget; }
	}

	/// <summary>The name of the method called.</summary>
	public string methodName
	{
		get { return mMethodName; }
	}

	/// <summary>The arguments of the target's method, one per parameter it declares.</summary>
	public Parameter[] parameters
	{
		get
		{
			if (mParameters == null)
			{
				BuildParameters();
			}
			return mParameters;
		}
	}

	/// <summary>Whether there is something to call.</summary>
	public bool isValid
	{
		get
		{
			return (mCachedCallback != null && !(mCachedCallback.Target is UnityEngine.Object && (UnityEngine.Object)mCachedCallback.Target == null))
				|| (mTarget != null && !string.IsNullOrEmpty(mMethodName));
		}
	}

	void Set(Callback call)
	{
		mCachedCallback = call;
		mParameters = null;
		MonoBehaviour mb = call != null ? call.Target as MonoBehaviour : null;
		if (mb != null)
		{
			// Kept as target + name too, so that a clone of the object calls its own copy.
			mTarget = mb;
			mMethodName = call.Method.Name;
		}
		else
		{
			mTarget = null;
			mMethodName = null;
		}
	}

	void Set(MonoBehaviour target, string methodName)
	{
		mCachedCallback = null;
		mParameters = null;
		mTarget = target;
		mMethodName = methodName;
	}

	MethodInfo FindMethod()
	{
		if (ReferenceEquals(mTarget, null) || string.IsNullOrEmpty(mMethodName))
		{
			return null;
		}
		for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name == mMethodName && (mParameters == null || m.GetParameters().Length == mParameters.Length))
				{
					return m;
				}
			}
		}
		return null;
	}

	void BuildParameters()
	{
		MethodInfo method = FindMethod();
		ParameterInfo[] infos = method != null ? method.GetParameters() : new ParameterInfo[0];
		mParameters = new Parameter[infos.Length];
		for (int i = 0; i < infos.Length; ++i)
		{
			mParameters[i] = new Parameter();
			mParameters[i].expectedType = infos[i].ParameterType;
		}
	}

	/// <summary>Calls the delegate (or the target's method with the parameters' values).</summary>
	public bool Execute()
	{
		// A delegate kept for a MonoBehaviour is called on the current target (a clone has its own).
		if (mCachedCallback != null && (ReferenceEquals(mTarget, null) || ReferenceEquals(mCachedCallback.Target, mTarget)))
		{
			if (mCachedCallback.Target is UnityEngine.Object && (UnityEngine.Object)mCachedCallback.Target == null)
			{
				return false;
			}
			mCachedCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName))
		{
			return false;
		}
		Parameter[] pars = parameters;
		MethodInfo method = FindMethod();
		if (method == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
			return false;
		}
		object[] args = new object[pars.Length];
		ParameterInfo[] infos = method.GetParameters();
		for (int i = 0; i < pars.Length; ++i)
		{
			object v = pars[i].value;
			Type expected = infos[i].ParameterType;
			if (v == null && expected.IsValueType)
			{
				v = Activator.CreateInstance(expected);
			}
			args[i] = v;
		}
		try
		{
			method.Invoke(method.IsStatic ? null : mTarget, args);
		}
		catch (TargetInvocationException e)
		{
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	bool Matches(Callback call)
	{
		if (call == null)
		{
			return false;
		}
		if (mCachedCallback != null && mCachedCallback.Equals(call))
		{
			return true;
		}
		MonoBehaviour mb = call.Target as MonoBehaviour;
		return mb != null && ReferenceEquals(mTarget, mb) && mMethodName == call.Method.Name;
	}

	public override bool Equals(object obj)
	{
		if (ReferenceEquals(this, obj))
		{
			return true;
		}
		Callback call = obj as Callback;
		if (call != null)
		{
			return Matches(call);
		}
		EventDelegate del = obj as EventDelegate;
		if (del != null)
		{
			if (mCachedCallback != null && del.mCachedCallback != null && ReferenceEquals(mTarget, null))
			{
				return mCachedCallback.Equals(del.mCachedCallback);
			}
			return ReferenceEquals(mTarget, del.mTarget) && mMethodName == del.mMethodName && mTarget != null;
		}
		return false;
	}

	public override int GetHashCode()
	{
		return mMethodName != null ? mMethodName.GetHashCode() : 0;
	}

	public override string ToString()
	{
		if (!ReferenceEquals(mTarget, null))
		{
			return mTarget.GetType().Name + "/" + mMethodName;
		}
		return mCachedCallback != null ? "[delegate]" : "[invalid]";
	}

	#region lists

	/// <summary>Executes every delegate of the list (one-shot ones are removed). As NGUI does on a device,
	/// an exception thrown by one is logged and the next one still runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				try
				{
					del.Execute();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
				if (i >= list.Count)
				{
					break;
				}
				if (list[i] != del)
				{
					continue;
				}
				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	/// <summary>Whether the list holds something to call.</summary>
	public static bool IsValid(List<EventDelegate> list)
	{
		if (list != null)
		{
			foreach (EventDelegate del in list)
			{
				if (del != null && del.isValid)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>Replaces the list's contents with the one callback.</summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return null;
		}
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	/// <summary>Adds the callback unless the list holds it already.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null)
		{
			return null;
		}
		foreach (EventDelegate existing in list)
		{
			if (existing != null && existing.Matches(callback))
			{
				return existing;
			}
		}
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		Add(list, ev, ev != null && ev.oneShot);
	}

	/// <summary>Adds the delegate unless the list holds an equal one.</summary>
	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null)
		{
			return;
		}
		foreach (EventDelegate existing in list)
		{
			if (existing != null && existing.Equals(ev))
			{
				return;
			}
		}
		ev.oneShot = oneShot;
		list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list != null)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i] != null && list[i].Matches(callback))
				{
					list.RemoveAt(i);
					return true;
				}
			}
		}
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i] != null && list[i].Equals(ev))
				{
					list.RemoveAt(i);
					return true;
				}
			}
		}
		return false;
	}

	#endregion
}
