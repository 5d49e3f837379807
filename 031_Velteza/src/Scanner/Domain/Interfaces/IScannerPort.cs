namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// A port of a scanned device with its LLDP neighbour data.
    /// </summary>
    public interface IScannerPort
    {
        int PortGlobalIndex { get; set; }

        int PortIfIndex { get; set; }

        string PortID { get; set; }

        string PortDesc { get; set; }

        string NameOfStation { get; set; }

        string ChassisId { get; set; }

        ushort SlotNumber { get; set; }

        ushort SubslotNumber { get; set; }

        int CableDelay { get; set; }

        double PowerBudget { get; set; }

        bool IsGhostPort { get; set; }

        bool IsWireless { get; set; }

        string Ssid { get; set; }

        uint RxPortErrorsFrames { get; set; }

        ScannerMauTypeState MauType { get; set; }

        ScannerPortState ScannerPortState { get; set; }

        IEnumerable<IScannerRemotePoint> ScannerRemotePoints { get; }

        void AddRemotePoint(IScannerRemotePoint remotePoint);

        void RemoveRemotePoint(IScannerRemotePoint remotePoint);

        void ClearRemotePoints();

        /// <summary>
        /// Takes the neighbour fields of the port over from its remote points.
        /// </summary>
        void UpdateRemoteData();

        void AddPortStatistic(IScannerPortStatistic portStatistic);
    }
}
