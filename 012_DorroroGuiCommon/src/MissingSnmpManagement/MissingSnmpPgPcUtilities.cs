/*
 * Supplies the dialogs and settings the PgPc checks need. Path and version properties are read
 * through from `DorroroPgPc` on each access, and every text comes from localized resources. The
 * four Ask methods share one title and the same install and cancel buttons, differing only in
 * message. Each goes through `AskForAction`, which succeeds only on OK and stores the box's
 * checked state as the `DontCheckPgPcInterfaceInstallation` option. `RestartApplicationHint` shows
 * an information box, and the two install-problem methods show error boxes under one title.
 */
using System.Windows;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common.Properties;
using Dorroro.Utilities;
using Velteza.Common.Base;
using Velteza.Common.Interfaces;
using Velteza.UI.Common.Services;
using Velteza.UI.Common.Services.Events;
namespace Dorroro.Gui.Common.MissingSnmpManagement
{
	public class MissingSnmpPgPcUtilities : IMissingSnmpPgPcUtilities, IPgPcCheckerUtilities
	{
		private readonly IMessageBoxService messageBoxService;

		private readonly IOptionsManagerV2 optionsManager;

		public string PGPCLowestVersion => DorroroPgPc.PGPCLowestVersion;

		public string PathToPGPCDirectory => DorroroPgPc.PathToPGPCDirectory;

		public string PathToPGPCInstallPath => DorroroPgPc.PathToPGPCInstallPath;

		public string PGPCNameContains => DorroroPgPc.PGPCNameContains;

		public string OMSLicenseRegKey => DorroroPgPc.OMSLicenseRegKey;

		public MissingSnmpPgPcUtilities(IMessageBoxService messageBoxService, IOptionsManagerV2 optionsManager)
		{
			this.messageBoxService = messageBoxService;
			this.optionsManager = optionsManager;
		}

		public void PgPcRegKeyNotAllowedToInstall()
		{
		}

		/// <summary>
		/// Uses the admin-action-required message.
		/// </summary>
		public Result AskForRegKeyInstallation()
		{
			string text = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_OpenNetworkAnalysisTitle;
			string message = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_PGPCAdminActionRequired;
			string progressButtonTxt = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_InstallButton;
			string cancelButtonTxt = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_CancelButton;
			return AskForAction(text, message, progressButtonTxt, cancelButtonTxt);
		}

		/// <summary>
		/// Uses the not-installed message.
		/// </summary>
		public Result AskForInstallation()
		{
			string text = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_OpenNetworkAnalysisTitle;
			string message = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_PGPCNotInstalledMessage;
			string progressButtonTxt = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_InstallButton;
			string cancelButtonTxt = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_CancelButton;
			return AskForAction(text, message, progressButtonTxt, cancelButtonTxt);
		}

		/// <summary>
		/// Uses the invalid-version message.
		/// </summary>
		public Result AskForReinstallation()
		{
			string text = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_OpenNetworkAnalysisTitle;
			string message = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_PGPCInvalidVersionMessage;
			string progressButtonTxt = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_InstallButton;
			string cancelButtonTxt = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_CancelButton;
			return AskForAction(text, message, progressButtonTxt, cancelButtonTxt);
		}

		/// <summary>
		/// Uses the service-disabled message with the same install button text.
		/// </summary>
		public Result AskForS7DosServiceActivation()
		{
			string text = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_OpenNetworkAnalysisTitle;
			string message = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_PGPCServiceDisabled;
			string progressButtonTxt = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_InstallButton;
			string cancelButtonTxt = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_CancelButton;
			return AskForAction(text, message, progressButtonTxt, cancelButtonTxt);
		}

		/// <summary>
		/// Shows an information box and returns nothing, so the caller gets no answer back.
		/// </summary>
		public void RestartApplicationHint()
		{
			string title = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_PGPCRegKeyNotInstalledTitle;
			string footerText = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_Recommendation;
			messageBoxService.ShowInformation(title, footerText);
		}

		public void PgPcNotAllowedToInstall()
		{
		}

		/// <summary>
		/// Uses the same title as `PgPcInstallationFileMissing`, with the not-properly-installed
		/// text.
		/// </summary>
		public void PgPcIsNotInstalled()
		{
			string title = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_PGPCNotInstalledTitle;
			string footerText = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_PGPCNotProperlyInstalled;
			messageBoxService.ShowError(title, footerText);
		}

		public void PgPcInstallationFileMissing()
		{
			string title = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_PGPCNotInstalledTitle;
			string footerText = Resources.Msg_DorroroGuiCommon_MissingSnmpManager_PGPCInstallationFileMissing;
			messageBoxService.ShowError(title, footerText);
		}

		private Result AskForAction(string title, string message, string progressButtonTxt, string cancelButtonTxt)
		{
			// The result carries both the pressed button and the `IsChecked` state. A checked box
			// sets `DontCheckPgPcInterfaceInstallation` without saving, whatever button was
			// pressed, and `MissingSnmpManager` reads that option to skip installation.
			VeltezaMessageBoxResult veltezaMessageBoxResult = messageBoxService.ShowConfirmation(title, message, progressButtonTxt, cancelButtonTxt, MessageBoxImage.Asterisk, true);
			if (veltezaMessageBoxResult.IsChecked)
			{
				optionsManager.SetOptionValue("DontCheckPgPcInterfaceInstallation", value: true, save: false);
			}
			// Any result other than OK, including cancel, fails with a message.
			if (veltezaMessageBoxResult.Result != MessageBoxResult.OK)
			{
				return Result.Fail("Installation of PGPC was rejected!");
			}
			return Result.Ok();
		}
	}
}
