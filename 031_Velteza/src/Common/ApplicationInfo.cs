using System.Diagnostics;
using System.Reflection;

namespace Velteza.Common
{
    /// <summary>
    /// Facts about the running program.
    /// </summary>
    public static class ApplicationInfo
    {
        /// <summary>
        /// The version of the program: the file version of the entry assembly, else its assembly version.
        /// </summary>
        public static ApplicationVersion Version
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                System.Version version = null;
                if (!string.IsNullOrEmpty(assembly.Location))
                {
                    var fileVersion = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
                    System.Version.TryParse(fileVersion, out version);
                }

                return new ApplicationVersion(version ?? assembly.GetName().Version);
            }
        }
    }
}
