using System;
using System.IO;
using System.Linq;
using System.Threading;
using Dorroro.Common.Domain;
using Dorroro.Core;
using Dorroro.Core.DcpManager;
using Dorroro.Domain;
using PcapDotNet.StandIn;
using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Processing.Domain;
using Velteza.Scanner.Processing.Parameters.Dcp;
using Xunit;

namespace Dorroro.Tests.Core
{
    /// <summary>
    /// The network core as DorroroCore joins it (NetworkCoreManager, NetworkAdaptersManager) on the
    /// stand-in network of Data/Scanner/standin-network.xml.
    /// </summary>
    [Collection("StandInNetwork")]
    public class NetworkCoreTests
    {
        /// <summary>
        /// The one IO device the tests rename and readdress. Each test restores "io-1" and its
        /// address in a finally block, because the "StandInNetwork" collection shares one network
        /// across tests. xUnit runs the tests of one collection one after another, never in
        /// parallel.
        /// </summary>
        private const string IoDeviceMac = "02:1B:1B:30:00:01";

        /// <summary>
        /// A static constructor runs once, before the class is first used, so the variable is set
        /// before any test creates a core.
        /// </summary>
        static NetworkCoreTests()
        {
            Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Scanner", "standin-network.xml"));
        }

        /// <summary>
        /// With selectAdapter false no adapter is selected, which
        /// RequestWithoutSelectedAdapterEndsInAnException needs. Single() throws unless exactly one
        /// adapter is available.
        /// </summary>
        private static NetworkCoreManager CreateCore(bool selectAdapter = true)
        {
            var core = new NetworkCoreManager(null, null);
            var adapters = new NetworkAdaptersManager(core);
            if (selectAdapter)
            {
                adapters.SelectAdapter(adapters.AvailableAdapters.Single());
            }

            return core;
        }

        [Fact]
        public void DeviceAvailabilityAnswersByDcpIdentify()
        {
            var availability = new DeviceAvailabilityManager(CreateCore());

            Assert.True(availability.IsDeviceAvailable(IoDeviceMac, 5000));
            // No device has this MAC. DcpSetToAnAbsentDeviceTimesOut uses the same MAC as its
            // absent device.
            Assert.False(availability.IsDeviceAvailable("02:1B:1B:99:00:09", 1000));
        }

        [Fact]
        public void DcpSetOfTheNameOfStationReachesTheDevice()
        {
            var core = CreateCore();
            var device = core.ProcessingManager.DomainFactory.CreateDevice();
            device.ChassisId = IoDeviceMac;
            try
            {
                var finished = Send(core, new SetNameOfStationRequestParameters { ProfinetInterface = device, NameOfStation = "io-renamed", Priority = PacketPriority.High });

                Assert.Equal(DcpErrors.NO_ERROR, finished.Response.Responses.Single().Packet.GetDcpGetSetError());
                // The MACs are compared ignoring case, so the letter case MacAddress.ToString()
                // uses does not matter.
                Assert.Equal("io-renamed", StandInNetwork.Devices.Single(d => d.MacAddress.ToString().Equals(IoDeviceMac, StringComparison.OrdinalIgnoreCase)).NameOfStation);
            }
            finally
            {
                // Restores the name for later tests even when an assertion above fails. Send
                // asserts too, so a failed restore fails the test.
                Send(core, new SetNameOfStationRequestParameters { ProfinetInterface = device, NameOfStation = "io-1" });
            }
        }

        [Fact]
        public void DcpSetNetworkParametersSetsNameAndAddressOfTheDevice()
        {
            var core = CreateCore();
            var device = (Device)core.ProcessingManager.DomainFactory.CreateDevice();
            device.ChassisId = IoDeviceMac;
            device.NameOfStation = "io-1";
            ((Velteza.Scanner.Domain.Interfaces.IScannerPnInterfaceBase)device).IpAddress = "192.168.0.2";
            device.NetworkMask = "255.255.255.0";
            var newConfiguration = new PnInterface { NameOfStation = "io-renamed", NetworkMask = "255.255.255.0" };
            ((Velteza.Scanner.Domain.Interfaces.IScannerPnInterfaceBase)newConfiguration).IpAddress = "192.168.0.22";
            var finished = new ManualResetEventSlim();
            try
            {
                new DcpSetNetworkParametersManager(core).SetNetworkParameters(
                    new DcpSetRequestParameters(new DeviceConfiguration(device, newConfiguration, string.Empty)) { SetNetworkParametersFinished = () => finished.Set() });

                // Wait returns false after 10 s without the finished callback, which fails the
                // test instead of hanging it.
                Assert.True(finished.Wait(10000));
                var standIn = StandInNetwork.Devices.Single(d => d.MacAddress.ToString().Equals(IoDeviceMac, StringComparison.OrdinalIgnoreCase));
                Assert.Equal("io-renamed", standIn.NameOfStation);
                Assert.Equal("192.168.0.22", standIn.IpAddress.ToString());
                // Besides the device on the network, the manager also renames the device object
                // that was passed as the old configuration.
                Assert.Equal("io-renamed", device.NameOfStation);
            }
            finally
            {
                // Name and address are restored by two separate requests.
                Send(core, new SetNameOfStationRequestParameters { ProfinetInterface = device, NameOfStation = "io-1" });
                Send(core, new SetIpSuiteRequestParameters { ProfinetInterface = device, IpAddress = "192.168.0.2", SubnetMask = "255.255.255.0" });
            }
        }

        [Fact]
        public void DcpSetNetworkParametersReportsAnInvalidAddress()
        {
            var core = CreateCore();
            var device = (Device)core.ProcessingManager.DomainFactory.CreateDevice();
            device.ChassisId = IoDeviceMac;
            var newConfiguration = new PnInterface { NameOfStation = "io-1", NetworkMask = "255.255.255.0" };
            ((Velteza.Scanner.Domain.Interfaces.IScannerPnInterfaceBase)newConfiguration).IpAddress = "192.168.0.300";
            // Stays null unless ShowFaultyParameterInfo is called.
            string faulty = null;

            new DcpSetNetworkParametersManager(core).SetNetworkParameters(
                new DcpSetRequestParameters(new DeviceConfiguration(device, newConfiguration, string.Empty)) { ShowFaultyParameterInfo = p => faulty = p });

            // No wait comes before this check, so the faulty parameter is reported before
            // SetNetworkParameters returns. The octet 300 is out of range, so the IP address is
            // named.
            Assert.Equal(DcpParameterNames.IpAddress, faulty);
        }

        [Fact]
        public void DcpResetClearsTheAddressOfTheDevice()
        {
            // A second device, apart from the IO device, so resetting it does not disturb the
            // other tests.
            const string newDeviceMac = "02:1B:1B:40:00:01";
            var core = CreateCore();
            var device = core.ProcessingManager.DomainFactory.CreateDevice();
            device.ChassisId = newDeviceMac;
            device.IpAddress = "192.168.0.3";
            var finished = new ManualResetEventSlim();
            // Holds the count of devices reported as not reset. It stays 0 if that callback never
            // runs.
            var notReset = 0;
            try
            {
                // The first callback answers true to every question the manager asks.
                new DcpResetNetworkParametersManager(core).ResetDevicesNetworkParameters(new[] { device }, (title, message) => true,
                    (title, message, devices) => notReset = devices.Count, () => finished.Set());

                Assert.True(finished.Wait(10000));
                Assert.Equal(0, notReset);
                // After the reset the device's address reads 0.0.0.0.
                Assert.Equal("0.0.0.0", StandInNetwork.Devices.Single(d => d.MacAddress.ToString().Equals(newDeviceMac, StringComparison.OrdinalIgnoreCase)).IpAddress.ToString());
            }
            finally
            {
                Send(core, new SetIpSuiteRequestParameters { ProfinetInterface = device, IpAddress = "192.168.0.3", SubnetMask = "255.255.255.0" });
            }
        }

        [Fact]
        public void DcpSetToAnAbsentDeviceTimesOut()
        {
            var core = CreateCore();
            var device = core.ProcessingManager.DomainFactory.CreateDevice();
            device.ChassisId = "02:1B:1B:99:00:09";
            var timedOut = new ManualResetEventSlim();

            // The 500 ms request timeout runs out well within the 5 s wait, so
            // CommunicationTimedOut must fire.
            core.ProcessingManager.ProcessRequest(new SetIpSuiteRequestParameters
            {
                ProfinetInterface = device, IpAddress = "192.168.0.50", SubnetMask = "255.255.255.0", Timeout = 500,
                CommunicationTimedOut = p => timedOut.Set()
            });

            Assert.True(timedOut.Wait(5000));
        }

        [Fact]
        public void RequestWithoutSelectedAdapterEndsInAnException()
        {
            var core = CreateCore(false);
            var device = core.ProcessingManager.DomainFactory.CreateDevice();
            device.ChassisId = IoDeviceMac;
            ICommunicationException exception = null;
            var done = new ManualResetEventSlim();

            core.ProcessingManager.ProcessRequest(new SignalRequestParameters
            {
                ProfinetInterface = device, IsActive = true,
                CommunicationException = e => { exception = e; done.Set(); }
            });

            Assert.True(done.Wait(5000));
            // Without a selected adapter the request does not throw to the caller. It reports an
            // InvalidOperationException through CommunicationException.
            Assert.IsType<InvalidOperationException>(exception.Exception);
        }

        /// <summary>
        /// Replaces any CommunicationFinished and CommunicationTimedOut already set on the
        /// parameters. A timeout leaves the response null, so NotNull fails the caller.
        /// </summary>
        private static ICommunicationResponse Send(NetworkCoreManager core, DcpRequestParameters parameters)
        {
            ICommunicationResponse response = null;
            var done = new ManualResetEventSlim();
            parameters.CommunicationFinished = r => { response = r; done.Set(); };
            parameters.CommunicationTimedOut = p => done.Set();
            core.ProcessingManager.ProcessRequest(parameters);
            Assert.True(done.Wait(5000));
            Assert.NotNull(response);
            return response;
        }
    }
}
