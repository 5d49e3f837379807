using System;
using System.Diagnostics;
using System.IO;
using Velteza.Common.Base;

namespace Velteza.Services.WinPcap
{
    /// <summary>
    /// Finds the packet capture driver installed on the machine (Npcap or the older WinPcap) from
    /// its wpcap.dll in the system folder.
    /// </summary>
    public static class WinPcapService
    {
        /// <summary>
        /// The oldest Npcap version the program works with (the one its installer brings).
        /// </summary>
        private static readonly Version MinimumNPcapVersion = new Version(1, 55);

        private static string SystemFolder => Environment.GetFolderPath(Environment.SpecialFolder.System);

        private static string NPcapLibraryPath => Path.Combine(SystemFolder, "Npcap", "wpcap.dll");

        private static string WinPcapLibraryPath => Path.Combine(SystemFolder, "wpcap.dll");

        public static bool IsWinPcapInstalled()
        {
            return GetInstalledPcapInfoPron().IsSuccess;
        }

        /// <summary>
        /// True when Npcap is installed in at least the version the program brings.
        /// </summary>
        public static bool CheckNPcapVersion()
        {
            var version = GetFileVersion(NPcapLibraryPath);
            return version != null && version >= MinimumNPcapVersion;
        }

        /// <summary>
        /// Names the installed driver as "nPcap &lt;version&gt;" or "winPcap &lt;version&gt;"; Npcap is
        /// named when both are there. Fails when neither is installed.
        /// </summary>
        public static Result<string> GetInstalledPcapInfoPron()
        {
            var version = GetFileVersion(NPcapLibraryPath);
            if (version != null)
                return Result.Ok($"nPcap {version}");

            version = GetFileVersion(WinPcapLibraryPath);
            if (version != null)
                return Result.Ok($"winPcap {version}");

            return Result.Fail<string>("Neither Npcap nor WinPcap is installed.");
        }

        private static Version GetFileVersion(string path)
        {
            if (string.IsNullOrEmpty(SystemFolder) || !File.Exists(path))
                return null;

            var info = FileVersionInfo.GetVersionInfo(path);
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
        }
    }
}
