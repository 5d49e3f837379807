/*
 * Reports the path of a PDF report and, through the second constructor, an error message;
 * ErrorMessage stays null when the one-argument constructor is used.
 */
namespace Dorroro.Common.Events
{
    /// <summary>
    /// Arguments for finished of pdf report.
    /// </summary>
    public class PdfReportArgs
    {
        public PdfReportArgs(string fullPath)
        {
            this.FullPath = fullPath;
        }

        public PdfReportArgs(string fullPath, string errorMessage)
            :this(fullPath)
        {
            this.ErrorMessage = errorMessage;
        }

        public string FullPath { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}
