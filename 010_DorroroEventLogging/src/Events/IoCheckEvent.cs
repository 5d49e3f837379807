namespace Dorroro.EventLogging.Events
{
	using Dorroro.Domain;
	using Dorroro.EventLogging.Properties;

	/// <summary>
	/// I/O test step; the unknown-device form leaves Device null.
	/// </summary>
	public class IoCheckEvent : EventBase
	{
		/// <summary> Initializes a new instance of the <see cref="IoCheckEvent"/> class. </summary>
		/// <param name="device"> The device. </param>
		/// <param name="action"> The action. </param>
		public IoCheckEvent(IDevice device, string action)
			: base(
				string.Format(Resources.Msg_EventLogging_Events_IoCheckEvent_DeviceName, device.NameOfStation),
				string.Format(Resources.Msg_EventLogging_Events_IoCheckEvent_IoTestOfDevice, device.NameOfStation, device.ChassisId, action),
				EventType.IoCheckEvent)
		{
			// Only this form sets Device, so handlers must allow null for events built from an
			// action alone.
			this.Device = device;
		}

		/// <summary> Initializes a new instance of the <see cref="IoCheckEvent"/> class. </summary>
		/// <param name="action"> The action. </param>
		public IoCheckEvent(string action)
			: base(Resources.Msg_EventLogging_Events_IoCheckEvent_UnkownDevice, string.Format(Resources.Msg_EventLogging_Events_IoCheckEvent_IoTestofUnkownDevice, action), EventType.IoCheckEvent)
		{
		}

		/// <summary> Gets or sets the device. </summary>
		/// <value> The device. </value>
		public IDevice Device { get; set; }
	}
}
