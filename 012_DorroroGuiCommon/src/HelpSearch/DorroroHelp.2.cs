namespace Dorroro.Gui.Common.HelpSearch
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Dorroro.Common.Extensions;

    /// <summary>
    /// Works on the top level of the given folder only; subfolders are ignored.
    /// </summary>
    public class DorroroHelp
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DorroroHelp"/> class. 
        /// </summary>
        /// <param name="sourceDir"></param>
        public DorroroHelp(DirectoryInfo sourceDir) 
        {
            if (sourceDir == null) throw new ArgumentNullException("sourceDir");

            HelpHtmlDocuments = new List<DorroroHtmlDocument>();
            Directory = sourceDir;
        }

        /// <summary>
        /// Getter for directory. 
        /// </summary>
        public DirectoryInfo Directory { get; private set; }

        /// <summary>
        /// Getter for list of html help documents. 
        /// </summary>
        public IEnumerable<DorroroHtmlDocument> HelpHtmlDocuments { get; private set; }

        /// <summary>
        /// Removes read only flags from files in help folder.
        /// </summary>
        public void RemoveReadOnlyFlags()
        {
            // Clearing read-only lets the documents be saved back in place after they are
            // rewritten.
            this.Directory.EnumerateFiles("*.html", SearchOption.TopDirectoryOnly).
                Where(f => f.Attributes.HasFlag(FileAttributes.ReadOnly)).
                DoToEach(f => { f.Attributes &= ~FileAttributes.ReadOnly; });
        }

        /// <summary>
        /// Loads html files in help folder into a list of html documents.
        /// </summary>
        public void LoadHtmlDocuments()
        {
            // Every .html file is parsed at once. Until this runs, HelpHtmlDocuments is empty;
            // calling it again replaces the list.
            this.HelpHtmlDocuments =
                this.Directory.EnumerateFiles("*.html", SearchOption.TopDirectoryOnly).Select( file => new DorroroHtmlDocument(file)).ToList();
        }
    }
}
