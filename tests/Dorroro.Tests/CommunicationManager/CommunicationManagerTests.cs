using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core;
using Dorroro.Core.CommunicationManager;
using Dorroro.Core.Gsdml;
using Dorroro.Core.ProfiEnergy.DataProcessors;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Core.ProfiEnergy.Phases;
using Dorroro.Core.ProfiEnergy.States.Abstract;
using Dorroro.Core.ProfiEnergy.States.Concrete;
using Dorroro.Core.VendorManager;
using Dorroro.Domain;
using Dorroro.Domain.ProfiEnergy;
using Dorroro.Tests.Scanner;
using Microsoft.Practices.Unity;
using PcapDotNet.Packets.PnioCm;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums;
using Velteza.Common.Base;
using Velteza.Scanner.Domain;
using Velteza.Network.Communication.Utilities;
using Velteza.Services.Localization;
using Xunit;

namespace Dorroro.Tests.CommunicationManager
{
    /// <summary>
    /// CommunicationManager as DorroroCore registers it (over NetworkCoreManager with the vendor
    /// table and the diagnosis data manager) on the stand-in network of
    /// Data/CommunicationManager/standin-network.xml.
    /// </summary>
    [Collection("StandInNetwork")]
    public partial class CommunicationManagerTests : IDisposable
    {
        private const string CmDeviceMac = "02:1B:1B:50:00:01";
        private static readonly string NetworkFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CommunicationManager", "standin-network.xml");
        private readonly string previousNetwork = Environment.GetEnvironmentVariable("DORRORO_STANDIN_NETWORK");
        private readonly NetworkCoreManager core;
        private readonly global::Dorroro.Core.CommunicationManager.CommunicationManager manager;

        public CommunicationManagerTests()
        {
            Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", NetworkFile);
            core = new NetworkCoreManager(new VendorTableManager(), new DeviceDiagnosticDataManager(new GsdmlManager(LanguageManager.Instance)));
            var adapters = new NetworkAdaptersManager(core);
            adapters.SelectAdapter(adapters.AvailableAdapters.Single());
            manager = new global::Dorroro.Core.CommunicationManager.CommunicationManager(core);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", previousNetwork);
        }

        [Fact]
        public void ReadingDeviceDataGivesTheValuesOfItsEntry()
        {
            var device = CreateDevice(CmDeviceMac, "192.168.0.5");
            var dap = device.Modules.Single();

            var im = Run(4, t => manager.GetModuleImRecords(t, device, dap));
            Assert.Equal(4, im.Finished.Count);
            Assert.Equal("IM-155-6", dap.IMRecord.OrderID.Trim());
            Assert.Equal("CM0001", dap.IMRecord.SerialNumber.Trim());
            Assert.Equal("Conveyor 3", dap.IMRecord.Function.Trim());
            Assert.Equal("Hall B", dap.IMRecord.Location.Trim());
            Assert.Equal("2026-12-01 08:00", dap.IMRecord.InstallationDate.Trim());
            Assert.Equal("Infeed station", dap.IMRecord.Descriptor.Trim());

            var diagnosis = Run(1, t => manager.GetDeviceDiagnosticBuffer(t, device)).Finished.Single();
            Assert.Equal(Operation.DiagBufer, diagnosis.OperationType);
            var channel = device.DiagnosticEntries.Single(e => e.SlotNumber == 1);
            Assert.Equal(new ushort[] { 1, 2, 0x0002 }, new[] { channel.SubslotNumber, channel.ChannelNumber, channel.ErrorType });
            Assert.Equal("Undervoltage", channel.ErrorText);
            var extended = device.DiagnosticEntries.Single(e => e.SlotNumber == 0);
            Assert.Equal(new ushort[] { 0x8000, 0x8002, 0x8000 }, new[] { extended.SubslotNumber, extended.ErrorType, extended.ExtErrorType });
            Assert.StartsWith("Media redundancy mismatch", extended.ErrorText);
            Assert.EndsWith("(fault)", extended.HelpText);

            Assert.Single(Run(1, t => manager.GetDeviceArDataRecord(t, device)).Finished);
            Assert.Equal(new[] { "engineering", "plc-1" }, device.ArData.ArConnections.Select(c => c.InitiatorStationName).OrderBy(n => n));
            Assert.True(device.ArData.ArConnections.Single(c => c.InitiatorStationName == "plc-1").IsCpuInRunState);

            Assert.Single(Run(1, t => manager.GetDeviceModulesRecord(t, device, dap)).Finished);
            Assert.Equal(new[] { 0, 1 }, device.Modules.Select(m => m.ModuleIndex).OrderBy(s => s));
            Assert.Equal(0x301u, ((Velteza.Scanner.Domain.Interfaces.IScannerModule)device.Modules.Single(m => m.ModuleIndex == 1)).ModuleIdentNumber);
        }

        [Fact]
        public void ARecordTheDeviceDoesNotHoldEndsInAFailure()
        {
            var plain = CreateDevice("02:1B:1B:60:00:01", "192.168.0.6");
            var emptyDiagnosis = Run(1, t => manager.GetDeviceDiagnosticBuffer(t, plain)).Failed.Single();
            Assert.Equal(FailureType.RequestedRecordNotFound, emptyDiagnosis.TypeOfFailure);

            var unknownIndex = Run(1, t => manager.GetGenericImplicitRecord(t, plain, 0, 0, 1, 0x7777, string.Empty)).Failed.Single();
            Assert.Equal(FailureType.ConnectionLevel, unknownIndex.TypeOfFailure);
        }

        [Fact]
        public void WritingIm1ChangesWhatTheNextReadGives()
        {
            var device = CreateDevice(CmDeviceMac, "192.168.0.5");
            var dap = device.Modules.Single();
            var im1 = new Im1Record { ImTagFunction = "Palletizer", ImTagLocation = "Hall C" };

            var write = Run(1, t => manager.SetGenericRecord(t, device, 0, 0, 1, 0xAFF1, im1.GetBytes(), string.Empty, false)).Finished.Single();
            Assert.Equal(0xAFF1, write.Response.ResponsePacket.RpcDatagram().PnioWrite.PnioWriteRes.Single().Index);

            Run(4, t => manager.GetModuleImRecords(t, device, dap));
            Assert.Equal("Palletizer", dap.IMRecord.Function.Trim());
            Assert.Equal("Hall C", dap.IMRecord.Location.Trim());
        }

        [Fact]
        public void IoLinkMasterPortConfigurationIsRead()
        {
            var device = CreateDevice(CmDeviceMac, "192.168.0.5");
            var master = new Module { ModuleIndex = 1, Category = Velteza.Gsdml.Domain.ModuleCategory.IOLinkMaster };
            master.AddSubmodule(new Submodule { SubslotNumber = 1 });
            device.AddModule(master);

            Assert.Single(Run(1, t => manager.GetIoLinkMasterPortConfigurationRecords(t, device)).Finished);
            Assert.True(master.IsPortConfigurationAvailable);
            Assert.Equal(new uint[] { 0x0136, 0, 0x0888 }, master.PortConfigurations.Select(p => p.VendorId));
            Assert.Equal(0x000207u, master.PortConfigurations.Single(p => p.PortNumber == 3).DeviceId);
        }

        [Fact]
        public void ProfiEnergyCommandWriterSendsItsCommandToTheDevice()
        {
            // The scanner tests' class constructor names their network: this test's is named again.
            var scanner = ScannerJobsTests.Connect();
            Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", NetworkFile);
            CommunicationFilter cmOnly = d => d.NameOfStation == "io-cm";
            ScannerJobsTests.RunAndWait(scanner.Processors.DcpProcessor, scanner.IdentifyDevices);
            ScannerJobsTests.RunAndWait(scanner.Processors.EpmProcessor, () => scanner.Processors.EpmProcessor.SendLookupRequests(cmOnly));
            var device = (Device)scanner.DataManager.Devices.Single(d => d.NameOfStation == "io-cm");
            var ticket = new CommunicationTicket();
            var writer = new ProfiEnergyCommandWriter(ticket, device, 0, 0, 1, EServiceRequestId.PeIdentify, string.Empty, false, 5000);
            CommunicationFinishedEventArgs finished = null;
            var done = new ManualResetEventSlim();
            writer.CommunicationFinished += (s, e) => { finished = e; done.Set(); };
            writer.CommunicationFailure += (s, e) => done.Set();

            writer.Start();

            Assert.True(done.Wait(10000));
            Assert.Equal(Operation.PEWriteData, finished.OperationType);
            Assert.Equal(0x80A0, finished.Response.ResponsePacket.RpcDatagram().PnioWrite.PnioWriteRes.Single().Index);
            var answer = Run(1, t => manager.GetGenericImplicitRecord(t, device, 0, 0, 1, 0x80A0, string.Empty)).Finished.Single();
            var record = answer.Response.ResponsePacket.PnioCmImplicitRead().RecordData;
            Assert.Equal(new byte[] { 0x08, 0x01, (byte)EServiceRequestId.PeIdentify }, new[] { record[0], record[1], record[6] });
        }

        [Fact]
        public void ProfiEnergyMeasurementValuesAnsweredInPartsAreAllAskedForOnTheNextRun()
        {
            // io-cm answers one value at a time; the chain is run for one device and then another.
            var write = new WriteGetMeasurementValuesPhase(manager);
            write.RegisterNextPhase(new ReadMeasurementValuesPhase(manager, new GetMeasurementValuesDataProcessor(), write)).RegisterNextPhase(new EndPhase(manager));
            foreach (var device in new[] { CreateDevice(CmDeviceMac, "192.168.0.5"), CreateDevice(CmDeviceMac, "192.168.0.5") })
            {
                device.ProfiEnergyData.ServiceRequestIds.Add(new PeServiceRequestId { Value = 0x10, IsQueryMeasurement = true });
                device.ProfiEnergyData.Measurement.SupportedMeasurementIds.Add(new PeMeasurementIdObject { Id = 1 });
                device.ProfiEnergyData.Measurement.SupportedMeasurementIds.Add(new PeMeasurementIdObject { Id = 7 });
                device.ProfiEnergyData.IsReading = true;

                write.Progress(Result.Ok(), device);

                Assert.True(SpinWait.SpinUntil(() => !device.ProfiEnergyData.IsReading, 10000));
                Assert.Equal(new ushort[] { 1, 7 }, device.ProfiEnergyData.Measurement.MeasurementValues.Select(v => v.Id).OrderBy(i => i));
            }
        }

        [Fact]
        public void ProfiEnergyGetModeReadTheDeviceRefusesIsReadAgain()
        {
            // Nothing was written before the read, so io-cm refuses it (state conflict) each time:
            // the read is retried and, refused six times, the run ends.
            var device = CreateDevice(CmDeviceMac, "192.168.0.5");
            device.ProfiEnergyData.IsReading = true;
            var states = new StateLog(manager);
            var reads = 0;
            EventHandler<CommunicationFinishedEventArgs> onRead = (s, e) => { if (e.OperationType == Operation.ReadGenericRecord) Interlocked.Increment(ref reads); };
            manager.CommunicationFinished += onRead;
            try
            {
                new PeContext(states, states.Create<ReadGetModeState>(), false).Start(device);
                Assert.True(SpinWait.SpinUntil(() => !device.ProfiEnergyData.IsReading, 10000));
            }
            finally
            {
                manager.CommunicationFinished -= onRead;
            }

            Assert.Equal(new[] { typeof(ReadGetModeState), typeof(EndState) }, states.Created);
            Assert.Equal(6, reads);
        }

        private Device CreateDevice(string mac, string ip)
        {
            var device = (Device)core.ProcessingManager.DomainFactory.CreateDevice();
            device.ChassisId = mac;
            ((Velteza.Scanner.Domain.Interfaces.IScannerPnInterfaceBase)device).IpAddress = ip;
            device.DeviceID = 0x0313;
            device.ManufacturerID = 0x002A;
            var dap = new Module { ModuleIndex = 0 };
            dap.AddSubmodule(new Submodule { SubslotNumber = 1 });
            device.AddModule(dap);
            return device;
        }

        /// <summary>
        /// Starts the requests under one ticket and waits for that many events of the ticket.
        /// </summary>
        private (List<CommunicationFinishedEventArgs> Finished, List<CommunicationFailureEventArgs> Failed) Run(int events, Action<CommunicationTicket> start)
        {
            var ticket = new CommunicationTicket();
            var finished = new List<CommunicationFinishedEventArgs>();
            var failed = new List<CommunicationFailureEventArgs>();
            var done = new CountdownEvent(events);
            EventHandler<CommunicationFinishedEventArgs> onFinished = (s, e) => { if (e.Ticket == ticket) { lock (finished) finished.Add(e); done.Signal(); } };
            EventHandler<CommunicationFailureEventArgs> onFailed = (s, e) => { if (e.Ticket == ticket) { lock (failed) failed.Add(e); done.Signal(); } };
            manager.CommunicationFinished += onFinished;
            manager.CommunicationFailure += onFailed;
            try
            {
                start(ticket);
                Assert.True(done.Wait(20000));
            }
            finally
            {
                manager.CommunicationFinished -= onFinished;
                manager.CommunicationFailure -= onFailed;
            }

            return (finished, failed);
        }

        /// <summary>
        /// Creates the states the container way and notes their types.
        /// </summary>
        private sealed class StateLog : IPeStateFactory
        {
            private readonly UnityContainer container = new UnityContainer();

            public StateLog(ICommunicationManager manager)
            {
                container.RegisterInstance(manager);
            }

            public List<Type> Created { get; } = new List<Type>();

            public T Create<T>() where T : PePlainStateBase
            {
                Created.Add(typeof(T));
                return container.Resolve<T>();
            }
        }
    }
}
