// Stand-in for the AppsFlyer Unity plug-in (install/event tracking SDK): the static class `AppsFlyer`
// and the `AppsFlyerTrackerCallbacks` component that the SDK sends its conversion callbacks to.
// Nothing is sent anywhere: each call is recorded (AppsFlyer.Events, AppsFlyer.LaunchCount, the
// settings) and logged with Debug.Log. Only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	/// <summary>
	/// One tracked in-app event.
	/// </summary>
	public class TrackedEvent
	{
		public string Name;
		public string Value;						// trackEvent(name, value)
		public Dictionary<string, string> Values;	// trackRichEvent(name, values)

		public override string ToString()
		{
			if (Values == null) {
				return Name + " " + Value;
			}
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values) {
				pairs.Add(pair.Key + "=" + pair.Value);
			}
			return Name + " {" + string.Join(", ", pairs) + "}";
		}
	}

	/// <summary>Events tracked so far, in order.</summary>
	public static readonly List<TrackedEvent> Events = new List<TrackedEvent>();

	public static string DevKey { get; private set; }
	public static string AppId { get; private set; }
	public static bool IsDebug { get; private set; }
	public static int LaunchCount { get; private set; }

	private static string appsFlyerId_;

	public static void setAppsFlyerKey(string _key)
	{
		DevKey = _key;
		Debug.Log("[AppsFlyer] setAppsFlyerKey " + _key);
	}

	public static void setAppID(string _appId)
	{
		AppId = _appId;
		Debug.Log("[AppsFlyer] setAppID " + _appId);
	}

	public static void setIsDebug(bool _isDebug)
	{
		IsDebug = _isDebug;
	}

	public static void trackAppLaunch()
	{
		LaunchCount++;
		Debug.Log("[AppsFlyer] trackAppLaunch");
	}

	public static void trackEvent(string _eventName, string _eventValue)
	{
		Track(new TrackedEvent { Name = _eventName, Value = _eventValue });
	}

	public static void trackRichEvent(string _eventName, Dictionary<string, string> _eventValues)
	{
		Dictionary<string, string> values = _eventValues != null
			? new Dictionary<string, string>(_eventValues)
			: new Dictionary<string, string>();
		Track(new TrackedEvent { Name = _eventName, Values = values });
	}

	/// <summary>
	/// The id the SDK gives this install: made on first use ("time-random", as the SDK's ids look).
	/// </summary>
	public static string getAppsFlyerId()
	{
		if (appsFlyerId_ == null) {
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			System.Random random = new System.Random();
			appsFlyerId_ = now + "-" + random.Next(100000000, 999999999) + random.Next(100000000, 999999999);
		}
		return appsFlyerId_;
	}

	private static void Track(TrackedEvent _event)
	{
		Events.Add(_event);
		Debug.Log("[AppsFlyer] event " + _event);
	}
}

/// <summary>
/// The object the AppsFlyer SDK sends its conversion/attribution callbacks to.
/// The game only creates it (CmpBootScene); it names none of its callback methods, and the
/// stand-in SDK sends none.
/// </summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
