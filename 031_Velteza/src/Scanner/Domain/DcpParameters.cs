namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The values of a DCP set request; ParameterType says which of them are written.
    /// </summary>
    public class DcpParameters
    {
        public string Mac { get; set; }

        public string Ip { get; set; }

        public string SubnetMask { get; set; }

        public string Gateway { get; set; }

        public string Name { get; set; }

        public bool Permanent { get; set; }

        public bool UseDhcp { get; set; }

        public DhcpIdentificationType DhcpIdentificationOption { get; set; }

        public string ClientId { get; set; }

        public DeviceParamsTypes ParameterType { get; set; }
    }
}
