namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;

    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Identity and addressing fields shared by devices and interfaces.
    /// </summary>
    public interface IPnInterfaceBase : IScannerPnInterfaceBase
    {
        /// <summary>
        /// Obsolete, Please use ARData Object. This property is for historic reasons to be able parse old topology!
        /// But it's not used in communication!
        /// </summary>
        SerializableCollection<ArConnection> ArConnections { get; set; }

        string DeviceName { get; set; }

        string MAC { get; set; }

        
        string IPAddress { get; set; }

        string GatewayIP { get; set; }

        DeviceRole Role { get; set; }

        DeviceTopologyState RunState { get; set; }

        string Type { get; set; }

        int DeviceNo { get; set; }

        int DeviceTypeRefId { get; set; }

        int DeviceID { get; set; }

        int ManufacturerID { get; set; }

        /// <summary>
        /// True for a device or interface found by a live scan, false for one loaded from a file.
        /// </summary>
        bool IsOnline { get; set; }

        /// <summary>
        /// The name of station as the user wrote it.
        /// </summary>
        string ReadableNameOfStation { get; }

        IMData ImRecord { get; set; }

        /// <summary>
        /// One device can reference several controllers.
        /// </summary>
        IList<int> PnControllerRefIds { get; set; }

        string StationId { get; set; }
        
        string StationRefId { get; set; }

        int SubnetRefId { get; set; }

        string Station { get; set; }

        string SubnetName { get; set; }

        string XId { get; set; }

        void AddPort(IScannerPort port);
    }
}
