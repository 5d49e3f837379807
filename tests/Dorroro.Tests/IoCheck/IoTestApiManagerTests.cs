using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorroro.Common.Events;
using Dorroro.Domain;
using Dorroro.IoCheckerApplication;
using Dorroro.IoCheckerApplication.IoTestManagers;
using ModulesInterop;
using ModulesInterop.ModuleTemplates.DigitalModule.ViewModels;
using Dorroro.Tests.Scanner;
using Prism.Events;
using Velteza.Common.Base;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Domain.Utils;
using Xunit;

namespace Dorroro.Tests.IoCheck
{
    [Collection("StandInNetwork")]
    public class IoTestApiManagerTests
    {
        [Fact]
        public void ChannelsAreReadAndOnlyOutputsAreWritten()
        {
            var output = new DigitalDataViewModel(true) { AbsoluteChannelNumber = 1, ChannelSymbol = "Valve" };
            var input = new DigitalDataViewModel(false) { AbsoluteChannelNumber = 0, ChannelSymbol = "Button" };
            var module = new Module { ModuleIndex = 2 };
            var manager = new IoTestApiManager(new ChannelsCheckManager(input, output), null, null, new EventAggregator(), null);

            Assert.True(manager.SetChannel(module, 1, "1").IsSuccess);
            Assert.False(manager.SetChannel(module, 0, "1").IsSuccess);
            Assert.False(manager.SetChannel(module, 1, "on").IsSuccess);

            var channels = manager.GetChannels(module).Value;
            Assert.Equal(new[] { "Button", "Valve" }, channels.Select(p => p.ChannelName));
            Assert.Equal("In", channels[0].IoType);
            Assert.Equal("Digital", channels[1].ChannelType);
            Assert.Equal("1", manager.GetChannel(module, 1).Value.Value);
            Assert.False(manager.GetChannel(module, 7).IsSuccess);
        }

        [Fact]
        public void StationIsReadyOnlyWhenSupportedFreeAndAddressed()
        {
            var manager = new IoTestApiManager(null, null, null, new EventAggregator(), null);
            var device = new Device { DeviceID = 0x0101, NameOfStation = "et200sp", IPAddress = "192.168.0.10", NetworkMask = "255.255.255.0", InterfaceRole = Velteza.Scanner.Domain.ScannerInterfaceRole.Device };

            Assert.False(manager.IsStationIoTestPossible(device).IsSuccess);

            device.DeviceID = 0x0313;
            Assert.True(manager.IsStationIoTestReady(device).IsSuccess);

            device.NetworkMask = "0.0.0.0";
            Assert.False(manager.IsStationIoTestReady(device).IsSuccess);

            device.NetworkMask = "255.255.255.0";
            device.ArData.ArConnections.Add(new ArConnection { InitiatorStationName = "plc-1" });
            Assert.Contains("plc-1", manager.IsStationIoTestReady(device).ErrorMessage);
        }

        [Fact]
        public void ParametersAreRefusedWhileNoDeviceIsSelected()
        {
            var manager = new IoTestApiManager(null, null, new IoCheckDataManager(), new EventAggregator(), null);

            Assert.False(manager.SetParameters("<Modules />").IsSuccess);
        }

        /// <summary>
        /// The API's stations and modules of the scanned stand-in network (Data/Scanner): the
        /// controller is no station to test, io-1 (device 787) is supported and ready, the device
        /// without a name of station is supported but not ready.
        /// </summary>
        [Fact]
        public void StationsAndModulesOfTheScannedNetwork()
        {
            var scanner = ScannerJobsTests.Connect();
            var processors = scanner.Processors;
            ScannerJobsTests.RunAndWait(processors.DcpProcessor, scanner.IdentifyDevices);
            CommunicationFilter ioDevices = d => !d.InterfaceRole.IsHandledLikeController();
            ScannerJobsTests.RunAndWait(processors.EpmProcessor, () => processors.EpmProcessor.SendLookupRequests(ioDevices));
            ScannerJobsTests.RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(ioDevices, 0xF821, true, true));
            ScannerJobsTests.RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(ioDevices, 0xF000, true, false));
            var devices = scanner.DataManager.Devices.Cast<IDevice>().OrderBy(d => d.IpAddress).ToList();
            var manager = new IoTestApiManager(null, null, null, new EventAggregator(), null);

            var stations = manager.GetIoTestApiStations(devices, devices);

            Assert.Equal(new[] { "0 plc-1 False False", "1 io-1 True True", "2  True False" }, stations.Select(p => p.Id + " " + p.NameOfStation + " " + p.IsIoTestPossible + " " + p.IsIoTestReady));
            Assert.Equal("192.168.0.2", stations[1].IpAddress);
            // The API gives each module's category by its own name (an alias on one value printed another).
            devices[1].Modules[0].Category = Velteza.Gsdml.Domain.ModuleCategory.InterfaceModule;
            var modules = manager.GetIoTestApiModules(devices[1].Modules);
            Assert.Equal(new ushort[] { 0, 1 }, modules.Select(p => p.Slot));
            Assert.Equal("InterfaceModule", modules[0].Category);
        }

        /// <summary>
        /// The check manager part the API's channel calls use: the channels of a module.
        /// </summary>
        private class ChannelsCheckManager : IIoCheckManager
        {
            private readonly IList<IChannelViewModel> channels;

            public ChannelsCheckManager(params IChannelViewModel[] channels)
            {
                this.channels = channels;
            }

            public event EventHandler<IoCheckEventArgs> IoCheckEvent { add { } remove { } }

            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

            public bool IsCollectingData => false;

            public string WaitingMessage { get; set; }

            public IList<IChannelViewModel> GetModuleChannels(IModule module) => channels;

            public Result CanInitializeIoCheck(IDevice device) => Result.Fail("no controller");

            public void InitializeIoCheck(IDevice device, Action onInitSuccess) => throw new InvalidOperationException();

            public void DisposeIoCheck() => throw new InvalidOperationException();

            public void DisposeIoCheckAsync() => throw new InvalidOperationException();

            public void SetDiagBufferState(bool start) => throw new InvalidOperationException();

            public void SetIoCheckMode(bool isApi) => throw new InvalidOperationException();

            public void StartIoCheck(object parameter = null) => throw new InvalidOperationException();

            public void StopIoCheck(object parameter = null) => throw new InvalidOperationException();

            public void SubscribeEvents(bool addHandler) => throw new InvalidOperationException();

            public void LoadParameters(string path) => throw new InvalidOperationException();
        }
    }
}
