/*
 * Wraps one device port for the topology view. It holds the domain port together with its
 * interface, comparison and partner ports, remote station names, and display flags such as
 * selection, utilization and difference type. Each property setter stores the value and raises a
 * change notification by name with no equality check, so bindings refresh on every assignment. The
 * constructor takes the port and derives the fiber optic and unknown flags from its MAU type, and
 * two station name setters also derive readable copies. Clear drops the held object references but
 * leaves flags, names, numbers and position as they are.
 */
using System.Windows;
using Dorroro.Domain;
using Dorroro.Domain.SinetplanDomain;
using Dorroro.Domain.Utils;
using Dorroro.TopologyControl.Comparison;
using Dorroro.TopologyControl.Enums;
using Sinetplan.Domain;
using Velteza.Common.ViewModels;

namespace Dorroro.TopologyControl.DeviceEncapsulations
{
    public class PortData: ViewModelBase
    {
        #region fileds

        /// <summary>
        /// Apart from port and the two fiber flags, every field keeps its default (null, false or
        /// zero) until a caller assigns the matching property.
        /// </summary>
        private int edgeControlNumber;

        private IPnInterface pnInterface;

        private IPort port;

        private IPort comparisonPort;

        private IPort partnerPort;

        private string remoteNameOfStation;

        private string comparisonRemoteNameOfStation;

        private string comparisonReadableRemoteNameOfStation;

        private string missingRemoteNameOfStation;

        private string missingReadableRemoteNameOfStation;

        private IAnpPortWrapper anpPort;

        private UtilizationLevel utilizationLevel;

        private bool isInSelectedFlow;

        private bool isFiberOptic;

        private bool isUnknown;

        private bool isDifferent;

        private ViewDetails viewDetails;

        /// <summary>
        /// Starts at the enum's zero value until a caller assigns DifferenceType.
        /// </summary>
        private DifferenceTypeEnum differenceType;

        private bool isSelected;

        private bool isPortSelected;

        private bool isConnected;

        private int portIfIndex;

        private int portNumber;

        private Point position;

        #endregion

        #region constructor

        /// <summary>
        /// The port must be non-null, because UpdateFiberOpticState reads Port.MauType right after
        /// assignment. Port is set through its property, so a change notification is raised during
        /// construction, before any listener can be attached.
        /// </summary>
        public PortData(IPort port)
        {
            this.Port = port;
            // Runs after Port is set because both flags are derived from that port's MAU type
            // through MauTypeConverter.
            UpdateFiberOpticState();
        }

        #endregion

        #region properties

        public int EdgeControlNumber
        {
            get { return edgeControlNumber; }
            set
            {
                this.edgeControlNumber = value;
                OnPropertyChanged( "EdgeControlNumber" );
            }
        }

        public IPnInterface PnInterface
        {
            get { return pnInterface; }
            set
            {
                this.pnInterface = value;
                OnPropertyChanged( "PnInterface" );
            }
        }

        /// <summary>
        /// Replacing the port later leaves IsFiberOptic and IsUnknown unchanged, because only the
        /// constructor derives them. Set those flags directly when swapping ports.
        /// </summary>
        public IPort Port
        {
            get { return port; }
            set
            {
                this.port = value;
                OnPropertyChanged( "Port" );
            }
        }

        public IPort ComparisonPort
        {
            get { return comparisonPort; }
            set
            {
                this.comparisonPort = value;
                OnPropertyChanged( "ComparisonPort" );
            }
        }

        public IPort PartnerPort
        {
            get { return partnerPort; }
            set
            {
                this.partnerPort = value;
                OnPropertyChanged( "PartnerPort" );
            }
        }

        public string RemoteNameOfStation
        {
            get { return remoteNameOfStation; }
            set
            {
                this.remoteNameOfStation = value;
                OnPropertyChanged( "RemoteNameOfStation" );
            }
        }

        /// <summary>
        /// Setting this also fills ComparisonReadableRemoteNameOfStation from
        /// DeviceNameConverter.GetOriginalDeviceName of the stored value, so the two stay in step
        /// when set through here. Setting the readable property alone does not touch this one.
        /// </summary>
        public string ComparisonRemoteNameOfStation
        {
            get { return comparisonRemoteNameOfStation; }
            set
            {
                this.comparisonRemoteNameOfStation = value;
                // Reads the property back after the field is stored, so the converter sees the new
                // value. The readable property's notification is raised before this property's own
                // notification.
                ComparisonReadableRemoteNameOfStation = 
                    DeviceNameConverter.GetOriginalDeviceName( ComparisonRemoteNameOfStation );
                OnPropertyChanged( "ComparisonRemoteNameOfStation" );
            }
        }

        public string ComparisonReadableRemoteNameOfStation
        {
            get { return comparisonReadableRemoteNameOfStation; }
            set
            {
                this.comparisonReadableRemoteNameOfStation = value;
                OnPropertyChanged( "ComparisonReadableRemoteNameOfStation" );
            }
        }

        /// <summary>
        /// Same pairing as the comparison name: each assignment refreshes
        /// MissingReadableRemoteNameOfStation from the converter before this property's
        /// notification is raised.
        /// </summary>
        public string MissingRemoteNameOfStation
        {
            get { return missingRemoteNameOfStation; }
            set
            {
                this.missingRemoteNameOfStation = value;
                MissingReadableRemoteNameOfStation = 
                    DeviceNameConverter.GetOriginalDeviceName( MissingRemoteNameOfStation );
                OnPropertyChanged( "MissingRemoteNameOfStation" );
            }
        }

        public string MissingReadableRemoteNameOfStation
        {
            get { return missingReadableRemoteNameOfStation; }
            set
            {
                this.missingReadableRemoteNameOfStation = value;
                OnPropertyChanged( "MissingReadableRemoteNameOfStation" );
            }
        }

        public IAnpPortWrapper AnpPort
        {
            get { return anpPort; }
            set
            {
                this.anpPort = value;
                OnPropertyChanged( "AnpPort" );
            }
        }

        public UtilizationLevel UtilizationLevel
        {
            get { return utilizationLevel; }
            set
            {
                this.utilizationLevel = value;
                OnPropertyChanged( "UtilizationLevel" );
            }
        }

        public bool IsInSelectedFlow
        {
            get { return isInSelectedFlow; }
            set
            {
                this.isInSelectedFlow = value;
                OnPropertyChanged( "IsInSelectedFlow" );
            }
        }

        /// <summary>
        /// Also set by the constructor from the port's MAU type, and callers may overwrite it
        /// afterwards.
        /// </summary>
        public bool IsFiberOptic
        {
            get { return isFiberOptic; }
            set
            {
                this.isFiberOptic = value;
                OnPropertyChanged( "IsFiberOptic" );
            }
        }

        public bool IsUnknown
        {
            get { return isUnknown; }
            set
            {
                this.isUnknown = value;
                OnPropertyChanged( "IsUnknown" );
            }
        }

        public bool IsDifferent
        {
            get { return isDifferent; }
            set
            {
                this.isDifferent = value;
                OnPropertyChanged( "IsDifferent" );
            }
        }

        public ViewDetails ViewDetails
        {
            get { return viewDetails; }
            set
            {
                this.viewDetails = value;
                OnPropertyChanged( "ViewDetails" );
            }
        }

        public DifferenceTypeEnum DifferenceType
        {
            get { return differenceType; }
            set
            {
                this.differenceType = value;
                OnPropertyChanged( "DifferenceType" );
            }
        }

        /// <summary>
        /// IsSelected and IsPortSelected have separate storage, and nothing in this class links one
        /// to the other.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                this.isSelected = value;
                OnPropertyChanged( "IsSelected" );
            }
        }

        public bool IsPortSelected
        {
            get { return isPortSelected; }
            set
            {
                this.isPortSelected = value;
                OnPropertyChanged( "IsPortSelected" );
            }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                this.isConnected = value;
                OnPropertyChanged( "IsConnected" );
            }
        }

        public int PortIfIndex
        {
            get { return portIfIndex; }
            set
            {
                this.portIfIndex = value;
                OnPropertyChanged( "PortIfIndex" );
            }
        }

        public int PortNumber
        {
            get { return portNumber; }
            set
            {
                this.portNumber = value;
                OnPropertyChanged( "PortNumber" );
            }
        }

        /// <summary>
        /// Defaults to the Point (0,0) until assigned.
        /// </summary>
        public Point Position
        {
            get { return position; }
            set
            {
                this.position = value;
                OnPropertyChanged( "Position" );
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Updates the fiber optic state.
        /// </summary>
        private void UpdateFiberOpticState()
        {
            // Each flag is set through its property, so these two lines raise two change
            // notifications, IsFiberOptic first.
            IsFiberOptic = MauTypeConverter.IsMauTypeFiberOptic( Port.MauType );
            IsUnknown = MauTypeConverter.IsMauTypeUnknown( Port.MauType );
        }

        #endregion

        /// <summary>
        /// Releases only the five held references to domain objects and raises a notification for
        /// each. Flags, station names, indexes, numbers, position and ViewDetails keep their
        /// values. After Clear, Port is null, so nothing that reads Port.MauType should run until a
        /// new port is assigned.
        /// </summary>
        public void Clear()
        {
            PnInterface = null;
            Port = null;
            ComparisonPort = null;
            PartnerPort = null;
            AnpPort = null;
        }
    }
}
