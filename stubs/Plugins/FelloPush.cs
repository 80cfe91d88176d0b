// Stand-in for the Fello push-notification SDK for Unity: the `FelloPush` component that
// src/FelloManager.cs adds to its object and calls.
// No push service is reached: the device has no token (GetDeviceToken() is empty), no overlay
// permission is ever granted, and tags, local notifications, the enabled switch and permission
// requests are recorded on the component (Tags, Notifications, NotificationsEnabled,
// OverlayPermissionRequests) and logged with Debug.Log. Only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FelloPush : MonoBehaviour
{
	/// <summary>
	/// A local notification the game scheduled.
	/// </summary>
	public class LocalNotification
	{
		public string Text;
		public DateTime Time;
		public string Label;
	}

	private readonly Dictionary<string, object> tags_ = new Dictionary<string, object>();
	private readonly List<LocalNotification> notifications_ = new List<LocalNotification>();
	private bool notificationsEnabled_ = true;
	private int overlayPermissionRequests_;

	/// <summary>Tags sent so far (last value for each name).</summary>
	public Dictionary<string, object> Tags { get { return tags_; } }
	/// <summary>Local notifications scheduled so far.</summary>
	public List<LocalNotification> Notifications { get { return notifications_; } }
	public bool NotificationsEnabled { get { return notificationsEnabled_; } }
	public int OverlayPermissionRequests { get { return overlayPermissionRequests_; } }

	/// <summary>
	/// The device token from the push service: none, as this device never registers.
	/// </summary>
	public string GetDeviceToken()
	{
		return string.Empty;
	}

	public void SetNotificationsEnabled(bool _enabled)
	{
		notificationsEnabled_ = _enabled;
		Debug.Log("[FelloPush] notifications " + (_enabled ? "on" : "off"));
	}

	public void ScheduleLocalNotification(string _text, DateTime _time, string _label)
	{
		notifications_.Add(new LocalNotification { Text = _text, Time = _time, Label = _label });
		Debug.Log("[FelloPush] local notification at " + _time.ToString("yyyy/MM/dd HH:mm:ss") + " (" + _label + "): " + _text);
	}

	public bool HasOverlayPermission()
	{
		return false;
	}

	public void RequestOverlayPermission(bool _showToast)
	{
		overlayPermissionRequests_++;
		Debug.Log("[FelloPush] overlay permission requested (not granted)");
	}

	public void SetTag(string _name, DateTime _value)
	{
		SetTagValue(_name, _value);
	}

	public void SetTag(string _name, int _value)
	{
		SetTagValue(_name, _value);
	}

	public void SetTag(string _name, string _value)
	{
		SetTagValue(_name, _value);
	}

	private void SetTagValue(string _name, object _value)
	{
		tags_[_name] = _value;
		Debug.Log("[FelloPush] tag " + _name + " = " + _value);
	}
}
