/*
 * Records a previously imported project: its name, path, project type and last import time
 * serialize as attributes. ModificationDate is kept in memory only, and Exists checks the file
 * system on each read.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Sinetplan.Domain.ProjectImport
{
    [Serializable, XmlRoot("ProjectImportInfo"), XmlInclude(typeof(ProjectImportInfo))]
    public class ProjectImportInfo
    {
        [XmlAttribute("Name")] public string Name { get; set; }
        [XmlAttribute("Path")] public string Path { get; set; }
        [XmlIgnore] public string ModificationDate { get; set; }
        /// <summary>
        /// Not cached, so every read touches the disk and reflects the current state of the path.
        /// </summary>
        [XmlIgnore] public bool Exists => CheckExistence();
        [XmlAttribute("LastImportDate")] public DateTime LastImportDate { get; set; }
        [XmlAttribute("ProjectType")] public string ProjectType { get; set; }

        /// <summary>
        /// Returns true when Path names either an existing file or an existing directory. Any
        /// exception from the check is swallowed and yields false.
        /// </summary>
        private bool CheckExistence()
        {
            var exists = false;
            try
            {
                exists = File.Exists(Path) || Directory.Exists(Path);
            }
            catch (Exception)
            {
            }

            return exists;
        }
    }
}
