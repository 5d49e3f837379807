/*
 * Gives the PG/PC checker its settings by passing four string properties through from DorroroPgPc,
 * and answers every install prompt without doing anything. The two ask methods always return
 * Result.Ok(), and the four notification methods have empty bodies.
 */
using Velteza.Core.S7Dos;

using Dorroro.Utilities;
using Velteza.Common.Base;

namespace Dorroro.Common.Interfaces
{
	public class CentralIoPgPcUtilities : ICentralIoPgPcUtilities
	{
		#region IPgPcCheckerUtilities

		public string PGPCLowestVersion => DorroroPgPc.PGPCLowestVersion;
		public string PathToPGPCDirectory => DorroroPgPc.PathToPGPCDirectory;
		public string PathToPGPCInstallPath => DorroroPgPc.PathToPGPCInstallPath;
		public string PGPCNameContains => DorroroPgPc.PGPCNameContains;

		public void PgPcRegKeyNotAllowedToInstall()
		{
			// nothing to do
		}

		/// <summary>
		/// The caller always gets a success result here, so nothing ever reports that the user
		/// refused.
		/// </summary>
		public Result AskForRegKeyInstallation()
		{
			return Result.Ok();
		}

		public Result AskForInstallation()
		{
			return Result.Ok();
		}

		public void PgPcNotAllowedToInstall()
		{
			// nothing to do
		}

		public void PgPcIsNotInstalled()
		{
			// nothing to do
		}

		public void PgPcInstallationFileMissing()
		{
			// nothing to do
		}

		#endregion
	}   
}
