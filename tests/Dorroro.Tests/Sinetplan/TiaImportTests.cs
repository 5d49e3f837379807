using System;
using System.IO;
using System.Linq;
using System.Threading;
using TiaPortal;
using Velteza.Tia.Openness.Interop.Extensions;
using Velteza.Tia.Openness.Interop.Management;
using Velteza.Tia.Openness.Interop.Properties;
using Xunit;

namespace Dorroro.Tests.Sinetplan
{
    public class TiaImportTests
    {
        /// <summary>
        /// The test projects are read from a data folder next to the test assembly.
        /// </summary>
        private static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Sinetplan");

        private static TiaDataProviderManager CreateManager()
        {
            var manager = new TiaDataProviderManager();
            manager.Register(new TiaPortalDataProvider());
            return manager;
        }

        [Fact]
        public void ImportReadsProjectAndPlanningDataOfItsController()
        {
            var result = CreateManager().Import(Path.Combine(DataDir, "Plant.ap14"), CancellationToken.None);

            Assert.True(result.IsSuccess, result.ErrorMessage);
            var project = result.Value;
            Assert.Equal(new[] { "S71500 station_1", "IO device_1" }, project.Devices.Select(d => d.Name));
            // GetRealDeviceName returns the controller's name, "PLC_1", rather than the station
            // name.
            Assert.Equal("PLC_1", project.Devices[0].GetRealDeviceName());
            Assert.Equal("S71500 station_1", project.Devices.Controllers().Single().Name);

            var ioData = Assert.Single(project.IoData);
            Assert.Equal("PLC_1", ioData.ModuleName);
            Assert.Equal(32768, ioData.SlcInputData.Frames.Single().FrameId);
            Assert.Null(ioData.SlcOutputData);
            Assert.Null(ioData.IrtPlanningOutput);
        }

        [Fact]
        public void ImportFailsWithTheResourceMessages()
        {
            var manager = CreateManager();

            // Only a V14 provider is registered, so an .ap13 file gets the manager's "no TIA
            // Portal" resource message.
            var unknown = manager.Import(Path.Combine(DataDir, "Plant.ap13"), CancellationToken.None);
            Assert.Equal(Resources.TiaOpenness_Interop_TiaDataProviderManager_ErrorMsg01, unknown.ErrorMessage);
            // Checking the German text ties this test to that resource language.
            Assert.StartsWith("Es sind keine TIA-Portal", unknown.ErrorMessage);

            // A missing file fails with the open error, and that message names the file.
            var missing = manager.Import(Path.Combine(DataDir, "Missing.ap14"), CancellationToken.None);
            Assert.True(missing.IsFailure);
            Assert.StartsWith("Bei dem Öffnen des TIA-Projektes", missing.ErrorMessage);
            Assert.Contains("Missing.ap14", missing.ErrorMessage);
        }

        [Fact]
        public void ProvidersAreRegisteredOnceAndPickedByExtension()
        {
            var manager = CreateManager();
            // A second provider of the same kind adds no duplicate extension or version.
            manager.Register(new TiaPortalDataProvider());

            Assert.Equal(new[] { ".ap14" }, manager.SupportedExtensions);
            Assert.Equal(new[] { "V14" }, manager.SupportedTiaPortals);
            // The extension check ignores case.
            Assert.True(manager.CanRead("x.AP14"));
            Assert.Equal("TIA Portal V14", manager.GetProjectType("x.ap14"));
            // An unknown extension yields an empty string, not null.
            Assert.Equal(string.Empty, manager.GetProjectType("x.aml"));
        }
    }
}
