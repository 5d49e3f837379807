using System.IO;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Dorroro.IoCheckerApplication.ControllerConfiguration;
using Velteza.Gsdml.Domain;
using Velteza.Network.Controller.Builders.Domain;
using Velteza.Services.Xml;
using Xunit;

namespace Dorroro.Tests.IoCheck
{
    public class ControllerConfigurationTests
    {
        [Fact]
        public void SubmoduleIoDataGoesToTheControllerWithItsDataTypes()
        {
            var submodule = new Submodule { SubslotNumber = 1, SubmoduleIdentNumber = 0x101, ConfigurationRecords = new ModuleConfigurationRecords(), IoDataInfo = new IoData() };
            submodule.IoDataInfo.Input.Add(new DataItem { DataType = ModuleParameterDataType.Unsigned16, Length = 2 });
            submodule.IoDataInfo.Input.Add(new DataItem { DataType = ModuleParameterDataType.TimeOfDay, Length = 6 });
            submodule.IoDataInfo.Output.Add(new DataItem { DataType = ModuleParameterDataType.Integer8, Length = 1 });

            var configuration = new IoTestConfigurationSubmodule(submodule);
            var ioData = (IoTestConfigurationIoData)configuration.IoData;

            Assert.Equal((ushort)1, configuration.Subslot);
            Assert.Equal(0x101u, configuration.SubmoduleIdentNumber);
            Assert.Equal(ConfigurationParameterDataType.Unsigned16, ioData.IoInputs[0].DataType);
            Assert.Equal(2u, ioData.IoInputs[0].Length);
            // The controller knows no time-of-day type.
            Assert.Equal(ConfigurationParameterDataType.Unknown, ioData.IoInputs[1].DataType);
            Assert.Equal(ConfigurationParameterDataType.Integer8, Assert.Single(ioData.IoOutputs).DataType);
        }

        [Fact]
        public void IoDataIsWrittenToXmlWithItsInputs()
        {
            var submodule = new Submodule { ConfigurationRecords = new ModuleConfigurationRecords(), IoDataInfo = new IoData() };
            submodule.IoDataInfo.Input.Add(new DataItem { DataType = ModuleParameterDataType.Unsigned16, Length = 2 });
            var file = Path.GetTempFileName();
            try
            {
                Assert.True(XmlService.Serialize(new IoTestConfigurationSubmodule(submodule).IoIoData, file).IsSuccess);
                Assert.Contains("<IoInputs>", File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
