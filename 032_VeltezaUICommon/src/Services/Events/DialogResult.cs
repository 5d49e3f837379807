using System.IO;
using System.Linq;

namespace Velteza.UI.Common.Services.Events
{
    /// <summary>
    /// The outcome of a file dialog: whether a path was chosen, the path (or paths) and the filter used.
    /// </summary>
    public class DialogResult
    {
        public DialogResult(bool pathSelected, string fullPath, int filterIndex)
        {
            PathSelected = pathSelected;
            FullPath = fullPath;
            FullPaths = new[] { fullPath };
            FilterIndex = filterIndex;
        }

        public DialogResult(bool pathSelected, string[] fullPaths, int filterIndex)
        {
            PathSelected = pathSelected;
            FullPaths = fullPaths ?? new string[0];
            FullPath = FullPaths.FirstOrDefault();
            FilterIndex = filterIndex;
        }

        public bool PathSelected { get; }

        public string FullPath { get; }

        public string[] FullPaths { get; }

        public int FilterIndex { get; }

        /// <summary>
        /// The chosen folder: the path itself when it is a folder, else the folder holding it; empty without a path.
        /// </summary>
        public string Directory => string.IsNullOrEmpty(FullPath)
            ? string.Empty
            : System.IO.Directory.Exists(FullPath) ? FullPath : Path.GetDirectoryName(FullPath);

        /// <summary>
        /// The file name of the path; empty without a path.
        /// </summary>
        public string Name => string.IsNullOrEmpty(FullPath) ? string.Empty : Path.GetFileName(FullPath);
    }
}
