namespace Dorroro.Domain
{
    using Velteza.Common.Localization;

    /// <summary>
    /// Specifies the enumeration for device roles.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DeviceRole
    {
        /// <summary>
        /// Role is not specified
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DeviceRole_Unspecified", typeof(Dorroro.Domain.Properties.Resources))]
        Unspecified = 0,
       
        /// <summary>
        /// The device is a generic profinet device (no IO controller)
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DeviceRole_Device", typeof(Dorroro.Domain.Properties.Resources))]
        Device = 1,
        
        /// <summary>
        /// The device is a profinet IO controller
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DeviceRole_Controller", typeof(Dorroro.Domain.Properties.Resources))]
        Controller = 2,
     
        /// <summary>
        /// The device is a profisafe i-device
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DeviceRole_Idevice", typeof(Dorroro.Domain.Properties.Resources))]
        Undefined = 3,
        
        /// <summary>
        /// The device is a multi-device which acts at the same time as profinet IO device and profinet IO controller
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DeviceRole_Multidevice", typeof(Dorroro.Domain.Properties.Resources))]
        Multidevice = 4,

         /// <summary>
        /// The device is a supervisor
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DeviceRole_Supervisor", typeof(Dorroro.Domain.Properties.Resources))]
        Supervisor = 8,
        
        /// <summary>
        /// The device is configured as generic device (e.g. combination of supervisor, IO device and PN component)
        /// </summary>
        [LocalizedDescription("Msg_DorroroDomain_DeviceRole_Generic", typeof(Dorroro.Domain.Properties.Resources))]
        Generic = Multidevice | Supervisor,

        /// <summary>
        /// A planned device whose description names no role of its own.
        /// </summary>
        Other = 16,

        /// <summary>
        /// A planned device described as a network component.
        /// </summary>
        Switch = 32
    }
}
