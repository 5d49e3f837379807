using System;
using System.Globalization;

namespace Velteza.Common
{
    /// <summary>
    /// The version of the program (or of an add-on) with the texts shown for it.
    /// </summary>
    public class ApplicationVersion
    {
        /// <summary>
        /// A version for <paramref name="version"/>.
        /// </summary>
        public ApplicationVersion(Version version)
        {
            Version = version ?? throw new ArgumentNullException(nameof(version));
        }

        /// <summary>
        /// The version numbers.
        /// </summary>
        public Version Version { get; }

        /// <summary>
        /// Text of the splash screen: "V{major}.{minor}".
        /// </summary>
        public string GetSplashScreenVersion()
        {
            return string.Format(CultureInfo.InvariantCulture, "V{0}.{1}", Version.Major, Version.Minor);
        }

        /// <summary>
        /// Text of the about dialog: "V{major}.{minor}.{build}" and " Build {revision}" when there is one.
        /// </summary>
        public string GetAboutDialogVersion()
        {
            var text = string.Format(CultureInfo.InvariantCulture, "V{0}.{1}.{2}", Version.Major, Version.Minor, Math.Max(Version.Build, 0));
            return Version.Revision > 0 ? text + string.Format(CultureInfo.InvariantCulture, " Build {0}", Version.Revision) : text;
        }

        /// <summary>
        /// Text in the former style of the about dialog: "Version {major}.{minor}.{build}".
        /// </summary>
        public string GetLegacyAboutDialogVersion()
        {
            return string.Format(CultureInfo.InvariantCulture, "Version {0}.{1}.{2}", Version.Major, Version.Minor, Math.Max(Version.Build, 0));
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Version.ToString();
        }
    }
}
