using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Dorroro.Domain;
using Dorroro.EventLogging;
using Dorroro.EventLogging.Events;
using Velteza.Services.Options;
using Xunit;

namespace Dorroro.Tests.EventLogging
{
    public class EventLoggerTests
    {
        /// <summary>
        /// A fixed time, so the expected timestamps can be exact strings.
        /// </summary>
        private static readonly DateTime Time = new DateTime(2024, 5, 6, 14, 7, 8);

        [Fact]
        public void ExportAllWritesHeaderAndOneRowPerEvent()
        {
            var properties = GlobalPropertiesService.Instance.Properties;
            var culture = new CultureInfo("de-DE");
            // The culture is set only while the logger is built, then removed so other tests do
            // not see it. The rows below still use the de-DE list separator, so the logger keeps
            // the culture it read at construction.
            properties["SystemCulture"] = culture;
            EventLogger logger;
            try
            {
                logger = new EventLogger();
            }
            finally
            {
                properties.Remove("SystemCulture");
            }

            var file = Path.Combine(Path.GetTempPath(), "dorroro-events-" + Guid.NewGuid().ToString("N") + ".csv");
            // Old content in the file is overwritten: exactly four lines must remain.
            File.WriteAllText(file, "old content");
            var device = new Device { NameOfStation = "plc-1", ChassisId = "00:1b:1b:00:00:01" };
            var module = new Module { ModuleIndex = 3, ModuleName = "DI 8x24VDC" };
            var events = new List<EventBase>
            {
                new BitChangedEvent(device, module, false, null, 0, 0, "0", "1") { TimeStamp = Time },
                new IoCheckEvent(device, "started\nnow") { TimeStamp = Time.AddSeconds(1) },
                new ArEvent(device, "AR established") { TimeStamp = Time.AddSeconds(2) },
            };
            try
            {
                logger.ExportAll(file, events);

                var separator = culture.TextInfo.ListSeparator;
                var lines = File.ReadAllLines(file);
                Assert.Equal(4, lines.Length);
                // The timestamps use year-month-day with a 24-hour clock, even though the culture
                // is de-DE.
                Assert.Equal(string.Join(separator, "Source", "Module", "Description", "Timestamp"), lines[0]);
                Assert.Equal(string.Join(separator, "3", "DI 8x24VDC", "Dataindex a.0 was changed from value \"0\" to value \"1\"", "2024-05-06 14:07:08"), lines[1]);
                // Events without a module leave the first column empty.
                Assert.Equal(string.Join(separator, string.Empty, "Device: plc-1", "I/O-Test of Device plc-1 (00:1b:1b:00:00:01) \"started now\"", "2024-05-06 14:07:09"), lines[2]);
                Assert.Equal(string.Join(separator, string.Empty, "Device plc-1", "AR established", "2024-05-06 14:07:10"), lines[3]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ModuleEventsNameTheModuleAndTheChangedValue()
        {
            var device = new Device { NameOfStation = "plc-1" };
            var module = new Module { ModuleIndex = 2, ModuleName = "AQ 2xU" };

            var value = new ValueChangedEvent(device, module, true, "Speed", 4, "10", "20", "rpm");
            var bit = new DataItemBitChangedEvent(device, module, "Valve", "b.3", true, "1", "0");
            var slave = new BitChangedEvent(device, module, "Lamp", "12A", false, 5, "0", "1");

            Assert.Equal(EventType.ValueChangedEvent, value.Type);
            Assert.Equal(EventType.BitChangedEvent, bit.Type);
            Assert.All(new ModuleOutputChangedEvent[] { value, bit, slave }, e =>
            {
                // GeneralSource is the module index as text, and Source is the module name.
                Assert.Equal("2", e.GeneralSource);
                Assert.Equal("AQ 2xU", e.Source);
                Assert.Same(device, e.Device);
            });
            Assert.Contains("Speed (4)", value.Description);
            Assert.Contains("Valve (b.3)", bit.Description);
            // Name and bit index together make "12A.5".
            Assert.Equal("Dataindex Lamp (12A.5) was changed from value \"0\" to value \"1\"", slave.Description);
            // With the flag true the wording becomes "set to" with the new value first. An empty
            // name also falls back to "a".
            Assert.Equal("Dataindex a.0 set to \"1\" from \"0\"", new BitChangedEvent(device, module, true, string.Empty, 0, 0, "1", "0").Description);
        }

        [Fact]
        public void AnalogValueEventsShowTheOldAndTheNewValueWithUnit()
        {
            var device = new Device { NameOfStation = "plc-1" };
            var module = new Module { ModuleIndex = 2, ModuleName = "AI 2xU" };

            Assert.Equal("Analog input Speed (4) was changed from value \"10\" to value \"20 rpm\".", new ValueChangedEvent(device, module, false, "Speed", 4, "10", "20", "rpm").Description);
            // Without a name the overload shows only the index. The unit follows the new value
            // only.
            Assert.Equal("Analog output 6 was changed from value \"1.5\" to value \"2 V\".", new ValueChangedEvent(device, module, true, 6, "1.5", "2", "V").Description);
        }

        [Fact]
        public void ExportToAPathThatCannotBeWrittenFails()
        {
            var logger = new EventLogger();
            // The folder named by a fresh GUID does not exist, so writing must fail.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "events.csv");

            var error = Assert.ThrowsAny<Exception>(() => logger.ExportAll(file, new List<EventBase>()));

            Assert.StartsWith("An Exception occured trying to write to the file \"" + file + "\"", error.Message);
            // A failed export must leave no file behind.
            Assert.False(File.Exists(file));
        }
    }
}
