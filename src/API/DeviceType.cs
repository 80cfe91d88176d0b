namespace API
{
	/// <summary>
	/// 端末の種類 (device_type)
	/// </summary>
	public enum DeviceType
	{
		/// <summary>
		/// Stored as an int in the JSON device_type field, as in Resources.deviceType_.
		/// </summary>
		Android = 2,	///< Android (1 は iOS)
	}
}
