/*
 * Supplies scanner configuration: protocol constants, timeouts and fallback addresses as constants
 * or statics, plus user options read from the options manager on each property access. Most option
 * getters marshal the lookup onto the dispatcher thread with a blocking Invoke and return a
 * built-in default when the lookup fails. A few read the options manager directly on the calling
 * thread. Numeric options are clamped to fixed bounds before use. Debug and hybrid flags are fixed
 * at construction, while IsCapture can be changed later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velteza.Common.Base;
using Velteza.Services.Interfaces;
using Dorroro.Scanner.Snmp.OidLists;
using System.Windows.Threading;
using Velteza.Scanner.Domain.Configuration;
using Dorroro.Utilities;
using Velteza.Scanner.Infrastructure;

namespace Dorroro.Scanner.Infrastructure
{
    public class ScannerSettings : IScannerSettings
    {
        /// <summary>
        /// Lowercase constant, distinct from the static DefaultIpAddress below; it is the fallback
        /// for the ICMP range limits.
        /// </summary>
        public const string defaultIpAddress = "0.0.0.0";
        /// <summary>
        /// Same value as DefaultRpcPort.
        /// </summary>
        public const int ProfinetPort = 34964;
        public const int SnmpPort = 161;
        public const int MaxPacketLength = 1350;
        public const string HiddenPortId = "port-255";
        public const string LldpMulticastAddress = "01:80:c2:00:00:0e";
        public const byte LldpChassisIdSubtype = 7;
        public const byte LldpPortIdSubtype = 7;
        public const string LldpPortId = "port-001";
        public const ushort LldpTimeToLive = 20;
        public const string LldpPortDescription = "Local LAN Card";
        public const string LldpSystemDescription = "DORRORO PC";
        public const ushort LldpCapability = 128;
        public const ushort LldpEnabledCapability = 128;
        public const byte LldpAddressStringLength = 5;
        public const byte LldpAddressSubtype = 1;
        public const byte LldpInterfaceSubtype = 2;
        public const uint LldpInterfaceNumber = 1;
        public const byte LldpOidStringLength = 8;
        public const ushort LldpRtClass2PortStatus = 0;
        public const ushort LldpRtClass3PortStatus = 0;

        public const string DefaultPingMacAddress = "00:00:5e:00:01:01";
        public const ushort DefaultRpcPort = 34964;
        public const string DefaultUuid = "00000000-0000-0000-0000-000000000000";
        public const string RpcEpmInterfaceUuid = "e1af8308-5d1f-11c9-91a4-08002b14a0fa";
        public const string RpcEpmActivityUuid = "00000001-0001-0001-0100-000100010001";
        public const string EpmInterfaceUuid = "dea00001-6c97-11d1-8271-00a02442df7d";
        /// <summary>
        /// Same string as EpmInterfaceUuid.
        /// </summary>
        public const string PnioUuid = "dea00001-6c97-11d1-8271-00a02442df7d";
        public const string PnioActivityUuid = "83d0a51e-97ff-4fba-a063-138435bf76ad";
        public const string PnioFragActivityUuid = "3e0e1c93-89f0-1a1a-98f4-c8d9d2ef82ac";
        /// <summary>
        /// A UUID prefix ending in a hyphen; on its own it is not a complete UUID.
        /// </summary>
        public const string DefaultUuidWithoutId = "dea00000-6c97-11d1-8271-";
        public const string CmInitiatorUuid = "dea00000-6c97-11d1-8271-00000f01002a";
        public const string DefaultArUuid = "ffddee11-b010-c020-e010-116655443322";
        public const string RpcImplActivityUuid = "b62ed280-1e55-11b2-0100-080006736828";
        public const string RpcImplInterfaceUuid = "dea00000-6c97-11d1-8271-00a02442df7d";
        public const byte RpcDefaultFlags1 = 32;
        public const byte RpcPnioFlags1 = 40;
        public const byte RpcPnioFragmentFlags1 = 36;
        public const byte RpcPnioNoFackFragmentFlags1 = 44;
        public const byte RpcPnioLastFragmentFlags1 = 46;
        public const byte PnioReleaseCommand = 4;
        public const uint RpcImplInterfaceVersion = 1;
        public const ushort RpcImplBlockLength = 84;
        public const uint RpcEpmInterfaceVersion = 3;
        public const ushort RpcEpmBlockLength = 76;

        public const int DefaultRecordLength = 32768;

        /// <summary>
        /// Low/high pairs of time limits; ArpLowTimeLimit also serves as the floor for IdleTime and
        /// CmInitiatorActivityTimeoutFactor.
        /// </summary>
        public const int ArpLowTimeLimit = 10;
        public const int ArpHighTimeLimit = 1000;
        public const int DcpIdentTimeLimit = 3000;
        public const int DcpIndicateTimeLimit = 2000;
        public const int DcpAssignmentLowTimeLimit = 10;
        public const int DcpAssignmentHighTimeLimit = 2000;
        public const int EpmLowTimeLimit = 10;
        public const int EpmHighTimeLimit = 3000;
        public const int ReadImplTimeLimit = 3000;
        public const int SnmpLowTimeLimit = 10;
        public const int SnmpHighTimeLimit = 3000;
        public const int PnioHighTimeLimit = 6000;
        public const int PnioConnectTimeLimit = 3000;

        public const int MacChassisIsSubtype = 4;
        public const int NameOfStationChassisIsSubtype = 7;

        public static readonly byte[] LldpObjectInterface = new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x81, 0xC0, 0x6E };
        public static readonly int[] WifIScannerDevices = new int[] { 0xA03 };

        /// <summary>
        /// Static but not readonly, so these can be reassigned at runtime; ScannerDataManager reads
        /// several of them as fallbacks when its parameters are set.
        /// </summary>
        public static string MaxSubnetMask = "255.0.0.0";
        public static string DefaultSubnetMask = "255.255.255.0";
        public static string DefaultUserIpAddress = "192.168.0.1";
        public static string DefaultIpAddress = "192.168.0.1";
        public static string EmptyIpAddress = "0.0.0.0";
        public static string DefaultMacAddress = "00:00:00:00:00:00";
        public static string Ipv4BroadcastMacAddress = "ff:ff:ff:ff:ff:ff";
        public static string Ipv4MulticastMacAddress = "01:00:5e:00:00:fc";

        /// <summary>
        /// Dispatcher on which most getters run their option lookups.
        /// </summary>
        private readonly Dispatcher dispatcher;
        private readonly IOptionsManagerV2 optionsManagerV2;

        /// <summary>
        /// Hybrid mode starts active; its setter is private and only the constructor assigns it.
        /// Capture starts off and is settable.
        /// </summary>
        public ScannerSettings(Dispatcher dispatcher, IOptionsManagerV2 optionsManagerV2, bool isDebug)
        {
            this.optionsManagerV2 = optionsManagerV2;
            this.dispatcher = dispatcher;
            IsDebug = isDebug;
            IsCapture = false;
            IsHybridModeActive = true;
            OidList = new OidList();
        }

        /// <summary>
        /// Set from outside; OidList starts as a freshly constructed instance and can be replaced.
        /// </summary>
        public string OidDirectory { get; set; }
        public OidList OidList { get; set; }

        /// <summary>
        /// Reads the option on every access; Invoke blocks the caller until the dispatcher has run
        /// the lookup, and a failed lookup leaves false.
        /// </summary>
        public bool AutomaticNameAssignment
        {
            get
            {
                // The default is kept when the lookup fails; it is written inside the dispatcher
                // callback, and Invoke returning guarantees the write is done before the return.
                bool automaticNameAssignment = false;
                dispatcher.Invoke(new Action(() =>
                {
                    Result<bool> result = optionsManagerV2.GetOptionValue<bool>("AutomaticDeviceNameAssignment");
                    if (result.IsSuccess)
                    {
                        automaticNameAssignment = result.Value;
                    }
                }));
                return automaticNameAssignment;
            }
        }

        /// <summary>
        /// Same read-per-access pattern as AutomaticNameAssignment, on its own option key; false
        /// when the lookup fails.
        /// </summary>
        public bool AutomaticIpAssignment
        {
            get
            {
                bool automaticIpAssignment = false;
                dispatcher.Invoke(new Action(() =>
                {
                    Result<bool> result = optionsManagerV2.GetOptionValue<bool>("AutomaticIpAssignment");
                    if (result.IsSuccess)
                    {
                        automaticIpAssignment = result.Value;
                    }
                }));
                return automaticIpAssignment;
            }
        }

        public string AutomaticIpAddress
        {
            get
            {
                string automaticIpAddress = "192.168.0.0";
                dispatcher.Invoke(new Action(() =>
                {
                    Result<string> result = optionsManagerV2.GetOptionValue<string>("AutomaticIpAddress");
                    if (result.IsSuccess)
                    {
                        automaticIpAddress = result.Value;
                    }
                }));
                return automaticIpAddress;
            }
        }

        /// <summary>
        /// Same pattern, defaulting to 255.255.255.0.
        /// </summary>
        public string AutomaticSubnetMask
        {
            get
            {
                string automaticSubnetMask = "255.255.255.0";
                dispatcher.Invoke(new Action(() =>
                {
                    Result<string> result = optionsManagerV2.GetOptionValue<string>("AutomaticSubnetMask");
                    if (result.IsSuccess)
                    {
                        automaticSubnetMask = result.Value;
                    }
                }));
                return automaticSubnetMask;
            }
        }

        /// <summary>
        /// The option key is spelled SendEPMToControllers; false on failure.
        /// </summary>
        public bool SendEpmToControllers
        {
            get
            {
                bool sendEpmToControllers = false;
                dispatcher.Invoke(new Action(() =>
                {
                    Result<bool> result = optionsManagerV2.GetOptionValue<bool>("SendEPMToControllers");
                    if (result.IsSuccess)
                    {
                        sendEpmToControllers = result.Value;
                    }
                }));
                return sendEpmToControllers;
            }
        }

        /// <summary>
        /// Backed by the AutomaticIpScanning option rather than one named after ICMP.
        /// </summary>
        public bool SendIcmp
        {
            get
            {
                bool sendIcmp = false;
                dispatcher.Invoke(new Action(() =>
                {
                    Result<bool> result = optionsManagerV2.GetOptionValue<bool>("AutomaticIpScanning");
                    if (result.IsSuccess)
                    {
                        sendIcmp = result.Value;
                    }
                }));
                return sendIcmp;
            }
        }

        /// <summary>
        /// Reads AutomaticIpForwardingScanning, false on failure.
        /// </summary>
        public bool ScanIpForwarding
        {
            get
            {
                bool scanIpForwarding = false;
                dispatcher.Invoke(new Action(() =>
                {
                    Result<bool> result = optionsManagerV2.GetOptionValue<bool>("AutomaticIpForwardingScanning");
                    if (result.IsSuccess)
                    {
                        scanIpForwarding = result.Value;
                    }
                }));
                return scanIpForwarding;
            }
        }

        public string LowerIcmpLimit
        {
            get
            {
                string lowerIcmpLimit = defaultIpAddress;
                dispatcher.Invoke(new Action(() =>
                {
                    Result<string> result = optionsManagerV2.GetOptionValue<string>("IpAddressFrom");
                    if (result.IsSuccess)
                    {
                        lowerIcmpLimit = result.Value;
                    }
                }));
                return lowerIcmpLimit;
            }
        }

        public string UpperIcmpLimit
        {
            get
            {
                string upperIcmpLimit = defaultIpAddress;
                dispatcher.Invoke(new Action(() =>
                {
                    Result<string> result = optionsManagerV2.GetOptionValue<string>("IpAddressTo");
                    if (result.IsSuccess)
                    {
                        upperIcmpLimit = result.Value;
                    }
                }));
                return upperIcmpLimit;
            }
        }

        /// <summary>
        /// Only this on/off switch goes through the dispatcher; the range list itself is read by
        /// SubnetIpRanges without it.
        /// </summary>
        public bool ScanSubnetIpRanges
        {
            get
            {
                bool scanSubnetIpRanges = false;
                dispatcher.Invoke(new Action(() =>
                {
                    Result<bool> result = optionsManagerV2.GetOptionValue<bool>("ScanSubnetIpRanges");
                    if (result.IsSuccess)
                    {
                        scanSubnetIpRanges = result.Value;
                    }
                }));
                return scanSubnetIpRanges;
            }
        }

        /// <summary>
        /// Unlike the getters above, this reads the options manager directly on the calling thread
        /// and keeps only ranges with IsActive set; a failed lookup yields an empty list.
        /// </summary>
        public List<ScannerIpRangeConfiguration> SubnetIpRanges
        {
            get
            {
                List<ScannerIpRangeConfiguration> subnetIpRanges = new List<ScannerIpRangeConfiguration>();
                Result<List<ScannerIpRangeConfiguration>> result = optionsManagerV2.GetOptionValue<List<ScannerIpRangeConfiguration>>("SubnetIpRanges");
                if (result.IsSuccess)
                {
                    // ToList builds a new list, so adding or removing items in the result leaves
                    // the option's own list alone.
                    subnetIpRanges = result.Value.Where(s => s.IsActive).ToList();
                }
                return subnetIpRanges;
            }
        }

        /// <summary>
        /// Read fresh on each access like the others, false by default.
        /// </summary>
        public bool ManualNetworkScanner
        {
            get
            {
                bool manualNetworkScanner = false;
                dispatcher.Invoke(new Action(() =>
                {
                    Result<bool> result = optionsManagerV2.GetOptionValue<bool>("ManualNetworkScanner");
                    if (result.IsSuccess)
                    {
                        manualNetworkScanner = result.Value;
                    }
                }));
                return manualNetworkScanner;
            }
        }

        public bool IsHybridModeActive { get; private set; }

        /// <summary>
        /// Set once in the constructor from its argument.
        /// </summary>
        public bool IsDebug { get; private set; }

        public bool IsCapture { get; set; }

        /// <summary>
        /// Ends with a directory separator so a file name can be appended directly; RecordDirectory
        /// below does not add one.
        /// </summary>
        public string TraceDirectory => DorroroPath.DorroroTracePath + System.IO.Path.DirectorySeparatorChar;

        public string RecordDirectory => DorroroPath.DorroroRecordsPath;

        /// <summary>
        /// Delegates to DorroroPath.GetNextRecordPath with no caching here, so each call asks
        /// again.
        /// </summary>
        public string GetNextRecordPath()
        {
            return DorroroPath.GetNextRecordPath();
        }

        /// <summary>
        /// Read off the dispatcher and clamped below at ArpLowTimeLimit: a failed lookup gives 0
        /// and then 10, while 500 stays 500.
        /// </summary>
        public int IdleTime
        {
            get
            {
                int idleTime = 0;
                Result<int> idleLength = optionsManagerV2.GetOptionValue<int>("ScannerIdleLength");
                if (idleLength.IsSuccess)
                {
                    idleTime = idleLength.Value;
                }
                return Math.Max(ArpLowTimeLimit, idleTime);
            }
        }

        /// <summary>
        /// Defaults to 100 and is floored at ArpLowTimeLimit, so 5 becomes 10 and 200 stays 200,
        /// then narrowed to ushort.
        /// </summary>
        public ushort CmInitiatorActivityTimeoutFactor
        {
            get
            {
                int arTimeout = 100;
                Result<int> timeout = optionsManagerV2.GetOptionValue<int>("ArTimeout");
                if (timeout.IsSuccess)
                {
                    arTimeout = timeout.Value;
                }
                return (ushort)Math.Max(ArpLowTimeLimit, arTimeout);
            }
        }

        /// <summary>
        /// Fixed value, not read from options.
        /// </summary>
        public bool ReadSinamicsComponents
        {
            get { return false; }
        }

        /// <summary>
        /// Constant, independent of any option.
        /// </summary>
        public int OutputBufferSize
        {
            get { return 5; }
        }

        /// <summary>
        /// Capped at 100 with no lower bound: a configured 250 returns 100, 40 stays 40, and a
        /// failed lookup gives 10.
        /// </summary>
        public int OutputSleepTime
        {
            get
            {
                int outputSleepTime = 10;
                // The whole ScannerConfiguration object is fetched for one field, both here and in
                // OutputMaxTraffic.
                var scannerConfig = optionsManagerV2.GetOptionValue<ScannerConfiguration>("ScannerConfiguration");
                if (scannerConfig.IsSuccess)
                {
                    outputSleepTime = scannerConfig.Value.OutputSleepTime;
                }
                return Math.Min(100, outputSleepTime);
            }
        }

        /// <summary>
        /// Floored at 125000 with no upper bound: 50000 returns 125000, and a failed lookup gives
        /// 1250000.
        /// </summary>
        public int OutputMaxTraffic
        {
            get
            {
                int outputMaxTraffic = 1250000;
                var scannerConfig = optionsManagerV2.GetOptionValue<ScannerConfiguration>("ScannerConfiguration");
                if (scannerConfig.IsSuccess)
                {
                    outputMaxTraffic = scannerConfig.Value.OutputMaxTraffic;
                }
                return Math.Max(125000, outputMaxTraffic);
            }
        }
    }
}
