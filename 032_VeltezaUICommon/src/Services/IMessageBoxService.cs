using System;
using System.Windows;
using Velteza.Services.Email;
using Velteza.UI.Common.Services.Events;
using Velteza.UI.Common.Services.ViewModels;

namespace Velteza.UI.Common.Services
{
    /// <summary>
    /// Modal message boxes of the program's look. Each call blocks until the box is closed and
    /// returns the button chosen; the variants with a check box also return its state.
    /// </summary>
    public interface IMessageBoxService
    {
        MessageBoxResult ShowQuestion(string title, string message, DorroroMessageButton buttons);

        MessageBoxResult ShowQuestion(string title, string message);

        /// <summary>
        /// A yes/no question with a "show again" check box set to <paramref name="showAgain"/> and an optional warning line.
        /// </summary>
        VeltezaMessageBoxResult ShowQuestion(string title, string message, bool showAgain, MessageBoxImage image, string warningMessage = "");

        MessageBoxResult ShowWarning(string title, string message);

        /// <summary>
        /// A warning with a "show again" check box, in the footer when <paramref name="showAgainInFooterArea"/>.
        /// </summary>
        VeltezaMessageBoxResult ShowWarning(string title, string message, bool showAgain, bool showAgainInFooterArea);

        VeltezaMessageBoxResult ShowWarningQuestion(string title, string message, bool showAgain);

        MessageBoxResult ShowError(string title, string message);

        MessageBoxResult ShowRetryCancelError(string title, string message);

        MessageBoxResult ShowInformation(string title, string message);

        MessageBoxResult ShowConfirmation(string title, string message, MessageBoxImage image);

        MessageBoxResult ShowConfirmation(string title, string message, string okButtonText, string cancelButtonText, MessageBoxImage image);

        MessageBoxResult ShowConfirmation(string title, string message, string yesButtonText, string noButtonText, string cancelButtonText, MessageBoxImage image);

        /// <summary>
        /// A confirmation that, with <paramref name="useFailSafe"/>, asks the fail-safe question as well; the result's check state is the fail-safe choice.
        /// </summary>
        VeltezaMessageBoxResult ShowConfirmation(string title, string message, string okButtonText, string cancelButtonText, MessageBoxImage image,
                                                 string failSafeTitle, string failSafeMessage, string failSafeQuestion, bool useFailSafe);

        /// <summary>
        /// A message with an OK button that names the mail <paramref name="emailInfo"/> describes.
        /// </summary>
        MessageBoxResult ShowEmailMessage(string title, string message, EmailInfo emailInfo, MessageBoxImage image);

        /// <summary>
        /// A confirmation with custom button texts and, with <paramref name="showAgain"/>, a check box whose state the result carries.
        /// </summary>
        VeltezaMessageBoxResult ShowConfirmation(string title, string message, string okButtonText, string cancelButtonText, MessageBoxImage image, bool showAgain);

        MessageBoxResult ShowUriMessage(string title, string message, Uri websiteUri, MessageBoxImage image);

        MessageBoxResult ShowUriMessage(string title, string message, string okButtonText, string cancelButtonText, Uri websiteUri, MessageBoxImage image);
    }
}
