using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Dorroro.Gsdml;
using Dorroro.Gsdml.Interfaces;
using Dorroro.IoModuleRanges;
using Velteza.Common.Cache;
using Xunit;

namespace Dorroro.Tests.Gsdml
{
    public class GsdmlParserTests
    {
        /// <summary>
        /// ChangedDeviceFile writes its copies under this same name, in a folder of their own.
        /// </summary>
        private const string DeviceFile = "GSDML-V2.35-Dorroro-TestDevice-20240115.xml";

        private static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Gsdml", name);
        }

        /// <summary>
        /// The parser and device of one file, joined as GsdmlManager.AddFile joins them. RangeParser's
        /// constructor builds its tables through WPF message boxes, which Mono cannot load, so the
        /// parser gets a RangeParser without built-in range tables.
        /// </summary>
        private static IGsdmlDevice LoadDevice(string file)
        {
            var parseResult = GsdmlParser.TryToGetGsdmlFile(file);
            Assert.True(parseResult.IsSuccess, parseResult.ErrorMessage);

            // GetUninitializedObject runs no constructor, so every field starts at its default.
            // The three tables must be set, and left empty they give no range lookups.
            var rangeParser = (RangeParser)FormatterServices.GetUninitializedObject(typeof(RangeParser));
            rangeParser.Ranges = new Dictionary<string, Range>();
            rangeParser.RangeAssignments = new Dictionary<string, Dictionary<int, Range>>();
            rangeParser.ParameterAssignments = new Dictionary<string, ParameterAssignment>();

            return new GsdmlParser(file, rangeParser, parseResult.Value, new CachingManager()).Device;
        }

        /// <summary>
        /// Writes the test device file with one piece of text replaced into a folder of its own,
        /// under the same file name, and returns the new path.
        /// </summary>
        private static string ChangedDeviceFile(string oldText, string newText)
        {
            var text = File.ReadAllText(DataFile(DeviceFile));
            // Fails here when the data file no longer holds the text, instead of quietly loading
            // an unchanged copy.
            Assert.Contains(oldText, text);
            // A fresh GUID folder per copy, so copies with the same file name never collide.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, DeviceFile);
            File.WriteAllText(file, text.Replace(oldText, newText));
            return file;
        }

        [Fact]
        public void ParserReadsDeviceModulesParametersIoDataAndDiagnosisOfAGsdmlFile()
        {
            var device = LoadDevice(DataFile(DeviceFile));
            Assert.Equal("0x00F0", device.VendorId);
            Assert.Equal("Test vendor", device.VendorName);
            Assert.Equal("Small test device", device.InfoText);
            Assert.Equal(new DateTime(2024, 1, 15), device.FileDate);
            Assert.Equal(new[] { "1TST 000-0AA00-0AA0" }, device.OrderNumbers);

            var dap = device.GetModule(0x1, 0x1, "1TST 000-0AA00-0AA0", string.Empty, string.Empty);
            Assert.True(dap.IsInterfaceModule);
            Assert.Equal("Test head", dap.Name);
            Assert.EndsWith("GSDML-00F0-0101-Test.bmp", dap.ModuleImage);

            var module = device.GetModule(0x10, 0x11, "1TST 100-0AA00-0AA0", string.Empty, "1TST 000-0AA00-0AA0");
            Assert.Equal("DI 8x24VDC", module.Name);
            // The ident number is written as 0x followed by 8 hex digits.
            Assert.Equal("0x00000010", module.ModuleIdentNumber);
            Assert.Equal("DI 8x24VDC", module.Submodules.Single().Name);

            var records = device.GetConfigurationRecords(0x10, 0x11, "1TST 100-0AA00-0AA0", string.Empty);
            var record = records.Records.Single();
            Assert.Equal(128, record.Index);
            Assert.Equal("Parameters", record.Name);
            // The last byte is the default of P_Limit, 10 = 0x0A.
            Assert.Equal(new byte[] { 0x01, 0x00, 0x01, 0x0A }, record.Data);
            var delay = record.Parameters.Single(p => p.Id == "P_Delay");
            Assert.Equal("Input delay", delay.Description);
            Assert.Equal("Inputs", delay.Group);
            // Keys are the value texts in file order, and each maps to its value as a string.
            Assert.Equal(new[] { "3 ms", "20 ms" }, delay.AllowedValues.Keys.ToArray());
            Assert.Equal("3", delay.AllowedValues["20 ms"]);
            var limit = record.Parameters.Single(p => p.Id == "P_Limit");
            Assert.Equal(0d, limit.LowerValueBound);
            Assert.Equal(100d, limit.UpperValueBound);
            Assert.Equal(10L, limit.DefaultValue);

            var ioData = device.GetModuleIOData(0x10, 0x11, "1TST 100-0AA00-0AA0", string.Empty);
            var input = ioData.Input.Single();
            Assert.Equal(ModuleParameterDataType.Unsigned8, input.DataType);
            Assert.Equal(new[] { "Input 0", "Input 1" }, input.BitDataItems.Select(b => b.Description).ToArray());
            Assert.Empty(ioData.Output);

            var error = device.GetChannelError(16, 0);
            Assert.Equal("Parameter assignment error", error.ErrorText);
            Assert.Equal("Check the parameters", error.HelpText);
            var extError = device.GetExtChannelError(16, 1, 0);
            Assert.Equal("Wrong input delay", extError.ErrorText);
            // An unknown error number gives null rather than throwing.
            Assert.Null(device.GetChannelError(99, 0));
        }

        [Fact]
        public void NegativeInteger8ParameterIsWrittenAsItsTwosComplementByte()
        {
            var device = LoadDevice(ChangedDeviceFile("DataType=\"Unsigned8\" DefaultValue=\"10\" AllowedValues=\"0..100\"", "DataType=\"Integer8\" DefaultValue=\"-2\" AllowedValues=\"-10..10\""));

            var record = device.GetConfigurationRecords(0x10, 0x11, "1TST 100-0AA00-0AA0", string.Empty).Records.Single();
            // -2 as a byte is 256 − 2 = 254 = 0xFE, in place of the former 0x0A.
            Assert.Equal(new byte[] { 0x01, 0x00, 0x01, 0xFE }, record.Data);
        }

        [Fact]
        public void AllowedSlotsTakeAListOfSlotsAndRanges()
        {
            var device = LoadDevice(ChangedDeviceFile("AllowedInSlots=\"1..2\"", "AllowedInSlots=\"1 3..4\""));

            var module = Assert.Single(device.GetModules("0x00000001"));
            // "1 3..4" is a single slot followed by a range. The order is not fixed, so the slots
            // are sorted before comparing.
            Assert.Equal(new[] { 1, 3, 4 }, module.AllowedInSlots.OrderBy(slot => slot).ToArray());
        }

        [Fact]
        public void HeadModuleWithoutGraphicsKeepsItsSubmodules()
        {
            // The text must match the file's whitespace exactly, line breaks and indentation
            // included. The Contains check in ChangedDeviceFile catches a mismatch.
            var file = ChangedDeviceFile("<Graphics>\n            <GraphicItemRef Type=\"DeviceSymbol\" GraphicItemTarget=\"Pic1\"/>\n          </Graphics>", string.Empty);
            var device = LoadDevice(file);

            var dap = device.GetModule(0x1, 0x1, "1TST 000-0AA00-0AA0", string.Empty, string.Empty);
            Assert.Equal("Test head", Assert.Single(dap.Submodules).Name);
        }

        [Fact]
        public void RecordsWithTheSameIndexAreMergedOnceWithTheirParametersBehindTheFirst()
        {
            // Adds a record 129 and a second record 128 after the first record.
            var records = "</ParameterRecordDataItem>\n"
                + "            <ParameterRecordDataItem Index=\"129\" Length=\"6\" TransferSequence=\"2\">\n"
                + "              <Name TextId=\"T_Limit\"/>\n"
                + "              <Const ByteOffset=\"0\" Data=\"0x02,0x00,0x00,0x00,0x00,0x00\"/>\n"
                + "            </ParameterRecordDataItem>\n"
                + "            <ParameterRecordDataItem Index=\"128\" Length=\"3\" TransferSequence=\"3\">\n"
                + "              <Name TextId=\"T_Menu\"/>\n"
                + "              <Const ByteOffset=\"0\" Data=\"0x03,0x00\"/>\n"
                + "              <Ref ByteOffset=\"2\" DataType=\"Unsigned8\" DefaultValue=\"7\" AllowedValues=\"0..100\" TextId=\"T_Limit\" ID=\"P_Extra\"/>\n"
                + "            </ParameterRecordDataItem>";
            var device = LoadDevice(ChangedDeviceFile("</ParameterRecordDataItem>", records));

            var result = device.GetConfigurationRecords(0x10, 0x11, "1TST 100-0AA00-0AA0", string.Empty);
            // The two records 128 become one, and the records come out by index.
            Assert.Equal(new[] { 128, 129 }, result.Records.Select(r => r.Index).ToArray());
            var merged = result.Records[0];
            // The merged record keeps the first record's four bytes and appends only P_Extra's
            // default 7. The second record's Const bytes do not appear, so P_Extra lands at offset
            // 4.
            Assert.Equal(new byte[] { 0x01, 0x00, 0x01, 0x0A, 0x07 }, merged.Data);
            Assert.Equal(4, merged.Parameters.Single(p => p.Id == "P_Extra").ByteOffset);
        }

        [Fact]
        public void RefusesAFileThatIsNoGsdmlFileWithItsFailureMessages()
        {
            var parsed = GsdmlParser.TryToGetGsdmlFile(DataFile("NotGsdml.xml"));
            Assert.True(parsed.IsFailure);
            // The failure message names the refused file.
            Assert.Contains("NotGsdml.xml", parsed.ErrorMessage);
        }
    }
}
