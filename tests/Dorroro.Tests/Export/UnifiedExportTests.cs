using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using Dorroro.Common.Events;
using Dorroro.Common.ExportManager;
using Dorroro.Common.Interfaces;
using Dorroro.Core.UnifiedExportManager;
using Dorroro.Domain;
using Dorroro.Gui.Dialogs.ViewModels;
using Dorroro.Print.Events;
using Velteza.Common.Interfaces;
using Velteza.UI.Common.Services;
using Velteza.UI.Common.Services.Events;
using Xunit;

namespace Dorroro.Tests.Export
{
    /// <summary>
    /// The exports of the unified export dialog, through its view model or the export manager the
    /// bootstrapper registers, as the dialog calls it. The topology picture of a PDF report comes from the WPF print manager, which
    /// needs WPF: here a print manager writes a plain picture in its place.
    /// </summary>
    public class UnifiedExportTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder, and
        /// Dispose deletes it recursively.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), "dorroro-export-" + Path.GetRandomFileName());

        public UnifiedExportTests()
        {
            Directory.CreateDirectory(directory);
        }

        public void Dispose()
        {
            Directory.Delete(directory, true);
        }

        private class PicturePrintManager : IWpfPrintManager
        {
            public event EventHandler<IWpfPrintFinishedArgs> PrintFinished;

            public void PrintProjectTopology(Topology topology, string directory, string name, bool printPng = true, bool printXps = true)
            {
                var png = Path.Combine(directory, name + ".png");
                using (var bitmap = new Bitmap(400, 200))
                {
                    bitmap.Save(png, ImageFormat.Png);
                }

                // PrintFinished is raised before PrintProjectTopology returns, with the PNG
                // written just above.
                PrintFinished?.Invoke(this, new WpfPrintFinishedArgs(png, string.Empty));
            }
        }

        private class Column : IExportableColumnState
        {
            public Column(string columnId, string header, string propertyPath, int displayIndex)
            {
                ColumnId = columnId;
                Header = header;
                PropertyPath = propertyPath;
                DisplayIndex = displayIndex;
            }

            public string ColumnId { get; }

            public string Header { get; }

            public string PropertyPath { get; }

            public bool IsVisible => true;

            public int DisplayIndex { get; }
        }

        private static Topology Topology(params string[] names)
        {
            var topology = new Topology { Name = "plant" };
            foreach (var name in names)
            {
                topology.DeviceCollection.Add(new Device { NameOfStation = name, IPAddress = "10.0.0." + (topology.DeviceCollection.Count + 1) });
            }

            return topology;
        }

        private ExportSettings Settings(Topology topology, string fileName)
        {
            return new ExportSettings
            {
                Topology = topology,
                Path = Path.Combine(directory, fileName),
                Comment = "first floor",
                // The device list's columns as the grid shows them: the IP address before the name.
                DeviceListColumnStates = new List<IExportableColumnState>
                {
                    new Column("Name", "Name", "NameOfStation", 1),
                    new Column("IpAddress", "IP address", "IPAddress", 0)
                }
            };
        }

        [Fact]
        public void TopologyToPdfGivesAReportThatNamesEachDevice()
        {
            var manager = new UnifiedExportManager(new PicturePrintManager());
            PdfReportArgs finished = null;
            // finished is read right after the export without waiting, so the event must be raised
            // before ExportTopologyToPdf returns.
            manager.PdfExportIsFinished += (sender, args) => finished = args;
            var settings = Settings(Topology("plc-1", "io-1", "io-2"), "report.pdf");

            Assert.True(manager.ExportTopologyToPdf(settings).IsSuccess);

            // A successful report carries an empty error message.
            Assert.Equal(string.Empty, finished.ErrorMessage);
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(settings.Path))
            {
                var text = string.Concat(pdf.GetPages().Select(p => p.Text));
                Assert.Contains("plc-1", text);
                Assert.Contains("io-1", text);
                Assert.Contains("io-2", text);
            }
        }

        /// <summary>
        /// The file dialog: a topology file for the XML export, a text file for the CSV export.
        /// </summary>
        private class SaveDialog : IDialogService
        {
            private readonly string directory;

            public SaveDialog(string directory)
            {
                this.directory = directory;
            }

            public DialogResult ShowSaveFileDialog(string saveKey, DialogType type)
            {
                return new DialogResult(true, Path.Combine(directory, type == DialogType.TopologyDialog ? "devices.xml" : "devices.csv"), 0);
            }

            public DialogResult ShowOpenFileDialog(string saveKey, DialogType type, bool multiSelection, bool validateNames = true)
            {
                return new DialogResult(false, string.Empty, 0);
            }
        }

        [Fact]
        public void TopologyToCsvAndToXmlFromTheExportDialogHoldTheSameDevices()
        {
            // What the topology toolbar puts into the export data manager before it opens the dialog.
            var dataManager = new ExportDataManager(null, null)
            {
                ExportedTopologies = new List<Topology> { Topology("plc-1", "io-1") },
                ColumnStates = Settings(null, string.Empty).DeviceListColumnStates,
                IsExportTopologyToXmlEnabled = true,
                ExportTopologyToXml = true,
                ExportTopologyAsCsv = true
            };
            var dialog = new UnifiedExportViewModel(dataManager, new UnifiedExportManager(new PicturePrintManager()), new SaveDialog(directory), null);
            var closed = false;
            dialog.CloseWindow += (sender, args) => closed = true;

            // Both exports and the closing of the window happen before Execute returns, as the
            // checks follow at once.
            dialog.ExportCommand.Execute(null);

            Assert.True(closed);
            // The title row, the headers in display order, then a row per device.
            var separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            // The headers follow DisplayIndex, not the order of the column list, so the IP address
            // comes first.
            Assert.Equal(new[] { "devices" + separator, "IP address" + separator + "Name", "10.0.0.1" + separator + "plc-1", "10.0.0.2" + separator + "io-1" },
                File.ReadAllLines(Path.Combine(directory, "devices.csv")));
            // The XML export keeps the same devices in the same order as the CSV.
            Assert.Equal(new[] { "plc-1", "io-1" }, Dorroro.Domain.Topology.Deserialize(Path.Combine(directory, "devices.xml")).DeviceCollection.Select(d => d.NameOfStation));
        }

        [Fact]
        public void ExportIntoAFolderThatCannotBeWrittenReportsTheFailure()
        {
            var manager = new UnifiedExportManager(new PicturePrintManager());
            PdfReportArgs finished = null;
            manager.PdfExportIsFinished += (sender, args) => finished = args;
            // A file stands where the folder should be.
            var blocked = Path.Combine(directory, "blocked");
            File.WriteAllText(blocked, string.Empty);

            // The CSV export reports the failure in its result.
            Assert.True(manager.ExportTopologyToCsv(Settings(Topology("io-1"), Path.Combine("blocked", "devices.csv"))).IsFailure);
            // The PDF export still returns success. Its failure shows only in the error message of
            // PdfExportIsFinished.
            Assert.True(manager.ExportTopologyToPdf(Settings(Topology("io-1"), Path.Combine("blocked", "report.pdf"))).IsSuccess);
            Assert.NotEmpty(finished.ErrorMessage);
        }

        [Fact]
        public void PdfReportOverAFolderOfTheSameNameReportsTheFailure()
        {
            var manager = new UnifiedExportManager(new PicturePrintManager());
            PdfReportArgs finished = null;
            manager.PdfExportIsFinished += (sender, args) => finished = args;
            // Access to the path is denied: a folder has the report's name.
            var settings = Settings(Topology("io-1"), "report.pdf");
            Directory.CreateDirectory(settings.Path);

            // The same holds when a folder has the report's name.
            Assert.True(manager.ExportTopologyToPdf(settings).IsSuccess);
            Assert.NotEmpty(finished.ErrorMessage);
        }
    }
}
