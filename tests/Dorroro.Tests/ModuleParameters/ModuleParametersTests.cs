using System;
using System.IO;
using System.Linq;
using Dorroro.Core.Gsdml;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using ModulesInterop.ParameterValueValidation.Domain;
using ModulesInterop.ParameterValueValidation.Factories;
using Velteza.Gsdml.Domain;
using Velteza.Services.Localization;
using Xunit;

namespace Dorroro.Tests.ModuleParameters
{
    public class ModuleParametersTests
    {
        private static readonly string GsdmlFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Gsdml", "GSDML-V2.35-Dorroro-TestDevice-20240115.xml");

        /// <summary>
        /// The validator that the parameter grid's ParameterValueValidationRule checks each typed value with
        /// (the rule itself is a WPF ValidationRule, which Mono cannot load).
        /// </summary>
        private readonly IParameterValueValidator validator = new ParameterValueValidatorFactory().Create();

        private bool IsAccepted(ModuleParameterDataType dataType, object value)
        {
            return this.validator.ValidateParameterValue(new ParameterValueValidationData { DataType = dataType, Value = value }).IsSuccess;
        }

        [Fact]
        public void ParametersFromTheGsdmlAreChangedWithinTheirRangeSavedAndLoadedBack()
        {
            // The records of the module, as the IO check reads them for a module (IoCheckerModule, ParameterUpdater).
            var gsdmlManager = new GsdmlManager(LanguageManager.Instance);
            Assert.True(gsdmlManager.AddFile(GsdmlFile).IsSuccess);
            var records = (ModuleConfigurationRecords)gsdmlManager.GetModuleParameters(0x00F0, 0x0101, 0x10, 0x11, "1TST 100-0AA00-0AA0", string.Empty);
            var module = new Module { ModuleIdentNumber = "0x00000010", ConfigurationRecords = records };
            var device = new Device();
            device.Modules.Add(module);

            var limit = records.Records.Single().Parameters.Single(p => p.Id == "P_Limit");
            Assert.Equal(10L, Convert.ToInt64(limit.Value));
            Assert.True(this.IsAccepted(limit.DataType, "50"));
            limit.Value = 50L;
            Assert.Equal(new byte[] { 0x01, 0x00, 0x01, 50 }, records.Records.Single().Data);
            Assert.False(this.IsAccepted(limit.DataType, "300"));

            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                device.SaveModuleParameters(file);
                var loaded = device.LoadModuleParameters(file);

                var record = loaded.Single().ConfigurationRecords.Records.Single();
                Assert.Equal(50L, Convert.ToInt64(record.Parameters.Single(p => p.Id == "P_Limit").Value));
                Assert.Equal(new byte[] { 0x01, 0x00, 0x01, 50 }, record.Data);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Theory]
        [InlineData(ModuleParameterDataType.OctetStringUnsigned8, "255", true)]
        [InlineData(ModuleParameterDataType.OctetStringUnsigned8, "256", false)]
        [InlineData(ModuleParameterDataType.OctetStringInteger8, "-129", false)]
        [InlineData(ModuleParameterDataType.OctetStringBit, "2", false)]
        [InlineData(ModuleParameterDataType.Unsigned64, "18446744073709551615", true)]
        [InlineData(ModuleParameterDataType.Integer16, "abc", false)]
        [InlineData(ModuleParameterDataType.OctetStringFloat32, "1e39", false)]
        [InlineData(ModuleParameterDataType.Float64, "1e39", true)]
        [InlineData(ModuleParameterDataType.OctetStringVisibleString, "any text", true)]
        public void ValuesAreRefusedOutsideTheRangeOfTheirDataType(ModuleParameterDataType dataType, string value, bool accepted)
        {
            Assert.Equal(accepted, this.IsAccepted(dataType, value));
        }
    }
}
