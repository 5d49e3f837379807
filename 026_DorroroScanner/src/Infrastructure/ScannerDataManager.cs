/*
 * Holds the scan-wide state that processors share: adapter parameters, device lists, lookup tables
 * and the topology shown on the dispatcher thread. The constructor creates every collection empty
 * and takes the topology from the domain factory. SetCommunicatorParameters then fills in the
 * adapter values, falling back to ScannerSettings defaults. Topology edits are posted to the
 * dispatcher without waiting, while port changes run through InvokePortChange and block until
 * done. Clear empties the tables and lists at once but only queues the topology wipe.
 */
using PcapDotNet.Core;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Interfaces;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Threading;
using Velteza.Scanner.Domain.Configuration;
using Velteza.Common.Extensions;
using Velteza.Scanner.Domain.Utils;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Dorroro.Tests")]

namespace Dorroro.Scanner.Infrastructure
{
    public class ScannerDataManager
    {
        #region Variables

        /// <summary>
        /// Dispatcher that owns the topology; every topology change in this class is posted to it.
        /// </summary>
        private readonly Dispatcher dispatcher;

        #endregion

        #region Constructor

        public ScannerDataManager(Dispatcher dispatcher, IScannerDeviceControl deviceControl, IScannerDomainFactory domainFactory)
        {
            this.dispatcher = dispatcher;
            // By default a port change runs synchronously on the dispatcher, so ChangePorts
            // returns only after the device has its new ports.
            InvokePortChange = action => dispatcher.Invoke(action);
            Topology = domainFactory.CreateTopology();
            DomainFactory = domainFactory;
            Devices = new List<IScannerDevice>();
            NonProfinetDevices = new List<IScannerDevice>();
            Controllers = new List<IScannerDevice>();
            IpForwardedDevices = new List<IScannerDevice>();
            SubnetIpRangeDevices = new List<IScannerDevice>();
            DscTable = new DscTable();
            EpmTable = new EpmTable();
            ItfTable = new ItfTable();
            DeviceInstanceTable = new DeviceInstanceTable();
            // Keyed by device instance, so lookups rely on the equality the device type provides.
            PdRealDataDict = new Dictionary<IScannerDevice, List<IScannerPort>>();
            UsedDeviceNames = new List<string>();
            UsedIpAddresses = new List<string>();

            DeviceControl = deviceControl;
            EpmUnsupported = new List<IScannerDevice>();
        }

        #endregion

        #region Properties

        public DumpFileManager DumpFileManager { get; private set; }

        public PacketCommunicator Communicator { get; private set; }

        public IProcessorManager ProcessorManager { get; set; }

        public string MacAddress { get; private set; }

        public string Gateway { get; internal set; }

        public string GatewayChassisId { get; internal set; }

        public List<ScannerIpRangeConfiguration> AdapterIpRanges { get; private set; }

        public string IpAddress { get; private set; }

        public string SubnetMask { get; private set; }

        public string UserIpAddress { get; private set; }

        public string Broadcast { get; private set; }

        public IScannerTopology Topology { get; private set; }

        public IScannerDomainFactory DomainFactory { get; private set; }

        public List<IScannerDevice> Devices { get; private set; }

        public List<IScannerDevice> NonProfinetDevices { get; private set; }

        public List<IScannerDevice> IpForwardedDevices { get; private set; }

        public List<IScannerDevice> SubnetIpRangeDevices { get; private set; }

        public List<IScannerDevice> Controllers { get; private set; }

        public DscTable DscTable { get; private set; }

        public EpmTable EpmTable { get; private set; }

        public DeviceInstanceTable DeviceInstanceTable { get; private set; }

        public List<IScannerDevice> EpmUnsupported { get; private set; }

        public ItfTable ItfTable { get; private set; }

        public Dictionary<IScannerDevice, List<IScannerPort>> PdRealDataDict { get; private set; }

        #endregion

        #region Methods

        public void SetCommunicatorParameters(string macAddress, string ipAddress, string subnetMask, string userIpAddress, string gateway,
            List<ScannerIpRangeConfiguration> ipRanges)
        {
            // Each null argument falls back to a ScannerSettings static, which callers can
            // reassign, so whichever default is in force at call time is used.
            MacAddress = macAddress ?? ScannerSettings.DefaultMacAddress;
            IpAddress = ipAddress ?? ScannerSettings.DefaultIpAddress;
            SubnetMask = subnetMask ?? ScannerSettings.DefaultSubnetMask;
            UserIpAddress = userIpAddress ?? ScannerSettings.DefaultUserIpAddress;
            // A null gateway falls back to DefaultIpAddress, the same default used for the adapter
            // address.
            Gateway = gateway ?? ScannerSettings.DefaultIpAddress;
            // GatewayChassisId is reset on every call; other code can fill it in through its
            // internal setter.
            GatewayChassisId = string.Empty;
            AdapterIpRanges = ipRanges ?? new List<ScannerIpRangeConfiguration>();

            // broadcast
            if (IPAddress.TryParse(IpAddress, out var ipAddressValue) &&
                IPAddress.TryParse(SubnetMask, out var subnetMaskValue))
            {
                Broadcast = ipAddressValue.GetBroadcastAddress(subnetMaskValue).ToString();
            }
        }

        public IScannerDeviceControl DeviceControl { get; private set; }

        /// <summary>
        /// Runs a port change on the dispatcher's thread and waits for it (tests run it beneath the
        /// dispatcher, whose Invoke Mono lacks).
        /// </summary>
        internal Action<Action> InvokePortChange { get; set; }

        #region Topology

        /// <summary>
        /// BeginInvoke returns at once and the add happens later on the dispatcher thread;
        /// operations posted at the same priority run in posting order, so an add followed by a
        /// remove of the same device apply in that order.
        /// </summary>
        public void AddDevice(IScannerDevice device)
        {
            dispatcher.BeginInvoke(new System.Action(() =>
            {
                Topology.AddDevice(device);
            }));
        }

        public void RemoveDevice(IScannerDevice device)
        {
            dispatcher.BeginInvoke(new System.Action(() =>
            {
                Topology.RemoveDevice(device);
            }));
        }

        /// <summary>
        /// The list itself is handed to the dispatcher, so changing it before the queued call runs
        /// changes what gets added.
        /// </summary>
        public void AddDevices(List<IScannerDevice> devices)
        {
            dispatcher.BeginInvoke(new System.Action(() =>
            {
                Topology.AddDevices(devices);
            }));
        }

        public void RemoveDevices(List<IScannerDevice> devices)
        {
            dispatcher.BeginInvoke(new System.Action(() =>
            {
                Topology.RemoveDevices(devices);
            }));
        }

        public void RemoveAllDevices()
        {
            dispatcher.BeginInvoke(new System.Action(() =>
            {
                Topology.Clear();
            }));
        }

        /// <summary>
        /// Both lists must be non-null, since Any throws on null; when both are empty the device is
        /// left untouched.
        /// </summary>
        public void ChangePorts(IScannerDevice device, List<IScannerPort> removedPorts, List<IScannerPort> addedPorts)
        {
            InvokePortChange(new System.Action(() =>
            {
                if (addedPorts.Any() || removedPorts.Any())
                {
                    device.ChangePorts(removedPorts, addedPorts);
                }
            }));
        }

        #endregion

        public List<string> UsedDeviceNames { get; internal set; }

        public List<string> UsedIpAddresses { get; internal set; }

        /// <summary>
        /// Data is cleared on the calling thread, but the topology wipe is only queued, so the
        /// topology may still show devices briefly after this returns.
        /// </summary>
        public void Clear()
        {
            DscTable.Clear();
            EpmTable.Clear();
            ItfTable.Clear();
            DeviceInstanceTable.Clear();
            EpmUnsupported.Clear();
            PdRealDataDict.Clear();

            Devices.Clear();
            NonProfinetDevices.Clear();
            IpForwardedDevices.Clear();
            SubnetIpRangeDevices.Clear();
            Controllers.Clear();
            UsedDeviceNames.Clear();
            UsedIpAddresses.Clear();
            RemoveAllDevices();
        }
        #endregion
    }
}
