using System;
using System.IO;
using System.Linq;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Dorroro.Tests.Scanner;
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
            var scanner = ScannerJobsTests.Connect();
            var processors = scanner.Processors;
            ScannerJobsTests.RunAndWait(processors.DcpProcessor, scanner.IdentifyDevices);
            CommunicationFilter devices = d => !d.InterfaceRole.IsHandledLikeController();
            ScannerJobsTests.RunAndWait(processors.EpmProcessor, () => processors.EpmProcessor.SendLookupRequests(devices));
            ScannerJobsTests.RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(devices, 0xF821, true, true));
            ScannerJobsTests.RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(devices, 0xF000, true, false));
            // What the scan's ReadProfiEnergyPhase sends.
            ScannerJobsTests.RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(devices, 0x80A0, true, false));

            var io = scanner.DataManager.Devices.Single(d => d.NameOfStation == "io-1");
            Assert.True(io.ProfiEnergy.IsProfiEnergyChecked);
            Assert.True(io.ProfiEnergy.IsProfiEnergySupported);
            Assert.Equal(0, io.ProfiEnergy.ProfiEnergySlot);
            var unnamed = scanner.DataManager.Devices.Single(d => d.NameOfStation == string.Empty);
            Assert.True(unnamed.ProfiEnergy.IsProfiEnergyChecked);
            Assert.False(unnamed.ProfiEnergy.IsProfiEnergySupported);
        }
    }
}
