using System.Collections.Generic;
using System.IO;
using Dorroro.Core.UnifiedExportManager;
using Dorroro.Domain;
using Velteza.UI.Common.Services;
using Velteza.UI.Common.Services.Events;
using Xunit;

namespace Dorroro.Tests.Start
{
    /// <summary>
    /// The export data manager the bootstrapper registers writes module and component details of the
    /// exported topologies as CSV through the device list export (which needs WPF's message box types
    /// and so is not run here), to the file the user picks; with no rows it asks for no file.
    /// </summary>
    public class ExportDataManagerTests
    {
        private class SaveDialog : IDialogService
        {
            private readonly string path;

            public SaveDialog(string path)
            {
                this.path = path;
            }

            public DialogResult ShowSaveFileDialog(string saveKey, DialogType type)
            {
                return new DialogResult(true, path, 0);
            }

            public DialogResult ShowOpenFileDialog(string saveKey, DialogType type, bool multiSelection, bool validateNames = true)
            {
                return new DialogResult(false, string.Empty, 0);
            }
        }

        [Fact]
        public void NothingToExportWritesNoFile()
        {
            var path = Path.Combine(Path.GetTempPath(), "dorroro-components-" + Path.GetRandomFileName() + ".csv");
            var topology = new Topology();
            topology.DeviceCollection.Add(new Device { NameOfStation = "io1" });
            var manager = new ExportDataManager(new SaveDialog(path), null) { ExportedTopologies = new List<Topology> { topology } };

            Assert.False(manager.ExportComponentDetails());
            Assert.False(File.Exists(path));
        }
    }
}
