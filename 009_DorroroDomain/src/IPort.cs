/*
 * Extends the scanner's port with the data this domain keeps for each port. This covers
 * identification by index, ID, description, station and chassis; the neighbour seen through the
 * remote fields; MAU type and operational status; network load, power budget and statistics; and
 * flags for ghost, switch and external ports. Change notification comes through
 * INotifyPropertyChanged.
 */
using System.ComponentModel;

using Velteza.Services.SerializableCollections;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain
{
    public interface IPort : INotifyPropertyChanged, IScannerPort
    {
        #region Properties

        int PortGlobalIndex { get; set; }

        int PortIdSubtype { get; set; }

        int PortIfIndex { get; set; }

        string PortDesc { get; set; }

        string PortID { get; set; }

        string NameOfStation { get; set; }

        string ChassisId { get; set; }

        /// <summary>
        /// The MAC address of the port's device or interface: another name of ChassisId.
        /// </summary>
        string MAC { get; set; }

        string RemotePortID { get; set; }

        string RemoteNameOfStation { get; set; }
        string RemoteMAC { get; set; }

        string DisplayNumber { get; set; }

        double NetworkLoadIn { get; set; }

        double NetworkLoadOut { get; set; }

        double PowerBudget { get; set; }

        bool HasPowerBudget { get; }

        /// <summary>
        /// RemChassisIdSubtype is a plain int that holds codes such as PortChassisIdSubtype's 4
        /// (MacAddress) or 7 (NameOfStation). Comparing it with that enum needs a cast.
        /// </summary>
        int RemChassisIdSubtype { get; set; }

        int CableDelay { get; set; }

        int SwitchGroup { get; set; }

        bool HasNeighbor { get; }

        bool IsWireless { get; set; }

        string Ssid { get; set; }

        SerializableDictionary<int, RemotePoint> RemotePoints { get; set; }

        /// <summary>
        /// MauTypeString and MauTypeMedium are read-only, so implementations derive them from this
        /// value.
        /// </summary>
        MauTypeState MauType { get; set; }

        string MauTypeString { get; }

        string MauTypeMedium { get; }

        /// <summary>
        /// PortState has only Down = 0 and Up = 1, so an OperStatus that is never assigned reads as
        /// Down.
        /// </summary>
        PortState OperStatus { get; set; }

        bool IsGhostPort { get; set; }

        bool IsConnectedToSwitch { get; set; }

        string NameOfConnectedSwitch { get; set; }

        bool IsSwitchPort { get; set; }

        bool IsExternalPort { get; set; }

        uint SlotNumber { get; set; }

        uint SubslotNumber { get; set; }

        PortStatistic PortStatistic { get; set; }

        #endregion

        void ResetConnections();
    }
}
