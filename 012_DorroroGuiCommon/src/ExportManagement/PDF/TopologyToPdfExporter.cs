/*
 * Exports a project topology to PDF in two steps. `Export` clears and recreates a temp folder
 * under the app data directory, then asks the print manager to render the topology as a picture.
 * When the print manager raises `PrintFinished`, the handler stores the PNG path in the saved
 * settings, generates the report, removes the temp folder and raises `PdfExportIsFinished`.
 */
using System;
using System.IO;
using Dorroro.Common.Events;
using Dorroro.Common.ExportManager;
using Dorroro.Common.Interfaces;
using Dorroro.Utilities;
using Dorroro.Core.UnifiedExportManager.PDF;
namespace Dorroro.Gui.Common.ExportManagement.PDF
{
	public class TopologyToPdfExporter : ITopologyToPdfExporter
	{
		private readonly IWpfPrintManager wpfPrintManager;

		/// <summary>
		/// Carries the settings from `Export` to the `PrintFinished` handler, so a second `Export`
		/// before the first finishes replaces them.
		/// </summary>
		private ExportSettings settings;

		private readonly string pathToTemp;

		private readonly string topoPicName;

		public event EventHandler<PdfReportArgs> PdfExportIsFinished;

		public TopologyToPdfExporter(IWpfPrintManager wpfPrintManager)
		{
			this.wpfPrintManager = wpfPrintManager;
			pathToTemp = Path.Combine(DorroroPath.AppDataDirectory, "Dorroro", "Temp");
			topoPicName = "topology";
		}

		public void Export(ExportSettings settings)
		{
			this.settings = settings;
			// Errors while clearing or creating the temp folder are swallowed, and printing still
			// starts.
			try
			{
				if (Directory.Exists(pathToTemp))
				{
					Directory.Delete(pathToTemp, recursive: true);
				}
				Directory.CreateDirectory(pathToTemp);
			}
			catch (Exception)
			{
			}
			// Subscribed before printing starts; the handler unsubscribes itself, so each `Export`
			// is answered by one callback.
			wpfPrintManager.PrintFinished += WpfPrintManagerOnPrintFinished;
			wpfPrintManager.PrintProjectTopology(settings.Topology, pathToTemp, topoPicName, headerBefore: true, topologyBefore: true);
		}

		private void WpfPrintManagerOnPrintFinished(object sender, IWpfPrintFinishedArgs eventArgs)
		{
			wpfPrintManager.PrintFinished -= WpfPrintManagerOnPrintFinished;
			settings.PathToTopologyPicture = eventArgs.PngPath;
			string exportPath = PdfReportGenerator.GenerateReport(settings.Path, settings);
			try
			{
				if (Directory.Exists(pathToTemp))
				{
					Directory.Delete(pathToTemp, recursive: true);
				}
			}
			catch (Exception)
			{
			}
			// The args pass the requested path and the path returned by the report generator.
			this.PdfExportIsFinished(this, new PdfReportArgs(settings.Path, exportPath));
		}
	}
}
