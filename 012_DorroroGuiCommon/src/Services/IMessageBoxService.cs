using Dorroro.Gui.Common.Services.Events;
using Dorroro.Gui.Common.Services.ViewModels;
using System;
using System.Windows;

namespace Dorroro.Gui.Common.Services
{
    /// <summary>
    /// shows message boxes
    /// </summary>
    public interface IMessageBoxService
    {
        /// <summary>
        /// shows a question
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <returns>the result of the message box</returns>
        MessageBoxResult ShowQuestion(string title, string message, DorroroMessageButton buttons);

        /// <summary>
        /// shows a question
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <returns>the result of the message box</returns>
        MessageBoxResult ShowQuestion(string title, string message);

        /// <summary>
        /// shows a warning
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <returns>the result of the message box</returns>
        MessageBoxResult ShowWarning(string title, string message);

        /// <summary>
        /// shows a warning with checkbox
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <param name="showAgain">default value of the checkbox</param>
        /// <param name="showAgainInFooterArea">display in footer if true</param>
        /// <returns>the result of the message box</returns>
        DorroroMessageBoxResult ShowWarning(string title, string message, Boolean showAgain, Boolean showAgainInFooterArea);

        /// <summary>
        /// shows an error
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <returns>the result of the message box</returns>
        MessageBoxResult ShowError(string title, string message);

        /// <summary>
        /// shows a confirmation message
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <param name="image">the image which indicates the type of the message</param>
        /// <returns>the result of the message box</returns>
        MessageBoxResult ShowConfirmation(string title, string message, MessageBoxImage image);

        /// <summary>
        /// shows a confirmation message
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <param name="okButtonText">ok button text</param>
        /// <param name="cancelButtonText">cancel button text</param>
        /// <param name="image">the image which indicates the type of the message</param>
        /// <returns>the result of the message box</returns>
        MessageBoxResult ShowConfirmation(string title, string message, string okButtonText, string cancelButtonText, MessageBoxImage image);

        /// <summary>
        ///  shows a confirmation message
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <param name="yesButtonText">yes button text</param>
        /// <param name="noButtonText">no button text</param>
        /// <param name="cancelButtonText">cancel button text</param>
        /// <param name="image">the image which indicates the type of the message</param>
        /// <returns>the result of the message box</returns>
        MessageBoxResult ShowConfirmation(string title, string message, string yesButtonText, string noButtonText, string cancelButtonText, MessageBoxImage image);

        /// <summary>
        /// shows a confirmation message
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <param name="okButtonText">ok button text</param>
        /// <param name="cancelButtonText">cancel button text</param>
        /// <param name="image">the image which indicates the type of the message</param>
        /// <param name="failSafeTitle">failSafe  title which indicates fail info mp1 file deserialization</param>
        /// <param name="failSafeMessage">failSafe  message which indicates fail info mp1 file deserialization</param>
        /// <param name="failSafeQuestion">failSafe question which shows only if we have before during deserialization failures</param>
        /// <param name="useFailSafe">bool value failSafe info using</param>
        /// <returns>the result of the message box</returns>
        DorroroMessageBoxResult ShowConfirmation(string title, string message, string okButtonText, string cancelButtonText, MessageBoxImage image, string failSafeTitle, string failSafeMessage, string failSafeQuestion, bool useFailSafe);

        /// <summary>
        /// shows an error
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <returns>the result of the message box</returns>
        MessageBoxResult ShowRetryCancelError(string title, string message);

        /// <summary>
        /// shows an information
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <returns>the result of the message box</returns>
        MessageBoxResult ShowInformation(string title, string message);

        /// <summary>
        /// shows a question with warning symbol
        /// </summary>
        /// <param name="title">Title for warning question</param>
        /// <param name="message">Question message</param>
        /// <param name="showAgain">adds a checkbox with this default value (true = visible)</param>
        /// <returns>dorroroMessageBoxResult with buttonresult both in one.</returns>
        DorroroMessageBoxResult ShowWarningQuestion(string title, string message, bool showAgain);

        /// <summary>
        /// shows a question
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <param name="image">the image which indicates the type of the message</param>
        /// <param name="showAgain">adds a checkbox with this default value (true = visible)</param>
        /// <param name="warningMessage">warning message when checkbox value is false</param>
        /// <returns>the result of the message box</returns>
        DorroroMessageBoxResult ShowQuestion(string title, string message, bool showAgain, MessageBoxImage image, string warningMessage = "");

        /// <summary>
        /// shows an email message
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <param name="emailInfo">the emailInfo which contains email to, subject and body</param>
        /// <param name="image">the image which indicates the type of the message</param>
        /// <returns>the result of the message box</returns>
        MessageBoxResult ShowEmailMessage(string title, string message, Common.Email.EmailInfo emailInfo, MessageBoxImage image);

        /// <summary>
        /// shows an uri message
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <param name="websiteUri">the website uri which should be openend by pressing ok</param>
        /// <param name="image">the image which indicates the type of the message</param>
        /// <returns>the result of the message box</returns>
        MessageBoxResult ShowUriMessage(string title, string message, Uri websiteUri, MessageBoxImage image);

        /// <summary>
        /// shows an uri message
        /// </summary>
        /// <param name="title">the title of the message box</param>
        /// <param name="message">the content of the message box</param>
        /// <param name="okButtonText">ok button text</param>
        /// <param name="cancelButtonText">cancel button text</param>
        /// <param name="websiteUri">the website uri which should be openend by pressing ok</param>
        /// <param name="image">the image which indicates the type of the message</param>
        /// <returns>the result of the message box</returns>
        MessageBoxResult ShowUriMessage(string title, string message, string okButtonText, string cancelButtonText, Uri websiteUri, MessageBoxImage image);
    }
}
