using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Dorroro.EventLogging;
using Dorroro.EventLogging.Events;
using Velteza.Services.Options;
using Xunit;

namespace Dorroro.Tests.EventLogging
{
    public class EventLoggerTests
    {
        private static readonly DateTime Time = new DateTime(2024, 5, 6, 14, 7, 8);

        [Fact]
        public void ExportAllWritesHeaderAndOneRowPerEvent()
        {
            var properties = GlobalPropertiesService.Instance.Properties;
            var culture = new CultureInfo("de-DE");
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
            File.WriteAllText(file, "old content");
            var events = new List<EventBase>
            {
                new EventBase("3", "DI 8x24VDC", "Dataindex a.0 was changed from value \"0\" to value \"1\"", EventType.BitChangedEvent) { TimeStamp = Time },
                new EventBase("Device: plc-1", "I/O-Test of Device plc-1\nstarted", EventType.IoCheckEvent) { TimeStamp = Time.AddSeconds(1) },
            };
            try
            {
                logger.ExportAll(file, events);

                var separator = culture.TextInfo.ListSeparator;
                var lines = File.ReadAllLines(file);
                Assert.Equal(3, lines.Length);
                Assert.Equal(string.Join(separator, "Source", "Module", "Description", "Timestamp"), lines[0]);
                Assert.Equal(string.Join(separator, "3", "DI 8x24VDC", "Dataindex a.0 was changed from value \"0\" to value \"1\"", "2024-05-06 14:07:08"), lines[1]);
                Assert.Equal(string.Join(separator, string.Empty, "Device: plc-1", "I/O-Test of Device plc-1 started", "2024-05-06 14:07:09"), lines[2]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ExportToAPathThatCannotBeWrittenFails()
        {
            var logger = new EventLogger();
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "events.csv");

            var error = Assert.ThrowsAny<Exception>(() => logger.ExportAll(file, new List<EventBase>()));

            Assert.StartsWith("An Exception occured trying to write to the file \"" + file + "\"", error.Message);
            Assert.False(File.Exists(file));
        }
    }
}
