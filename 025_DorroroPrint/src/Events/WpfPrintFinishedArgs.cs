/*
 * Event arguments carrying the PNG and XPS file paths of a finished print; either path is empty
 * when that output was not produced.
 */
using Dorroro.Common.Interfaces;
using System;

namespace Dorroro.Print.Events
{
    public class WpfPrintFinishedArgs : EventArgs, IWpfPrintFinishedArgs
    {
        public WpfPrintFinishedArgs(string pngPath, string xpsPath)
        {
            PngPath = pngPath;
            XpsPath = xpsPath;
        }

        public string PngPath { get; set; }
        public string XpsPath { get; set; }
    }
}
