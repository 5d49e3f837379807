namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// Identity, addressing and state shared by scanned devices and their PROFINET interfaces.
    /// </summary>
    public interface IScannerPnInterfaceBase
    {
        string ChassisId { get; set; }

        string NameOfStation { get; set; }

        string IpAddress { get; set; }

        string NetworkMask { get; set; }

        string GatewayIp { get; set; }

        string DeviceType { get; set; }

        ScannerInterfaceState InterfaceState { get; set; }

        bool IsLocal { get; set; }

        IScannerImData ImData { get; set; }

        /// <summary>
        /// The ports, read-only; they are changed through AddPort.
        /// </summary>
        IEnumerable<IScannerPort> ScannerPorts { get; }

        void AddPort(IScannerPort port);
    }
}
