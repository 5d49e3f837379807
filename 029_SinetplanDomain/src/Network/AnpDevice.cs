/*
 * Wraps a network device in a serializable, change-notifying model that copies most of its
 * property writes onto an attached IDevice and its IMRecord. It reads the name, group name and
 * switch description name and version back from their linked objects while those objects are set.
 * Assigning a switch description runs UpdateSwitchDescription, which copies identity fields and
 * parses vendor and device ids from four-digit hex strings. It also recomputes the supported RT
 * classes from queue priorities, maps interface, port, queue and ASIC-group data by XId or by
 * position, and then negotiates port rates. Clone round-trips the object through the shared
 * XmlSerializer, gives the copy fresh Uids, builds a new IDevice for it and reattaches the same
 * switch description.
 */
namespace Sinetplan.Domain.Network
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;

    using Dorroro.Domain;
    using Dorroro.Domain.Utils;
    using Dorroro.Utilities.SerializableCollections;

    using Sinetplan.Domain.Common;
    using Sinetplan.Domain.Converters;
    using Sinetplan.Domain.Interfaces;
    using Sinetplan.Domain.SwitchDescriptions;
    using Sinetplan.Domain.TopologyConverters;

    /// <summary>
    /// Public read-write properties not marked XmlIgnore, and those marked XmlAttribute or
    /// XmlElement, make up the XML form. Clone relies on that same form, so ignored members do not
    /// survive a clone by themselves.
    /// </summary>
    [Serializable, XmlRoot(ElementName = "Device", DataType = "AnpDevice")]
    public class AnpDevice : AnpBase, IAnpDevice
    {
        /// <summary>
        /// The attached topology device. While it is non-null, most setters below push their value
        /// onto it, and the Name getter reads back from it.
        /// </summary>
        private IDevice device;
        private string name;
        private SerializableCollection<IAnpInterface> interfaces;
        private string image;
        private string type;
        private string vendor;
        private string version;
        private bool isHsync;
        private string conformanceClass;
        /// <summary>
        /// Source of the data copied in UpdateSwitchDescription. The object itself is not
        /// serialized; only its name, version and hash are stored through the attributes below.
        /// </summary>
        private IAnpSwitchDescription switchDescription;
        private string switchDescriptionName;
        private string switchDescriptionVersion;
        private SerializableCollection<AnpAttribute> customAttributes;
        private ForwardingMode forwardingMode;
        private SupportedRtClasses supportedRtClasses;
        /// <summary>
        /// Project this device is grouped into. While it is set, GroupName reads from it and the
        /// Name setter writes into it.
        /// </summary>
        private IAnpProject group;
        private string groupName;
        private bool isGrouped;
        private string switchDescriptionHash;
        /// <summary>
        /// Holds the name as it was before the latest Name assignment.
        /// </summary>
        private string previousName;

        /// <summary>
        /// Static, so the XmlSerializer for this type is built once and shared by all instances;
        /// Clone uses it for its round trip.
        /// </summary>
        private static XmlSerializer serializer = new XmlSerializer(typeof(AnpDevice));

        private int id;

        private string orderNumber;

        private int deviceId;

        private int vendorId;

        private string vendorName;

        private string softwareVersion;

        private string deviceType;

        private string hardwareVersion;

        private string ipAddress;

        private string macAddress;

        private AnpGraphInfo graphInfo;

        private string subnetMask;

        private string defaultGateway;

        private string serialNumber;

        private bool isExpanded;

        private bool isExpandedLvl1;

        private bool isExpandedLvl2;

        private bool isSelected;

        private object amlObject;

        private bool isAmlObject;
        
        private string uid;

        /// <summary>
        /// Creates the graph info and both collections up front, so Ports, MainInterface, Search,
        /// RemovePort and Clear can enumerate them without null checks. The string fields start
        /// empty rather than null; no Device is attached yet, so these setters only store locally.
        /// </summary>
        public AnpDevice()
        {
            this.GraphInfo = new AnpGraphInfo();
            this.Interfaces = new SerializableCollection<IAnpInterface>();
            this.CustomAttributes = new SerializableCollection<AnpAttribute> {};

            this.Name = string.Empty;
            this.OrderNumber = string.Empty;
            this.SerialNumber = string.Empty;
            this.SoftwareVersion = string.Empty;
            this.HardwareVersion = string.Empty;
            this.IsHsync = false;
        }

        [XmlAttribute("Uid")]
        public string Uid
        {
            get
            {
                // Creates a GUID on the first read and keeps it. A device whose Uid was never
                // assigned, for example one loaded from XML without the attribute, still gets a
                // stable value after that first access.
                return this.uid ?? (this.uid = Guid.NewGuid().ToString());
            }

            set
            {
                this.uid = value;
            }
        }

        [XmlAttribute("Id")]
        public int Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
                // The numeric id is written to the attached device as its chassis id string, so Id
                // 7 gives ChassisId "7".
                if (this.Device != null)
                {
                    this.Device.ChassisId = this.id.ToString();
                }

                this.OnPropertyChanged("Id");
            }
        }

        [XmlIgnore]
        public IDevice Device
        {
            get
            {
                return this.device;
            }

            set
            {
                this.device = value;
                // GraphInfo is pointed at the new device only when that device is non-null;
                // assigning null leaves GraphInfo still referring to the previous device.
                if (this.device != null)
                {
                    this.GraphInfo.Device = this.device;
                }

                // The new device's IsGroup reflects whether this wrapper currently belongs to a
                // group.
                if (this.Device != null)
                {
                    this.Device.IsGroup = this.Group != null;
                }

                this.OnPropertyChanged("Device");
            }
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get
            {
                // While a device is attached, its name wins and overwrites the cached field on
                // every read. The field therefore holds the last name seen, and that is what
                // serializes when no device is attached.
                if (this.Device != null)
                {
                    this.name = this.Device.DeviceName;
                }

                return this.name;
            }

            set
            {
                this.previousName = this.name;
                // The stored value is whatever AnpDeviceNameConverter.GetOriginalDeviceName
                // returns for the input, not the input as given, and that converted name is what
                // goes to the device and the group.
                this.name = AnpDeviceNameConverter.GetOriginalDeviceName(value);
                if (this.Device != null)
                {
                    this.Device.DeviceName = this.name;
                }

                // Renaming a grouped device renames its group as well. The equality check avoids
                // giving the group a name it already has, which would raise a needless change on
                // it.
                if (this.IsGrouped && this.Group != null)
                {
                    if (!this.Group.Name.Equals(this.name))
                    {
                        this.Group.Name = this.name;
                    }
                }

                this.OnPropertyChanged("Name");
            }
        }

        [XmlAttribute("Image")]
        public string Image
        {
            get
            {
                return this.image;
            }

            set
            {
                this.image = value;
                if (this.Device != null)
                {
                    this.Device.DeviceImage = this.image;
                }

                this.OnPropertyChanged("Image");
            }
        }

        [XmlAttribute("IsHsync")]
        public bool IsHsync
        {
            get
            {
                return this.isHsync;
            }

            set
            {
                this.isHsync = value;
                this.OnPropertyChanged("IsHsync");
            }
        }

        [XmlAttribute("Type")]
        public string Type
        {
            get
            {
                return this.type;
            }

            set
            {
                this.type = value;
                // The type string is written to both type fields of the attached device.
                if (this.Device != null)
                {
                    this.Device.Type = this.type;
                    this.Device.DeviceType = this.type;
                }

                this.OnPropertyChanged("Type");
            }
        }

        [XmlAttribute("Vendor")]
        public string Vendor
        {
            get
            {
                return this.vendor;
            }

            set
            {
                this.vendor = value;
                if (this.Device != null)
                {
                    // Vendor and VendorName both write ManufacturerName, so whichever of the two
                    // is assigned last decides the device's manufacturer name.
                    this.Device.ManufacturerName = this.vendor;
                }

                this.OnPropertyChanged("Vendor");
            }
        }

        [XmlAttribute("ConformanceClass")]
        public string ConformanceClass
        {
            get
            {
                return this.conformanceClass;
            }

            set
            {
                this.conformanceClass = value;
                this.OnPropertyChanged("ConformanceClass");
            }
        }

        [XmlElement(ElementName = "InterfaceList")]
        public SerializableCollection<IAnpInterface> Interfaces
        {
            get
            {
                return this.interfaces;
            }

            set
            {
                this.interfaces = value;
                this.OnPropertyChanged("Interfaces");
            }
        }

        [XmlIgnore]
        public ForwardingMode ForwardingMode
        {
            get
            {
                return this.forwardingMode;
            }

            set
            {
                this.forwardingMode = value;
                this.OnPropertyChanged("ForwardingMode");
            }
        }

        [XmlIgnore]
        public SupportedRtClasses SupportedRtClasses
        {
            get
            {
                return this.supportedRtClasses;
            }

            set
            {
                this.supportedRtClasses = value;
                this.OnPropertyChanged("SupportedRtClasses");
            }
        }

        [XmlIgnore]
        public SerializableCollection<AnpAttribute> CustomAttributes
        {
            get
            {
                return this.customAttributes;
            }

            set
            {
                this.customAttributes = value;
                this.OnPropertyChanged("CustomAttributes");
            }
        }
        
        [XmlIgnore]
        public IAnpSwitchDescription SwitchDescription
        {
            get
            {
                return this.switchDescription;
            }

            set
            {
                // A non-null description is applied immediately through UpdateSwitchDescription.
                // Clearing it blanks the stored name and version but leaves the hash, the copied
                // identity fields and the interface data as they were.
                this.switchDescription = value;
                if (this.switchDescription != null)
                {
                    this.UpdateSwitchDescription();
                }
                else
                {
                    this.SwitchDescriptionName = string.Empty;
                    this.SwitchDescriptionVersion = string.Empty;
                }

                this.OnPropertyChanged("SwitchDescription");
            }
        }

        [XmlAttribute("SwitchDescriptionName")]
        public string SwitchDescriptionName
        {
            get
            {
                // While a description is attached, the getter refreshes the field from it, so the
                // serialized name follows the live description. The stored value matters only when
                // no description is attached, for example after loading from XML.
                if (this.SwitchDescription != null)
                {
                    this.switchDescriptionName = this.switchDescription.Name;
                }

                return this.switchDescriptionName;
            }

            set
            {
                this.switchDescriptionName = value;
                this.OnPropertyChanged("SwitchDescriptionName");
            }
        }

        [XmlAttribute("SwitchDescriptionVersion")]
        public string SwitchDescriptionVersion
        {
            get
            {
                // Same refresh-on-read rule as SwitchDescriptionName, taking the description's
                // software version.
                if (this.SwitchDescription != null)
                {
                    this.switchDescriptionVersion = this.switchDescription.SoftwareVersion;
                }

                return this.switchDescriptionVersion;
            }

            set
            {
                this.switchDescriptionVersion = value;
                this.OnPropertyChanged("SwitchDescriptionVersion");
            }
        }

        [XmlAttribute("SwitchDescriptionHash")]
        public string SwitchDescriptionHash
        {
            get
            {
                return this.switchDescriptionHash;
            }

            set
            {
                this.switchDescriptionHash = value;
                this.OnPropertyChanged("SwitchDescriptionHash");
            }
        }
        
        [XmlIgnore]
        public IAnpProject Group
        {
            get
            {
                return this.group;
            }

            set
            {
                // Removing the group blanks GroupName, which also makes IsGrouped false. Joining a
                // group copies the group's AML flag and AML object onto this device.
                this.group = value;
                if (this.group == null)
                {
                    this.GroupName = string.Empty;
                }
                else
                {
                    this.IsAmlObject = this.group.IsAmlObject;
                    this.AmlObject = this.group.AmlObject;
                }

                if (this.Device != null)
                {
                    // IsGroup follows whether a group is set, as in the Device setter.
                    this.Device.IsGroup = this.group != null;
                }

                this.OnPropertyChanged("Group");
            }
        }
        
        [XmlIgnore]
        public bool IsGrouped
        {
            get
            {
                // True when a group object is attached, and also when only a group name is known,
                // for example a GroupName read from XML while no Group object is set.
                return !string.IsNullOrEmpty(this.GroupName) || this.Group != null;
            }
        }

        [XmlAttribute("GroupName")]
        public string GroupName
        {
            get
            {
                if (this.Group != null)
                {
                    this.groupName = this.Group.Name;
                }

                return this.groupName;
            }

            set
            {
                this.groupName = value;
                this.OnPropertyChanged("GroupName");
            }
        }

        /// <summary>
        /// XmlSerializer honours this ShouldSerialize method, so the GroupName attribute is left
        /// out of the XML when the name is null or empty.
        /// </summary>
        public bool ShouldSerializeGroupName()
        {
            return !string.IsNullOrEmpty(this.GroupName);
        }

        [XmlIgnore]
        public IAnpInterface MainInterface
        {
            get
            {
                // Prefers the first interface that has at least one port with a neighbor, then
                // falls back to the first interface. With no interfaces it returns a new,
                // unattached AnpInterface on every call instead of null.
                IAnpInterface mainInterface = this.Interfaces.FirstOrDefault(p => p.Ports.Any(s => s.HasNeighbor))
                                              ?? this.Interfaces.FirstOrDefault();
                return mainInterface ?? new AnpInterface();
            }
        }

        [XmlAttribute("OrderNumber")]
        public string OrderNumber
        {
            get
            {
                return this.orderNumber;
            }

            set
            {
                this.orderNumber = value;
                if (this.Device != null)
                {
                    // The order number, and the versions and serial number below, go into the
                    // attached device's IMRecord rather than onto the device itself.
                    this.Device.IMRecord.OrderID = this.orderNumber;
                }

                this.OnPropertyChanged("OrderNumber");
            }
        }

        [XmlAttribute("VendorId")]
        public int VendorId
        {
            get
            {
                return this.vendorId;
            }

            set
            {
                this.vendorId = value;
                if (this.Device != null)
                {
                    this.Device.ManufacturerID = this.vendorId;
                }

                this.OnPropertyChanged("VendorId");
            }
        }

        [XmlAttribute("DeviceId")]
        public int DeviceId
        {
            get
            {
                return this.deviceId;
            }

            set
            {
                this.deviceId = value;
                if (this.Device != null)
                {
                    this.Device.DeviceID = this.deviceId;
                }

                this.OnPropertyChanged("DeviceId");
            }
        }

        [XmlAttribute("VendorName")]
        public string VendorName
        {
            get
            {
                return this.vendorName;
            }

            set
            {
                this.vendorName = value;
                if (this.Device != null)
                {
                    this.Device.ManufacturerName = this.vendorName;
                }

                this.OnPropertyChanged("VendorName");
            }
        }

        [XmlAttribute("SoftwareVersion")]
        public string SoftwareVersion
        {
            get
            {
                return this.softwareVersion;
            }

            set
            {
                this.softwareVersion = value;
                if (this.Device != null)
                {
                    this.Device.IMRecord.SoftwareRevision = this.softwareVersion;
                }

                this.OnPropertyChanged("SoftwareVersion");
            }
        }

        [XmlAttribute("HardwareVersion")]
        public string HardwareVersion
        {
            get
            {
                return this.hardwareVersion;
            }

            set
            {
                this.hardwareVersion = value;
                if (this.Device != null)
                {
                    this.Device.IMRecord.HardwareRevision = this.hardwareVersion;
                }

                this.OnPropertyChanged("HardwareVersion");
            }
        }

        [XmlAttribute("SerialNumber")]
        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }

            set
            {
                this.serialNumber = value;
                if (this.Device != null)
                {
                    this.Device.IMRecord.SerialNumber = this.serialNumber;
                }

                this.OnPropertyChanged("SerialNumber");
            }
        }
        
        [XmlElement(ElementName = "GraphInfo")]
        public AnpGraphInfo GraphInfo
        {
            get
            {
                return this.graphInfo;
            }

            set
            {
                this.graphInfo = value;
                // Precondition: while a device is attached, the assigned value must be non-null,
                // because the device is handed to it at once.
                if (this.Device != null)
                {
                    this.graphInfo.Device = this.Device;
                }

                this.OnPropertyChanged("GraphInfo");
            }
        }

        [XmlIgnore]
        public IEnumerable<IAnpPort> Ports
        {
            get
            {
                // Flattens the ports of all interfaces in interface order. Evaluation is deferred,
                // so the result reflects the collections at the moment it is enumerated.
                return this.Interfaces.SelectMany(p => p.Ports);
            }
        }
        
        /// <summary>
        /// Copies everything derivable from SwitchDescription onto this device and its interfaces;
        /// with no description it only raises the three change notifications. Interface and port
        /// data, including supported and user-specified rates, must be applied before
        /// ResolvePortRates runs, and the device role is updated last.
        /// </summary>
        public void UpdateSwitchDescription()
        {
            if (this.SwitchDescription != null)
            {
                this.SwitchDescriptionName = this.SwitchDescription.Name;
                this.SwitchDescriptionVersion = this.SwitchDescription.SoftwareVersion;
                this.SwitchDescriptionHash = this.SwitchDescription.Hash;

                this.ForwardingMode = this.SwitchDescription.ForwardingMode;
                this.Type = this.SwitchDescription.Type;

                this.OrderNumber = this.SwitchDescription.OrderNumber;

                // Accepts only a lowercase "0x" followed by exactly four hex digits; anything
                // else, including null, yields 0. For example, "0x002A" parses to 42, while
                // "002A", "0X002A" or "0x2A" all give 0.
                Regex isHexRegex = new Regex(@"^([0][x]([0-9a-fA-F]){4})$");
                this.VendorId = this.SwitchDescription.VendorId != null && isHexRegex.IsMatch(this.SwitchDescription.VendorId) ? Convert.ToInt32(this.SwitchDescription.VendorId.Replace("0x", string.Empty), 16) : 0;
                this.DeviceId = this.SwitchDescription.DeviceId != null && isHexRegex.IsMatch(this.SwitchDescription.DeviceId) ? Convert.ToInt32(this.SwitchDescription.DeviceId.Replace("0x", string.Empty), 16) : 0;

                this.VendorName = this.SwitchDescription.Vendor;
                this.Vendor = this.SwitchDescription.Vendor;
                this.SoftwareVersion = this.SwitchDescription.SoftwareVersion;
                this.HardwareVersion = this.SwitchDescription.HardwareVersion;
                this.IsHsync = this.SwitchDescription.IsHsync;

                // Queue priorities 8, 9 and 10 on any port of any interface mark RT classes 1, 2
                // and 3. These three flags are cleared first, so classes set by an earlier
                // switch description do not remain after it is replaced.
                bool supportsClass1 = false, supportsClass2 = false, supportsClass3 = false;
                // Visits every queue of every port of every description interface. The anonymous
                // pair keeps the interface next to its port, but only the port's QueueList is
                // read.
                foreach (var queue in this.SwitchDescription.InterfaceList.SelectMany(interf => interf.PortList, (interf, port) => new { interf, port }).SelectMany(e => e.port.QueueList, (e, qu) => qu))
                {
                    if (queue.Priorities.Contains("8"))
                    {
                        supportsClass1 = true;
                    }

                    if (queue.Priorities.Contains("9"))
                    {
                        supportsClass2 = true;
                    }

                    if (queue.Priorities.Contains("10"))
                    {
                        supportsClass3 = true;
                    }
                }

                // Example: a value holding RT_CLASS_1 and RT_CLASS_3, applied with a description
                // whose queues carry only priority 9, ends with just RT_CLASS_2 among the three.
                // Flags outside these three are left untouched.
                this.SupportedRtClasses &= ~(SupportedRtClasses.RT_CLASS_1 | SupportedRtClasses.RT_CLASS_2 | SupportedRtClasses.RT_CLASS_3);
                if (supportsClass1)
                {
                    this.SupportedRtClasses |= SupportedRtClasses.RT_CLASS_1;
                }

                if (supportsClass2)
                {
                    this.SupportedRtClasses |= SupportedRtClasses.RT_CLASS_2;
                }

                if (supportsClass3)
                {
                    this.SupportedRtClasses |= SupportedRtClasses.RT_CLASS_3;
                }

                this.Type = this.SwitchDescription.Type;

                // When every interface on both sides has an XId and no device interface is missing
                // from the description, interfaces are matched by XId; otherwise they are matched
                // by index.
                if (this.CanUseXid())
                {
                    foreach (var devInterface in this.Interfaces)
                    {
                        // The match ignores case, in line with the lowercasing in CanUseXid. If
                        // several description interfaces share the XId, the first one is used.
                        var sdInterface = this.SwitchDescription.InterfaceList.FirstOrDefault(i => string.Equals(i.XId, devInterface.XId, StringComparison.InvariantCultureIgnoreCase));

                        if (sdInterface != null)
                        {
                            this.ApplyTheInterfaceData(devInterface, sdInterface);


                            // ASIC groups are linked through the description interface's Id. A
                            // device interface without a linked group gets an empty AnpAsicGroup,
                            // so data from an earlier description does not linger.
                            var interfaceAsic = this.SwitchDescription.AsicGroupList.FirstOrDefault(p => p.InterfaceId == sdInterface.Id);
                            if (interfaceAsic != null)
                            {
                                this.ApplyAsicGroupData(devInterface, interfaceAsic);
                            }
                            else
                            {
                                devInterface.AsicGroup = new AnpAsicGroup();
                            }
                        }
                    }
                }
                else
                {
                    // Positional pairing: device interface i takes description interface i. Extra
                    // device interfaces keep their data and extra description interfaces are
                    // ignored, so 3 device interfaces and 2 description interfaces update only the
                    // first two.
                    for (int i = 0; i < this.Interfaces.Count; i++)
                    {
                        if (this.SwitchDescription.InterfaceList.Count > i)
                        {
                            var devInterface = this.Interfaces[i];
                            var switchInterface = this.SwitchDescription.InterfaceList[i];

                            this.ApplyTheInterfaceData(devInterface, switchInterface);

                            var interfaceAsic = this.SwitchDescription.AsicGroupList.FirstOrDefault(p => p.InterfaceId == switchInterface.Id);
                            if (interfaceAsic != null)
                            {
                                this.ApplyAsicGroupData(devInterface, interfaceAsic);
                            }
                            else
                            {
                                devInterface.AsicGroup = new AnpAsicGroup();
                            }
                        }
                    }
                }

                // Rates are resolved only after all supported and user-specified rates have been
                // copied, because the negotiation reads them on both ends of each link.
                this.ResolvePortRates();

                if (this.Device != null)
                {
                    // A Generic library description forces the role Other. Otherwise a device
                    // whose role is Other is promoted to Switch, and any other existing role is
                    // kept.
                    var tRole = this.Device.Role;
                    this.Device.Role = this.SwitchDescription.LibraryType == LibraryType.Generic
                                             ? DeviceRole.Other
                                             : (tRole == DeviceRole.Other
                                                    ? DeviceRole.Switch
                                                    : tRole);
                }
            }

            this.OnPropertyChanged("SwitchDescription");
            this.OnPropertyChanged("SwitchDescriptionName");
            this.OnPropertyChanged("SwitchDescriptionVersion");
        }

        /// <summary>
        /// Проверяет возможно ли применить данные о интерфейсах по XId
        /// </summary>
        /// <returns>True - можно, False - нельзя</returns>
        /// <remarks>Если у хотябы одного интерфейса или у SD нету XId, то мы не можем использовать XId</remarks>
        private bool CanUseXid()
        {
            // An empty list passes an All check. So, when the description's XIds are all present
            // and the device has no interfaces, the method returns true and the XId branch simply
            // does nothing.
            if (this.SwitchDescription.InterfaceList.All(i => !string.IsNullOrEmpty(i.XId)))
            {
                if (this.Interfaces.All(i => !string.IsNullOrEmpty(i.XId)))
                {
                    // Если все хорошо, то возвращаем список XId из интерфейсов SD
                    var sdXidList = this.SwitchDescription.InterfaceList.Select(i => i.XId.ToLowerInvariant()).ToList();

                    // Проверяем, содержит ли данное устройство интерфейсы, которые нет в Switch Description
                    return !this.Interfaces.Select(i => i.XId.ToLowerInvariant()).ToList().Except(sdXidList).Any();
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh AnpAsicGroup from the description group and replaces the interface's
        /// group as a whole, so nothing from a previous group survives. Port id lists and queues
        /// are copied into new lists and queue objects, while rates and scheduler values are
        /// assigned as the description returns them.
        /// </summary>
        private void ApplyAsicGroupData(IAnpInterface anpInterface, AnpSwitchAsicGroup asicGroup)
        {
            AnpAsicGroup interfaceAsicGroup = new AnpAsicGroup
                                                  {
                                                      InterfaceId = asicGroup.InterfaceId
                                                  };

            foreach (var asic in asicGroup.AsicList)
            {
                AnpAsic intAsic = new AnpAsic
                                      {
                                          AsicId = asic.Id,
                                          QueueMemory = asic.QueueMemory,
                                          QueueMemoryStrategy = asic.QueueMemoryStrategy,
                                          PortIdsInAsicList = asic.PortIdsInAsicList.ToList(),
                                          ForwardingMode = asic.ForwardingMode
                                      };

                foreach (var intPort in asic.InternalPortList)
                {
                    // Latency is divided by 1e6 here, as in ApplyTheInterfaceData, so a value of
                    // 2500000 becomes 2.5.
                    var internalPort = new AnpInternalPort
                                           {
                                               PortId = intPort.Id,
                                               InternalPartnerPortId = intPort.InternalPartnerPortId,
                                               Latency = intPort.Latency / 1e+006,
                                               PartnerAsicId = intPort.PartnerAsicId,
                                               Scheduler = intPort.Scheduler,
                                               SupportedRates = intPort.SupportedRatesParsed,
                                               SchedulerConfiguration = intPort.SchedulerConfiguration,
                                               UserSpecifiedRate = intPort.UserSpecifiedRate
                                           };

                    // The internal port rate is the highest supported byte rate, or 0 when there
                    // are none. A user-specified rate can only raise it: with supported rates of
                    // 100 and 1000 Mbit and a user rate of 100 Mbit, the 1000 Mbit byte rate is
                    // kept.
                    var maxRateInPortList = internalPort.SupportedRates.Any() ? internalPort.SupportedRates.Max(p => p.RateInBytes) : 0d;
                    internalPort.Rate = (internalPort.HasUserSpecifiedRate) ? Math.Max(maxRateInPortList, internalPort.UserSpecifiedRateParsed.RateInBytes) : maxRateInPortList;
                    foreach (var queue in intPort.QueueList)
                    {
                        var internalQueue = new AnpQueue()
                                                {
                                                    QueueId = queue.QueueId,
                                                    Priorities = queue.Priorities
                                                };

                        internalPort.QueueList.Add(internalQueue);
                    }

                    intAsic.InternalPortList.Add(internalPort);
                }

                interfaceAsicGroup.AsicList.Add(intAsic);
            }

            anpInterface.AsicGroup = interfaceAsicGroup;
        }
        
        /// <summary>
        /// Copies the queue memory settings, then pairs ports by index; device ports beyond the
        /// description's port count keep their old data. Each matched port's queue list is cleared
        /// and rebuilt from new AnpQueue objects, and the description port itself is kept on
        /// SwitchPort.
        /// </summary>
        private void ApplyTheInterfaceData(IAnpInterface anpInterface, AnpSwitchInterface switchInterface)
        {
            anpInterface.QueueMemory = switchInterface.QueueMemory;
            anpInterface.QueueMemoryStrategy = switchInterface.QueueMemoryStrategy;
            for (int j = 0; j < anpInterface.Ports.Count; j++)
            {
                if (switchInterface.PortList.Count > j)
                {
                    var devPort = anpInterface.Ports[j];
                    var switchPort = switchInterface.PortList[j];

                    devPort.SupportedRates = switchPort.SupportedRatesParsed;
                    devPort.UserSpecifiedRate = switchPort.UserSpecifiedRateParsed;
                    devPort.SchedulerConfiguration = switchPort.SchedulerConfiguration;
                    devPort.Scheduler = switchPort.Scheduler;
                    // Latency is scaled down by 1e6, so a value of 500000 becomes 0.5.
                    devPort.Latency = switchPort.Latency / 1e+006;
                    devPort.IsBusAdapter = switchPort.IsBusAdapter;
                    devPort.SwitchPort = switchPort;
                    devPort.QueueList.Clear();
                    foreach (var queue in switchPort.QueueList)
                    {
                        var anpQueue = new AnpQueue();
                        anpQueue.QueueId = queue.QueueId;
                        anpQueue.Priorities = queue.Priorities;
                        devPort.QueueList.Add(anpQueue);
                    }
                }
            }
        }

        /// <summary>
        /// Only raises the change notification. MainInterface is computed on every read, so
        /// listeners that re-read it see the new choice after ports gain or lose neighbors.
        /// </summary>
        public void UpdateMainInterface()
        {
            this.OnPropertyChanged("MainInterface");
        }

        /// <summary>
        /// Sets each port's rate to the highest of its supported rates that the linked remote port
        /// also supports, with Mbit values compared within 1e-6. An unlinked port takes its highest
        /// supported rate, and a port with no common or supported rate stays at 0. A match also
        /// writes the remote port's rate, so the remote port may be set again when its own turn
        /// comes.
        /// </summary>
        public void ResolvePortRates()
        {
            foreach (IAnpInterface anpInterface in this.Interfaces)
            {
                foreach (var port in anpInterface.Ports)
                {
                    // Reset first, so a rate left from an earlier run cannot survive when nothing
                    // matches now.
                    port.Rate = 0;
                    foreach (IAnpSupportedRate supportedRate in port.SupportedRates)
                    {
                        // Only rates above the best found so far are tried, so the order of
                        // SupportedRates does not matter. For example, supported rates of 10, 100
                        // and 1000 Mbit against a remote port with 100 and 1000 end at the 1000
                        // Mbit byte rate.
                        if (supportedRate.RateInBytes > port.Rate)
                        {
                            if (port.RemotePort != null)
                            {
                                if (port.RemotePort.SupportedRates.Any(p => Math.Abs(p.RateInMbits - supportedRate.RateInMbits) < 1.0E-6))
                                {
                                    port.Rate = supportedRate.RateInBytes;
                                    port.RemotePort.Rate = port.Rate;
                                }
                            }
                            else
                            {
                                port.Rate = supportedRate.RateInBytes;
                            }
                        }
                    }

                    // A nonzero user-specified rate can raise the rate but never lower it. On a
                    // linked port it counts only when the remote port specifies the same nonzero
                    // rate.
                    if (Math.Abs(port.UserSpecifiedRate.RateInMbits) > 0)
                    {
                        var rateInPortUsr = port.UserSpecifiedRate.RateInBytes;
                        if (port.RemotePort != null)
                        {
                            if (Math.Abs(port.RemotePort.UserSpecifiedRate.RateInMbits) > 0 && Math.Abs(port.UserSpecifiedRate.RateInMbits - port.RemotePort.UserSpecifiedRate.RateInMbits) < 1.0E-6)
                            {
                                port.Rate = Math.Max(rateInPortUsr, port.Rate);
                                port.RemotePort.Rate = port.Rate;
                            }
                        }
                        else
                        {
                            port.Rate = Math.Max(rateInPortUsr, port.Rate);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Deep-copies through XML, so only serialized members carry over. Group, CustomAttributes
        /// and the AML and expansion flags start at their constructor defaults. ForwardingMode and
        /// SupportedRtClasses are restored only when the reattached description is non-null.
        /// </summary>
        public IAnpDevice Clone()
        {
            IAnpDevice result;
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, this);
                stream.Position = 0;

                stream.Seek(0, SeekOrigin.Begin);
                result = (IAnpDevice)serializer.Deserialize(stream);
            }

            // The device Uid is an XML attribute and arrives copied, so it is replaced here
            // together with the interface and port Uids, which keeps the clone distinct from the
            // original.
            result.Uid = Guid.NewGuid().ToString();
            foreach (IAnpInterface anpInterface in result.Interfaces)
            {
                anpInterface.Uid = Guid.NewGuid().ToString();
                foreach(IAnpPort port in anpInterface.Ports)
                {
                    port.Uid = Guid.NewGuid().ToString();
                }
            }

            // A new topology device is built for the copy before the description is reattached.
            // That order makes the writes done by UpdateSwitchDescription, including the role
            // update, land on the new device rather than on the original's.
            result.Device = AnpToDorroroTopologyConverter.CreateDevice(result);
            result.SwitchDescription = this.SwitchDescription;
            return result;
        }

        public void UpdatePorts()
        {
            base.OnPropertyChanged("Ports");
        }

        /// <summary>
        /// Removes the port from the attached device and from the interface that holds it. An
        /// interface left with no ports is detached from its grouped interface and dropped; a port
        /// found in no interface is removed only from the device.
        /// </summary>
        public void RemovePort(IAnpPort port)
        {
            if (this.Device != null)
            {
                this.Device.RemovePort(port.Port);
            }

            var anpInterface = this.Interfaces.FirstOrDefault(p => p.Ports.Contains(port));
            if (anpInterface != null)
            {
                anpInterface.Ports.Remove(port);
                if (anpInterface.Ports.Count == 0)
                {
                    anpInterface.GroupedInterface = null;
                    this.Interfaces.Remove(anpInterface);
                }
            }
        }

        #region AML

        [XmlIgnore]
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                this.isExpanded = value;
                this.OnPropertyChanged("IsExpanded");
            }
        }

        [XmlIgnore]
        public bool IsExpandedLvl1
        {
            get
            {
                return this.isExpandedLvl1;
            }

            set
            {
                this.isExpandedLvl1 = value;
                this.OnPropertyChanged("IsExpandedLvl1");
            }
        }

        [XmlIgnore]
        public bool IsExpandedLvl2
        {
            get
            {
                return this.isExpandedLvl2;
            }

            set
            {
                this.isExpandedLvl2 = value;
                this.OnPropertyChanged("IsExpandedLvl2");
            }
        }

        [XmlIgnore]
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        [XmlIgnore]
        public object AmlObject
        {
            get
            {
                return this.amlObject;
            }

            set
            {
                this.amlObject = value;
                this.OnPropertyChanged("AmlObject");
            }
        }

        [XmlIgnore]
        public bool IsAmlObject
        {
            get
            {
                return this.isAmlObject;
            }

            set
            {
                this.isAmlObject = value;
                this.OnPropertyChanged("IsAmlObject");
            }
        }

        [XmlIgnore]
        public bool IsInAmlObjectGroup
        {
            get
            {
                // True when the AML flag is set but there is no AML object of its own. The Group
                // setter copies both values from the group, so this reflects the group's state at
                // the time it was assigned.
                return this.IsAmlObject && this.AmlObject == null;
            }
        }
        #endregion

        /// <summary>
        /// Matches when any permitted scalar property of the device, or any of its interfaces,
        /// contains the expression. An empty allowed list permits every public property; otherwise
        /// a property counts when some allowed entry contains its name as a substring. Values are
        /// lowercased but the expression is not, so the match ignores case only when the expression
        /// is already lowercase.
        /// </summary>
        public bool Search(string expression, IList<string> allowedProperties)
        {
            bool deviceResult = false, interfaceResult = false;
            PropertyInfo[] props = this.GetType().GetProperties();
            foreach (var prop in props)
            {
                if (!allowedProperties.Any() || allowedProperties.Any(p => p.Contains(prop.Name)))
                {
                    // Reading a property runs its getter, so a search can create a missing Uid and
                    // refresh Name, GroupName and the switch description fields from their linked
                    // objects.
                    var propValue = prop.GetValue(this, null);
                    if (propValue != null)
                    {
                        // Only string, int, double and enum values are compared; collections and
                        // other objects are skipped. Ints are also compared in the form returned
                        // by ConvertToHex4.
                        if (propValue is string || propValue is int || propValue is double || propValue is Enum)
                        {
                            if (propValue.ToString().ToLowerInvariant().Contains(expression))
                            {
                                deviceResult = true;
                            }

                            if (propValue is int)
                            {
                                if (((int)propValue).ConvertToHex4(true).Contains(expression))
                                {
                                    deviceResult = true;
                                }
                            }
                        }
                    }
                }
            }

            foreach (IAnpInterface anpInterface in this.Interfaces)
            {
                // Short-circuits: once one interface matches, the remaining interfaces are not
                // searched.
                interfaceResult = interfaceResult || anpInterface.Search(expression, allowedProperties);
            }

            return deviceResult || interfaceResult;
        }

        /// <summary>
        /// Detaches the group first, clearing its back-reference and its contents, and only then
        /// drops the description and the device. The group must go before the device, because the
        /// Group setter still writes IsGroup on the attached Device. Clearing the description
        /// blanks its name and version but keeps the copied fields, and both collections are
        /// emptied in place rather than replaced.
        /// </summary>
        public void Clear()
        {
            if (this.Group != null)
            {
                this.Group.GroupedDevice = null;
                this.Group.Clear();

                this.Group = null;
            }

            this.SwitchDescription = null;
            this.Device = null;

            this.Interfaces.Clear();
            this.CustomAttributes.Clear();
        }
    }
}
