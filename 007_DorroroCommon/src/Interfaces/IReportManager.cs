using Velteza.Common.Base;
using Velteza.Services.Email;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Provides methods to generate a email to send reports about failures and bugs.
    /// </summary>
    public interface IReportManager
    {
        /// <summary>
        /// Generates an email object with the given data.
        /// </summary>
        /// <param name="email">The email address to send the diagnostic information to.</param>
        /// <param name="title">The title of the email.</param>
        /// <param name="description">The description of the emails content.</param>
        /// <param name="attachmentPath">The path to the attachment.</param>
        /// <returns>An emailInfo object, containing all given data provided.</returns>
        EmailInfo CreateReportEmail(string email, string title, string description, string attachmentPath);

        /// <summary>
        /// Sends an EmailInfo object as email.
        /// </summary>
        /// <param name="emailInfo">The emailInfo object representing the data to be send.</param>
        /// <returns>A Result object, indicating, if the sending was successfull or not.</returns>
        Result SendReportEmail(EmailInfo emailInfo);

        /// <summary>
        /// Creates a diagnose log zip file at a given path.
        /// </summary>
        /// <param name="path">The path to save the zip file to.</param>
        /// <param name="name">The name of the zip file.</param>
        void CreateDiagZipFile(string path, string name);
    }
}
