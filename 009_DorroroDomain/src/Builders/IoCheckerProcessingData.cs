namespace Dorroro.Domain.Builders
{
    using System;
    using Dorroro.Domain.Interfaces;

    /// <summary>
    /// What the IO check controller is set up with: its station, addresses, send clock and files.
    /// </summary>
    [Serializable]
    public class IoCheckerProcessingData : IIoCheckerProcessingData
    {
        public string NameOfStation { get; set; }

        public string IpAddress { get; set; }

        public string Mask { get; set; }

        public bool UseFailSafe { get; set; }

        public string MacAddress { get; set; }

        public string PcioxEndpointAddress { get; set; }

        public int SendClock { get; set; }

        public string CapturePath { get; set; }

        public string ConfigurationPath { get; set; }
    }
}
