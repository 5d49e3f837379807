using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Dorroro.Common.Interfaces;
using Dorroro.Core;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Dorroro.IoCheckerApplication;
using Dorroro.Tests.Core;
using Dorroro.Tests.Scanner;
using ModulesInterop.DataItemProcessing.Domain;
using ModulesInterop.DataItemProcessing.Factories;
using Prism.Ioc;
using Velteza.Common.Interfaces;
using Velteza.Gsdml.Domain;
using Velteza.Oms.Domain;
using Velteza.Oms.Managers;
using Velteza.Oms.Native;
using Velteza.Oms.OmsErrorDecoders.Factories;
using Velteza.Oms.Scanner;
using Velteza.Scanner.Common.Interfaces;
using Xunit;

namespace Dorroro.Tests.Oms
{
    /// <summary>
    /// The jobs that go over OMS (the S7 online services) on the stand-in network of
    /// Data/Oms/standin-network.xml, whose CPU cpu-1 answers from its rack: a power supply without
    /// I&amp;M data (slot 0), the CPU with its on-board DI 8/DQ 8/AI 1 (slot 1) and a DI 16 (slot 2).
    /// </summary>
    [Collection("StandInNetwork")]
    public class OmsJobsTests
    {
        private const string CpuIp = "192.168.0.5";

        [Fact]
        public void OmsScannerReadsTheRackOfTheControllersInTheOnlineTopology()
        {
            OnOmsNetwork(() =>
            {
                // The core as DorroroCore joins it (without a bootstrapper, as the interop starts it).
                new DorroroCore(null, null);
                var container = ContainerLocator.Container;
                var adapters = container.Resolve<INetworkAdaptersManager>();
                adapters.SelectAdapter(adapters.AvailableAdapters.Single());
                container.Resolve<IOptionsManagerV2>().SetOptionValue("ReadOmsInfoFromControllers", true, false);
                var topologyManager = container.Resolve<ITopologyManager>();
                var scannerManager = NetworkScannerManagerTests.CreateOnDispatcherThread(() =>
                {
                    var created = (NetworkScannerManager)container.Resolve<INetworkScannerManager>();
                    created.Init();
                    return created;
                });
                var omsManager = (OmsScannerManager)((IScannerAuxiliaryCoreManager)container.Resolve<IAuxiliaryCoreManager>()).OmsManager;
                var scanner = scannerManager.Scanner;
                ScannerJobsTests.RunAndWait(scanner.Processors.DcpProcessor, scanner.IdentifyDevices);
                // What the cycle's end (through the dispatcher) and the controller phase's interface
                // table (through WeakEventManager) give the online topology under WPF.
                topologyManager.OnlineTopology.AddDevices(scanner.DataManager.Devices);
                var cpu = (Device)topologyManager.OnlineTopology.DeviceCollection.Single(d => d.NameOfStation == "cpu-1");
                cpu.AddInterface(new PnInterface { NameOfStation = cpu.NameOfStation, IpAddress = cpu.IpAddress, NetworkMask = cpu.NetworkMask, IsLocal = cpu.IsLocal });
                var modulesBefore = cpu.Modules.Count;

                // The scanner's idle request: no PG/PC interface driver is installed here, so the
                // check that stays in force lets no OMS session start.
                omsManager.Scan();
                Assert.Equal(modulesBefore, cpu.Modules.Count);

                // What the request runs beneath the check.
                omsManager.ReadControllers(container.Resolve<IOmsScannerManagerUtilities>().Devices);

                Assert.Equal(new[] { "1 CPU: 1,2", "2 DI 16: 1" }, cpu.ScannerModules.Select(m => m.SlotNumber + " " + m.Name + ": " + string.Join(",", m.Submodules.Select(s => s.SubslotNumber))));
                var rack = cpu.ScannerModules.Single(m => m.SlotNumber == 2).ImData;
                Assert.Equal("DI-16", rack.OrderID);
                Assert.Equal("DI0002", rack.SerialNumber);
                Assert.Equal("0x002A", rack.ManufacturerID);
            });
        }

        [Fact]
        public void OnBoardIoCheckReadsTheInputsAndSetsAnOutputOfTheStandInCpu()
        {
            OnOmsNetwork(() =>
            {
                // What IoCheckOmsManager does beneath its dispatcher: the session with the CPU
                // (formatting its memory card), the rack of the tested device, the configuration of
                // its on-board DI 8/DQ 8/AI 1 and the channels' values.
                var session = new OmsSessionManager();
                var config = new OmsConfiguration("stand-in adapter", CpuIp, "Dorroro IO Test", false);
                Assert.True(session.InitializeWithFormat(config, new ErrorParserFactory().Create()).IsSuccess);
                var omsModule = session.Devices.Single(d => d.NetworkParameters.Any(p => p.NameOfStation == "cpu-1")).Modules.Single(m => m.SlotNumber == 1);
                Assert.Equal("CPU-1516", omsModule.Submodules[0].ImData.OrderNumber);

                var device = new Device { NameOfStation = "cpu-1" };
                // The CPU module as IoCheckOmsManager.CreateModules makes it, with the IO data of its
                // GSDML submodule.
                var module = new Module { ModuleIndex = 1, ModuleName = "CPU", ConfigurationRecords = new ModuleConfigurationRecords() };
                var submodule = new Submodule { SubslotNumber = 2, ConfigurationRecords = new ModuleConfigurationRecords() };
                submodule.IoDataInfo.Input.Add(new DataItem { DataType = ModuleParameterDataType.Unsigned8, UseAsBits = true });
                var analogInput = new DataItem { DataType = ModuleParameterDataType.Integer16 };
                submodule.IoDataInfo.Input.Add(analogInput);
                submodule.IoDataInfo.Output.Add(new DataItem { DataType = ModuleParameterDataType.Unsigned8, UseAsBits = true });
                module.Submodules.Add(submodule);
                device.Modules.Add(module);
                Assert.True(session.Configure(new List<OmsDeviceConfig> { new IoCheckOmsSettings().CreateDeviceSettings(device, false) }).IsSuccess);

                var channels = omsModule.Submodules.Single(s => s.SubslotNumber == 2).Channels;
                Assert.Equal(17, channels.Count);
                session.RefreshInputChannels();
                // The entry's inputs A5 6C 00: bits 0, 2, 5 and 7, then the analog value 0x6C00,
                // which the data item processor takes as its units (as IoCheckOmsDataProcessor does).
                Assert.Equal(new[] { true, false, true, false, false, true, false, true }, channels.Where(c => !c.IsOutput && c.IsBit).Select(session.GetDigitalChannel));
                new DataItemProcessorFactory().Create().SetDataItemUnits(new DataItemUnitsData(analogInput, session.GetChannelValue(channels.Single(c => !c.IsOutput && !c.IsBit))));
                Assert.Equal((short)27648, analogInput.Value);
                session.SetDigitalChannel(channels.Where(c => c.IsOutput).ElementAt(3), true);
                var cpu = OmsStandInCpu.Find(CpuIp);
                Assert.Equal(new byte[] { 0x08 }, cpu.FindSubmodule(1, 2).Outputs);
                Assert.True(cpu.IsInRun);
                Assert.Equal((int)CpuSwitchStateEnum.Run, session.GetCpuSwitchMode().Value);

                // What the IO check's end does: the CPU back to factory settings, its outputs gone.
                session.ResetToFactorySettingsWithoutInit();
                session.DisposeSession();
                Assert.Empty(cpu.FindSubmodule(1, 2).Outputs);
                Assert.False(cpu.IsInRun);
            });
        }

        [Fact]
        public void PgPcCheckFindsNoDriverAndInstallsNoRegistryKey()
        {
            // No message box service: without the driver no question may be asked.
            var checker = new DorroroPGPCChecker(null, new OmsSessionManager());

            // Without the driver the registry keys are not offered and nothing is installed.
            var result = checker.InstallPGPCRegKey();

            Assert.True(result.IsFailure);
            Assert.Equal("PG/PC is not installed!", result.ErrorMessage);
        }

        /// <summary>
        /// Runs a test on this class's network and gives the variable back afterwards: the scanner
        /// test classes whose helpers it uses name their own network once, when first used.
        /// </summary>
        private static void OnOmsNetwork(Action test)
        {
            RuntimeHelpers.RunClassConstructor(typeof(ScannerJobsTests).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(NetworkScannerManagerTests).TypeHandle);
            var previous = Environment.GetEnvironmentVariable("DORRORO_STANDIN_NETWORK");
            Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Oms", "standin-network.xml"));
            try
            {
                test();
            }
            finally
            {
                Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", previous);
            }
        }
    }
}
