namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Dorroro.Domain.Events;
    using Dorroro.Domain.Interfaces;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// A scanned device with its ports, modules, interfaces and diagnostic data, plus the state
    /// shown in the UI.
    /// </summary>
    public interface IDevice : INotifyPropertyChanged, ISearchable, IPnInterfaceBase, IScannerPnInterfaceBase, IScannerDevice
    {
        /// <summary>
        /// Raised when a port's connections change.
        /// </summary>
        event EventHandler<PortConnectionChangedEventArgs> PortConnectionsUpdate;

        #region -- Properties --

        /// <summary>
        /// Read-only view of the device's ports. Use AddPort, AddPorts, RemovePort or RemovePorts
        /// to change them.
        /// </summary>
        IEnumerable<IPort> PortList { get; }
        
        SerializableCollection<IModule> Modules { get; set; }

        SerializableCollection<IModule> VirtualModules { get; set; }

        SerializableCollection<IPnInterface> Interfaces { get; set; }

        SerializableCollection<DiagnosticEntry> DiagnosticEntries { get; set; }

        /// <summary>
        /// Obsolete, please use ARData object instead, it's here for historic reasons to be able parse old topology!
        /// But it's not used anymore in communication
        /// </summary>
        [Obsolete("Please use ARData object instead, it's here for historic reasons to be able parse old topology! But it's not used anymore in communication")]
        SerializableCollection<ArConnection> ArConnections { get; set; }

        SerializableCollection<ApiEntry> ApiEntries { get; set; }

        SerializableCollection<Component> Components { get; set; }
        
        string DeviceName { get; set; }

        string IPAddress { get; set; }

        string GatewayIP { get; set; }

        /// <summary>
        /// Held as a dotted string and parsed when needed, as FindAvailableIPAddress does.
        /// </summary>
        string NetworkMask { get; set; }

        string ChassisId { get; set; }

        string DeviceType { get; set; }

        string ManufacturerName { get; set; }

        string DeviceImage { get; set; }

        bool UseDeviceImage { get; set; }

        bool BlockNameUpdates { get; set; }

        bool IsUsingInterfacesName { get; set; }
        
        string MaxErrorFrames { get; }

        int DeviceID { get; set; }

        string DeviceIDString { get; }

        int ManufacturerID { get; set; }

        string ManufacturerIDString { get; }

        int Counter { get; set; }

        /// <summary>
        /// DeviceTopologyState is a flags enum, so several states can hold at once.
        /// </summary>
        DeviceTopologyState RunState { get; set; }

        DeviceRole Role { get; set; }

        /// <summary>
        /// Gets the AR data.
        /// </summary>
        /// <value>The AR data.</value>
        ArData ArData { get; set; }

        /// <summary>
        /// Gets the wireless data.
        /// </summary>
        /// <value>The wireless data.</value>
        WirelessData WirelessData { get; set; }

        IMData IMRecord { get; set; }

        Dorroro.Domain.ProfiEnergy.ProfiEnergyData ProfiEnergyData { get; set; }

        ImRecordConfiguration ImRecordConfiguration { get; set; }

        #region GUI Props

        bool IsChecked { get; set; }

        /// <summary>
        /// Read-only; derived by the implementation rather than set directly.
        /// </summary>
        bool IsIOCheckAvailable { get; }

        bool IsCommunicationPossible { get; }

        bool IsTransferConfigurationPossible { get; set; }

        bool IsGSDMLAvailable { get; set; }

        bool IsMFDevice { get; set; }

        bool IsGSDMLUpdated { get; set; }

        bool IODataLoaded { get; set; }

        bool IsIndicated { get; set; }

        bool IsIpIndicated { get; set; }

        bool IsMerged { get; set; }

        bool IsDuplicated { get; set; }

        double X { get; set; }

        double Y { get; set; }

        bool IsGroup { get; set; }

        string Station { get; set; }
        
        int ConnectedInterfaces { get; set; }

        string InterfacesName { get; set; }

        AmInfo AmInfo { get; set; }

        /// <summary>
        /// DCP reaches the device only when no router stands between it and the scanner.
        /// </summary>
        bool IsDcpEditable { get; }

        /// <summary>
        /// Name of station of the router the device is reached through; empty when none.
        /// </summary>
        string RoutingGatewayName { get; set; }

        string ReadableRoutingGatewayName { get; }

        /// <summary>
        /// The memory card of the CPU is protected against reading and writing.
        /// </summary>
        bool IsOmsReadWriteProtected { get; set; }

        /// <summary>
        /// The memory card of the CPU is protected against writing.
        /// </summary>
        bool IsOmsWriteProtected { get; set; }

        #endregion

        #endregion

        #region -- Methods --
        bool ContainsPort(IPort port);

        bool HasMac(string mac);

        IPort GetPortByGlobalIndex(int portGlobalIndex);

        IPort GetPortById(string portDesc, string portId);

        /// <summary>
        /// Looks a port up by any mix of local and remote identifiers.
        /// </summary>
        IPort GetPort(string mac, string nameOfStation, string portId, string portDesc, string remoteMac, string remoteNameOfStation);

        IPort GetPortByRemoteMac(string mac);

        void UpdateDeviceName();

        void AddPort(IScannerPort port);

        void AddPorts(IList<IPort> addedPorts);

        void RemovePorts(IList<IPort> removedPorts);

        void AddInterface(IPnInterface pnInterface);

        void RemovePort(IPort removedPort);

        void SaveModuleParameters(string path);

        SerializableCollection<IModule> LoadModuleParameters(string path);

        SerializableCollection<IModule> ParseModuleParameters(string rawContent);
        
        void RefreshInterfaces();

        /// <summary>
        /// Returns a new device instance.
        /// </summary>
        IDevice Clone();

        void NotifyDiagnosticEntries();

        void ResetConnections();

        /// <summary>
        /// Adds a placeholder port that stands for a neighbor reported by remote data.
        /// </summary>
        IPort AddGhostPort(string portId, string remMac, string remPortId, string remPortNos, string remNos);

        #endregion
    }
}
