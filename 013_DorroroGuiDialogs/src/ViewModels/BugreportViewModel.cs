/*
 * Builds a bug report, sends it by email, and tells the user when sending fails. SendReport either
 * sends at once, or for a crash first asks the user to confirm through the message box service.
 * Sending has the report manager create a diagnosis zip in the application data subdirectory. It
 * then builds an email with that zip attached and sends it. If the send fails, the user is shown a
 * message naming the folder and the recipient.
 */
using System.IO;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common.Properties;
using Dorroro.Utilities;
using Velteza.Common.Interfaces;
using System.Collections.Generic;
using Velteza.Common.ViewModels;
using Velteza.Services.Email;
using Velteza.UI.Common.Services;

namespace Dorroro.Gui.Dialogs.ViewModels
{
    public class BugreportViewModel : ViewModelBase
    {
        private readonly IOptionsManagerV2 optionsManager;
        private readonly IReportManager reportManager;
        private readonly IMessageBoxService messageBox;
        private readonly List<string> files;

        public BugreportViewModel(IOptionsManagerV2 optionsManager, IMessageBoxService messageBox, IReportManager reportManager)
        {
            this.optionsManager = optionsManager;
            this.reportManager = reportManager;
            this.messageBox = messageBox;
            files = new List<string>();
        }

        /// <summary>
        /// Gathers what the report carries before it is sent: the options are saved, so that the
        /// diagnosis zip holds the ones in use; the result of the save is not checked.
        /// </summary>
        public void CollectData()
        {
            optionsManager.SaveOptions();
        }

        /// <summary>
        /// isCrash picks the path: true shows an error-styled confirmation and sends only if the
        /// user answers OK, while false sends without asking.
        /// </summary>
        public void SendReport(bool isCrash)
        {
            if (isCrash)
            {
                UnexpectedCrash();
                return;
            }
            SendEmail();
        }

        private void UnexpectedCrash()
        {
            var answer = messageBox.ShowConfirmation(
                Resources.Msg_DorroroGuiCommon_BugReportViewModel_ConfirmMsgTitle,
                Resources.Msg_DorroroGuiCommon_BugReportViewModel_ConfirmMessage,
                Resources.Msg_DorroroGuiCommon_BugReportViewModel_ConfirmMsgOkButtonText,
                Resources.Msg_DorroroGuiCommon_BugReportViewModel_ConfirmMsgCancelButtonText,
                System.Windows.MessageBoxImage.Error);

            // Any result other than OK returns without creating the zip or sending anything.
            if (answer == System.Windows.MessageBoxResult.OK) SendEmail();
        }

        private void SendEmail()
        {
            string emailAddress = "support@bugreports.example";
            string title = Resources.Msg_DorroroGuiCommon_BugReportViewModel_EmailTitle;
            string message = Resources.Msg_DorroroGuiCommon_BugReportViewModel_EmailMessage;

            // The folder and the "diag.zip" name here must match the arguments passed to
            // CreateDiagZipFile below, or the attachment will point at a different file.
            string attachment = Path.Combine(DorroroPath.AppDataSubDirectory, "diag.zip");

            // The zip is written before the email is built and sent, so the attachment refers to
            // the archive just created.
            reportManager.CreateDiagZipFile(DorroroPath.AppDataSubDirectory, "diag.zip");
            EmailInfo email = reportManager.CreateReportEmail(emailAddress, title, message, attachment);

            var result = reportManager.SendReportEmail(email);

			// Only a failed send shows a message; a successful one returns silently. The text is
			// formatted with the data folder and recipient, and the built email object is handed
			// to the message box as well.
			if (result.IsFailure)
            {
				var iconInfo = System.Windows.MessageBoxImage.Information;
				var title2 = Resources.Msg_DorroroGuiCommon_BugReportViewModel_EmailTitle;
				var message2 = string.Format(Resources.Msg_DorroroGuiCommon_BugReportViewModel_EmailMessageType2, DorroroPath.AppDataSubDirectory, emailAddress);
				messageBox.ShowEmailMessage(title2, message2, email, iconInfo);
			}
        }
    }
}
