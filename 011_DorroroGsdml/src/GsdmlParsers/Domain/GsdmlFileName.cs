/*
 * Wraps a GSDML file path and derives values from its text: a date string and date through
 * extension methods, a device name through a regex, and an add-on flag.
 */
using Velteza.Common.Extensions;
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Dorroro.Gsdml.GsdmlParsers.Domain
{
    public class GsdmlFileName
    {
        /// <summary>
        /// The lookbehind keeps the fixed prefix out of the match, so the name is only the word
        /// characters after it.
        /// </summary>
        private static Regex deviceNameRegex = new Regex(@"(?<=GSDML-V\d.\d\d-Siemens-002A-)\w+");

        public GsdmlFileName(string filePath)
        {
            FilePath = filePath;
        }

        public String FilePath { get; private set; }

        public string GetGsdmlDateString()
        {
            return FilePath.GetGsdmlDateString();
        }

        public DateTime GetGsdmlDateTime()
        {
            var gsdmlVersionNumber = GetGsdmlDateString();
            return gsdmlVersionNumber.GetGsdmlDate();
        }

        public String GetGsdmlDeviceName()
        {
            if (deviceNameRegex.IsMatch(FilePath))
            {
                return deviceNameRegex.Match(FilePath).Value;
            }
            return String.Empty;
        }

        public bool IsAddon()
        {
            // Only the file name is checked, so a directory path containing the marker does not
            // count.
            return Path.GetFileName(FilePath).Contains("DORRORO_AddOnModules");
        }
    }
}
