using Dorroro.Exceptions;
using Velteza.Common;
using Velteza.Common.Base;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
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

        /// <summary>
        /// The professional edition is there when its API module is installed and signed by one of
        /// the allowed origins; a missing, unsigned or otherwise signed module is the basic edition.
        /// </summary>
        public static bool IsProfessional()
        {
            var path = GetApiDllPath();
            if (!File.Exists(path))
            {
                return false;
            }

            try
            {
                var subject = X509Certificate.CreateFromSignedFile(path).Subject;
                return allowedOrigins.Any(origin => subject.Contains(origin));
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        private static string[] allowedOrigins =
        {
            "CN=Siemens AG"
        };
    }
}
