namespace Velteza.Scanner.Domain.Configuration
{
    using System;

    /// <summary>
    /// A range of IP addresses the scanner searches one by one.
    /// </summary>
    [Serializable]
    public class ScanByIpRangeConfiguration
    {
        public bool IsActive { get; set; }

        public string StartIpAddress { get; set; }

        public string EndIpAddress { get; set; }
    }
}
