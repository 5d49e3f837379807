/*
 * Defines the string keys under which the options manager stores each setting; the default loader
 * and the options upgrade both use them. Each field holds the key text that is actually persisted.
 * In two cases that text differs from the field name, so changing a string value orphans values
 * already saved under the old key.
 */
namespace Dorroro.Core.OptionsManagerV2
{
    public static class OptionKeys
    {
        public static readonly string AutomaticNameAssignment = "AutomaticDeviceNameAssignment";
        public static readonly string AutomaticIpAssignment = "AutomaticIpAssignment";
        public static readonly string AutomaticIpAddress = "AutomaticIpAddress";
        public static readonly string AutomaticSubnetMask = "AutomaticSubnetMask";
        public static readonly string ManualNetworkScanner = "ManualNetworkScanner";
        public static readonly string SendEpmToControllers = "SendEPMToControllers";
        public static readonly string AutomaticIpScanning = "AutomaticIpScanning";
        public static readonly string ReadSinamicsComponents = "ReadSinamicsComponents";
        public static readonly string ReadAssetManagementData = "ReadAssetManagementData";
        public static readonly string ReadFiberOpticData = "ReadFiberOpticData";
        public static readonly string AutomaticIpForwardingScanning = "AutomaticIpForwardingScanning";
    }
}
