/*
 * Holds a project's name and path, written to XML as attributes of a ProjectInfo element. Exists
 * checks the file system again on every read and reports false if that check throws.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Dorroro.Domain
{
    [Serializable]
    [XmlRoot("ProjectInfo")]
    [XmlInclude(typeof(ProjectInfo))]
    public class ProjectInfo
    {
        #region Public Properties

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Path")]
        public string Path { get; set; }

        /// <summary>
        /// Left out of the XML because it is computed anew on each read.
        /// </summary>
        [XmlIgnore]
        public bool Exists
        {
            get { return CheckExistence(); }
        }

        #endregion

        #region Internal Methods

        internal virtual bool CheckExistence()
        {
            var exists = false;
            try
            {
                // The path counts as existing if it names either a file or a directory.
                exists = File.Exists(Path) || Directory.Exists(Path);
            }
            catch (Exception)
            {
                // ignored
            }

            return exists;
        }

        #endregion
    }
}
