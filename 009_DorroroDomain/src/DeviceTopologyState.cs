namespace Dorroro.Domain
{
    using Velteza.Common.Localization;

    /// <summary>
    /// Gets the device topology state.
    /// </summary>
    [System.Flags]
    [System.ComponentModel.TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DeviceTopologyState
    {
        /// <summary>
        /// Defines a neutral state of a device. No changes are applied for this object.
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DataTypes_Neutral", typeof(Dorroro.Domain.Properties.Resources))]
        None = 0,

        /// <summary>
        /// Defines the state where a device is found in the topology, but not in the project file.
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DataTypes_Unknown", typeof(Dorroro.Domain.Properties.Resources))]
        Unknown = 1,

        /// <summary>
        /// Defines the state if a device is equal to the project device and therefore communication will work.
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DataTypes_Ok", typeof(Dorroro.Domain.Properties.Resources))]
        Ok = 2,

        /// <summary>
        /// Defines the state if a device was found in the topology, which might have other settings than expected.
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DataTypes_Problem", typeof(Dorroro.Domain.Properties.Resources))]
        Problem = 4,

        /// <summary>
        /// Defines the state if a device has an duplicated ip address.
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DataTypes_DuplicatedIp", typeof(Dorroro.Domain.Properties.Resources))]
        DuplicatedIp = 8,

        /// <summary>
        /// Defines the state if a device has a duplicated name.
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DataTypes_DuplicatedName", typeof(Dorroro.Domain.Properties.Resources))]
        DuplicatedName = 16,

        /// <summary>
        /// Defines the state if a scanned device is not existent in the project hardware catalog.
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DataTypes_Missing", typeof(Dorroro.Domain.Properties.Resources))]
        Missing = 32,

        /// <summary>
        /// Defines the state of a device that was removed from the topology; comparisons skip it.
        /// </summary>
        Removed = 64,

        /// <summary>
        /// Defines the state of a device that stands in the topology as a part of another device;
        /// the topology comparison does not match it.
        /// </summary>
        IsSubModule = 128,

        // The name the IO check reads a device that left the network by.
        Offline = Missing,

        /// <summary>
        /// The IO check's device selection refuses a device in this state (being read again).
        /// </summary>
        IsCurrentlyRefreshed = 512,

        /// <summary>
        /// The device was found, but not where it sits in the topology (the configuration view
        /// offers no such device as a match).
        /// </summary>
        RealPositionNotDetected = 256
    }
}
