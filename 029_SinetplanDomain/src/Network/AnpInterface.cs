/*
 * Models a network interface of a device, with its ports, addressing data and DNS name, and can be
 * serialized to XML. When a PnInterface is attached, its station name overrides Name, and changes
 * to the id, name, IP address, mask, gateway and XId are written through to it. Renaming also
 * pushes the MAC and station name down to the ports. Through GroupedInterface, an interface can
 * mirror another one: a weak event subscription copies name and addressing changes across. Search
 * matches text against selected property values found by reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.Domain.Utils;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Common;
using Sinetplan.Domain.Converters;
using Sinetplan.Domain.Interfaces;

namespace Sinetplan.Domain.Network
{
   [Serializable]
   [XmlRoot(ElementName = "Interface", DataType = "AnpInterface")]
   public class AnpInterface : AnpBase, IAnpInterface
   {
      private IPnInterface pnInterface;
      private string name;
      private SerializableCollection<IAnpPort> ports;
      private QueueMemoryStrategy queueMemoryStrategy;
      private long queueMemory;
      private int id;
      private string ipAddress;
      private string macAddress;
      private string defaultGateway;
      private string subnetMask;
      private bool isGroupInterface;
      private string dnsCalculatedName;
      private string dnsName;
      private IAnpInterface groupedInterface;
      private string xId;
      private IAnpAsicGroup asicGroup;
      private string uid;
      private IAnpAssignedControllers assignedControllers;

      /// <summary>
      /// Sets the defaults: a dynamic queue memory strategy with QueueMemory 6000, empty strings so
      /// the address properties start non-null, and new ASIC group and controller objects. Name
      /// goes through its converting setter.
      /// </summary>
      public AnpInterface()
      {
         Ports = new SerializableCollection<IAnpPort>();
         QueueMemoryStrategy = QueueMemoryStrategy.Dynamic;
         QueueMemory = 6000;
         Name = string.Empty;
         IpAddress = string.Empty;
         MacAddress = string.Empty;
         DefaultGateway = string.Empty;
         SubnetMask = string.Empty;
         dnsCalculatedName = string.Empty;
         dnsName = string.Empty;
         AsicGroup = new AnpAsicGroup();
         AssignedControllers = new AnpAssignedControllers();
      }

      [XmlAttribute(AttributeName = "Uid")]
      public string Uid { get => uid ?? (uid = Guid.NewGuid().ToString()); set => uid = value; }

      [XmlAttribute(AttributeName = "Id")]
      public int Id
      {
         get => id;
         // When a PnInterface is attached, the id is also written as decimal text into its MAC and
         // Identifier; for example, id 12 becomes "12".
         set
         {
            id = value;
            if (PnInterface != null)
            {
               PnInterface.MAC = id.ToString();
               PnInterface.Identifier = id.ToString();
            }

            OnPropertyChanged(nameof(Id));
         }
      }

      [XmlIgnore]
      public IPnInterface PnInterface
      {
         get => pnInterface;
         // Attaching a PnInterface pulls its station name in through the Name setter. That setter
         // converts the name, writes it back and updates the ports. Setting null leaves the
         // current name unchanged.
         set
         {
            pnInterface = value;
            if (pnInterface != null)
            {
               Name = pnInterface.NameOfStation;
            }

            OnPropertyChanged(nameof(PnInterface));
         }
      }

      [XmlAttribute(AttributeName = "Name")]
      public string Name
      {
         get
         {
            // While a PnInterface is attached, its station name overrides the stored field on
            // every read.
            if (PnInterface != null)
            {
               name = PnInterface.NameOfStation;
            }

            return name;
         }
         set
         {
            // The stored name is the result of GetOriginalDeviceName, not the raw input. DnsName
            // is notified as well because it is derived from Name.
            name = AnpDeviceNameConverter.GetOriginalDeviceName(value);
            if (PnInterface != null)
            {
               PnInterface.NameOfStation = name;
               UpdatePorts(PnInterface);
            }

            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(DnsName));
         }
      }

      [XmlIgnore]
      public string DnsName
      {
         get
         {
            // Recomputes the network name from Name whenever Name differs from dnsCalculatedName,
            // and keeps the result in dnsName for the cases where they are equal.
            if (Name != dnsCalculatedName)
            {
               dnsName = AnpDeviceNameConverter.GetNetworkDeviceName(Name);
            }

            return dnsName;
         }
      }

      [XmlIgnore]
      public QueueMemoryStrategy QueueMemoryStrategy
      {
         get => queueMemoryStrategy;
         set
         {
            queueMemoryStrategy = value;
            OnPropertyChanged(nameof(QueueMemoryStrategy));
         }
      }

      [XmlIgnore]
      public long QueueMemory
      {
         get => queueMemory;
         set
         {
            queueMemory = value;
            OnPropertyChanged(nameof(QueueMemory));
         }
      }

      [XmlElement(ElementName = "Ports")]
      public SerializableCollection<IAnpPort> Ports
      {
         get => ports;
         set
         {
            ports = value;
            OnPropertyChanged(nameof(Ports));
         }
      }

      [XmlAttribute(AttributeName = "IpAddress")]
      public string IpAddress
      {
         get => ipAddress;
         set
         {
            ipAddress = value;
            if (PnInterface != null)
            {
               PnInterface.IPAddress = ipAddress;
            }

            OnPropertyChanged(nameof(IpAddress));
         }
      }

      [XmlAttribute(AttributeName = "SubnetMask")]
      public string SubnetMask
      {
         get => subnetMask;
         set
         {
            subnetMask = value;
            if (PnInterface != null)
            {
               PnInterface.NetworkMask = subnetMask;
            }

            OnPropertyChanged(nameof(SubnetMask));
         }
      }

      [XmlAttribute(AttributeName = "DefaultGateway")]
      public string DefaultGateway
      {
         get => defaultGateway;
         set
         {
            defaultGateway = value;
            if (PnInterface != null)
            {
               PnInterface.GatewayIP = defaultGateway;
            }

            OnPropertyChanged(nameof(DefaultGateway));
         }
      }

      [XmlAttribute(AttributeName = "MacAddress")]
      public string MacAddress
      {
         get => macAddress;
         set
         {
            macAddress = value;
            OnPropertyChanged(nameof(MacAddress));
         }
      }

      [XmlAttribute(AttributeName = "XId")]
      public string XId
      {
         get => xId;
         set
         {
            xId = value;
            if (PnInterface != null)
            {
               PnInterface.XId = xId;
            }

            OnPropertyChanged(nameof(XId));
         }
      }

      [XmlIgnore]
      public IAnpAsicGroup AsicGroup
      {
         get => asicGroup;
         set
         {
            asicGroup = value;
            OnPropertyChanged(nameof(AsicGroup));
         }
      }

      [XmlIgnore]
      public IAnpAssignedControllers AssignedControllers
      {
         get => assignedControllers;
         set
         {
            assignedControllers = value;
            OnPropertyChanged(nameof(AssignedControllers));
         }
      }

      [XmlIgnore]
      public bool IsGroupInterface
      {
         get => isGroupInterface;
         set
         {
            isGroupInterface = value;
            OnPropertyChanged(nameof(IsGroupInterface));
         }
      }

      [XmlIgnore]
      public IAnpInterface GroupedInterface
      {
         get => groupedInterface;
         set
         {
            // Keeps the previous value so its handler can be removed after the new one is added.
            var oldValue = groupedInterface;
            groupedInterface = value;
            if (groupedInterface != null)
            {
               // The weak subscription lets the grouped interface raise events without holding
               // this object alive.
               WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(groupedInterface,
                  nameof(INotifyPropertyChanged.PropertyChanged), GroupedInterfacePropertyChanged);
            }

            // Unsubscribes from the previous grouped interface only when it is replaced by a
            // different instance or by null.
            if (oldValue != null && !ReferenceEquals(oldValue, groupedInterface))
            {
               WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(oldValue,
                  nameof(INotifyPropertyChanged.PropertyChanged), GroupedInterfacePropertyChanged);
            }

            OnPropertyChanged(nameof(GroupedInterface));
         }
      }

      /// <summary>
      /// Copies only changes to the name, IP address, mask, gateway and MAC, reading the sender's
      /// current value. Each copy goes through this object's own setter, so it raises notifications
      /// and updates any attached PnInterface.
      /// </summary>
      private void GroupedInterfacePropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (sender is IAnpInterface @interface)
         {
            switch (e.PropertyName)
            {
               case nameof(Name):
                  Name = @interface.Name;
                  return;

               case nameof(IpAddress):
                  IpAddress = @interface.IpAddress;
                  return;

               case nameof(SubnetMask):
                  SubnetMask = @interface.SubnetMask;
                  return;

               case nameof(DefaultGateway):
                  DefaultGateway = @interface.DefaultGateway;
                  return;

               case nameof(MacAddress):
                  MacAddress = @interface.MacAddress;
                  return;
            }
         }
      }

      /// <summary>
      /// Returns true when any searched property holding a string, int, double or enum contains the
      /// expression in its lower-cased text, or, for an int, in its ConvertToHex4(true) text. An
      /// empty allowedProperties list searches every public property. An entry admits each property
      /// whose name it contains, so "DnsName" admits both DnsName and Name. The expression is used
      /// as given, so the lower-cased text can only match a lower-case expression.
      /// </summary>
      public bool Search(string expression, IList<string> allowedProperties)
      {
         bool result = false;
         PropertyInfo[] properties = GetType().GetProperties();
         foreach (var prop in properties)
         {
            if (!allowedProperties.Any() || allowedProperties.Any(p => p.Contains(prop.Name)))
            {
               object value = prop.GetValue(this, null);
               if (value != null)
               {
                  if (value is string || value is int || value is double || value is Enum)
                  {
                     if (value.ToString().ToLowerInvariant().Contains(expression))
                     {
                        result = true;
                     }

                     if (value is int && ((int)value).ConvertToHex4(true).Contains(expression))
                     {
                        result = true;
                     }
                  }
               }
            }
         }

         return result;
      }

      public override string ToString() => $"{Name} ({Id}) IP:{IpAddress}, MAC:{MacAddress}";

      /// <summary>
      /// Called from the Name setter. It copies the PnInterface's MAC and station name onto each
      /// port's underlying Port object and skips ports that have none.
      /// </summary>
      private void UpdatePorts(IPnInterface pnInterface)
      {
         foreach (IAnpPort port in Ports)
         {
            if (port.Port != null)
            {
               port.Port.MAC = pnInterface.MAC;
               port.Port.NameOfStation = pnInterface.NameOfStation;
            }
         }
      }
   }
}
