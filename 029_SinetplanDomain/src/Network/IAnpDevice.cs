using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Dorroro.Domain.Interfaces;
using Dorroro.Domain;
using Sinetplan.Domain.Interfaces;
using Sinetplan.Domain.SwitchDescriptions;
using Dorroro.Utilities.SerializableCollections;
using System.Xml.Serialization;

namespace Sinetplan.Domain.Network
{
  /// <summary>
  /// The new Device hides a base member of the same name.
  /// </summary>
  public interface IAnpDevice : INotifyPropertyChanged, INetworkElement, IViewProperties, ISearchable, IAnpUidObject
  {
    /// <summary>
    /// The IDevice interface contains a switch and its interfaces
    /// Its the counter part of IAnpDevice interface
    /// </summary>
    new IDevice Device { get; set; }

    /// <summary>
    /// The name of the device
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// The switch description of this device
    /// </summary>
    IAnpSwitchDescription SwitchDescription { get; set; }

    /// <summary>
    /// Switch description name
    /// </summary>
    string SwitchDescriptionName { get; set; }

    /// <summary>
    /// Switch description version
    /// </summary>
    string SwitchDescriptionVersion { get; set; }

    /// <summary>
    /// Switch description hash
    /// </summary>
    string SwitchDescriptionHash { get; set; }

    /// <summary>
    /// Group reference for this device
    /// </summary>
    IAnpProject Group { get; set; }

    /// <summary>
    /// Indicates if this device is grouped
    /// </summary>
    bool IsGrouped { get; }

    /// <summary>
    /// Group name for this device
    /// </summary>
    string GroupName { get; set; }

    /// <summary>
    /// Property for IDevice interfaces, gets a collection of interfaces for this device
    /// </summary>
    SerializableCollection<IAnpInterface> Interfaces { get; set; }

    /// <summary>
    /// The ports of each interface
    /// </summary>
    IEnumerable<IAnpPort> Ports { get; }

    /// <summary>
    /// S = Store an forward, C = CutThrough
    /// </summary>
    ForwardingMode ForwardingMode { get; set; }

    /// <summary>
    /// Holds the supported RtClasses of this devices
    /// </summary>
    SupportedRtClasses SupportedRtClasses { get; set; }

    /// <summary>
    /// A list of custom attributes from the device.
    /// </summary>
    SerializableCollection<AnpAttribute> CustomAttributes { get; set; }

    /// <summary>
    /// Creates a deep copy of this object with a new element id
    /// </summary>
    IAnpDevice Clone();

    /// <summary>
    /// Updates the switch description according to the switch description name
    /// </summary>
    void UpdateSwitchDescription();

    /// <summary>
    /// Updates the ports of this device.
    /// </summary>
    void UpdatePorts();

    /// <summary>
    /// Removes a port for this device.
    /// </summary>
    /// <param name="port">The port that has to be removed</param>
    void RemovePort(IAnpPort port);

    // Attributes
    string OrderNumber { get; set; }

    int VendorId { get; set; }

    int DeviceId { get; set; }

    string VendorName { get; set; }

    string Image { get; set; }

    bool IsHsync { get; set; }

    string Type { get; set; }

    string SoftwareVersion { get; set; }

    string HardwareVersion { get; set; }

    /// <summary>
    /// Contains information about this device graph
    /// </summary>
    AnpGraphInfo GraphInfo { get; set; }

    /// <summary>
    /// Returns the main anp interface
    /// </summary>
    IAnpInterface MainInterface { get; }

    string SerialNumber { get; set; }

    /// <summary>
    /// The AML object assigned to this device
    /// </summary>
    object AmlObject { get; set; }

    bool IsAmlObject { get; set; }

    bool IsInAmlObjectGroup { get; }

    void UpdateMainInterface();

    /// <summary>
    /// Resolves the port data rates for this device.
    /// </summary>
    void ResolvePortRates();

    /// <summary>
    /// Drops the references this device holds.
    /// </summary>
    void Clear();
  }
}
