using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using PcapDotNet.Core;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using Dorroro.Domain;
using Dorroro.Scanner.Communication;
using Dorroro.Scanner.Communication.Factories;
using Dorroro.Scanner.Communication.PacketCapture;
using Dorroro.Scanner.Communication.PacketConsuming;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Communication.PacketProducing;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Interfaces;
using Dorroro.Scanner.Logging;
using Dorroro.Scanner.ScannerPhases.Factories;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Domain.Utils;
using Velteza.Services.Interfaces;
using RecordParameters = Dorroro.Scanner.DataStructures.RecordParameters;

namespace Dorroro.Scanner
{
    /// <summary>
    /// The scanner: wires the packet consumer and producer on the selected adapter to the protocol
    /// processors and runs the chain of scan phases; device requests from the domain go to the
    /// processor that serves them.
    /// </summary>
    public class NetworkScanner : INetworkScanner, IManualScanner, IDisposable
    {
        private readonly PacketCommunicatorState state;
        private readonly ScannerCommunication communication;
        private readonly IPacketCommunicator consumer;
        private readonly PacketProducer producer;
        private readonly IPacketClassifier classifier;
        private readonly IScannerNetworkAdapterManager adapterManager;
        private readonly ScannerDomainPhaseFactory domainPhaseFactory;
        private readonly IScannerPhasesFactory phasesFactory;
        private IScannerDomainPhase firstPhase;
        private ScannerState status;

        public NetworkScanner(Dispatcher dispatcher, IOptionsManagerV2 optionsManager, IScannerDomainFactory domainFactory, INetworkAdaptersManager adaptersManager,
            IScannerPhasesFactory phasesFactory = null, bool isDebug = false)
        {
            state = new PacketCommunicatorState();
            communication = new ScannerCommunication();
            Settings = new ScannerSettings(dispatcher, optionsManager, isDebug);
            PacketCaptureController captureController = null;
            captureController = new PacketCaptureController(state, Settings);
            // The utilities get HandleException before Processors is assigned, so that handler
            // must tolerate a null Processors.
            var utilities = new ScannerUtilities(captureController, new ScannerLogger(() => captureController), communication, HandleException);

            DataManager = new ScannerDataManager(dispatcher, new DeviceControl(this), domainFactory);
            // Processors must exist before the ProcessorManager, classifier and phase factory,
            // which all take processors from it.
            Processors = new ScannerProcessors(DataManager, Settings, utilities, SetCommunicationPhase, SetScannerStatus);
            DataManager.ProcessorManager = new ProcessorManager(Processors.ReadImplicitProcessor);

            classifier = new PacketClassifiersFactory().Create(Processors);
            var consumerActions = new PacketConsumerActions();
            // These lambdas read the producer and consumer fields when called, so producer may be
            // assigned after this line. They must not run before construction ends.
            consumerActions.StopPacketProducer = () => producer.StopCommunication();
            consumer = new PacketConsumerFactory().Create(classifier, consumerActions, state, utilities);
            var producerActions = new PacketProducerActions();
            producerActions.StopPacketConsumer = () => consumer.StopCommunication();
            producer = new PacketProducer(producerActions, state, utilities, new PacketSender(state, communication));

            domainPhaseFactory = new ScannerDomainPhaseFactory(Processors, () => { }, Stop);
            this.phasesFactory = phasesFactory ?? new CompositeScannerPhasesFactory(optionsManager, Settings);
            var adapterActions = new ScannerNetworkAdapterManagerActions();
            // Without an adapters manager this stays null, and ConnectSelectedAdapter cannot be
            // used.
            adapterManager = adaptersManager != null ? new ScannerNetworkAdapterManager(adaptersManager, adapterActions) : null;
        }

        public event EventHandler<ScannerStatusArgs> ScannerStatusChanged;

        public ScannerSettings Settings { get; private set; }

        public ScannerDataManager DataManager { get; private set; }

        public ScannerProcessors Processors { get; private set; }

        public IPacketCaptureController CaptureController => Processors.ScannerUtilities.CaptureController;

        public bool IsScanning { get; private set; }

        public bool IsConnected => state.IsRunning;

        /// <summary>
        /// Opens the packet device: the consumer reads every frame into the classifiers, the
        /// producer sends the queued frames. The adapter's addresses become the scanner's own.
        /// </summary>
        public void Connect(IPacketDevice device, string macAddress, string ipAddress, string subnetMask, string userIpAddress, string gateway,
            List<Velteza.Scanner.Domain.Configuration.ScannerIpRangeConfiguration> ipRanges)
        {
            // Addresses and output limits are set before either side starts, so the producer sends
            // with them from its first frame.
            DataManager.SetCommunicatorParameters(macAddress, ipAddress, subnetMask, userIpAddress, gateway, ipRanges);
            state.OutputBufferSize = Settings.OutputBufferSize;
            state.OutputSleepTime = Settings.OutputSleepTime;
            state.OutputMaxTraffic = Settings.OutputMaxTraffic;
            consumer.StartCommunication(device);
            producer.StartCommunication(device);
            // IsConnected becomes true only after both sides have started.
            state.IsRunning = true;
        }

        /// <summary>
        /// Connects to the adapter selected in the adapters manager.
        /// </summary>
        public void ConnectSelectedAdapter()
        {
            adapterManager.SelectNetworkAdapter();
            var adapter = adapterManager.SelectedAdapter;
            Connect(adapterManager.SelectedDevice, adapter.MacAddress, adapter.IpAddress, adapter.SubnetMask, adapter.UserIpAddress, adapter.Gateway, adapter.IpRanges);
        }

        public void Disconnect()
        {
            // Phases stop first, so none queues frames while communication shuts down.
            Stop();
            producer.StopCommunication();
            consumer.StopCommunication();
            state.IsRunning = false;
        }

        /// <summary>
        /// Builds the phase chain once, checks it and starts it at its stopped phase.
        /// </summary>
        public void Start()
        {
            // The chain is built and checked once; later calls restart the same chain.
            if (firstPhase == null)
            {
                firstPhase = phasesFactory.Create(domainPhaseFactory);
                firstPhase.Validate(new List<IScannerDomainPhase>());
            }

            IsScanning = true;
            Processors.LldpProcessor.StartLldp();
            firstPhase.Start();
        }

        public void Stop()
        {
            // Calling Stop when not scanning does nothing and raises no status event.
            if (!IsScanning)
                return;

            // Cleared before the phases stop, so the Stopped status is raised with IsScanning
            // false.
            IsScanning = false;
            firstPhase?.Stop();
            Processors.LldpProcessor.StopLldp();
            Processors.Refresh();
            // Frames still queued are discarded.
            communication.ResetQueues();
            SetScannerStatus(ScannerState.Stopped);
        }

        public void SetCommunicationPhase(ScannerSpeed scannerSpeed)
        {
            // Any speed other than Fast puts output in slow mode.
            state.OutputIsInSlowMode = scannerSpeed != ScannerSpeed.Fast;
        }

        public void SetScannerStatus(ScannerState scannerState)
        {
            status = scannerState;
            ScannerStatusChanged?.Invoke(this, new ScannerStatusArgs(scannerState, IsScanning));
        }

        #region IManualScanner

        public void IdentifyDevices() => domainPhaseFactory.CreateIdentifyDevicesPhase().Start();

        public void AssignDeviceParams() => domainPhaseFactory.CreateAssignDeviceParamsPhase().Start();

        public void UpdateDscTable() => domainPhaseFactory.CreateUpdateDscTablePhase().Start();

        public void ReadEpm() => domainPhaseFactory.CreateReadEpmPhase().Start();

        public void IdentifyControllers() => domainPhaseFactory.CreateIdentifyControllersPhase().Start();

        public void ReadPdRealData() => domainPhaseFactory.CreateReadPdRealDataPhase().Start();

        public void ReadTopology() => domainPhaseFactory.CreateReadTopologyPhase().Start();

        public void ReadDetails() => domainPhaseFactory.CreateReadDetailsPhase().Start();

        public void ReadImRecords() => domainPhaseFactory.CreateReadImRecordsPhase().Start();

        public void ReadModules() => domainPhaseFactory.CreateReadModulesPhase().Start();

        public void Idle() => domainPhaseFactory.CreateIdlePhase().Start();

        public void SetCommunicationPhase(bool isSlower) => SetCommunicationPhase(isSlower ? ScannerSpeed.Slower : ScannerSpeed.Fast);

        /// <summary>
        /// Feeds the frames of a pcap file to the classifiers as if they had been received.
        /// </summary>
        public void ReadCaptureFile(string filePath)
        {
            // Set only while the file is replayed; finally resets it even when reading or
            // classifying throws.
            Settings.IsCapture = true;
            try
            {
                foreach (var packet in ReadDumpFile(filePath))
                {
                    classifier.Classify(packet);
                }
            }
            finally
            {
                Settings.IsCapture = false;
            }
        }

        /// <summary>
        /// The frames of a classic pcap file (as PacketDumpFile writes it), in file order.
        /// </summary>
        public static IEnumerable<Packet> ReadDumpFile(string filePath)
        {
            // An iterator: the file is opened and the header checked only on first enumeration,
            // and closed when enumeration ends or is disposed.
            using (var reader = new BinaryReader(File.OpenRead(filePath)))
            {
                // The 24-byte global header must begin with the microsecond magic read in
                // little-endian order, so nanosecond or big-endian files are refused.
                if (reader.BaseStream.Length < 24 || reader.ReadUInt32() != 0xA1B2C3D4u)
                    throw new InvalidDataException("Not a pcap file: " + filePath);

                // The rest of the header is skipped, including the link type; every frame is taken
                // as Ethernet.
                reader.ReadBytes(20);
                // Each record header is 16 bytes: seconds, microseconds, captured length, original
                // length. A tail shorter than that is ignored.
                while (reader.BaseStream.Length - reader.BaseStream.Position >= 16)
                {
                    var seconds = reader.ReadUInt32();
                    var micros = reader.ReadUInt32();
                    var length = (int)reader.ReadUInt32();
                    reader.ReadUInt32();
                    // A truncated last record yields only the bytes present.
                    var data = reader.ReadBytes(length);
                    // Ticks are 100 ns, so 250 microseconds add 2500 ticks.
                    var timestamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).AddTicks(micros * 10L).ToLocalTime();
                    yield return new Packet(data, timestamp, new DataLink(DataLinkKind.Ethernet));
                }
            }
        }

        #endregion

        #region INetworkScanner

        public void SetDeviceParameters(DcpParameters parameters, DcpCallback dcpCallback)
        {
            WithDevice(parameters.Mac, d => Processors.DcpProcessor.SetDeviceParameters(d, parameters, dcpCallback));
        }

        public void FactoryReset(string mac) => WithDevice(mac, d => Processors.DcpProcessor.FactoryReset(d));

        public void ResetToFactory(string mac, ushort parameters) => WithDevice(mac, d => Processors.DcpProcessor.ResetToFactory(d, parameters));

        public void IndicateDevice(string mac) => WithDevice(mac, d => Processors.DcpProcessor.IndicateDevice(d));

        public void StopIndicateDevice(string mac) => WithDevice(mac, d => Processors.DcpProcessor.StopIndicateDevice(d));

        public void ReadImplicit(string mac, uint api, ushort slot, ushort subslot, ushort index, string tracePath, FrameCallback frameCallback, bool forceRefresh = false)
        {
            WithDevice(mac, d => Processors.ReadImplicitProcessor.SendReadImplicitRequestWithEpmCheck(
                new RecordParameters(d, api, slot, subslot, index, tracePath, frameCallback, 0, false, true, forceRefresh)));
        }

        public void ReadImplicit(string mac, IScannerRecordParameters parameters)
        {
            WithDevice(mac, d =>
            {
                // The parameters object is changed in place: its Device is set to the device
                // found.
                parameters.Device = d;
                Processors.ReadImplicitProcessor.SendReadImplicitRequestWithEpmCheck(parameters);
            });
        }

        public void DiscardReadImplicit(FrameCallback frameCallback)
        {
            Processors.ReadImplicitProcessor.DiscardOnDemandCallback(frameCallback);
            // A pending request may sit in either processor, so the callback is dropped from both.
            Processors.PnioProcessor.DiscardRequest(frameCallback);
        }

        public void ReadRecord(string mac, uint api, ushort slot, ushort subslot, ushort index, string tracePath, FrameCallback frameCallback, bool keepConnection,
            bool forceRefresh, ushort length = 0, string arUuid = "")
        {
            WithDevice(mac, d => SendRecord(new RecordParameters(d, api, slot, subslot, index, tracePath, frameCallback, length, keepConnection, true, forceRefresh, arUuid)));
        }

        public void ReadRecord(string mac, IScannerRecordParameters parameters)
        {
            WithDevice(mac, d =>
            {
                parameters.Device = d;
                SendRecord(parameters);
            });
        }

        public void WriteRecord(string mac, uint api, ushort slot, ushort subslot, ushort index, string tracePath, FrameCallback frameCallback, byte[] recordData,
            bool keepConnection, bool waitForFack = true, string arUuid = "")
        {
            WithDevice(mac, d => SendRecord(new RecordParameters(d, api, slot, subslot, index, tracePath, frameCallback, recordData, keepConnection, waitForFack, arUuid)));
        }

        /// <summary>
        /// Takes the same path as ReadRecord; the direction comes from the parameters.
        /// </summary>
        public void WriteRecord(string mac, IScannerRecordParameters parameters) => ReadRecord(mac, parameters);

        public void SendConnect(string mac, string tracePath, FrameCallback frameCallback, string arUuid = "")
        {
            WithDevice(mac, d => Processors.PnioProcessor.SendSingleStep(new RecordParameters(d, tracePath, frameCallback, RecordOperation.Read, true, false, arUuid), true));
        }

        public void SendRelease(string mac, string tracePath, FrameCallback frameCallback, bool keepTrace = false, string arUuid = "")
        {
            WithDevice(mac, d => Processors.PnioProcessor.SendSingleStep(new RecordParameters(d, tracePath, frameCallback, RecordOperation.Read, false, keepTrace, arUuid), false));
        }

        /// <summary>
        /// Sends a wake-on-LAN magic packet (six 0xFF bytes, then the MAC sixteen times) to all.
        /// </summary>
        public void WakeOnLan(string mac)
        {
            // Parts are split on ':' or '-' and read as hex. Six parts give a payload of 6 + 16 ×
            // 6 = 102 bytes.
            var target = mac.Split(':', '-').Select(p => Convert.ToByte(p, 16)).ToArray();
            var data = Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(target, 16).SelectMany(b => b)).ToArray();
            var ethernet = LayerBuilder.BuildEthernetLayer(DataManager.MacAddress, ScannerSettings.Ipv4BroadcastMacAddress);
            // 0x0842 is the EtherType used for wake-on-LAN. It is set by hand because the payload
            // layer supplies none.
            ethernet.EtherType = (EthernetType)0x0842;
            communication.HighBuffer.Enqueue(new PacketBuilder(ethernet, LayerBuilder.BuildPayloadLayer(data)).Build(DateTime.Now));
        }

        public void GetNextSnmp(string ipAddress, string oid, SnmpCallback snmpCallback) => Processors.SnmpProcessor.GetNext(ipAddress, oid, snmpCallback);

        public void GetNextSubtreeSnmp(string ipAddress, string oid, SnmpCallback snmpCallback) => Processors.SnmpProcessor.GetNextSubTree(ipAddress, oid, snmpCallback);

        #endregion

        public void Dispose()
        {
            // Disconnect stops the scan and both sides before they are disposed.
            Disconnect();
            (consumer as IDisposable)?.Dispose();
            producer.Dispose();
        }

        private void SendRecord(IScannerRecordParameters parameters)
        {
            Processors.PnioProcessor.SendRecordRequest(parameters, !IsScanning || status == ScannerState.Idle);
        }

        private void WithDevice(string mac, Action<IScannerDevice> action)
        {
            // Matched by chassis id in any letter case, on a copy of the list. An unknown MAC does
            // nothing, and no callback is invoked.
            var device = DataManager.Devices.ToList().FirstOrDefault(d => string.Equals(d.ChassisId, mac, StringComparison.InvariantCultureIgnoreCase));
            if (device != null)
            {
                action(device);
            }
        }

        private void HandleException(Exception exception)
        {
            // Null-conditional because the utilities hold this handler before Processors is
            // assigned in the constructor.
            Processors?.ScannerUtilities.Logger.LogException(exception);
        }
    }
}
