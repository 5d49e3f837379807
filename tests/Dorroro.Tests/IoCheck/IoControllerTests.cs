using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dorroro.Core;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Dorroro.IoCheckerApplication;
using Dorroro.IoCheckerApplication.ControllerConfiguration;
using ModulesInterop.DataItemProcessing.Domain;
using ModulesInterop.DataItemProcessing.Factories;
using PcapDotNet.StandIn;
using Prism.Events;
using Velteza.Gsdml.Domain;
using Velteza.Common.Extensions;
using Velteza.Network.Communication.PacketCommunication.Domain;
using Velteza.Network.Controller.Builders;
using Velteza.Network.Controller.Builders.Domain;
using Velteza.Network.Controller.Builders.Utilities;
using Velteza.Network.Controller.Domain;
using Velteza.Network.Profinet.Configurations;
using Velteza.Network.Profinet.Domain.Parameters.Pnio;
using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Services.Localization;
using Xunit;

namespace Dorroro.Tests.IoCheck
{
    /// <summary>
    /// The IO check's controller side as IoCheckIocDataProcessor drives it (its own callbacks go
    /// through Dispatcher.Invoke and WeakEventManager, which Mono lacks): the configuration of the
    /// station's submodules, the ProfinetController on the network core's PROFINET manager, the
    /// inputs decoded by IoCheckIocDataReader and the outputs encoded by the data item processor,
    /// on the stand-in network of Data/IoCheck/ioc-network.xml.
    /// </summary>
    [Collection("StandInNetwork")]
    public class IoControllerTests
    {
        /// <summary>
        /// The reader writes decoded inputs into these items' Value, and outputs are encoded from
        /// Value, so the assertions poll the same instances the submodules hold.
        /// </summary>
        private static readonly DataItem DigitalInput = new DataItem { DataType = ModuleParameterDataType.Unsigned8, Length = 1 };
        private static readonly DataItem DigitalOutput = new DataItem { DataType = ModuleParameterDataType.Unsigned8, Length = 1 };
        private static readonly DataItem AnalogChannel0 = new DataItem { DataType = ModuleParameterDataType.Unsigned16, Length = 2 };
        private static readonly DataItem AnalogChannel1 = new DataItem { DataType = ModuleParameterDataType.Unsigned16, Length = 2 };

        [Fact]
        public void IoCheckOfAStationExchangesInputsOutputsAndAlarms()
        {
            RunOnNetwork(() =>
            {
                // Keys are slot numbers; each slot gets one module whose single submodule sits at
                // subslot 1, and slot 0 has no IO data.
                var submodules = new Dictionary<ushort, Submodule>
                {
                    [0] = Submodule(0x1),
                    [1] = Submodule(0x101, inputs: new[] { DigitalInput }),
                    [2] = Submodule(0x102, outputs: new[] { DigitalOutput }),
                    [3] = Submodule(0x103, inputs: new[] { AnalogChannel0, AnalogChannel1 })
                };
                // The station name must match a device of ioc-network.xml, as found again by name
                // below.
                var run = new Run("io-sp", "192.168.0.40", submodules);
                var reader = new IoCheckIocDataReader();
                // Set before Connect, so the inputs of the first cycles are already decoded.
                run.Actions.IoDataReceived = device =>
                {
                    // Only slots with inputs are read, at api 0 and subslot 1 as configured.
                    foreach (var item in submodules.Where(p => p.Value.IoDataInfo.Input.Any()))
                    {
                        var input = device.GetInputIoData(0, item.Key, 1).Value;
                        // Decodes the bytes into the submodule's DataItems, whose values the
                        // assertions below poll.
                        reader.ProcessIoData(null, null, item.Value, input.Data, input.Status);
                    }
                };
                run.Connect();
                try
                {
                    Assert.True(run.Connected.Wait(5000));
                    // Inputs arrive with network cycles, so they are polled; the message shows the
                    // last decoded values.
                    Assert.True(SpinWait.SpinUntil(() => Equals(DigitalInput.Value, (byte)0xA5) && Equals(AnalogChannel1.Value, (ushort)27648), 5000), "inputs " + DigitalInput.Value + " " + AnalogChannel1.Value);
                    Assert.Equal((ushort)300, AnalogChannel0.Value);

                    DigitalOutput.Value = (byte)0x81;
                    // DigitalOutput's value is encoded to bytes and set on slot 2, subslot 1; the
                    // following cycles carry it to the device.
                    var bytes = new DataItemProcessorFactory().Create().GetDataItemBytes(new DataItemBytesData(DigitalOutput));
                    run.Controller.Devices.Single().GetOutputIoData(0, 2, 1).Value.Data = bytes;
                    var standIn = StandInNetwork.Devices.Single(d => d.NameOfStation == "io-sp");
                    // Outputs(2, 1) is null until the device has taken output data, hence the
                    // null-safe comparison.
                    Assert.True(SpinWait.SpinUntil(() => standIn.Outputs(2, 1)?.SequenceEqual(new byte[] { 0x81 }) == true, 5000), "outputs " + BitConverter.ToString(standIn.Outputs(2, 1) ?? new byte[0]));

                    // io-sp sends two alarms: the first for slot 3, the last a pull alarm for slot
                    // 2.
                    Assert.True(SpinWait.SpinUntil(() => run.Alarms.Count == 2, 5000), "alarms");
                    var alarm = run.Alarms.First();
                    Assert.Equal(new object[] { (ushort)1, (ushort)3, (ushort)1, 0x103u, 0x103u }, new object[] { alarm.AlarmType, alarm.Slot, alarm.Subslot, alarm.ModuleIdentNumber, alarm.SubmoduleIdentNumber });
                    // The configured modules match the station, so no module difference is
                    // reported.
                    Assert.Null(run.ModuleDiff);

                    // The pull alarm of slot 2 as the data processor takes it (its dispatcher part
                    // followed by reading): the alarm log's entry with its description, and the
                    // pulled module's outputs reset, which reach the device as zero.
                    var pull = run.Alarms.Last();
                    // AlarmInfo takes signed ident numbers, hence the casts from the alarm's
                    // unsigned ones.
                    var info = new AlarmInfo { AlarmType = pull.AlarmType, ModuleIdentNumber = (int)pull.ModuleIdentNumber, SlotNumber = pull.Slot, SubmoduleIdentNumber = (int)pull.SubmoduleIdentNumber, SubslotNumber = pull.Subslot };
                    var entry = new AlarmLogEntry(new Alarm(info), new AlarmDecoder(LanguageManager.Instance).GetDescription(info));
                    Assert.Equal(new object[] { 3, 2, "Pull." }, new object[] { entry.Type, entry.SlotNumber, entry.Description });
                    // Only slot 2's submodule belongs to the pulled module, so only DigitalOutput
                    // is reset.
                    var pulled = new Module { ModuleIndex = 2 };
                    pulled.Submodules.Add(submodules[2]);
                    // Called on a processor with null collaborators; the reset values are encoded
                    // again on the next line and must reach the device as 0.
                    new IoCheckIocDataProcessor(new EventAggregator(), null, null, null, null, null, null, LanguageManager.Instance).ResetOutputs(pulled);
                    run.Controller.Devices.Single().GetOutputIoData(0, 2, 1).Value.Data = new DataItemProcessorFactory().Create().GetDataItemBytes(new DataItemBytesData(DigitalOutput));
                    Assert.True(SpinWait.SpinUntil(() => standIn.Outputs(2, 1)?.SequenceEqual(new byte[] { 0 }) == true, 5000), "reset outputs " + BitConverter.ToString(standIn.Outputs(2, 1) ?? new byte[0]));
                }
                finally
                {
                    // Disconnect sits in finally so a failed assertion does not leave the AR open
                    // for the next test of the collection.
                    run.Controller.Disconnect();
                }

                // Disconnect has raised its callback by the time it returns, and the device no
                // longer holds an AR.
                Assert.True(run.Disconnected.IsSet);
                Assert.False(StandInNetwork.Devices.Single(d => d.NameOfStation == "io-sp").HasAr);
            });
        }

        [Fact]
        public void StationWhoseModulesDifferGetsTheModuleDifference()
        {
            RunOnNetwork(() =>
            {
                // io-diff does not have the configured slot 1 module, so a module difference for
                // slot 1 is expected.
                var run = new Run("io-diff", "192.168.0.41", new Dictionary<ushort, Submodule> { [0] = Submodule(0x1), [1] = Submodule(0x101, inputs: new[] { new DataItem { DataType = ModuleParameterDataType.Unsigned8, Length = 1 } }) });
                run.Connect();
                try
                {
                    Assert.True(run.Connected.Wait(5000));
                    Assert.True(SpinWait.SpinUntil(() => run.ModuleDiff != null, 2000));
                    var module = run.ModuleDiff.Apis.Single().Modules.Single();
                    Assert.Equal((ushort)1, module.Slot);
                    var state = module.Submodules.Single().SubmoduleState;
                    Assert.Equal(2, state.IdentInfo);
                    Assert.True(state.ArInfo > 1);
                }
                finally
                {
                    run.Controller.Disconnect();
                }
            });
        }

        /// <summary>
        /// A module's write and read records as the data processor sends them over the AR with
        /// each sent cycle, and what its callbacks take from the answers: the write status, then
        /// the record data that the device keeps.
        /// </summary>
        [Fact]
        public void ModuleRecordsGoOverTheAr()
        {
            RunOnNetwork(() =>
            {
                var run = new Run("io-sp", "192.168.0.40", new Dictionary<ushort, Submodule> { [0] = Submodule(0x1), [1] = Submodule(0x101, inputs: new[] { new DataItem { DataType = ModuleParameterDataType.Unsigned8, Length = 1 } }) });
                run.Connect();
                try
                {
                    Assert.True(run.Connected.Wait(5000));
                    var device = run.Controller.Devices.Single();
                    // Callbacks run off the test thread; the collection hands each answer over,
                    // with null for an error or a timeout.
                    var answers = new BlockingCollection<byte[]>();
                    device.WriteRecord(new ArWriteRequestParameters { ResponseCallback = r => answers.Add(r.Responses.Last().Packet.PnioWriteStatus().Status.ToBytes(false)), ErrorCallback = p => answers.Add(null), TimedOutCallback = p => answers.Add(null), Api = 0, Slot = 1, Subslot = 1, Index = 2, Data = new byte[] { 0x12, 0x34 } });
                    Assert.True(answers.TryTake(out var status, 5000));
                    // The write status is compared as its four bytes, all zero.
                    Assert.Equal(new byte[4], status);

                    // Reads back index 2 of slot 1, subslot 1 as just written; DataLength 2
                    // matches the two bytes.
                    device.ReadRecord(new ArReadRequestParameters { ResponseCallback = r => answers.Add(r.Responses.Last().Packet.PnioReadResponse().RecordData), ErrorCallback = p => answers.Add(null), TimedOutCallback = p => answers.Add(null), Api = 0, Slot = 1, Subslot = 1, Index = 2, DataLength = 2 });
                    Assert.True(answers.TryTake(out var data, 5000));
                    Assert.Equal(new byte[] { 0x12, 0x34 }, data);
                }
                finally
                {
                    run.Controller.Disconnect();
                }
            });
        }

        [Fact]
        public void UnknownStationFailsToConnect()
        {
            RunOnNetwork(() =>
            {
                // No device of ioc-network.xml answers to this name.
                var run = new Run("io-none", "192.168.0.49", new Dictionary<ushort, Submodule> { [0] = Submodule(0x1) });
                run.Connect();
                // Failure is reported only after the controller gives up, so this wait is longer
                // than for connecting.
                Assert.True(run.Failed.Wait(8000));
                Assert.False(run.Connected.IsSet);
            });
        }

        /// <summary>
        /// Each submodule sits at subslot 1 with empty configuration records; inputs and outputs
        /// default to none.
        /// </summary>
        private static Submodule Submodule(int ident, DataItem[] inputs = null, DataItem[] outputs = null)
        {
            var submodule = new Submodule { SubslotNumber = 1, SubmoduleIdentNumber = ident, ConfigurationRecords = new ModuleConfigurationRecords(), IoDataInfo = new IoData() };
            foreach (var item in inputs ?? new DataItem[0])
            {
                submodule.IoDataInfo.Input.Add(item);
            }

            foreach (var item in outputs ?? new DataItem[0])
            {
                submodule.IoDataInfo.Output.Add(item);
            }

            return submodule;
        }

        /// <summary>
        /// The stand-in network of this class; the file of the other classes is put back after.
        /// </summary>
        private static void RunOnNetwork(Action test)
        {
            var previous = Environment.GetEnvironmentVariable("DORRORO_STANDIN_NETWORK");
            // An absolute path from the base directory, so the current directory does not matter.
            Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "IoCheck", "ioc-network.xml"));
            try
            {
                test();
            }
            finally
            {
                Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", previous);
            }
        }

        /// <summary>
        /// One station as the IO check configures it (IoTestConfigurationDevice's AR values) and the
        /// controller the data processor creates on the network core.
        /// </summary>
        private class Run
        {
            private readonly IProfinetControllerConfiguration configuration;

            public Run(string name, string ip, Dictionary<ushort, Submodule> submodules)
            {
                // Single requires exactly one available adapter on the network.
                var core = new NetworkCoreManager(null, null);
                var adapters = new NetworkAdaptersManager(core);
                adapters.SelectAdapter(adapters.AvailableAdapters.Single());
                // The controller runs on the PROFINET manager that the core offers through its
                // scanner interface.
                this.Controller = new ProfinetController(((IScannerNetworkCoreManager)core).ProfinetManager);

                // One module per slot; the module ident is taken from its submodule's ident.
                var modules = submodules.Select(p => (IProfinetConfigurationModule)new IoTestConfigurationModule
                {
                    Api = 0,
                    Slot = p.Key,
                    ModuleIdentNumber = (uint)p.Value.SubmoduleIdentNumber,
                    Submodules = new List<IProfinetConfigurationSubmodule> { new IoTestConfigurationSubmodule(p.Value) }
                }).ToList();
                var device = new IoTestConfigurationDevice
                {
                    NameOfStation = name,
                    IpAddress = ip,
                    SubnetMask = "255.255.255.0",
                    ArUuid = "02:1B:1B:40:00:01".CreateArUuidFromMacAddress(),
                    CmInitiatorObjectUuid = new Uuid("dea00000-6c97-11d1-8271-006400f9002a"),
                    CmInitiatorMacAddress = StandInNetwork.PcMacAddress.ToString(),
                    CmInitiatorUdpRtPort = 34962,
                    CmInitiatorStationName = "dorroro",
                    CmInitiatorActivityTimeoutFactor = 200,
                    ControllerPort = 0xC001,
                    InputCrFrameId = 0xBB80,
                    OutputCrFrameId = 0xBB81,
                    SendClockFactor = 0x20,
                    ReductionRatio = 0x80,
                    ArProperties = 0x11,
                    ArType = BuilderArTypeEnum.IOCARSingle,
                    Modules = modules
                };
                this.configuration = new ProfinetControllerConfigurationBuilder(new IoTestConfigurationController { Devices = new List<IProfinetConfigurationDevice> { device } }).Build();
                // Events let the test thread wait for callbacks raised on the controller's side.
                this.Actions.Connected = p => this.Connected.Set();
                this.Actions.ConnectionFailed = p => this.Failed.Set();
                this.Actions.Disconnected = p => this.Disconnected.Set();
                this.Actions.AlarmReceived = (p, alarm) => this.Alarms.Enqueue(alarm);
                this.Actions.ModuleDiffBlockReceived = (p, diff) => this.ModuleDiff = diff;
            }

            public ProfinetController Controller { get; }

            /// <summary>
            /// Reads the device actions from the built configuration, which is where the callbacks
            /// have to be set.
            /// </summary>
            public Velteza.Network.Profinet.Configurations.Domain.ProfinetDeviceActions Actions => this.configuration.Devices.Single().Actions;

            public ManualResetEventSlim Connected { get; } = new ManualResetEventSlim();

            public ManualResetEventSlim Failed { get; } = new ManualResetEventSlim();

            public ManualResetEventSlim Disconnected { get; } = new ManualResetEventSlim();

            /// <summary>
            /// A ConcurrentQueue, since alarms are enqueued from controller callbacks while the
            /// test polls Count.
            /// </summary>
            public ConcurrentQueue<IDeviceAlarmData> Alarms { get; } = new ConcurrentQueue<IDeviceAlarmData>();

            public IDeviceModuleDiffBlockData ModuleDiff { get; private set; }

            public void Connect()
            {
                // Init comes before Connect and hands over the configuration, callbacks included.
                this.Controller.Init(this.configuration);
                this.Controller.Connect();
            }
        }
    }
}
