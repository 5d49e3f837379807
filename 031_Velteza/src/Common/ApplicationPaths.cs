using System;
using System.IO;
using System.Reflection;

namespace Velteza.Common
{
    /// <summary>
    /// Folders of the running program.
    /// </summary>
    public static class ApplicationPaths
    {
        /// <summary>
        /// The folder of the program's executable, ending with a directory separator.
        /// </summary>
        public static string ExeFolderPath
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly();
                var folder = assembly != null && !string.IsNullOrEmpty(assembly.Location)
                    ? Path.GetDirectoryName(assembly.Location)
                    : AppDomain.CurrentDomain.BaseDirectory;
                folder = folder ?? string.Empty;
                return folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
            }
        }
    }
}
