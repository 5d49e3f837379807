namespace Dorroro.EventLogging.Events
{
	using System;
	using Dorroro.Domain;
	using Dorroro.Domain.Utils;
	using Dorroro.EventLogging.Properties;

	/// <summary>
	/// Describes a rename attempt; the final type and text depend on name equality and whether both
	/// devices are present.
	/// </summary>
	public class ConfigEvent : EventBase
	{
		/// <summary> Initializes a new instance of the <see cref="ConfigEvent"/> class. </summary>
		/// <param name="device"> The device, var should have search-criteria in the source </param>
		/// <param name="configuredDevice"> The configured Device </param>
		/// <param name="oldDeviceName"> The old device name </param>
		/// <param name="newDeviceName"> The new device name </param>
		/// <param name="success"> The flag to define weather the process was successful </param>
		public ConfigEvent(IPnInterfaceBase device, IPnInterfaceBase configuredDevice, string oldDeviceName, string newDeviceName, bool success)
			: base(string.Empty, string.Empty, success ? EventType.ConfigSucceed : EventType.ConfigFailed)
		{
			var oldDeviceNameOriginal = string.Empty;
			var newDeviceNameOriginal = string.Empty;

			var newConfigSuccess = success;

			// Equal names, compared ordinally, mean nothing was changed; empty names on both sides
			// also count as equal.
			var wasDeviceAlreadyConfigured = oldDeviceName.Equals(newDeviceName, StringComparison.Ordinal);
			// Needs at least one device: when both are null this line throws.
			var deviceMac = device != null ? device.ChassisId : configuredDevice.ChassisId;

			if (!string.IsNullOrEmpty(oldDeviceName))
			{
				oldDeviceNameOriginal = DeviceNameConverter.GetOriginalDeviceName(oldDeviceName);
				var oldDeviceNameNoHyphens = DeviceNameConverter.GetOriginalDeviceName(oldDeviceName);
				this.Source = string.Format(Resources.Msg_EventLogging_Events_ConfigEvent_DeviceNameMac, oldDeviceNameNoHyphens, deviceMac);
			}
			else
			{
				this.Source = string.Format(Resources.Msg_EventLogging_Events_ConfigEvent_DeviceMac, deviceMac);
			}

			if (!string.IsNullOrEmpty(newDeviceName))
			{
				newDeviceNameOriginal = DeviceNameConverter.GetOriginalDeviceName(newDeviceName);
			}

			// Null devices are checked after this, so a missing device turns the type to
			// ConfigFailed even when the names matched.
			if (wasDeviceAlreadyConfigured)
			{
				newConfigSuccess = false;
				this.Type = EventType.ConfigNotChanged;
			}
			
			if ((device == null || configuredDevice == null))
			{
				newConfigSuccess = false;
				this.Type = EventType.ConfigFailed;
			}

			var description = newConfigSuccess ? Resources.Msg_EventLogging_Events_ConfigEvent_PositiveDescription : Resources.Msg_EventLogging_Events_ConfigEvent_NegativeDescription;
			
			// Only three arguments are passed, so the description texts must not use placeholders
			// beyond index 2.
			var desc = string.Format(description, oldDeviceName, newDeviceNameOriginal, newDeviceName);
			
			// Each missing condition appends its own note, so several reasons can appear in one
			// description.
			if (configuredDevice == null)
			{
				desc = string.Format("{0} {1}", desc, Resources.Msg_EventLogging_Events_ConfigEvent_ConfigWasNotSet);
			}

			if (device == null)
			{
				desc = string.Format("{0} {1}", desc, Resources.Msg_EventLogging_Events_ConfigEvent_DeviceNotFound);
			}

			if (wasDeviceAlreadyConfigured)
			{
				desc = string.Format("{0} {1}", desc, Resources.Msg_EventLogging_Events_ConfigEvent_DeviceAlreadyConfigured);
			}

			this.Description = desc;
		}
	}
}
