using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Dorroro.Domain.Factories;
using Dorroro.Scanner;
using Dorroro.Scanner.Infrastructure;
using PcapDotNet.Core;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Services.Options;
using Xunit;

namespace Dorroro.Tests.ProfiEnergy
{
    /// <summary>
    /// The scanner's PROFIenergy check on the stand-in network of Data/Scanner/standin-network.xml,
    /// where io-1 has PROFIenergy and the device without a name has not.
    /// </summary>
    [Collection("StandInNetwork")]
    public class ScannerProfiEnergyCheckTests
    {
        static ScannerProfiEnergyCheckTests()
        {
            Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Scanner", "standin-network.xml"));
        }

        [Fact]
        public void PeRecordReadWithoutRequestMarksTheDevicesThatHaveProfiEnergy()
        {
            var scanner = Connect();
            var processors = scanner.Processors;
            RunAndWait(processors.DcpProcessor, scanner.IdentifyDevices);
            CommunicationFilter devices = d => !d.InterfaceRole.IsHandledLikeController();
            RunAndWait(processors.EpmProcessor, () => processors.EpmProcessor.SendLookupRequests(devices));
            RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(devices, 0xF821, true, true));
            RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(devices, 0xF000, true, false));
            // What the scan's ReadProfiEnergyPhase sends.
            RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(devices, 0x80A0, true, false));

            var io = scanner.DataManager.Devices.Single(d => d.NameOfStation == "io-1");
            Assert.True(io.ProfiEnergy.IsProfiEnergyChecked);
            Assert.True(io.ProfiEnergy.IsProfiEnergySupported);
            Assert.Equal(0, io.ProfiEnergy.ProfiEnergySlot);
            var unnamed = scanner.DataManager.Devices.Single(d => d.NameOfStation == string.Empty);
            Assert.True(unnamed.ProfiEnergy.IsProfiEnergyChecked);
            Assert.False(unnamed.ProfiEnergy.IsProfiEnergySupported);
        }

        private static NetworkScanner Connect()
        {
            // Started outside the test's synchronization context, which would otherwise wait for
            // the receive loop to end.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                var scanner = new NetworkScanner(Dispatcher.CurrentDispatcher, new OptionsManager(Path.GetTempPath()), new ScannerTopologyFactory(), null);
                scanner.Connect(LivePacketDevice.AllLocalMachine.First(), "02:00:00:00:00:01", "192.168.0.10", "255.255.255.0", "192.168.0.10", "0.0.0.0", null);
                return scanner;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        private static void RunAndWait(ProcessorBase processor, Action step)
        {
            using (var finished = new ManualResetEventSlim())
            {
                EventHandler handler = (s, e) => finished.Set();
                processor.CommunicationFinished += handler;
                step();
                Assert.True(finished.Wait(20000), processor.GetType().Name + " did not finish");
                processor.CommunicationFinished -= handler;
            }
        }
    }
}
