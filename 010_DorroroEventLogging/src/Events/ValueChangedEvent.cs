namespace Dorroro.EventLogging.Events
{
	using Dorroro.Domain;
	using Dorroro.EventLogging.Properties;

	/// <summary>
	/// Analog value change; the byte offset serves as the index for the symbolic name.
	/// </summary>
	public class ValueChangedEvent : ModuleOutputChangedEvent
	{
		/// <summary> An analog value without symbolic name: logged by its byte offset. </summary>
		public ValueChangedEvent(IDevice device, IModule module, bool isOutput, int byteOffset, string oldValue, string newValue, string unit)
			: this(device, module, isOutput, string.Empty, byteOffset, oldValue, newValue, unit)
		{
		}

		/// <summary> Initializes a new instance of the <see cref="ValueChangedEvent"> class. </see></summary>
		/// <param name="device"> The device. </param>
		/// <param name="module"> The module. </param>
		/// <param name="isOutput"> indicates if it is read (false) or written (true) </param>
		/// <param name="symbolicName"> Name of the symbolic. </param>
		/// <param name="byteOffset"> The byte offset. </param>
		/// <param name="oldValue"> The old value. </param>
		/// <param name="newValue"> The new value. </param>
		/// <param name="unit"> The unit. </param>
		public ValueChangedEvent(IDevice device, IModule module, bool isOutput, string symbolicName, int byteOffset, string oldValue, string newValue, string unit)
			: base(device, module, module.ModuleIndex.ToString(), string.Format(isOutput ? Resources.Msg_EventLogging_Events_ValueChangedEvent_AnalogOutputWasChanged : Resources.Msg_EventLogging_Events_ValueChangedEvent_AnalogInputWasChanged, oldValue, newValue, unit, ProcessSymbolicName(symbolicName, byteOffset.ToString())), EventType.ValueChangedEvent)
		{
		}
	}
}
