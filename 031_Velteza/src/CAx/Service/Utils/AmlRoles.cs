namespace Velteza.CAx.Service.Utils
{
    /// <summary>
    /// Last parts of the role and interface class paths of an automation project export.
    /// </summary>
    public static class AmlRoles
    {
        public const string Device = "Device";

        public const string DeviceItem = "DeviceItem";

        public const string CommunicationInterface = "CommunicationInterface";

        public const string CommunicationPort = "CommunicationPort";

        public const string Node = "Node";

        public const string Channel = "Channel";

        public const string TagTable = "TagTable";

        public const string Tag = "Tag";
    }
}
