using System.IO;
using Microsoft.Win32;

namespace Dorroro.Utilities
{
	/// <summary>
	/// Paths here are computed once, at type initialization, from DorroroAppPath at that moment.
	/// </summary>
	public static class DorroroPgPc
	{

		public static readonly string PGPCAlias = "Dorroro IO Test";

		public static readonly string PGPCLowestVersion = "09.03.04.00_01.01.00.37";

		public static readonly string OMSLicenseRegKey = "DORRORO";

		public static readonly string PathToPGPCDirectory = Path.Combine(DorroroPath.DorroroAppPath, "Misc", "PC-IDENTIFIER");

		/// <summary>
		/// Expects the Libs\net48 layout that DorroroAppPath steps out of.
		/// </summary>
		public static readonly string PathToPGPCInstallPath = Path.Combine(DorroroPath.DorroroAppPath, "Libs", "net48", "Velteza.PGPCInstall.exe");

		public static readonly string PGPCNameContains = "PC-IDENTIFIER.zip";
	}
}
