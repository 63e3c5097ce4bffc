using System;

namespace BackendAPI.Simple.Devices
{
	/// <summary>
	/// The device information of the device running the app, as the engine reports it.
	/// </summary>
	public sealed class UnityDeviceInfo : IDeviceInfo
	{
		public string DeviceID
		{
			get { return UnityEngine.SystemInfo.deviceUniqueIdentifier; }
		}

		public string DeviceName
		{
			get { return UnityEngine.SystemInfo.deviceName; }
		}

		public string DeviceModel
		{
			get { return UnityEngine.SystemInfo.deviceModel; }
		}
	}
}
