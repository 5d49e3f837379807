/*
 * Serializable record of a station's identity and network settings. The flags for whether an IO
 * test is possible and ready are held as strings rather than booleans.
 */
using System;

namespace Dorroro.Domain.IoTestApi
{
    [Serializable]
    public class IoTestApiStation
    {
        public int Id { get; set; }
        public string NameOfStation { get; set; }
        public string StationType { get; set; }
        public string MacAddress { get; set; }
        public string IpAddress { get; set; }
        public string SubnetMask { get; set; }
        public string GatewayIpAddress { get; set; }
        public string IsIoTestPossible { get; set; }
        public string IsIoTestReady { get; set; }
    }
}
