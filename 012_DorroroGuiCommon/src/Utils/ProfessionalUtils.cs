using Dorroro.Exceptions;
using Velteza.Common;
using Velteza.Common.Base;
using System.Drawing.Printing;
using System.IO;
using System.Windows;

namespace Dorroro.Gui.Common.Utils
{
    public static class ProfessionalUtils
    {
        /// <summary>
        /// The path is resolved from the executable folder, so it depends on the install layout,
        /// not on the working directory.
        /// </summary>
        public static string GetApiDllPath()
        {
            return Path.Combine(ApplicationPaths.ExeFolderPath, "CoreModules", "net48", "Dorroro.Api.dll");
        }

        private static string[] allowedOrigins =
        {
            "CN=Siemens AG"
        };
    }
}
