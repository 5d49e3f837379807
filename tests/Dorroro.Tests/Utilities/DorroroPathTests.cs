using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Dorroro.Utilities;
using Xunit;

namespace Dorroro.Tests.Utilities
{
    public class DorroroPathTests
    {
        [Fact]
        public void ApplicationAndUserFoldersAreResolved()
        {
            var appPath = DorroroPath.DorroroAppPath;

            // A host without an entry assembly, as the test runner here, gets the test data folder.
            if (Assembly.GetEntryAssembly() == null)
            {
                Assert.Equal(".\\TestData\\", appPath);
            }
            else
            {
                Assert.True(Directory.Exists(appPath));
            }

            // On Windows the user folder is DORRORO under AppData. Elsewhere it is appPath/Logs,
            // which puts the logs folder at appPath/Logs/Logs.
            var userFolder = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? Path.Combine(DorroroPath.AppDataDirectory, "DORRORO")
                : Path.Combine(appPath, "Logs");
            Assert.Equal(userFolder, DorroroPath.AppDataSubDirectory);
            Assert.Equal(Path.Combine(userFolder, "Logs"), DorroroPath.DorroroLogsPath);
            Assert.Equal(Path.Combine(userFolder, "Trace"), DorroroPath.DorroroTracePath);
            Assert.True(Directory.Exists(DorroroPath.DorroroScannerCapturePath));
            Assert.Equal(Path.Combine(userFolder, "Captures", "IoTest"), DorroroPath.DorroroIoTestCapturePath);
        }

        [Fact]
        public void NextRecordPathSkipsTakenNames()
        {
            var first = DorroroPath.GetNextRecordPath();
            // The file is created so that the next call has to skip its name.
            File.WriteAllText(first, string.Empty);
            try
            {
                var next = DorroroPath.GetNextRecordPath();

                Assert.Equal(DorroroPath.DorroroRecordsPath, Path.GetDirectoryName(first));
                Assert.Matches(@"record_\d+\.pcap$", first);
                Assert.NotEqual(first, next);
                Assert.False(File.Exists(next));
            }
            finally
            {
                // The record file is removed even when an assertion fails.
                File.Delete(first);
            }
        }
    }
}
