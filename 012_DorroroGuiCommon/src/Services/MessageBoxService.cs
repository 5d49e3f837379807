/*
 * Shows the application's own modal message box window for questions, information, warnings,
 * errors and confirmations. Each public method builds a new MessageBoxViewModel with buttons,
 * icon, options and extras such as a show-again flag, mail data or a link, and stores it in the
 * messageBoxViewModel field. ShowDialog or ShowFailSafeDialog then creates a MessageBoxDialog
 * bound to that model, blocks until it closes and reads the outcome back from the same model. Both
 * fields are overwritten on every call, so only the latest model is kept and disposed.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Dorroro.Gui.Common.Properties;
using Dorroro.Gui.Common.Services.ViewModels;
using Dorroro.Gui.Common.Services.Views;
using Velteza.Services.Email;
using Velteza.Services.Localization;
using Velteza.UI.Common.Services;
using Velteza.UI.Common.Services.Events;
using Velteza.UI.Common.Services.ViewModels;

namespace Dorroro.Gui.Common.Services
{
    public class MessageBoxService : IMessageBoxService, IDisposable
    {
        /// <summary>
        /// Replaced by every Show call and read after the dialog closes for Result, ShowAgain or
        /// UseFailSafe; Dispose releases only the instance held at that moment.
        /// </summary>
        private MessageBoxViewModel messageBoxViewModel;
        /// <summary>
        /// Holds the last window shown; it is replaced on each call and not disposed here.
        /// </summary>
        private MessageBoxDialog messageBox;

        public MessageBoxService()
        {
            // Runs on every construction, through the shared LanguageManager singleton; the
            // Resources strings that ShowConfirmation uses come from this same resource manager.
            LanguageManager.Instance.AddResourceManager(Resources.ResourceManager);
        }

        /// <summary>
        /// The caller chooses the buttons; like the two-argument overload, this one passes
        /// MessageBoxResult.No to the model, where most other methods pass OK.
        /// </summary>
        public MessageBoxResult ShowQuestion(string title, string message, DorroroMessageButton buttons)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message, buttons,
                                                          MessageBoxImage.Question,
                                                          MessageBoxResult.No,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          "");
            return ShowDialog();
        }

        /// <summary>
        /// Fixed Yes/No buttons; otherwise the same as the overload above.
        /// </summary>
        public MessageBoxResult ShowQuestion(string title, string message)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message, DorroroMessageButton.YesNo,
                                                          MessageBoxImage.Question,
                                                          MessageBoxResult.No,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          "");
            return ShowDialog();
        }

        /// <summary>
        /// Yes/No with the caller's icon, and unlike the other question overloads it passes
        /// MessageBoxResult.OK. ShowAgain is read after the dialog closes, so the result reflects
        /// what the user left set, not the value passed in.
        /// </summary>
        public VeltezaMessageBoxResult ShowQuestion(string title, string message, bool showAgain, MessageBoxImage image, string warningMessage = "")
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message, DorroroMessageButton.YesNo,
                                                          image, MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          showAgain,
                                                          warningMessage);
            return new VeltezaMessageBoxResult(ShowDialog(), messageBoxViewModel.ShowAgain);
        }

        /// <summary>
        /// Asterisk is the information icon in WPF's MessageBoxImage; there is a single OK button.
        /// </summary>
        public MessageBoxResult ShowInformation(string title, string message)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message,
                                                          DorroroMessageButton.OK,
                                                          MessageBoxImage.Asterisk,
                                                          MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          "");
            return ShowDialog();
        }

        /// <summary>
        /// Same as ShowInformation but with the caller's icon and the EmailInfo handed to the model
        /// through its mail overload.
        /// </summary>
        public MessageBoxResult ShowEmailMessage(string title, string message, EmailInfo emailInfo, MessageBoxImage image)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message,
                                                          DorroroMessageButton.OK,
                                                          image,
                                                          MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          emailInfo,
                                                          "");
            return ShowDialog();
        }

        /// <summary>
        /// Like ShowEmailMessage, but the model gets a Uri instead of mail data.
        /// </summary>
        public MessageBoxResult ShowUriMessage(string title, string message, Uri websiteUri, MessageBoxImage image)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message,
                                                          DorroroMessageButton.OK,
                                                          image,
                                                          MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          websiteUri,
                                                          "");
            return ShowDialog();
        }

        /// <summary>
        /// Continue/Cancel buttons whose texts are set through OkButtonText and CancelButtonText
        /// after construction, before the window is created and bound.
        /// </summary>
        public MessageBoxResult ShowUriMessage(string title, string message, string okButtonText, string cancelButtonText, Uri websiteUri, MessageBoxImage image)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message,
                                                          DorroroMessageButton.ContinueCancel,
                                                          image,
                                                          MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          websiteUri,
                                                          "")
                                                      {
                                                          OkButtonText = okButtonText,
                                                          CancelButtonText = cancelButtonText
                                                      };
            return ShowDialog();
        }

        /// <summary>
        /// Exclamation is WPF's warning icon.
        /// </summary>
        public MessageBoxResult ShowWarning(string title, string message)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message,
                                                          DorroroMessageButton.OK,
                                                          MessageBoxImage.Exclamation,
                                                          MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          "");
            return ShowDialog();
        }

        public VeltezaMessageBoxResult ShowWarning(string title, string message, bool showAgain,
                                                                  bool showAgainInFooterArea)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message,
                                                          DorroroMessageButton.OK,
                                                          MessageBoxImage.Exclamation,
                                                          MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          showAgain,
                                                          "");

            // Set before ShowDialog, so the window bound to the model sees the value when it
            // opens; the result then carries ShowAgain as the dialog left it.
            messageBoxViewModel.ShowAgainInFooterArea = showAgainInFooterArea;
            return new VeltezaMessageBoxResult(ShowDialog(), messageBoxViewModel.ShowAgain);
        }

        /// <summary>
        /// A Yes/No question with the warning icon and no extra warning text, routed through the
        /// showAgain question overload.
        /// </summary>
        public VeltezaMessageBoxResult ShowWarningQuestion(string title, string message, bool showAgain)
        {
            return ShowQuestion(title, message, showAgain, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// The button texts come from this assembly's localized resources.
        /// </summary>
        public MessageBoxResult ShowConfirmation(string title, string message, MessageBoxImage image)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message, Resources.Msg_Dorroro_Gui_Common_Continue, Resources.Msg_Dorroro_Gui_Common_Cancel,
                                                          DorroroMessageButton.ContinueCancel, image,
                                                          MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          "");
            return ShowDialog();
        }

        public MessageBoxResult ShowConfirmation(string title, string message, string okButtonText, string cancelButtonText, MessageBoxImage image)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message, okButtonText, cancelButtonText,
                                                          DorroroMessageButton.ContinueCancel, image,
                                                          MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          "");
            return ShowDialog();
        }

        /// <summary>
        /// CustomYesNoCancel with three caller texts; this is the only method that passes
        /// MessageBoxResult.Yes to the model.
        /// </summary>
        public MessageBoxResult ShowConfirmation(string title, string message, string yesButtonText, string noButtonText, string cancelButtonText, MessageBoxImage image)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message,
                                                          yesButtonText, noButtonText, cancelButtonText,
                                                          DorroroMessageButton.CustomYesNoCancel, image,
                                                          MessageBoxResult.Yes,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          "");
            return ShowDialog();
        }

        /// <summary>
        /// Continue/Cancel with the caller's texts and a check box when showAgain is set; the
        /// result carries the check box state the dialog left.
        /// </summary>
        public VeltezaMessageBoxResult ShowConfirmation(string title, string message, string okButtonText, string cancelButtonText, MessageBoxImage image, bool showAgain)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message, okButtonText, cancelButtonText,
                                                          DorroroMessageButton.ContinueCancel, image,
                                                          MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          showAgain,
                                                          "");
            return new VeltezaMessageBoxResult(ShowDialog(), messageBoxViewModel.ShowAgain);
        }

        /// <summary>
        /// Passes the fail-safe title, message, question and flag to the model with showAgain fixed
        /// to false. It returns through ShowFailSafeDialog, whose second value is the model's
        /// UseFailSafe after closing, not ShowAgain.
        /// </summary>
        public VeltezaMessageBoxResult ShowConfirmation(string title, string message, string okButtonText, string cancelButtonText, MessageBoxImage image,
            string failSafeTitle, string failSafeMessage, string failSafeQuestion, bool useFailSafe)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message, okButtonText, cancelButtonText,
                                                          DorroroMessageButton.ContinueCancel, image,
                                                          MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          failSafeTitle,
                                                          failSafeMessage,
                                                          failSafeQuestion,
                                                          useFailSafe);
            return ShowFailSafeDialog();
        }

        /// <summary>
        /// Hand is WPF's error (stop) icon.
        /// </summary>
        public MessageBoxResult ShowError(string title, string message)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message,
                                                          DorroroMessageButton.OK,
                                                          MessageBoxImage.Hand,
                                                          MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          "");
            return ShowDialog();
        }

        /// <summary>
        /// The error icon with Retry/Cancel buttons; the returned value is the model's Result after
        /// the box closes.
        /// </summary>
        public MessageBoxResult ShowRetryCancelError(string title, string message)
        {
            messageBoxViewModel = new MessageBoxViewModel(title, message,
                                                          DorroroMessageButton.RetryCancel,
                                                          MessageBoxImage.Hand,
                                                          MessageBoxResult.OK,
                                                          MessageBoxOptions.DefaultDesktopOnly,
                                                          false,
                                                          "");
            return ShowDialog();
        }

        /// <summary>
        /// Must run after messageBoxViewModel is assigned: the new window binds to it through
        /// DataContext, and Result is read from the model once ShowDialog returns.
        /// </summary>
        private MessageBoxResult ShowDialog()
        {
            messageBox = new MessageBoxDialog {DataContext = messageBoxViewModel};

            // adjust owner
            var mainWindow = Application.Current.MainWindow;
            // WPF makes the first window created its MainWindow, so the box may be the main window
            // itself. A window cannot own itself or take an owner that has not been shown, so the
            // main window becomes owner only when it exists, is loaded and is not this box;
            // otherwise the box opens without an owner.
            messageBox.Owner = mainWindow == null || mainWindow.Equals(messageBox) || !mainWindow.IsLoaded ? null : mainWindow;

            // Blocks the caller until the box closes.
            messageBox.ShowDialog();
            return messageBoxViewModel.Result;
        }

        /// <summary>
        /// Same display path as ShowDialog, but it returns the model's UseFailSafe beside Result.
        /// </summary>
        private VeltezaMessageBoxResult ShowFailSafeDialog()
        {
            messageBox = new MessageBoxDialog { DataContext = messageBoxViewModel };

            // adjust owner
            var mainWindow = Application.Current.MainWindow;
            messageBox.Owner = mainWindow == null || mainWindow.Equals(messageBox) || !mainWindow.IsLoaded ? null : mainWindow;

            messageBox.ShowDialog();
            return new VeltezaMessageBoxResult(messageBoxViewModel.Result, messageBoxViewModel.UseFailSafe);
        }

        #region IDisposable Members

        /// <summary>
        /// Only the managed view model is released; the disposing-false path does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (messageBoxViewModel != null)
                    messageBoxViewModel.Dispose();
            }
        }

        /// <summary>
        /// Disposes the latest view model; a Show call after Dispose assigns a fresh model, which a
        /// later Dispose would release in turn.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
