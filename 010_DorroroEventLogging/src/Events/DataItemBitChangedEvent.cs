namespace Dorroro.EventLogging.Events
{
	using Dorroro.Domain;
	using Dorroro.EventLogging.Properties;

	/// <summary>
	/// Bit change labelled by a data item description instead of a computed byte and bit position.
	/// </summary>
	public class DataItemBitChangedEvent : ModuleOutputChangedEvent
	{
		/// <summary> Initializes a new instance of the <see cref="DataItemBitChangedEvent">
		///   class.
		/// </see></summary>
		/// <param name="device"> The device. </param>
		/// <param name="module"> The module. </param>
		/// <param name="symbolicName"> Name of the symbolic. </param>
		/// <param name="description"> The dataItem </param>
		/// <param name="isOutput"> indicates if it is read (false) or written (true) </param>
		/// <param name="oldValue"> The old value. </param>
		/// <param name="newValue"> The new value. </param>
		public DataItemBitChangedEvent(IDevice device, IModule module, string symbolicName, string description, bool isOutput, string oldValue, string newValue)
			: base(
				device,
				module,
				module.ModuleIndex.ToString(),
				string.Format(
					isOutput
						? Resources.Msg_EventLogging_Events_DataItemBitChangedEvent_ChangedOutput
						: Resources.Msg_EventLogging_Events_DataItemBitChangedEvent_ChangedInput,
					ProcessSymbolicName(symbolicName, description),
					oldValue,
					newValue),
				EventType.BitChangedEvent)
		{
		}
	}
}
