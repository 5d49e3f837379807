namespace Dorroro.EventLogging.Events
{
	using Dorroro.Domain;
	using Dorroro.EventLogging.Properties;
	using Velteza.Scanner.Domain.Interfaces;

	/// <summary>
	/// Association event labelled by station name but typed as an I/O check event.
	/// </summary>
	public class ArEvent : EventBase
	{
		/// <summary> Initializes a new instance of the <see cref="ArEvent"> class. </see></summary>
		/// <param name="device"> The device. </param>
		/// <param name="action"> The action. </param>
		public ArEvent(IDevice device, string action)
			: base(string.Format(Resources.Msg_EventLogging_Events_ArEvent_Device, device.NameOfStation), action, EventType.IoCheckEvent)
		{
			// Keeps the device so consumers can reach it beyond the formatted text.
			this.Device = device;
		}

		/// <summary> Gets or sets the device. </summary>
		/// <value> The device. </value>
		public IDevice Device { get; set; }
	}
}
