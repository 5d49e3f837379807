// Stand-in for the installation of the native S7 online services (S7DOS with its PG/PC interface
// driver): they are not installed here, so no driver version is found.
namespace Velteza.Oms
{
    /// <summary>
    /// What the machine's S7 online services installation reports.
    /// </summary>
    public static class S7OnlineServices
    {
        /// <summary>
        /// The installed PG/PC interface driver version (as "09.03.04.00_01.01.00.37"); null when
        /// the driver is not installed, as here.
        /// </summary>
        public static string InstalledPgPcVersion => null;
    }
}
