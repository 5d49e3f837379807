namespace Velteza.Scanner.Domain.Configuration
{
    using System;

    /// <summary>
    /// A subnet the scanner searches besides the adapter's own.
    /// </summary>
    [Serializable]
    public class ScannerIpRangeConfiguration
    {
        public bool IsActive { get; set; }

        public string IpAddress { get; set; }

        public string SubnetMask { get; set; }

        public string GatewayIpAddress { get; set; }
    }
}
