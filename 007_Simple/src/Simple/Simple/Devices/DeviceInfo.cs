using System;

namespace BackendAPI.Simple.Devices
{
	/// <summary>
	/// Information about the device that is running the application.
	/// </summary>
	public interface IDeviceInfo
	{
		/// <summary>
		/// Gets the device identifier.
		/// </summary>
		/// <seealso cref="BackendAPI.Core.Session.DeviceID"/>
		string DeviceID { get; }
		/// <summary>
		/// Gets the device name.
		/// </summary>
		/// <seealso cref="BackendAPI.Core.Session.DeviceName"/>
		string DeviceName { get; }
		/// <summary>
		/// Gets the device model.
		/// </summary>
		/// <seealso cref="BackendAPI.Core.Session.DeviceModel"/>
		string DeviceModel { get; }
	}
	
	public static class DeviceInfo
	{
		private static IDeviceInfo deviceInfo;
		
		/// <summary>
		/// Gets the device identifier.
		/// </summary>
		public static string DeviceID
		{
			get
			{
				if (deviceInfo == null)
				{
					throw new InvalidOperationException("The device info implementation has not been set.");
				}
				return deviceInfo.DeviceID;
			}
		}
		/// <summary>
		/// Gets the device name.
		/// </summary>
		public static string DeviceName
		{
			get
			{
				if (deviceInfo == null)
				{
					throw new InvalidOperationException("The device info implementation has not been set.");
				}
				return deviceInfo.DeviceName;
			}
		}
		/// <summary>
		/// Gets the device model.
		/// </summary>
		public static string DeviceModel
		{
			get
			{
				if (deviceInfo == null)
				{
					throw new InvalidOperationException("The device info implementation has not been set.");
				}
				return deviceInfo.DeviceModel;
			}
		}

		/// <summary>
		/// Sets the device info implementation required for <see cref="SimpleAuth"/>.
		/// </summary>
		/// <param name="deviceInfo">The device info implementation.</param>
		public static void SetDeviceInfo(IDeviceInfo deviceInfo)
		{
			DeviceInfo.deviceInfo = deviceInfo;
		}
	}
}
