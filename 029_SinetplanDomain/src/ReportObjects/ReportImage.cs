/*
 * Points to one report image by name, with paths to its PNG and XPS files and a System.Windows
 * Size that the constructor takes in centimetres. The parameterless constructor leaves every
 * property unset.
 */
using System.Windows;

namespace Sinetplan.Domain.ReportObjects
{
    public class ReportImage
    {
        public ReportImage()
        {
        }

        public ReportImage(string name, string pngPath, string xpsPath, Size sizeInCm)
        {
            Name = name;
            PngPath = pngPath;
            XpsPath = xpsPath;
            Size = sizeInCm;
        }

        public string Name { get; set; }

        public string PngPath { get; set; }

        public string XpsPath { get; set; }

        public Size Size { get; set; }
    }
}
