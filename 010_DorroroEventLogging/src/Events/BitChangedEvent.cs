namespace Dorroro.EventLogging.Events
{
	using System;
	using Dorroro.Domain;
	using Dorroro.EventLogging.Properties;

	/// <summary>
	/// Logs a bit change of a module; the output flag picks the "set to" wording, otherwise the
	/// "was changed" wording.
	/// </summary>
	public class BitChangedEvent : ModuleOutputChangedEvent
	{
		/// <summary> Initializes a new instance of the <see cref="BitChangedEvent"> class. </see></summary>
		/// <param name="device"> The device. </param>
		/// <param name="module"> The module. </param>
		/// <param name="isOutput"> indicates if it is read (false) or written (true) </param>
		/// <param name="channelName"> Name of the channel. </param>
		/// <param name="oldValue"> The old value. </param>
		/// <param name="newValue"> The new value. </param>
		public BitChangedEvent(IDevice device, IModule module, bool isOutput, string channelName, string oldValue, string newValue)
			: base(device, module, module.ModuleIndex.ToString(), string.Format(isOutput ? Resources.Msg_EventLogging_Events_BitChangedEvent_DataIndex_ChangedOutput : Resources.Msg_EventLogging_Events_BitChangedEvent_DataIndex_ChangedInput, channelName, oldValue, newValue), EventType.BitChangedEvent)
		{
		}

		/// <summary> Initializes a new instance of the <see cref="BitChangedEvent"> class. </see></summary>
		/// <param name="device"> The device. </param>
		/// <param name="module"> The module. </param>
		/// <param name="isOutput"> indicates if it is read (false) or written (true) </param>
		/// <param name="symbolicName"> Name of the symbolic. </param>
		/// <param name="byteIndex"> The byte index. </param>
		/// <param name="bitOffset"> The bit offset. </param>
		/// <param name="oldValue"> The old value. </param>
		/// <param name="newValue"> The new value. </param>
		public BitChangedEvent(IDevice device, IModule module, bool isOutput, string symbolicName, int byteIndex, int bitOffset, string oldValue, string newValue)
			: base(
				device,
				module,
				module.ModuleIndex.ToString(),
				string.Format(
					isOutput ? Resources.Msg_EventLogging_Events_BitChangedEvent_DataIndex_ChangedOutput : Resources.Msg_EventLogging_Events_BitChangedEvent_DataIndex_ChangedInput,
					ProcessSymbolicName(symbolicName, Convert.ToChar(97 + byteIndex).ToString() + "." + bitOffset.ToString()),
					oldValue,
					newValue),
				EventType.BitChangedEvent)
		{
		}

		/// <summary> Initializes a new instance of the <see cref="BitChangedEvent"> class. </see></summary>
		/// <param name="device"> The device. </param>
		/// <param name="module"> The module. </param>
		/// <param name="isOutput"> indicates if it is read (false) or written (true) </param>
		/// <param name="symbolicName"> Name of the symbolic. </param>
		/// <param name="dataIndex"> The dataIndex of the device . </param>
		/// <param name="byteIndex"> The byte index. </param>
		/// <param name="bitOffset"> The bit offset. </param>
		/// <param name="oldValue"> The old value. </param>
		/// <param name="newValue"> The new value. </param>
		public BitChangedEvent(IDevice device, IModule module, bool isOutput, string symbolicName, string dataIndex, int byteIndex, int bitOffset, string oldValue, string newValue)
			: base(
				device,
				module,
				module.ModuleIndex.ToString(),
				string.Format(
					isOutput ? Resources.Msg_EventLogging_Events_BitChangedEvent_DataIndex_ChangedOutput : Resources.Msg_EventLogging_Events_BitChangedEvent_DataIndex_ChangedInput,
					ProcessSymbolicName(symbolicName, dataIndex),
					oldValue,
					newValue),
				EventType.BitChangedEvent)
		{
		}

		/// <summary> A bit of a data byte without symbolic name: logged by its index (a.0, b.3, ...). </summary>
		public BitChangedEvent(IDevice device, IModule module, bool isOutput, int byteIndex, int bitOffset, string oldValue, string newValue)
			: this(device, module, isOutput, string.Empty, byteIndex, bitOffset, oldValue, newValue)
		{
		}

		/// <summary> A bit of an AS-i slave without symbolic name: logged by slave address and bit. </summary>
		public BitChangedEvent(IDevice device, IModule module, string slaveAddress, bool isOutput, int bitOffset, string oldValue, string newValue)
			: this(device, module, string.Empty, slaveAddress, isOutput, bitOffset, oldValue, newValue)
		{
		}

		/// <summary> Initializes a new instance of the <see cref="BitChangedEvent"> class. </see></summary>
		/// <param name="device"> The device. </param>
		/// <param name="module"> The module. </param>
		/// <param name="symbolicName"> Name of the symbolic. </param>
		/// <param name="slaveAddress"> The slave address. </param>
		/// <param name="isOutput"> indicates if it is read (false) or written (true) </param>
		/// <param name="bitOffset"> The bit offset. </param>
		/// <param name="oldValue"> The old value. </param>
		/// <param name="newValue"> The new value. </param>
		public BitChangedEvent(IDevice device, IModule module, string symbolicName, string slaveAddress, bool isOutput, int bitOffset, string oldValue, string newValue)
			: base(
				device,
				module,
				module.ModuleIndex.ToString(),
				string.Format(
					isOutput ? Resources.Msg_EventLogging_Events_BitChangedEvent_DataIndex_ChangedOutput : Resources.Msg_EventLogging_Events_BitChangedEvent_DataIndex_ChangedInput,
					ProcessSymbolicName(symbolicName, slaveAddress + "." + bitOffset), oldValue, newValue),
				EventType.BitChangedEvent)
		{
		}
	}
}
