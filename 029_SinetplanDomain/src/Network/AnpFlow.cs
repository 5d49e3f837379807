/*
 * Models one traffic flow between a source and a destination device and interface, with its
 * priority, transmission type, protocol, packet and rate limits, latency bounds, jitter and route
 * path, and exposes it to data binding through change notifications. Linked devices and interfaces
 * are held as references that are skipped by XML serialization. Only their ids, and the type
 * plate's name and hash, are written, and name getters cache the last linked name so it survives
 * unlinking. Weak handlers on the linked objects turn their Name changes into name notifications
 * on the flow. Clone copies the flow by an XML round trip through a shared serializer.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using System.ComponentModel;
using Dorroro.Domain;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Common;
using Sinetplan.Domain.TypePlates;

namespace Sinetplan.Domain.Network {
	/// <summary>
	/// Serialized with the element name "Flow". After deserialization every object reference is
	/// null, and only the attribute values and the Path elements are restored.
	/// </summary>
	[Serializable]
	[XmlRoot(ElementName = "Flow")]
	public class AnpFlow : AnpBase, IAnpFlow {
		/// <summary>
		/// One serializer is built for the type and reused by every Clone call.
		/// </summary>
		private static XmlSerializer serializer = new XmlSerializer(typeof( AnpFlow ));

		private IAnpInterface sourceInterface;
		private IAnpInterface destinationInterface;

		private string sourceInterfaceName;
		private string destinationInterfaceName;
		private string name;
		private FlowPriority trafficClass;
		private TransmissionType transmissionType;
		private IpProtocol protocol;
		private double updateTimeInMiliseconds;
		private Int64 maxPacketSize;
		private Int64 burst;
		private Int64 sustainableRate;
		private double latencyBound;
		private double minLatency;
		private double jitter;
		private SerializableCollection<AnpPath> path;
		private IAnpTypePlate typePlate;
		private string typePlateName;
		private IAnpDevice sourceDevice;
		private IAnpDevice destinationDevice;
		private bool isAnalysed;

		private string sourceDeviceName;
		private string destinationDeviceName;
		private string hash;

		private int id;
		private bool isExpanded;
		private bool isExpandedLvl1;
		private bool isExpandedLvl2;
		private bool isSelected;

		private int sourceInterfaceId;
		private int destinationInterfaceId;
		private int lineDepth;

		/// <summary>
		/// A new flow starts with an empty path and is marked analysed. The update time of -1 makes
		/// JitterAsPercentage return -1 until a positive update time is set.
		/// </summary>
		public AnpFlow() {
			Path = new SerializableCollection<AnpPath>();
			IsAnalysed = true;
			UpdateTimeInMiliseconds = -1;
		}

		[XmlAttribute(AttributeName = "Id")]
		public int Id {
			get {
				return id;
			}
			set {
				id = value;
				OnPropertyChanged("Id");
			}
		}

		[XmlAttribute(AttributeName = "Name")]
		public String Name {
			get {
				return name;
			}
			set {
				name = value;
				OnPropertyChanged("Name");
			}
		}

		[XmlIgnore]
		public IAnpDevice SourceDevice {
			get {
				return sourceDevice;
			}
			set {
				// The handler is removed from the old device before the field is replaced, so an
				// old device no longer raises name notifications on this flow. The weak manager
				// also keeps the device from holding this flow alive.
				if( sourceDevice != null ) WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler( sourceDevice, "PropertyChanged", Device_PropertyChanged );

				sourceDevice = value;

				// Assigning null only unlinks the device, so the previously cached name stays in
				// SourceDeviceName.
				if( sourceDevice != null ) {
					SourceDeviceName = sourceDevice.Name;
					WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler( sourceDevice, "PropertyChanged", Device_PropertyChanged );
				}
				OnPropertyChanged("SourceDevice");
			}
		}

		[XmlIgnore]
		public String SourceDeviceName {
			get {
				// While a device is linked, its current name is copied into the field, so the
				// value survives a later unlink.
				if( sourceDevice != null ) {
					sourceDeviceName = sourceDevice.Name;
				}
				return sourceDeviceName;
			}

			set {
				sourceDeviceName = value;
				OnPropertyChanged("SourceDeviceName");
			}
		}

		[XmlIgnore]
		public IAnpDevice DestinationDevice {
			get {
				return destinationDevice;
			}
			set {
				// Follows the same unlink, relink and cache steps as SourceDevice.
				if( destinationDevice != null ) WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler( destinationDevice, "PropertyChanged", Device_PropertyChanged );
				
				destinationDevice = value;

				if( destinationDevice != null ) {
					DestinationDeviceName = destinationDevice.Name;
					WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler( destinationDevice, "PropertyChanged", Device_PropertyChanged );
				}
				OnPropertyChanged( "DestinationDevice" );
			}
		}

		[XmlIgnore]
		public String DestinationDeviceName {
			get {
				if( destinationDevice != null ) {
					destinationDeviceName = destinationDevice.Name;
				}
				return destinationDeviceName;
			}

			set {
				destinationDeviceName = value;
				OnPropertyChanged("DestinationDeviceName");
			}
		}

		[XmlIgnore]
		public IAnpInterface SourceInterface {
			get {
				return sourceInterface;
			}
			set {
				// Uses Interface_PropertyChanged, so interface renames surface as interface name
				// notifications and not as device name notifications.
				if( sourceInterface != null ) { WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler( sourceInterface, "PropertyChanged", Interface_PropertyChanged ); }

				sourceInterface = value;

				if( sourceInterface != null ) {
					SourceInterfaceName = sourceInterface.Name;
					WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler( sourceInterface, "PropertyChanged", Interface_PropertyChanged );
				}
				OnPropertyChanged("SourceInterface");
			}
		}

		[XmlIgnore]
		public String SourceInterfaceName {
			get {
				if( sourceInterface != null ) {
					sourceInterfaceName = sourceInterface.Name;
				}
				return sourceInterfaceName;
			}

			set {
				sourceInterfaceName = value;
				OnPropertyChanged("SourceInterfaceName");
			}
		}

		[XmlAttribute(AttributeName = "SourceInterfaceId")]
		public int SourceInterfaceId {
			get {
				// While an interface is linked, its id wins over the stored value. Serializing
				// therefore writes the linked interface's id, and that id is the only source link
				// a deserialized flow keeps.
				if( sourceInterface != null ) {
					sourceInterfaceId = sourceInterface.Id;
				}
				return sourceInterfaceId;
			}

			set {
				sourceInterfaceId = value;
				OnPropertyChanged("SourceInterfaceId");
			}
		}

		[XmlIgnore]
		public IAnpInterface DestinationInterface {
			get {
				return destinationInterface;
			}
			set {
				if( destinationInterface != null ) { WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler( destinationInterface, "PropertyChanged", Interface_PropertyChanged ); }

				destinationInterface = value;

				if( destinationInterface != null ) {
					DestinationInterfaceName = destinationInterface.Name;
					WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler( destinationInterface, "PropertyChanged", Interface_PropertyChanged );
				}
				OnPropertyChanged("DestinationInterface");
			}
		}

		[XmlIgnore]
		public String DestinationInterfaceName {
			get {
				if( destinationInterface != null ) {
					destinationInterfaceName = destinationInterface.Name;
				}
				return destinationInterfaceName;
			}

			set {
				destinationInterfaceName = value;
				OnPropertyChanged("DestinationInterfaceName");
			}
		}

		[XmlAttribute(AttributeName = "DestinationInterfaceId")]
		public int DestinationInterfaceId {
			get {
				// Follows the same rule as SourceInterfaceId: a linked interface's id replaces the
				// stored one.
				if( destinationInterface != null ) {
					destinationInterfaceId = destinationInterface.Id;;
				}
				return destinationInterfaceId;
			}

			set {
				destinationInterfaceId = value;
				OnPropertyChanged("DestinationInterfaceId");
			}
		}

		[XmlAttribute(AttributeName = "Priority")]
		public FlowPriority TrafficClass {
			get {
				return trafficClass;
			}
			set {
				trafficClass = value;
				OnPropertyChanged("TrafficClass");
			}
		}

		[XmlAttribute(AttributeName="TrafficType")]
		public TransmissionType TransmissionType {
			get {
				return transmissionType;
			}
			set {
				transmissionType = value;
				// IsMulticastOrBroadcast is derived from this value, so its binding is told to
				// refresh too.
				OnPropertyChanged("TransmissionType");
				OnPropertyChanged("IsMulticastOrBroadcast");
			}
		}

		[XmlAttribute(AttributeName="MaxPacketSize")]
		public Int64 MaxPacketSize {
			get {
				return maxPacketSize;
			}
			set {
				maxPacketSize = value;
				OnPropertyChanged("MaxPacketSize");
			}
		}

		[XmlAttribute(AttributeName="Burst")]
		public Int64 Burst {
			get {
				return burst;
			}
			set {
				burst = value;
				OnPropertyChanged("Burst");
			}
		}

		[XmlAttribute(AttributeName="SustainableRate")]
		public Int64 SustainableRate {
			get {
				return sustainableRate;
			}
			set {
				sustainableRate = value;
				OnPropertyChanged("SustainableRate");
			}
		}

		[XmlAttribute(AttributeName="LatencyBound")]
		public double LatencyBound {
			get {
				return latencyBound;
			}
			set {
				latencyBound = value;
				OnPropertyChanged("LatencyBound");
			}
		}

		[XmlAttribute(AttributeName="MinLatency")]
		public double MinLatency {
			get {
				return minLatency;
			}
			set {
				minLatency = value;
				OnPropertyChanged("MinLatency");
			}
		}

		[XmlAttribute(AttributeName="Jitter")]
		public double Jitter {
			get {
				return jitter;
			}
			set {
				jitter = value;
				OnPropertyChanged("Jitter");
                // JitterAsPercentage depends on the jitter, so it is announced as well.
                OnPropertyChanged("JitterAsPercentage");
			}
		}

        [XmlIgnore]
        public double JitterAsPercentage
        {
            get
            {
                // Gives -1 when the jitter is negative or the update time is not positive. For
                // example, jitter 0.5 with an update time of 10 gives (0.5 * 1000 / 10) * 100 =
                // 5000.
                double value = -1;
                if (jitter >= 0 && updateTimeInMiliseconds > 0)
                {
                    value = ((Jitter * 1000) /updateTimeInMiliseconds) * 100;   
                }
                return value;
            }
        }

		[XmlAttribute(AttributeName = "LineDepth")]
		public int LineDepth {
			get {
				return lineDepth;
			}
			set {
				lineDepth = value;
				OnPropertyChanged("LineDepth");
			}
		}


		[XmlIgnore]
		public IAnpTypePlate TypePlate {
			get {
				return typePlate;
			}
			set {
				typePlate = value;
				OnPropertyChanged("TypePlate");
			}
		}

		[XmlAttribute(AttributeName = "TypePlateName")]
		public string TypePlateName {
			get {
				// Prefers the linked type plate's name. The stored value is used only while no
				// plate is linked, as after deserialization.
				if (TypePlate == null)
					return typePlateName;
				else
					return TypePlate.Name;
			}
			set {
				// Only stores the value and raises no change notification.
				this.typePlateName = value;
			}
		}



		[XmlAttribute(AttributeName = "TypePlateHash")]
		public string TypePlateHash {
			get {
				// Follows the same rule as TypePlateName: a linked plate's hash overrides the
				// stored hash.
				if (TypePlate == null)
					return hash;
				else
					return TypePlate.Hash;
			}
			set {
				hash = value;
				OnPropertyChanged("TypePlateHash");
			}
		}

		[XmlAttribute( AttributeName = "IsAnalysed" )]
		public bool IsAnalysed {
			get {
				return isAnalysed;
			}
			set {
				isAnalysed = value;
				OnPropertyChanged("IsAnalysed");
			}
		}

		[XmlElement("Path")]
		public SerializableCollection<AnpPath> Path {
			get {
				return path;
			}
			set {
				path = value;
				OnPropertyChanged("Path");
			}
		}

		[XmlIgnore]
		public bool IsValid { get; set; }

		[XmlAttribute(AttributeName = "UpdateTimeInMiliseconds")]
		public double UpdateTimeInMiliseconds {
			get {
				return updateTimeInMiliseconds;
			}
			set {
				updateTimeInMiliseconds = value;
				OnPropertyChanged("UpdateTimeInMiliseconds");
				OnPropertyChanged("JitterAsPercentage");
			}
		}

		/// <summary>
		/// The serialize and deserialize round trip copies only the XML-mapped members. Devices,
		/// interfaces, their cached names, IsValid and the expand and selection state are not
		/// copied. The path is rebuilt from XML, so it does not share objects with this flow.
		/// </summary>
		public IAnpFlow Clone() {
			IAnpFlow flow;
			using (var stream = new MemoryStream())
			{
				serializer.Serialize(stream, this);
				stream.Position = 0;
				flow = ( IAnpFlow )serializer.Deserialize( stream );
			}
			// The type plate is skipped by XML, so the same plate object is linked back to the
			// copy and is shared with the original.
			flow.TypePlate = TypePlate;
			return flow;

		}

		private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			// The sender is not checked, so a rename of either linked device raises both device
			// name notifications.
			if (e.PropertyName == "Name"){
				OnPropertyChanged("SourceDeviceName");
				OnPropertyChanged("DestinationDeviceName");
			}
		}

		private void Interface_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			// As with devices, both interface name notifications are raised, whichever interface
			// was renamed.
			if( e.PropertyName == "Name" ) {
				OnPropertyChanged( "SourceInterfaceName" );
				OnPropertyChanged( "DestinationInterfaceName" );
			}
		}

		[XmlIgnore]
		public bool IsExpanded {
			get {
				return isExpanded;
			}
			set {
				this.isExpanded = value;
				OnPropertyChanged( "IsExpanded" );
			}
		}

		[XmlIgnore]
		public bool IsExpandedLvl1 {
			get {
				return isExpandedLvl1;
			}
			set {
				this.isExpandedLvl1 = value;
				OnPropertyChanged( "IsExpandedLvl1" );
			}
		}

		[XmlIgnore]
		public bool IsExpandedLvl2 {
			get {
				return isExpandedLvl2;
			}
			set {
				this.isExpandedLvl2 = value;
				OnPropertyChanged( "IsExpandedLvl2" );
			}
		}

		[XmlIgnore]
		public bool IsSelected {
			get {
				return isSelected;
			}
			set {
				this.isSelected = value;
				OnPropertyChanged( "IsSelected" );
			}
		}

		[XmlIgnore]
		public bool IsMulticastOrBroadcast {
			get {
				// Broadcast and multicast are the only values that give true.
				return ((this.TransmissionType == TransmissionType.BROADCAST) || (this.TransmissionType == TransmissionType.MULTICAST));
			}
		}

		[XmlAttribute( AttributeName = "Protocol" )]
		public IpProtocol Protocol {
			get {
				return protocol;
			}
			set {
				this.protocol = value;
				OnPropertyChanged( "Protocol" );
			}
		}

		/// <summary>
		/// Raises notifications for the rate, latency and jitter values without changing them, so
		/// bound views re-read them.
		/// </summary>
		public void InvokeOnPropertyChangedOfDoubleProperties() {
			OnPropertyChanged( "SustainableRate" );
            OnPropertyChanged("LatencyBound");
            OnPropertyChanged("MinLatency");
            OnPropertyChanged("Jitter");
            OnPropertyChanged("JitterAsPercentage");
		}



		/// <summary>
		/// Nulling each link through its setter also removes the weak handlers. Ids and cached
		/// names stay as they were.
		/// </summary>
		public void Clear() {
			this.DestinationInterface = null;
			this.SourceInterface = null;
			this.DestinationDevice = null;
			this.SourceDevice = null;
		}
	}
}
