/*
 * Builds a PDF report of a topology in two steps. Export clears a temp folder, subscribes to the
 * print manager and asks it to render the topology picture there. When printing finishes, the
 * handler unsubscribes, stores the PNG path in the saved settings, generates the report, removes
 * the temp folder and raises PdfExportIsFinished. The settings live in a field between the two
 * steps, so a second Export started before the first finishes replaces them.
 */
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.ExportManager;
using System;
using System.IO;
using Dorroro.Utilities;
using Dorroro.Common;
using Dorroro.Common.Logging;
using Velteza.Domain;

namespace Dorroro.Core.UnifiedExportManager.PDF;

internal class DeviceListColumn
{
    public string Header { get; set; }
    public double MinWidth { get; set; }
    public string PropertyPath { get; set; }
}

public class TopologyToPdfExporter : ITopologyToPdfExporter
{
    private readonly IWpfPrintManager wpfPrintManager;
    private ExportSettings settings;
    private readonly string pathToTemp;
    private readonly string topoPicName;

    public event EventHandler<PdfReportArgs> PdfExportIsFinished;

    public TopologyToPdfExporter(IWpfPrintManager wpfPrintManager)
    {
        this.wpfPrintManager = wpfPrintManager;
        this.pathToTemp = Path.Combine(DorroroPath.AppDataDirectory, "Dorroro", "Temp");
        this.topoPicName = "topology";
    }

    public void Export(ExportSettings settings)
    {
        this.settings = settings;

        // Errors while clearing or creating the temp folder are ignored, and export continues
        // anyway.
        try
        {
            if (Directory.Exists(this.pathToTemp))
            {
                Directory.Delete(this.pathToTemp, true);
            }

            Directory.CreateDirectory(this.pathToTemp);
        }
        catch (Exception)
        {
        }

        // Subscribed before printing starts, so the finish event is caught even if it is raised
        // during the call.
        this.wpfPrintManager.PrintFinished += this.WpfPrintManagerOnPrintFinished;
        this.wpfPrintManager.PrintProjectTopology(settings.Topology, this.pathToTemp, this.topoPicName, true, true);
    }

    private void WpfPrintManagerOnPrintFinished(object sender, IWpfPrintFinishedArgs eventArgs)
    {
        // Unsubscribing first makes the handler run once for each Export.
        this.wpfPrintManager.PrintFinished -= this.WpfPrintManagerOnPrintFinished;
        this.settings.PathToTopologyPicture = eventArgs.PngPath;
        string str = PdfReportGenerator.GenerateReport(this.settings.Path, this.settings);
        try
        {
            if (Directory.Exists(this.pathToTemp))
            {
                Directory.Delete(this.pathToTemp, true);
            }
        }
        catch (Exception)
        {
        }
        // The event is raised without a null check, so a handler must be attached before Export is
        // called.
        this.PdfExportIsFinished(this, new PdfReportArgs(this.settings.Path, str));
    }
}

public class TopologyMapSettings
{
    public int NumberOfPages { get; set; }

    public int NumberOfRows { get; set; }

    public int NumberOfColumns { get; set; }
}
