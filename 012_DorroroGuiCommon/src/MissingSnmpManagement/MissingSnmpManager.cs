/*
 * Tracks whether a suitable PgPc interface is available, delegating every check to `pgPcChecker`.
 * A successful install turns on the `ReadSnmpInfoFromControllers` option without saving it.
 * `AskToInstallPgPc` does nothing when the check passes. Otherwise it stops if setup is needed and
 * the path check fails, installs unless `DontCheckPgPcInterfaceInstallation` is true, and then
 * signals that `IsPgPcAvailable` changed.
 */
using Dorroro.Common.Interfaces;
using Velteza.Common.Base;
using Velteza.Common.Interfaces;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Services;
namespace Dorroro.Gui.Common.MissingSnmpManagement
{
	public class MissingSnmpManager : ViewModelBase, IMissingSnmpManager
	{
		private readonly IOptionsManagerV2 optionsManager;

		private readonly IPgPcChecker<IMissingSnmpPgPcUtilities> pgPcChecker;

		/// <summary>
		/// Runs the check again on every read; `OnPropertyChanged` makes bound views read it anew.
		/// </summary>
		public bool IsPgPcAvailable => pgPcChecker.IsCorrectPgPcAvailable().IsSuccess;

		public MissingSnmpManager(IMessageBoxService messageBoxService, IOptionsManagerV2 optionsManager, IPgPcChecker<IMissingSnmpPgPcUtilities> pgPcChecker)
		{
			this.optionsManager = optionsManager;
			this.pgPcChecker = pgPcChecker;
		}

		public void InstallPgPc()
		{
			if (pgPcChecker.CheckPGPCInstall("").IsSuccess)
			{
				optionsManager.SetOptionValue("ReadSnmpInfoFromControllers", value: true, save: false);
			}
			OnPropertyChanged("IsPgPcAvailable");
		}

		public void AskToInstallPgPc()
		{
			if (pgPcChecker.IsCorrectPgPcAvailable().IsFailure)
			{
				if (pgPcChecker.IsPGPCSetupNeeded().IsSuccess && pgPcChecker.CheckPGPCPath(forcePgPcInstallation: false).IsFailure)
				{
					return;
				}
				// A missing option counts as false, so installation still runs.
				Result<bool> result = optionsManager.GetOptionValue<bool>("DontCheckPgPcInterfaceInstallation");
				if (result.IsFailure || !result.Value)
				{
					InstallPgPc();
				}
				OnPropertyChanged("IsPgPcAvailable");
			}
		}
	}
}
