/*
 * Holds the outcome of a path picker: whether a path was chosen, one or several paths, and a
 * filter index. It also works out a directory and a file name from them.
 */
using System.IO;
using System.Linq;

namespace Dorroro.Gui.Common.Services.Events
{
    public class DorroroDialogResult
    {
        #region >> Constructors

        public DorroroDialogResult(bool result, string fullPath)
        {
            this.PathSelected = result;
            this.FullPath = fullPath;
            // Wraps the single path in a one-element array, so code that reads FullPaths also sees
            // it.
            this.FullPaths = new[] { fullPath };
        }

        public DorroroDialogResult(bool result, string fullPath, int filterIndex)
            : this(result, fullPath)
        {
            this.FilterIndex = filterIndex;
        }

        /// <summary>
        /// Leaves FullPath null, so Name returns an empty string and Directory falls back to the
        /// first entry of FullPaths.
        /// </summary>
        public DorroroDialogResult(bool result, string[] fullPaths, int filterIndex)
        {
            this.PathSelected = result;
            this.FullPaths = fullPaths;
            this.FilterIndex = filterIndex;
        }

        #endregion

        public bool PathSelected { get; set; }

        public string FullPath { get; set; }

        public string[] FullPaths { get; set; }

        public int FilterIndex { get; set; }

        /// <summary>
        /// If FullPath names a folder that exists on disk, that folder is returned as is. Otherwise
        /// its parent is returned; for example, C:\data\report.txt gives C:\data. The result is an
        /// empty string when neither FullPath nor the first entry of FullPaths is set.
        /// </summary>
        public string Directory
        {
            get
            {
                var directory = string.Empty;
                if (!string.IsNullOrEmpty(this.FullPath))
                {
                    if (System.IO.Directory.Exists(this.FullPath))
                    {
                        directory = this.FullPath;
                    }
                    else
                    {
                        directory = Path.GetDirectoryName(this.FullPath);
                    }
                }
                else if (this.FullPaths.Any() && !string.IsNullOrEmpty(this.FullPaths.First()))
                {
                    // With several selected paths, only the first one decides the directory.
                    directory = Path.GetDirectoryName(this.FullPaths.First());
                }

                return directory;
            }
        }

        public string Name
        {
            get
            {
                var result = string.Empty;
                // Name comes only from FullPath, so it is empty for results built from a path
                // array.
                if (!string.IsNullOrEmpty(this.FullPath))
                {
                    result = Path.GetFileName(this.FullPath);
                }

                return result;
            }
        }
    }
}
