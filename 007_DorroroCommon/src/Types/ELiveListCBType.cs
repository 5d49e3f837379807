namespace Dorroro.Common.Types
{
    /// <summary>
    /// This type differentiates between all available/possible live list activities, initiated by the scanner core.
    /// </summary>
    public enum ELiveListCBType
    {
        /// <summary>
        /// This code represents the start of a live list discovery activity and the terminal invokation interface 
        /// is ready to receive packets, if any. 
        /// </summary>
        eLLCBT_Start,

        /// <summary>
        /// A DCP packet (request, broadcast or response) has been captured that W/O a installed filter on this packet type.
        /// </summary>
        eLLCBT_DCP,

        /// <summary>
        /// A DCP SET packet (request, broadcast or response) has been captured that W/O a installed filter on this packet type.
        /// </summary>
        eLLCBT_DSCP,

        /// <summary>
        /// A SNMP packet (request, broadcast or response) has been captured that W/O a installed filter on this packet type.
        /// </summary>
        eLLCBT_SNMP,

        /// <summary>
        /// A EPM packet (request, broadcast or response) has been captured that W/O a installed filter on this packet type.
        /// </summary>
        eLLCBT_EPM,

        /// <summary>
        /// An Identification and Maintenance packet (request, broadcast or response) has been captured that W/O a installed filter on this packet type.
        /// </summary>
        eLLCBT_IM,

        /// <summary>
        /// A ConfigurationModule packet (request, response) has been captured that W/O a installed filter on this packet type.
        /// </summary>
        eLLCBT_MODULES,

        /// <summary>
        /// The application is currently idle without any data exchange.
        /// </summary>
        eLLCBT_IDLE
    };

    /// <summary>
    /// Callback to implement by callers of the core scanner component.
    /// </summary>
    /// <param name="packet">The captured packet itself.</param>
    /// <param name="filename">The virtual filename of this capture unit, always a .trc file.</param>
    /// <param name="timeStampInNanoseconds">The captured timestamp in nanoseconds.</param>
	public delegate void FrameProcessCallback(PcapDotNet.Packets.Packet packet, string filename, long timeStampInNanoseconds);

    /// <summary>
    /// This callback is invoked when a core has been initialized or re-initialized.
    /// </summary>
	public delegate void InitializeCallback();

    /// <summary>
    /// This callback is invoked just before a core instance shut down or gets re-initialized.
    /// </summary>
	public delegate void PostProcessingCallback();

    /// <summary>
    /// A callback, invoked when a (possible) live list data record has been captured.
    /// </summary>
    /// <param name="packet">The captured packet itself.</param>
    public delegate void ReadRecordCallback(PcapDotNet.Packets.Packet packet);
}
